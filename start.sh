#!/usr/bin/env bash
# Builds, starts the server stand-in (stubs/Server) in the background on a free loopback port, runs the
# device stand-in (stubs/Android) against it, and stops the server on exit.
# Arguments go to the device: [--data DIR] [--audio FILE.wav] [--notification JSON]
set -euo pipefail
cd "$(dirname "$0")"

dotnet build stubs/Server/Server.csproj -v quiet -nologo
dotnet build stubs/Android/Android.csproj -v quiet -nologo

log="$(mktemp -t welvadex-server.XXXXXX.log)"
dotnet stubs/Server/bin/Debug/net10.0/WelvaDex.Stubs.Server.dll --urls http://127.0.0.1:0 >"$log" 2>&1 &
server=$!
trap 'kill "$server" 2>/dev/null || true' EXIT

url=""
for _ in $(seq 1 100); do
  url="$(sed -n 's/^Listening on \(http:[^ ]*\).*/\1/p' "$log" | head -n 1)"
  [ -n "$url" ] && break
  kill -0 "$server" 2>/dev/null || { cat "$log" >&2; exit 1; }
  sleep 0.2
done
[ -n "$url" ] || { echo "the server did not start, see $log" >&2; exit 1; }
echo "[start] server on $url, its log (confirmation links) in $log"

dotnet stubs/Android/bin/Debug/net10.0/WelvaDex.Stubs.Android.dll --server "$url" "$@"
