#!/usr/bin/env bash
# Builds and starts the site (scripts/start.sh), runs the tests against it, and stops it again.
set -uo pipefail
top=$(cd "$(dirname "$0")/.." && pwd)
"$top/scripts/start.sh" || { "$top/scripts/stop.sh"; exit 1; }
dotnet test "$top/tests/RenneLin.Tests/RenneLin.Tests.csproj" --logger "console;verbosity=normal" "$@" 2>&1 | tee "$top/var/log/test.log"
rc=${PIPESTATUS[0]}
passed=$(sed -n 's/^ *Passed: *\([0-9]*\)$/\1/p' "$top/var/log/test.log" | tail -n 1)
failed=$(sed -n 's/^ *Failed: *\([0-9]*\)$/\1/p' "$top/var/log/test.log" | tail -n 1)
echo "${passed:-0} passed, ${failed:-0} failed"
"$top/scripts/stop.sh"
exit $rc
