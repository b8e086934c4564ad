#!/usr/bin/env bash
# Builds every project (stubs, trex library, recorder, tests) and runs the xunit tests under a virtual display.
set -uo pipefail
cd "$(dirname "$0")"
dotnet build TReX.slnx -nologo -v q || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd tests/bin/Debug/net48
log=$(mktemp /tmp/trex-tests.XXXXXX.log)
# A hung run is stopped (non-zero exit) instead of blocking the caller.
xvfb-run -a timeout -k 10 900 mono "$runner" tests.dll -parallel none -noshadow "$@" | tee "$log"
status=${PIPESTATUS[0]}
summary=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" "$log" | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
rm -f "$log"
if [ -n "$summary" ]; then
	echo "$((total - failed - skipped)) passed, $failed failed, $skipped skipped"
else
	echo "no test summary: the run was stopped or crashed"
	[ "$status" -ne 0 ] || status=1
fi
exit $status
