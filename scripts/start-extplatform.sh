#!/usr/bin/env bash
# Starts the External Platform Service on http://127.0.0.1:5500 with its stand-ins: the BravaTia
# server (XML API, licence check, identity token endpoint) on 127.0.0.1:5100 unless one already
# answers there, ServiceNow on 127.0.0.1:80, and the Kettle ETL script (stubs/KettleEtl) with
# KETTLE_HOME in /tmp/bravatia-kettle.
# The service runs from its binaries' folder, where it reads and writes back appsettings.json.
# Ctrl+C stops the service and the stand-ins.
set -euo pipefail
cd "$(dirname "$0")/.."
root=$PWD
export KETTLE_HOME="${KETTLE_HOME:-/tmp/bravatia-kettle}"
mkdir -p "$KETTLE_HOME/.kettle" "$KETTLE_HOME/logs"
[ -f "$KETTLE_HOME/.kettle/kettle.properties" ] || cp stubs/KettleEtl/kettle.properties "$KETTLE_HOME/.kettle/"

dotnet build stubs/BravaTiaServer/BravaTiaServer.csproj -v q -o /tmp/bravatia-stubs/BravaTiaServer
dotnet build stubs/ServiceNow/ServiceNow.csproj -v q -o /tmp/bravatia-stubs/ServiceNow
dotnet build 035_BravaTiaExtPlatformService/BravaTia.ExtPlatformService.csproj -v q

server=
if ! curl -sf -o /dev/null http://127.0.0.1:5100/.well-known/openid-configuration; then
  dotnet /tmp/bravatia-stubs/BravaTiaServer/BravaTiaServer.dll --urls http://127.0.0.1:5100 & server=$!
fi
dotnet /tmp/bravatia-stubs/ServiceNow/ServiceNow.dll --urls http://127.0.0.1:80 & servicenow=$!
trap 'kill $server $servicenow 2>/dev/null' EXIT

cd 035_BravaTiaExtPlatformService/bin/Debug/net10.0
dotnet BravaTia.ExtPlatformService.dll \
  --Config:KettlePropertiesFile="$KETTLE_HOME/.kettle/kettle.properties" \
  --Config:EtlCommandFilePath="$root/stubs/KettleEtl/run-etl.sh" \
  --Config:EtlLogFilePath="$KETTLE_HOME/logs"
