#!/usr/bin/env bash
# Устанавливает (если нет) и запускает PostgreSQL на этой машине, создаёт роль и базы SYVIRO.
set -euo pipefail
DB_USER="${SYVIRO_DB_USER:-syviro}"
DB_PASSWORD="${SYVIRO_DB_PASSWORD:-syviro}"

if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
if [ -z "$(pg_lsclusters -h 2>/dev/null)" ]; then
    pg_createcluster "$(ls /usr/lib/postgresql | sort -V | tail -n 1)" main
fi
pg_lsclusters -h | while read -r version cluster port status rest; do
    [ "$status" = online ] || pg_ctlcluster "$version" "$cluster" start
done
until su postgres -c "psql -qAtc 'select 1'" >/dev/null 2>&1; do sleep 1; done

su postgres -c "psql -qAt" <<SQL
DO \$\$ BEGIN
  IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = '$DB_USER') THEN
    CREATE ROLE $DB_USER LOGIN CREATEDB PASSWORD '$DB_PASSWORD';
  END IF;
END \$\$;
SQL
for db in syviro syviro_test; do
    su postgres -c "psql -qAtc \"select 1 from pg_database where datname = '$db'\"" | grep -q 1 \
        || su postgres -c "createdb -O $DB_USER $db"
done
