#!/usr/bin/env bash
# Starts the Cloud Broker Agent on http://127.0.0.1:7572 with the BrokerHub stand-in (hub API,
# its token endpoint and the vendor endpoints the stand-in plug-ins read) on 127.0.0.1:5200, unless
# one already answers there. `--secure` starts the hub with UseSecurity on (the agent then asks the
# hub's connect/token for a token).
set -euo pipefail
cd "$(dirname "$0")/.."
for p in stubs/BrokerHub 021_BravaTiaCloudBrokerAgentWebApi; do
  dotnet build "$p" -c Debug -v q -nologo -clp:ErrorsOnly
done
if ! curl -sf -o /dev/null http://127.0.0.1:5200/api/v1/config/security-url; then
  secure=false; [ "${1:-}" = "--secure" ] && secure=true
  (cd stubs/BrokerHub/bin/Debug/net10.0 && nohup dotnet BrokerHub.dll --urls http://127.0.0.1:5200 --UseSecurity $secure >/tmp/brokerhub.log 2>&1 &)
fi
for i in $(seq 1 30); do curl -sf -o /dev/null http://127.0.0.1:5200/api/v1/config/security-url && break; sleep 1; done
# The agent reads appsettings.json, connectorsettings.json and countries.json from its working
# directory and keeps its LiteDB files (DB/) next to its binaries.
cd 021_BravaTiaCloudBrokerAgentWebApi && exec dotnet bin/Debug/net10.0/BravaTia.CloudBrokerAgent.WebApi.dll
