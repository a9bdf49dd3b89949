#!/usr/bin/env bash
# Builds every part (Back.sln); with "test", also runs the xunit tests under Mono and prints
# a last line "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# Native stand-in for the licence library Xdbmgr (002_Activation copies it beside its users).
mkdir -p stubs/Xdbmgr/bin
${CC:-cc} -shared -fPIC -O2 -o stubs/Xdbmgr/bin/libXdbmgr.so stubs/Xdbmgr/Xdbmgr.c
dotnet build Back.sln -c Release -nologo -v q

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
