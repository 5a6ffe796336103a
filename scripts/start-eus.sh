#!/usr/bin/env bash
# Starts End-User Services (EUS) on http://127.0.0.1:5400 with the stand-ins it calls: the BravaTia
# server stand-in (REST API + identity, 127.0.0.1:5100) and the web-push endpoint (127.0.0.1:5600),
# each unless one already answers. `--cloud` starts Redis and runs EUS in cloud mode (its
# cloudLocation, a path on the stand-in that contains ".bravatia.com", and PKCE token validation).
set -euo pipefail
cd "$(dirname "$0")/.."
for p in stubs/BravaTiaServer stubs/WebPushEndpoint 033_BravaTiaEUS; do
  dotnet build "$p" -c Debug -v q -nologo -clp:ErrorsOnly
done
if ! curl -sf -o /dev/null http://127.0.0.1:5100/.well-known/openid-configuration; then
  (cd stubs/BravaTiaServer/bin/Debug/net10.0 && nohup dotnet BravaTiaServer.dll --urls http://127.0.0.1:5100 >/tmp/bravatia-server.log 2>&1 &)
fi
if ! curl -sf -o /dev/null http://127.0.0.1:5600/push/x; then
  (cd stubs/WebPushEndpoint/bin/Debug/net10.0 && nohup dotnet WebPushEndpoint.dll --urls http://127.0.0.1:5600 >/tmp/webpush-endpoint.log 2>&1 &)
fi
# settings.json beside the binaries keeps what the API saved: it is copied only when missing. --cloud sets
# its cloudLocation and usePkceFlow and keeps their on-premises values in settings.onprem, which an
# on-premises start puts back.
settings=033_BravaTiaEUS/bin/Debug/net10.0/settings.json onprem=033_BravaTiaEUS/bin/Debug/net10.0/settings.onprem
[ -f "$settings" ] || cp 033_BravaTiaEUS/settings.json "$settings"
if [ "${1:-}" = "--cloud" ]; then
  bash scripts/services.d/redis.sh
  [ -f "$onprem" ] || grep -o '"cloudLocation": "[^"]*"\|"usePkceFlow": [a-z]*' "$settings" >"$onprem"
  sed -i 's#"cloudLocation": "[^"]*"#"cloudLocation": "http://127.0.0.1:5100/eu.bravatia.com"#; s#"usePkceFlow": [a-z]*#"usePkceFlow": true#' "$settings"
elif [ -f "$onprem" ]; then
  sed -i "s#\"cloudLocation\": \"[^\"]*\"#$(grep cloudLocation "$onprem")#; s#\"usePkceFlow\": [a-z]*#$(grep usePkceFlow "$onprem")#" "$settings"
  rm "$onprem"
fi
for i in $(seq 1 30); do curl -sf -o /dev/null http://127.0.0.1:5100/.well-known/openid-configuration && break; sleep 1; done
# EUS reads settings.json from its binaries' folder and appsettings.json from the working directory.
cd 033_BravaTiaEUS && exec dotnet bin/Debug/net10.0/BravaTia.EUS.dll --console
