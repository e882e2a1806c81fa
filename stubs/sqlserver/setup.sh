#!/bin/bash
# Stands in for the SQL Server database: starts PostgreSQL 15 and (re)creates the program's database from the stub's and db/ SQL.
# Usage: bash stubs/sqlserver/setup.sh [dbname]   (as root; default belretec)
set -e
DB="${1:-belretec}"
HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
ROOT="$(cd "$HERE/../.." && pwd)"

if ! command -v pg_ctlcluster >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
pg_ctlcluster 15 main status >/dev/null 2>&1 || pg_ctlcluster 15 main start

runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 -c "ALTER USER postgres PASSWORD 'postgres';"

export PGHOST=127.0.0.1 PGPORT=5432 PGUSER=postgres PGPASSWORD=postgres PGOPTIONS="-c client_min_messages=warning"
psql -q -v ON_ERROR_STOP=1 -d postgres -c "DROP DATABASE IF EXISTS \"$DB\" WITH (FORCE);" -c "CREATE DATABASE \"$DB\";"
for f in "$HERE/compat.sql" "$HERE/stub.sql" "$ROOT/db/schema.sql" "$ROOT/db/seed.sql"; do
    psql -q -v ON_ERROR_STOP=1 -d "$DB" -f "$f"
done
echo "database $DB ready on 127.0.0.1:5432"
