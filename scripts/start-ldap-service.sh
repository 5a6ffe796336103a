#!/usr/bin/env bash
# Starts the LDAP Service on http://127.0.0.1:8080 with what it needs: MariaDB on 127.0.0.1:3306
# (scripts/services.d/mariadb.sh, user bravatia/bravatia, database ldap_service) and the BravaTia
# server stand-in on 127.0.0.1:5100 (unless one already answers there). The Service runs from its
# binaries' folder, where it reads BravaTia.Ldap.Service.config, appsettings.json and NLog.config and
# writes kestrel.config on first start; its own DB upgrade job (PATCH api/system/upgrade) then creates
# or upgrades the schema. Ctrl+C stops the Service and the stand-in.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/services.d/mariadb.sh
mariadb -ubravatia -pbravatia -h127.0.0.1 -e "CREATE DATABASE IF NOT EXISTS ldap_service"

dotnet build stubs/BravaTiaServer/BravaTiaServer.csproj -v q -o /tmp/bravatia-stubs/BravaTiaServer
dotnet build 037_BravaTia/BravaTia.Ldap.Service.csproj -v q

pids=""
trap 'kill $pids 2>/dev/null' EXIT
if ! curl -s -o /dev/null http://127.0.0.1:5100/.well-known/openid-configuration; then
  dotnet /tmp/bravatia-stubs/BravaTiaServer/BravaTiaServer.dll --urls http://127.0.0.1:5100 & pids="$!"
fi

cd 037_BravaTia/bin/BravaTia.Ldap.Service/Debug/net10.0
dotnet BravaTia.Ldap.Service.dll & pids="$pids $!"
until curl -s -o /dev/null http://127.0.0.1:8080/api/check; do sleep 1; done
curl -sf -X PATCH -H 'Content-Type: application/json' \
  -d '{"DbType":"MySql","DbServer":"127.0.0.1","DbPort":3306,"DbName":"ldap_service","DbUser":"bravatia","DbPassword":"bravatia","AllowMySqlNoneSsl":true}' \
  http://127.0.0.1:8080/api/system/upgrade && echo "LDAP Service ready on http://127.0.0.1:8080 (database ldap_service)"
wait
