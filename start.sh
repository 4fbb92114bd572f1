#!/usr/bin/env bash
# Starts the app here: the stub server (unless one is running on PORT, 3100 by default), with its
# console lines shown, then the stand-in for the Android host.
set -euo pipefail
cd "$(dirname "$0")"
export PORT=${PORT:-3100}
export SOLMELOR_SERVER=${SOLMELOR_SERVER:-http://127.0.0.1:$PORT}
if ! (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null; then
  (cd stubs/server && { [ -d node_modules ] || npm ci --no-audit --no-fund; })
  node stubs/server/server.js &
  SERVER=$!
  trap 'kill $SERVER' EXIT
  for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && break; sleep 0.2; done
fi
dotnet run --project stubs/Host -- "$SOLMELOR_SERVER"
