#!/usr/bin/env bash
# Builds the whole suite (Solbetec.sln and the Windows API stand-in) into bin/, then runs every
# test project (bin/*.Tests.dll) with the xunit console runner under Mono and Xvfb.
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# One X server (Xvfb) of its own for the whole run, whatever DISPLAY the caller has: the windows
# of the tests open on it. -noreset: a test process connects, disconnects and connects again at
# once; a server that resets when its last client leaves can refuse that second connection.
[ -n "${BUILD_XVFB:-}" ] || BUILD_XVFB=1 exec xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" bash "$0" "$@"
dotnet build Solbetec.sln -nologo -clp:ErrorsOnly || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net481/xunit.console.exe"
passed=0; failed=0
for tests in bin/*.Tests.dll; do
	export MONO_REGISTRY_PATH=$(mktemp -d)
	out=$(mono "$runner" "$tests" -noshadow 2>&1)
	echo "$out"
	summary=$(echo "$out" | grep -E "^ +[A-Za-z.]+ +Total: " | tail -1)
	total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
	bad=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+), Failed: ([0-9]+).*/\1 \2/' | awk '{print $1+$2}')
	if [ -z "$summary" ]; then failed=$((failed+1)); echo "$tests: the runner gave no summary"; continue; fi
	passed=$((passed+total-bad)); failed=$((failed+bad))
done
echo "Tests: $passed passed, $failed failed"
[ "$failed" -eq 0 ]
