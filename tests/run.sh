#!/usr/bin/env bash
# Builds everything (the library, its example, PeriodicTimer, the stand-ins) and runs all tests
# under Mono, in Xvfb when there is no display. Ends with the line "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build CommonBase/example/Example.csproj -nologo -v q
dotnet build tests/Tests.csproj -nologo -v q
out=tests/bin/Debug/net48
export MONO_IOMAP=all MONO_EVENTLOG_TYPE="local:$PWD/$out/eventlog"
log=$(mktemp)
cd "$out"
rm -f ptimer_config.ini alarm_setting.xml
display() { if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a -s "-screen 0 1024x768x24" "$@"; fi; }
rc=0
display mono xunit.console.exe Tests.dll -noshadow -parallel none 2>&1 | tee "$log" || rc=$?
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$log" | tail -n 1 |
	{ read -r total errors failed skipped || { total=0; errors=1; failed=0; skipped=0; }
	  echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"; }
rm -f "$log"
exit $rc
