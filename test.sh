#!/usr/bin/env bash
# Builds everything and runs all tests, against a stub server of their own on port 3199.
set -euo pipefail
cd "$(dirname "$0")"
(cd stubs/server && { [ -d node_modules ] || npm ci --no-audit --no-fund; })
export PORT=3199 SOLMELOR_SERVER=http://127.0.0.1:3199
export SOLMELOR_PREFERENCES="$PWD/.test-preferences.json"
rm -f "$SOLMELOR_PREFERENCES"
node stubs/server/server.js > stubs/server/test-server.log 2>&1 &
SERVER=$!
trap 'kill $SERVER' EXIT
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && break; sleep 0.2; done
dotnet test SolmeLor.slnx
