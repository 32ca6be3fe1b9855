#!/usr/bin/env bash
# The test command: builds every part into build/program and runs the tests under Xvfb with the
# phone's environment (shared/HOST.md). Ends with one line "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
root=$(pwd)
export DOTNET_CLI_HOME="${DOTNET_CLI_HOME:-$HOME}" NUGET_PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
export DOTNET_NOLOGO=1 DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_SKIP_FIRST_TIME_EXPERIENCE=1
log=$(mktemp)
if ! dotnet build TouchThemes.slnx 2>&1 | tee "$log" | grep -E "error|->"; then :; fi
if grep -q "Build FAILED" "$log"; then
    echo "0 passed, 1 failed"
    exit 1
fi
export MONO_IOMAP=all LANG=en_GB.UTF-8 HOME="/My Documents"
export MONO_PATH="$root/build/program" LD_LIBRARY_PATH="$root/build/program"
bash stubs/phone-setup.sh
xvfb-run -a -s "-screen 0 480x640x24" dotnet test TouchThemes.slnx --no-build "$@" 2>&1 | tee "$log"
passed=$(grep -oE "Passed: +[0-9]+" "$log" | awk '{s+=$2} END {print s+0}')
failed=$(grep -oE "Failed: +[0-9]+" "$log" | awk '{s+=$2} END {print s+0}')
if [ "$passed" -eq 0 ] && [ "$failed" -eq 0 ]; then failed=1; fi
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
