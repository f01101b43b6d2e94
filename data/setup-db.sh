#!/usr/bin/env bash
# Creates the sample database of data/databases.json on this machine's PostgreSQL 15 with PostGIS:
# role geos, database geosconnect, filled by data/geosconnect.sql. Run as root; drops the database first.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
pg_ctlcluster 15 main start 2>/dev/null || true
for i in $(seq 1 30); do su postgres -c "pg_isready -q" && break; sleep 1; done
su postgres -c "psql -v ON_ERROR_STOP=1 -q" <<'SQL'
DO $$ BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'geos') THEN CREATE ROLE geos LOGIN PASSWORD 'geos'; END IF; END $$;
DROP DATABASE IF EXISTS geosconnect WITH (FORCE);
CREATE DATABASE geosconnect OWNER geos;
SQL
su postgres -c "psql -v ON_ERROR_STOP=1 -q -d geosconnect -c 'CREATE EXTENSION postgis'"
PGPASSWORD=geos psql -v ON_ERROR_STOP=1 -q -h localhost -U geos -d geosconnect -f "$here/geosconnect.sql"
PGPASSWORD=geos psql -v ON_ERROR_STOP=1 -q -h localhost -U geos -d geosconnect -f "$here/reports.sql"
