#!/usr/bin/env bash
# Starts GeosPro Services API on this machine: the sample database, the stand-in servers (PDF/render and WMS)
# and the service itself on http://localhost:9081/ (or the URL given as first argument).
set -euo pipefail
cd "$(dirname "$0")"
command -v mono >/dev/null || { apt-get update -q && apt-get install -y -q mono-complete postgresql postgresql-15-postgis-3; }
bash data/setup-db.sh
dotnet build GeosProServicesApi.csproj -v q -nologo
dotnet build stubs/StubServers/StubServers.csproj -v q -nologo
mono stubs/StubServers/bin/Debug/net48/StubServers.exe "${1:-http://localhost:9081/}" &
trap 'kill $!' EXIT
mono bin/Debug/net48/GeosProServicesApi.exe "$@"
