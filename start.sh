#!/usr/bin/env bash
# Starts PostgreSQL and Parse Server (if not running) and the push stand-in, loads the demo seed when the
# database holds none (the first start), then starts the app on the device console; the device keeps its
# data in the folder given (default: device).
set -e
cd "$(dirname "$0")"
bash server/start.sh
curl -s -o /dev/null http://127.0.0.1:1338/ || { setsid nohup node stubs/push/server.js >> server/.data/push.log 2>&1 < /dev/null & sleep 1; }
node server/seed.js --if-empty
dotnet run --project stubs/Launcher -- "${1:-device}"
