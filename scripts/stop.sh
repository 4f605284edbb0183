#!/usr/bin/env bash
# Stops what start.sh started: nginx, fastcgi-mono-server4, the SQL Server stand-in and PostgreSQL.
RUN=${RUN_DIR:-/tmp/transport-run}
[ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -s stop 2>/dev/null
for p in fastcgi sqlserver; do
    [ -f "$RUN/$p.pid" ] && kill -- -"$(cat "$RUN/$p.pid")" 2>/dev/null
    rm -f "$RUN/$p.pid"
done
pg_ctlcluster 15 main stop 2>/dev/null
exit 0
