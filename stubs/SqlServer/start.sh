#!/bin/bash
# Stands in for SQL Server: starts PostgreSQL (as root), makes sure the role and database `vault`, the schemas sgmaster,
# sgvault, sgdragnet, sgnotify, sgvaultindex and the domain public.tinyint exist, loads SQL Server's system objects
# (system.sql), then starts the already built stand-in
# (bin/Release/net48/SqlServer.exe, else bin/Debug/net48/SqlServer.exe; from `dotnet build stubs/SqlServer/SqlServer.csproj -c Release`) in the background
# and waits until its TDS port answers.
# Settings (environment): SQLSERVER_PORT (default 1433), SQLSERVER_LOG (default /tmp/sqlserver-standin.log),
# SQLSERVER_VERBOSE=1 logs every request, SQLSERVER_PGDB (default vault) names the PostgreSQL database.
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
PORT="${SQLSERVER_PORT:-1433}"
LOG="${SQLSERVER_LOG:-/tmp/sqlserver-standin.log}"
DB="${SQLSERVER_PGDB:-vault}"
EXE="$HERE/bin/Release/net48/SqlServer.exe"
[ -f "$EXE" ] || EXE="$HERE/bin/Debug/net48/SqlServer.exe"
[ -f "$EXE" ] || { echo "start.sh: $EXE is missing; build it first: dotnet build $HERE/SqlServer.csproj -c Release" >&2; exit 1; }

port_open() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

if port_open "$PORT"; then
	echo "start.sh: something already answers on 127.0.0.1:$PORT; leaving it running"
	exit 0
fi

# PostgreSQL: the first cluster (one is made if there is none)
if [ -z "$(pg_lsclusters -h 2>/dev/null)" ]; then
	VER="$(ls /usr/lib/postgresql | sort -n | tail -1)"
	pg_createcluster "$VER" main >/dev/null
fi
read -r VER NAME PGPORT _ <<<"$(pg_lsclusters -h | head -1)"
pg_ctlcluster "$VER" "$NAME" start >/dev/null 2>&1 || true
for _ in $(seq 60); do pg_isready -q -h 127.0.0.1 -p "$PGPORT" && break; sleep 0.5; done
pg_isready -q -h 127.0.0.1 -p "$PGPORT" || { echo "start.sh: PostgreSQL $VER/$NAME does not answer on port $PGPORT" >&2; exit 1; }

psql_pg() { su postgres -c "PGOPTIONS=\"-c client_min_messages=warning\" psql -X -q -v ON_ERROR_STOP=1 -p $PGPORT $*"; }
psql_pg -c "\"DO \\\$\\\$ BEGIN IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'vault') THEN CREATE ROLE vault LOGIN SUPERUSER PASSWORD 'vault'; END IF; END \\\$\\\$\""
if [ "$(psql_pg -tA -c "\"SELECT 1 FROM pg_database WHERE datname = '$DB'\"")" != "1" ]; then
	su postgres -c "createdb -p $PGPORT -O vault $DB"
fi
psql_pg -d $DB <<'SQL'
CREATE SCHEMA IF NOT EXISTS sgmaster AUTHORIZATION vault;
CREATE SCHEMA IF NOT EXISTS sgvault AUTHORIZATION vault;
CREATE SCHEMA IF NOT EXISTS sgdragnet AUTHORIZATION vault;
CREATE SCHEMA IF NOT EXISTS sgnotify AUTHORIZATION vault;
CREATE SCHEMA IF NOT EXISTS sgvaultindex AUTHORIZATION vault;
DO $$ BEGIN
	IF NOT EXISTS (SELECT 1 FROM pg_type t JOIN pg_namespace n ON n.oid = t.typnamespace WHERE n.nspname = 'public' AND t.typname = 'tinyint') THEN
		CREATE DOMAIN public.tinyint AS smallint CHECK (VALUE BETWEEN 0 AND 255);
		ALTER DOMAIN public.tinyint OWNER TO vault;
	END IF;
END $$;
SQL
# SQL Server's own system objects (logins, users, sysdatabases, fn_helpcollations, SERVERPROPERTY ...)
{ echo "SET ROLE vault;"; cat "$HERE/system.sql"; } | psql_pg -d $DB

ARGS=(--port "$PORT" --pg "Host=127.0.0.1;Port=$PGPORT;Database=$DB;Username=vault;Password=vault")
[ "${SQLSERVER_VERBOSE:-0}" = "1" ] && ARGS+=(--verbose)
nohup mono "$EXE" "${ARGS[@]}" >"$LOG" 2>&1 </dev/null &
echo $! >/tmp/sqlserver-standin.pid
for _ in $(seq 120); do
	port_open "$PORT" && { echo "start.sh: SQL Server stand-in (pid $(cat /tmp/sqlserver-standin.pid)) answers on 127.0.0.1:$PORT; log $LOG"; exit 0; }
	kill -0 "$(cat /tmp/sqlserver-standin.pid)" 2>/dev/null || break
	sleep 0.5
done
echo "start.sh: the SQL Server stand-in did not start; see $LOG:" >&2
cat "$LOG" >&2
exit 1
