#!/usr/bin/env bash
# The README's test command: installs and starts the services the tests need,
# restores and builds the whole solution, then runs every test project.
set -euo pipefail
cd "$(dirname "$0")/.."
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1 DOTNET_SKIP_FIRST_TIME_EXPERIENCE=1

# Each file in scripts/services.d installs (apt-get, when missing) and starts one service.
for f in scripts/services.d/*.sh; do
  [ -e "$f" ] || continue
  echo "== service: $f"
  bash "$f"
done

dotnet restore BravaTia.sln
dotnet build BravaTia.sln --no-restore -c Debug -v minimal -clp:ErrorsOnly
# One test project at a time: several start the same stand-ins on their fixed ports.
status=0
for p in $(dotnet sln BravaTia.sln list | grep -E '^tests/.*\.csproj$'); do
  dotnet test "$p" --no-build -c Debug -v minimal || status=1
done
exit $status
