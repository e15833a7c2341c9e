#!/bin/bash
# Stops the local backend started by start.sh.
cd "$(dirname "$0")/.data" || exit 0
[ -f parse.pid ] && kill "$(cat parse.pid)" && rm parse.pid
runuser -u postgres -- /usr/lib/postgresql/15/bin/pg_ctl -D "$PWD/pg" stop
