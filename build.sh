#!/usr/bin/env bash
# Builds the player, its stand-ins (the native ones with gcc) and the tests.
# ./build.sh        build everything
# ./build.sh test   build, then run all tests under Xvfb
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p build/native
gcc -shared -fPIC -O2 -o build/native/libwinmm.so stubs/winmm/winmm.c -lpthread -ldl
gcc -shared -fPIC -O2 -o build/native/libkernel32.so stubs/kernel32/kernel32.c
dotnet build SolvoRix.sln -nologo -v q
[ "${1:-}" = "test" ] || exit 0

export MONO_IOMAP=all LANG=en_US.UTF-8 LD_LIBRARY_PATH="$PWD/build/native${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
status=0
xvfb-run -a -s "-screen 0 1024x768x24" mono "$runner" tests/SolvoRix.Tests/bin/Debug/net48/SolvoRix.Tests.dll \
    -parallel none -noshadow -xml build/test-results.xml || status=$?
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse("build/test-results.xml").getroot().find("assembly")
print("%s passed, %s failed, %s skipped" % (a.get("passed"), int(a.get("failed")) + int(a.get("errors")), a.get("skipped")))
PY
exit $status
