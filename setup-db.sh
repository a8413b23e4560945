#!/usr/bin/env bash
# Installs PostgreSQL 15 where it is absent, starts it, gives the login "mi" its password and
# creates the database "mi" afresh from src/Schema.sql. Run as root.
set -euo pipefail
cd "$(dirname "$0")"

if [ ! -x /usr/lib/postgresql/15/bin/postgres ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
pg_lsclusters -h | grep -q '^15 *main ' || pg_createcluster 15 main
# Asks the server itself: a server that is still shutting down keeps its pid file but refuses connections,
# so the start is tried again until it takes.
for _ in $(seq 30); do
    pg_isready -q && break
    pg_ctlcluster 15 main start || sleep 1
done

runuser -u postgres -- psql -v ON_ERROR_STOP=1 -q <<'SQL'
SELECT 'CREATE ROLE mi LOGIN' WHERE NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'mi') \gexec
ALTER ROLE mi PASSWORD 'mi';
DROP DATABASE IF EXISTS mi WITH (FORCE);
CREATE DATABASE mi OWNER mi;
SQL
PGPASSWORD=mi psql -h localhost -U mi -d mi -v ON_ERROR_STOP=1 -q -f src/Schema.sql
echo "database mi is ready"
