#!/usr/bin/env bash
# Starts the application: builds the player, starts the device stand-ins with a load profile for
# the force plates (default: one person standing still), runs the player under Mono from its own
# folder, and stops the stand-ins when it ends. The person's commands come on standard input (see
# the README). Needs root for the /dev/ttyUSB... links of the simulated serial ports.
#   player/start.sh [load profile]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
devices=$(cd "$here/../stubs/devices" && pwd)
profile=${1:-$devices/profiles/standing.txt}
dotnet build "$here/Player.csproj" -nologo -v q >&2
program=$here/bin/Debug/net48
export DEVICES_RUN=${DEVICES_RUN:-/tmp/platform-devices}
trap '"$devices/devices.sh" stop' EXIT
"$devices/devices.sh" start "$profile" "$program"
cd "$program"
PATH="$devices:$PATH" MONO_IOMAP=all LD_PRELOAD="$DEVICES_RUN/ptyshim.so" mono Player.exe
