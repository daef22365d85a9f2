#!/usr/bin/env bash
# Starts the stub server on this machine, then the app on the phone stand-in with the settings
# that point it at the server; commands are read from standard input (see the README).
set -e
cd "$(dirname "$0")/.."
out=$(dotnet build MimeTor.sln -nologo -v q 2>&1) || { echo "$out" >&2; exit 1; }
port=${MIMETOR_SERVER_PORT:-5080}
MIMETOR_SERVER_PORT=$port dotnet stubs/Server/bin/Debug/net10.0/MimeTor.Stubs.Server.dll >/dev/null &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 100); do
    (echo >/dev/tcp/127.0.0.1/$port) 2>/dev/null && break
    sleep 0.1
done
export MIMETOR_API_URL=http://127.0.0.1:$port
export MIMETOR_STORAGE_URL=http://127.0.0.1:$port
export MIMETOR_SSO_AUTHORITY=http://127.0.0.1:$port/sso
dotnet example/bin/Debug/net10.0/MimeTor.Example.dll
