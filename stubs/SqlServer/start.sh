#!/usr/bin/env bash
# Stand-in for SQL Server (TDS front end, PostgreSQL behind), used because SQL Server can't be had on this machine.
# Creates (once) and starts a private PostgreSQL cluster, then starts the stand-in on 127.0.0.1,PORT.
#   bash stubs/SqlServer/start.sh [PORT]          (default 14330; runs in the background, prints its PID file)
# Environment (all optional):
#   TDS_PG_BIN       PostgreSQL binaries        (default: newest /usr/lib/postgresql/*/bin)
#   TDS_PG_DATA      cluster directory          (default /tmp/tds-pgdata)
#   TDS_PG_PORT      PostgreSQL port            (default 5433, listens on 127.0.0.1 only)
#   TDS_PG_USER      PostgreSQL superuser       (default postgres)
#   TDS_PG_PASSWORD  its password               (default postgres); SQL logins are checked by PostgreSQL
#   TDS_LOG          stand-in log file          (default /tmp/tds-standin.log)
# Needs Debian's postgresql package (apt-get install -y postgresql) and the .NET SDK.
set -euo pipefail
PORT="${1:-14330}"
HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
PGBIN="${TDS_PG_BIN:-$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -1)}"
PGDATA="${TDS_PG_DATA:-/tmp/tds-pgdata}"
PGPORT="${TDS_PG_PORT:-5433}"
PGUSER_="${TDS_PG_USER:-postgres}"
PGPASS="${TDS_PG_PASSWORD:-postgres}"
LOG="${TDS_LOG:-/tmp/tds-standin.log}"

# initdb and pg_ctl refuse to run as root: run them as the system user "postgres" then.
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

if [ ! -s "$PGDATA/PG_VERSION" ]; then
  mkdir -p "$PGDATA"
  [ "$(id -u)" = 0 ] && chown postgres:postgres "$PGDATA"
  PWFILE="$(mktemp)"; echo "$PGPASS" > "$PWFILE"; chmod 644 "$PWFILE"
  as_pg "$PGBIN/initdb" -D "$PGDATA" -U "$PGUSER_" --pwfile="$PWFILE" --auth=scram-sha-256 -E UTF8 --locale=C.UTF-8 >/dev/null
  rm -f "$PWFILE"
fi
if ! as_pg "$PGBIN/pg_ctl" -D "$PGDATA" status >/dev/null 2>&1; then
  as_pg "$PGBIN/pg_ctl" -D "$PGDATA" -w -l "$PGDATA/server.log" \
    -o "-p $PGPORT -k /tmp -c listen_addresses=127.0.0.1 -c max_connections=300" start >/dev/null
fi

export TDS_PG="Host=127.0.0.1;Port=$PGPORT;Username=$PGUSER_;Password=$PGPASS"
dotnet build "$HERE/SqlServer.csproj" -c Release -o "$HERE/bin/run" -nologo -v q >/dev/null
nohup dotnet "$HERE/bin/run/SqlServerStandIn.dll" "$PORT" > "$LOG" 2>&1 &
echo $! > "$LOG.pid"
for _ in $(seq 60); do
  if grep -q "listening" "$LOG" 2>/dev/null; then echo "SQL Server stand-in on 127.0.0.1,$PORT (pid $(cat "$LOG.pid"), log $LOG)"; exit 0; fi
  if ! kill -0 "$(cat "$LOG.pid")" 2>/dev/null; then cat "$LOG" >&2; exit 1; fi
  sleep 0.5
done
echo "SQL Server stand-in did not start; see $LOG" >&2; exit 1
