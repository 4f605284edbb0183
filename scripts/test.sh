#!/usr/bin/env bash
# Installs, builds and starts everything on a fresh transport_db (start.sh), runs the tests under
# Mono and stops what it started.
set -uo pipefail
cd "$(dirname "$0")/.."
trap 'bash scripts/stop.sh' EXIT
FRESH_DB=1 bash scripts/start.sh || exit 1
mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
    tests/TransportTests/bin/Debug/net48/TransportTests.dll -noshadow | tee /tmp/transport-tests.log
status=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' /tmp/transport-tests.log |
    awk '{ printf "%d passed, %d failed, %d skipped\n", $1 - $2 - $3 - $4, $2 + $3, $4 }'
exit $status
