#!/usr/bin/env bash
# Builds the native instrument stand-ins (see the top of each .c file) into the folder given,
# which is the folder of InstrumentDrivers.dll, where XDS4Driver and Mono's DllImport find them.
set -euo pipefail
cd "$(dirname "$0")"
out=$1
mkdir -p "$out"
xds4() { gcc -shared -fPIC -O2 -o "$out/lib$1.so" -DLIBRARY="\"$1\"" -DMODEL="\"$2\"" -DCALSTEPS="\"$3\"" -DDIALECT="$4" xds4.c -lm; }
xds4 Ci4100 Ci4100 "White;Black" 0
xds4 Ci4200 Ci4200 "White;Black" 0
xds4 Ci61 Ci61 "White;Black" 0
xds4 Ci62 Ci62 "White;Black" 0
xds4 Ci64 Ci64 "White;Black" 0
xds4 552 MR552 "White" 2
xds4 vs205 VS205 "White" 1
gcc -shared -fPIC -O2 -o "$out/libusbconnect.so" usbconnect.c
gcc -shared -fPIC -O2 -o "$out/libEyeOne.so" eyeone.c
