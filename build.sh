#!/usr/bin/env bash
# Builds every part (Back.sln); with "test", also runs the xunit tests under Mono and prints
# a last line "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Back.sln -c Release -nologo -v q
# Instrument stand-ins used by the 008 tests: native libraries beside the tests, and the
# instrument service (the tests start it).
bash stubs/Instruments/build.sh "$PWD/tests/bin/Release"
dotnet build stubs/InstrumentService/InstrumentService.csproj -c Release -nologo -v q

if [ "${1:-}" = test ]; then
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
