#!/usr/bin/env bash
# Builds everything and runs all tests; they start a stub server of their own on port 3199.
set -euo pipefail
cd "$(dirname "$0")"
(cd stubs/server && { [ -d node_modules ] || npm ci --no-audit --no-fund; })
export PORT=3199 SOLMELOR_SERVER=http://127.0.0.1:3199
export SOLMELOR_PREFERENCES="$PWD/.test-preferences.json"
rm -f "$SOLMELOR_PREFERENCES"
dotnet test SolmeLor.slnx
