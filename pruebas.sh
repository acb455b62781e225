#!/usr/bin/env bash
# Arranca PostgreSQL 15, crea el rol y la base de datos "seguridad", carga el esquema y el stand-in de los otros sistemas,
# y corre las pruebas. Se corre como root.
set -euo pipefail
cd "$(dirname "$0")"

if [ ! -x /usr/lib/postgresql/15/bin/postgres ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql-15
fi
pg_lsclusters -h | grep -q '^15 main' || pg_createcluster 15 main
pg_ctlcluster 15 main status >/dev/null || pg_ctlcluster 15 main start

export PGOPTIONS="-c client_min_messages=warning"
runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 <<'SQL'
SELECT 'CREATE ROLE seguridad LOGIN PASSWORD ''seguridad''' WHERE NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'seguridad')\gexec
DROP DATABASE IF EXISTS seguridad WITH (FORCE);
CREATE DATABASE seguridad OWNER seguridad;
SQL
PGPASSWORD=seguridad psql -q -v ON_ERROR_STOP=1 -h localhost -U seguridad -d seguridad -f DBManager/Esquema.sql -f stubs/Directorio.sql

dotnet test Security.slnx
