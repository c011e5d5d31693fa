#!/usr/bin/env bash
# Builds the solution, starts the site (start.sh) and runs the xunit tests against it under Mono.
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
cd "$ROOT"
dotnet build vallaTro.slnx -nologo -v q
./start.sh
set +e
mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net452/xunit.console.exe" tests/bin/vallaTro.Tests.dll -noshadow -parallel none | tee run/tests.log
rc=${PIPESTATUS[0]}
./start.sh stop
sed -n 's/.*Total: \([0-9]*\), Errors: [0-9]*, Failed: \([0-9]*\).*/\1 \2/p' run/tests.log | tail -1 | awk '{print $1-$2 " passed, " $2 " failed"}'
exit $rc
