#!/usr/bin/env bash
# Builds every part (Back.sln); with "test", also runs the xunit tests under Mono and prints
# a last line "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Back.sln -c Release -nologo -v q
dotnet build stubs/SqlServer/SqlServer.csproj -c Release -nologo -v q

if [ "${1:-}" = test ]; then
  # The SQL Server stand-in (stubs/SqlServer) serves the tests; it is stopped when this script exits.
  sqldata=$(mktemp -d)
  dotnet stubs/SqlServer/bin/Release/SqlServerStandIn.dll "$sqldata" >"$sqldata/server.log" 2>&1 &
  sqlpid=$!
  trap 'kill $sqlpid 2>/dev/null; wait $sqlpid 2>/dev/null; rm -rf "$sqldata"' EXIT
  for _ in $(seq 100); do grep -q ready "$sqldata/server.log" && break; sleep 0.2; done
  grep -q ready "$sqldata/server.log" || { cat "$sqldata/server.log"; exit 1; }
  runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
  set +e
  mono "$runner" tests/bin/Release/Tests.dll -noshadow -xml tests/bin/results.xml
  rc=$?
  set -e
  python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse('tests/bin/results.xml').getroot().find('assembly')
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed")
PY
  exit $rc
fi
