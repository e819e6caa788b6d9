#!/usr/bin/env bash
# Builds the app and runs every test: the xunit and bUnit tests, then the browser tests against the
# app started on 127.0.0.1:5080.
set -euo pipefail
cd "$(dirname "$0")/.."
npm ci
dotnet build src
dotnet test tests/UnitTests
setsid dotnet run --no-build --project src --urls http://127.0.0.1:5080 > /tmp/powershell-blazor-app.log 2>&1 &
app=$!
trap 'kill -- -$app' EXIT
timeout 120 bash -c 'until curl -sf http://127.0.0.1:5080/ > /dev/null; do sleep 1; done'
APP_URL=http://127.0.0.1:5080/ node --test --test-concurrency=1 tests/e2e/
