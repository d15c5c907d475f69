#!/usr/bin/env bash
# Builds the solution and the stand-in native engines; `./build.sh test` also runs the tests under Mono.
set -eo pipefail
cd "$(dirname "$0")"
OUT="$PWD/out"
mkdir -p "$OUT"
dotnet build Program.sln -c Release -nologo -v q
if [ -f stubs/native/build.sh ]; then bash stubs/native/build.sh "$OUT/native"; fi
[ "$1" = "test" ] || exit 0
TESTDIR=tests/bin/Release/net48
if [ -d "$OUT/native" ]; then cp "$OUT"/native/* "$TESTDIR"/; fi
RUNNER=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48)/xunit.console.exe
export MONO_IOMAP=all
set +e
xvfb-run -a mono "$RUNNER" "$TESTDIR/Program.Tests.dll" -xml "$OUT/results.xml" -noshadow -parallel none
rc=$?
set -e
python3 - "$OUT/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
p = f = 0
for a in ET.parse(sys.argv[1]).getroot().iter('assembly'):
    p += int(a.get('passed', 0)); f += int(a.get('failed', 0)) + int(a.get('errors', 0))
print(f"{p} passed, {f} failed")
PY
exit $rc
