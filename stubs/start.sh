#!/usr/bin/env bash
# Starts the replacement server (stubs/Server) and the stand-in phone (stubs/Device) with the app on it.
# The phone's input is read from standard input (see README); its settings are passed on (--storage ...).
set -euo pipefail
top=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$top/caltarix.sln" -nologo -v q >&2
port=${CALTARIX_PORT:-5080}
export CALTARIX_GOOGLEAPIS=${CALTARIX_GOOGLEAPIS:-http://127.0.0.1:$port}
export CALTARIX_FANART=${CALTARIX_FANART:-http://127.0.0.1:$port}
dotnet "$top/stubs/Server/bin/Debug/net10.0/caltarix.Server.dll" --urls "http://127.0.0.1:$port" >/dev/null 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 100); do curl -s -o /dev/null "http://127.0.0.1:$port/" && break; sleep 0.2; done
dotnet "$top/stubs/Device/bin/Debug/net10.0/caltarix.Device.dll" "$@"
