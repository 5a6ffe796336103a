#!/usr/bin/env bash
# Starts the LDAP Agent (its page on http://127.0.0.1:8090) with what it scans and talks to: slapd and
# sshd (scripts/services.d: the LDAP test directory and the NIS test accounts) and the LDAP Service on
# http://127.0.0.1:8080 (scripts/start-ldap-service.sh, unless a Service already answers there). The
# agent runs from its binaries' folder, where it reads appsettings.json, NLog.config and its agent
# config ldapAgentConfig.json, which it writes back as it registers and follows its status.
# Ctrl+C stops what this started.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/services.d/slapd.sh
bash scripts/services.d/sshd.sh

pids=""
trap 'kill $pids 2>/dev/null' EXIT
if ! curl -s -o /dev/null http://127.0.0.1:8080/api/check; then
  bash scripts/start-ldap-service.sh & pids="$!"
  until curl -s -o /dev/null http://127.0.0.1:8080/api/check; do sleep 1; done
fi

dotnet build 043_BravaTiaLdapAgent/BravaTia.Ldap.Agent.csproj -v q
cd 043_BravaTiaLdapAgent/bin/Debug/net10.0
dotnet BravaTia.Ldap.Agent.dll & pids="$pids $!"
wait
