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
dotnet build stubs/SqlServer/SqlServer.csproj -c Release -nologo -v q
# The label engine stand-in, next to the test assembly where DllImport("labels") finds it.
gcc -shared -fPIC -O2 -o tests/bin/Release/liblabels.so stubs/Labels/labels.c -ldl
# The legacy customer-file reader stand-in (005), next to the tests for DllImport("MRCustomerFiles.dll").
gcc -shared -fPIC -O2 -o tests/bin/Release/libMRCustomerFiles.so stubs/MRCustomerFiles/MRCustomerFiles.c
# Instrument stand-ins used by the 008 tests: native libraries beside the tests, and the
# instrument service (the tests start it).
bash stubs/Instruments/build.sh "$PWD/tests/bin/Release"
dotnet build stubs/InstrumentService/InstrumentService.csproj -c Release -nologo -v q

if [ "${1:-}" = test ]; then
  # The SQL Server stand-in (stubs/SqlServer) serves the tests; it is stopped when this script exits.
  # Its SQL Browser port (UDP 1434) is one per machine, so test runs on one machine take turns.
  exec 9>/tmp/backend-sqlserver-standin.lock
  command -v flock >/dev/null && flock 9
  sqldata=$(mktemp -d)
  dotnet stubs/SqlServer/bin/Release/SqlServerStandIn.dll "$sqldata" >"$sqldata/server.log" 2>&1 &
  sqlpid=$!
  trap 'kill $sqlpid 2>/dev/null || true; wait $sqlpid 2>/dev/null || true; rm -rf "$sqldata"' EXIT
  for _ in $(seq 100); do grep -q 'stand-in ready' "$sqldata/server.log" && break; sleep 0.2; done
  grep -q 'stand-in ready' "$sqldata/server.log" || { cat "$sqldata/server.log"; exit 1; }
  runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
  # The printing tests need a printer: CUPS with a PDF printer, started here if it is not running.
  cupspid=
  if command -v cupsd >/dev/null && [ "$(lpstat -r 2>&1)" != "scheduler is running" ]; then
    cupsd -f & cupspid=$!
    for _ in $(seq 50); do [ "$(lpstat -r 2>&1)" = "scheduler is running" ] && break; sleep 0.1; done
  fi
  lpstat -v PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null || true
  set +e
  # -noappdomain: unloading the tests' app domain at exit once left Mono's runner hung.
  xvfb-run -a mono "$runner" tests/bin/Release/Tests.dll -noshadow -noappdomain -xml tests/bin/results.xml
  rc=$?
  [ -n "$cupspid" ] && kill "$cupspid"
  set -e
  python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse('tests/bin/results.xml').getroot().find('assembly')
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed")
PY
  exit $rc
fi
