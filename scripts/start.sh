#!/usr/bin/env bash
# Installs what the program needs, builds it and starts it: PostgreSQL with transport_db (loaded
# from app_data when it isn't there, or anew with FRESH_DB=1), the SQL Server stand-in on
# 127.0.0.1:1433, fastcgi-mono-server4 and nginx serving the site on 127.0.0.1:8080.
set -euo pipefail
cd "$(dirname "$0")/.."
ROOT=$PWD
RUN=${RUN_DIR:-/tmp/transport-run}
mkdir -p "$RUN"
export PGHOST=127.0.0.1 PGPORT=5432 PGUSER=postgres PGPASSWORD=postgres

if ! dpkg -s mono-complete postgresql nginx-light mono-fastcgi-server4 >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete postgresql nginx-light mono-fastcgi-server4 >/dev/null
fi
dotnet build Transport.slnx -nologo -v q

listening() { (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }
wait_for() { for i in $(seq 150); do listening $1 && return 0; sleep 0.2; done; echo "nothing on port $1" >&2; return 1; }

pg_ctlcluster 15 main start 2>/dev/null || true
wait_for 5432
su postgres -c "env -u PGHOST -u PGPASSWORD psql -qX -c \"ALTER USER postgres PASSWORD 'postgres'\"" >/dev/null
APP_DATA=fenberel/src/app_data
if [ "${FRESH_DB:-}" = 1 ]; then dropdb --force --if-exists transport_db; fi
if [ -z "$(psql -XtA -d postgres -c "select 1 from pg_database where datname = 'transport_db'")" ]; then
    createdb transport_db
    python3 scripts/loadsql.py transport_db $APP_DATA/createdb.sql $APP_DATA/createsp.sql
fi

if ! listening 1433; then
    setsid nohup dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll > "$RUN/sqlserver.log" 2>&1 &
    echo $! > "$RUN/sqlserver.pid"
    wait_for 1433
fi

mkdir -p fenberel/src/app_data/mail   # the mail pickup folder (web.config)

if ! listening 9000; then
    MONO_IOMAP=all setsid nohup fastcgi-mono-server4 /applications=/:$ROOT/fenberel/src /socket=tcp:127.0.0.1:9000 > "$RUN/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    wait_for 9000
fi
if ! listening 8080; then
    sed -e "s#ROOT#$ROOT#g" -e "s#RUN#$RUN#g" scripts/nginx.conf > "$RUN/nginx.conf"
    nginx -c "$RUN/nginx.conf"
    wait_for 8080
fi
echo "The site is on http://127.0.0.1:8080/ (stop it with scripts/stop.sh)"
