#!/usr/bin/env bash
# Builds and starts the site (scripts/start.sh), runs the tests against it, and stops it again.
set -uo pipefail
top=$(cd "$(dirname "$0")/.." && pwd)
"$top/scripts/start.sh" || { "$top/scripts/stop.sh"; exit 1; }
dotnet test "$top/tests/RenneLin.Tests/RenneLin.Tests.csproj" --logger "console;verbosity=normal" "$@"
rc=$?
"$top/scripts/stop.sh"
exit $rc
