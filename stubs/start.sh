#!/usr/bin/env bash
# Prepares this machine for the service and its tests, idempotently: installs Mono and PostgreSQL when
# missing, starts the cluster, creates login sa and the databases master, MunimMaster and Company01
# afresh (stubs/SqlServer/tsql.sql, stubs/Host/schema.sql), (re)starts the SQL Server stand-in on
# 127.0.0.1:1433 and the portal stand-in on 127.0.0.1:8089, and points the Mono registry value
# MunimConfiguration at stubs/Host/config.
set -euo pipefail
cd "$(dirname "$0")/.."
root=$(pwd)
sa_password=MunimSql

if ! command -v mono >/dev/null || ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete postgresql
fi

# PostgreSQL: the newest installed version's cluster "main".
version=$(ls /usr/lib/postgresql | sort -V | tail -n 1)
pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main >/dev/null
pg_ctlcluster "$version" main start >/dev/null 2>&1 || pg_ctlcluster "$version" main status >/dev/null
psql_postgres() { runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 "$@"; }
psql_postgres -c "DO \$\$ BEGIN
  IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'sa') THEN CREATE ROLE sa LOGIN SUPERUSER; END IF;
  ALTER ROLE sa PASSWORD '$sa_password'; END \$\$;"
for db in master MunimMaster Company01; do
  psql_postgres -c "SET client_min_messages = warning" -c "DROP DATABASE IF EXISTS \"$db\" WITH (FORCE)" -c "CREATE DATABASE \"$db\" OWNER sa"
  PGPASSWORD=$sa_password psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U sa -d "$db" -f stubs/SqlServer/tsql.sql
done
PGPASSWORD=$sa_password psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U sa -d master -f stubs/Host/schema.sql

# The stand-in servers, each started anew in the background; wait until its port answers.
start_server() {
  local project=$1 port=$2
  pkill -f "net10.0/$project.dll" && sleep 1
  dotnet build "stubs/$project" -v q -nologo >/tmp/cmservice-$project-build.log || { cat /tmp/cmservice-$project-build.log; exit 1; }
  nohup dotnet "stubs/$project/bin/Debug/net10.0/$project.dll" "stubs/$project" >/tmp/cmservice-$project.log 2>&1 &
  for _ in $(seq 60); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && return; sleep 1; done
  echo "stand-in $project did not open port $port" >&2; exit 1
}
start_server SqlServer 1433
start_server Portals 8089

# HKEY_CURRENT_USER\Software\VB and VBA Program Settings\Munim, MunimConfiguration
csharp -e "Microsoft.Win32.Registry.SetValue(@\"HKEY_CURRENT_USER\Software\VB and VBA Program Settings\Munim\", \"MunimConfiguration\", @\"$root/stubs/Host/config\");" >/dev/null
