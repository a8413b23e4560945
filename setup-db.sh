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
pg_ctlcluster 15 main status >/dev/null || pg_ctlcluster 15 main start

runuser -u postgres -- psql -v ON_ERROR_STOP=1 -q <<'SQL'
SELECT 'CREATE ROLE mi LOGIN' WHERE NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'mi') \gexec
ALTER ROLE mi PASSWORD 'mi';
DROP DATABASE IF EXISTS mi WITH (FORCE);
CREATE DATABASE mi OWNER mi;
SQL
PGPASSWORD=mi psql -h localhost -U mi -d mi -v ON_ERROR_STOP=1 -q -f src/Schema.sql
echo "database mi is ready"
