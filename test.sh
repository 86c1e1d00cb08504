#!/usr/bin/env bash
# Builds the service and its tests, runs them under Mono with the xunit console runner, prints "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")"
dotnet build tests/SolneLia.Tests/SolneLia.Tests.csproj -nologo -v q || exit 1
RUNNER="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
LOG=$(mktemp)
mono "$RUNNER" tests/SolneLia.Tests/bin/Debug/net48/SolneLia.Tests.dll -noshadow "$@" | tee "$LOG"
status=$?
summary=$(grep -E 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$LOG" | tail -1); rm -f "$LOG"
[ -n "$summary" ] || { echo "0 passed, 1 failed"; exit 1; }
read -r total errors failed skipped <<< "$(echo "$summary" | sed -E 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/')"
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$status" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$errors" -eq 0 ]
