#!/bin/bash
# Starts the local backend once: PostgreSQL 15 on 127.0.0.1:5439 and Parse Server on 127.0.0.1:1337/parse.
set -e
cd "$(dirname "$0")"
DIR=$PWD/.data; PG=$DIR/pg; BIN=/usr/lib/postgresql/15/bin; HEALTH=http://127.0.0.1:1337/parse/health
[ -d node_modules ] || npm ci --no-audit --no-fund
mkdir -p "$DIR"
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
if [ "$(id -u)" = 0 ]; then
  chown postgres "$DIR"
  # postgres must reach the data folder through every parent
  d=$DIR; while [ "$d" != / ]; do d=$(dirname "$d"); runuser -u postgres -- test -x "$d" || chmod o+x "$d"; done
fi
[ -f "$PG/PG_VERSION" ] || as_pg "$BIN/initdb" -D "$PG" -U postgres --auth=trust -E UTF8 >/dev/null
as_pg "$BIN/pg_ctl" -D "$PG" status >/dev/null 2>&1 ||
  as_pg "$BIN/pg_ctl" -D "$PG" -l "$DIR/pg.log" -w -o "-p 5439 -h 127.0.0.1 -k $PG" start >/dev/null
psql() { as_pg "$BIN/psql" -h 127.0.0.1 -p 5439 -U postgres -tAq "$@"; }
[ "$(psql -c "SELECT 1 FROM pg_database WHERE datname='welrotor'")" = 1 ] || psql -c 'CREATE DATABASE welrotor'
if ! curl -sf "$HEALTH" >/dev/null; then
  # run in .data so that the uploaded files land in .data/files
  (cd "$DIR"; setsid nohup ../node_modules/.bin/parse-server ../config.json >>parse.log 2>&1 </dev/null & echo $! >parse.pid)
  for i in $(seq 90); do curl -sf "$HEALTH" | grep -q ok && break; sleep 1; done
  curl -sf "$HEALTH" | grep -q ok || { tail -n 40 "$DIR/parse.log"; echo "Parse Server did not start" >&2; exit 1; }
fi
echo "Parse Server: http://127.0.0.1:1337/parse (PostgreSQL 127.0.0.1:5439)"
