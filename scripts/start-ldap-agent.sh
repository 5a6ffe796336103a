#!/usr/bin/env bash
# Starts the LDAP Agent (its page on http://127.0.0.1:8090) with what it scans and talks to: slapd and
# sshd (scripts/services.d: the LDAP test directory and the NIS test accounts) and the LDAP Service on
# http://127.0.0.1:8080 (scripts/start-ldap-service.sh, unless a Service already answers there) and
# the cloud-directories stand-in on https://127.0.0.1:5300 and :443 (stubs/CloudDirectories with its
# directory.json, certificate from scripts/services.d/clouddirs.sh, unless one already answers there),
# at which the three env vars below point the agent's Azure AD and Google connectors (an Okta domain
# is named 127.0.0.1). The agent runs from its binaries' folder, where it reads appsettings.json,
# NLog.config, kestrel.config (its page's port and certificate) and its agent config
# ldapAgentConfig.json, which it writes back as it registers and follows its status.
# Ctrl+C stops what this started.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/services.d/slapd.sh
bash scripts/services.d/sshd.sh
bash scripts/services.d/clouddirs.sh

pids=""
trap 'kill $pids 2>/dev/null' EXIT
if ! curl -s -o /dev/null http://127.0.0.1:8080/api/check; then
  bash scripts/start-ldap-service.sh & pids="$!"
  until curl -s -o /dev/null http://127.0.0.1:8080/api/check; do sleep 1; done
fi

if ! curl -sk -o /dev/null https://127.0.0.1:5300/; then
  dotnet build stubs/CloudDirectories/CloudDirectories.csproj -v q -o /tmp/bravatia-stubs/CloudDirectories
  dotnet /tmp/bravatia-stubs/CloudDirectories/CloudDirectories.dll --directory "$PWD/stubs/CloudDirectories/directory.json" & pids="$pids $!"
  until curl -sk -o /dev/null https://127.0.0.1:5300/; do sleep 1; done
fi
export MSGRAPH_BASE_URL=https://127.0.0.1:5300/v1.0 AZURE_AUTHORITY_HOST=https://127.0.0.1:5300 GOOGLE_ADMIN_DIRECTORY_URL=https://127.0.0.1:5300/

dotnet build 043_BravaTiaLdapAgent/BravaTia.Ldap.Agent.csproj -v q
# The Google connector reads its service account beside its assembly: the stand-in's test account.
cp stubs/CloudDirectories/credentials.json 043_BravaTiaLdapAgent/bin/Debug/net10.0/
cd 043_BravaTiaLdapAgent/bin/Debug/net10.0
dotnet BravaTia.Ldap.Agent.dll & pids="$pids $!"
wait
