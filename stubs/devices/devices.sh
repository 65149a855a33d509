#!/usr/bin/env bash
# Starts or stops the device stand-ins around the program:
#   devices.sh start <load profile> <program folder>
#   devices.sh stop
# start: builds the LD_PRELOAD shim (ptyshim.so) and the stand-ins, makes a pseudo-terminal pair
# (socat) per serial device, whose program end is a /dev/ttyUSB... link (Mono lists those as serial
# ports), starts the plates (left, right) from the load profile, the MotionVR sink on the COM8
# port, and ForceSeatPM. The program opens MotionVR's port by the literal name \\.\COM8 in its
# working folder: that name is made a link to the COM8 port there. The COM9 port is for MotionVR+,
# whose SCN6 server stand-in the program launches itself (built into <program folder>/Data/...).
# The shim is left at $DEVICES_RUN/ptyshim.so (default /tmp/platform-devices); the stand-ins' logs
# go to standard output.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
run=${DEVICES_RUN:-/tmp/platform-devices}

stop() {
  if [ -f "$run/pids" ]; then kill $(cat "$run/pids") 2>/dev/null || true; rm -f "$run/pids"; fi
  pkill -f SCN6_server.exe 2>/dev/null || true
  rm -f /dev/ttyUSB_plateL /dev/ttyUSB_plateR /dev/ttyUSB_COM8 /dev/ttyUSB_COM9
}

case "${1:-}" in
start)
  profile=$(cd "$(dirname "$2")" && pwd)/$(basename "$2")
  program=$3
  stop
  mkdir -p "$run"
  gcc -shared -fPIC -O2 -o "$run/ptyshim.so" "$here/ptyshim.c" -ldl
  dotnet build "$here/Devices.csproj" -nologo -v q >&2
  : > "$run/pids"
  for device in plateL plateR COM8 COM9; do
    socat pty,raw,echo=0,link=/dev/ttyUSB_$device pty,raw,echo=0,link="$run/$device" &
    echo $! >> "$run/pids"
  done
  for device in plateL plateR COM8 COM9; do
    for _ in $(seq 50); do [ -e "$run/$device" ] && [ -e /dev/ttyUSB_$device ] && break; sleep 0.1; done
  done
  ln -sfn /dev/ttyUSB_COM8 "$program/\\\\.\\COM8"
  mono "$here/bin/Debug/net48/Devices.exe" plates "$profile" "$run/plateL" "$run/plateR" &
  echo $! >> "$run/pids"
  mono "$here/bin/Debug/net48/Devices.exe" motionvr "$run/COM8" &
  echo $! >> "$run/pids"
  "$here/ForceSeatPM" &
  echo $! >> "$run/pids"
  ;;
stop)
  stop
  ;;
*)
  echo "usage: devices.sh start <load profile> <program folder> | stop" >&2
  exit 2
  ;;
esac
