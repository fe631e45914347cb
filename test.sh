#!/usr/bin/env bash
# Builds every project of the solution and runs all tests under Mono (Xvfb gives Windows Forms a display).
set -eo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Brinotia.slnx -nologo -v q
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 &
  export DISPLAY=:99
  sleep 1
fi
summary=$(mktemp)
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd tests/bin/Debug
# The runner runs from the tests' folder, with the tests in its own AppDomain (-noappdomain): Mono can crash
# unloading a test AppDomain that Windows Forms used, and the programs find their files beside them.
cp -u "$(dirname "$runner")"/xunit.console.exe* "$(dirname "$runner")"/xunit.runner.*.dll .
runner=./xunit.console.exe
set +e
mono "$runner" Tests.dll -noshadow -noappdomain -parallel none "$@" | tee "$summary"
rc=${PIPESTATUS[0]}
set -e
line=$(grep -aE "Total: [0-9]+" "$summary" | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$line")
bad=$(( $(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$line") + $(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$line") ))
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$line")
echo "$(( total - bad - skipped )) passed, $bad failed, $skipped skipped"
exit $rc
