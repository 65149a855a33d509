#!/usr/bin/env bash
# Starts or stops the device stand-ins around the program:
#   [DEVICES="plates motionvr motionvrplus"] devices.sh start <load profile> <program folder>
#   devices.sh stop
# DEVICES names the serial devices plugged in (all three by default): plates (left and right),
# motionvr (MotionVR, port COM8), motionvrplus (MotionVR+, port COM9).
# start: builds the LD_PRELOAD shim (ptyshim.so) and the stand-ins, makes a pseudo-terminal pair
# (socat) per serial device, whose program end is a /dev/ttyUSB... link (Mono lists those as serial
# ports), starts the plates from the load profile, the MotionVR sink on the COM8 port, and a
# stand-in for ForceSeatPM, the MotionSystem seat's control program, whose process the program only
# looks for by name (a copy of sleep named ForceSeatPM: Mono names a process after its executable).
# The program opens MotionVR's port by the literal name \\.\COM8 in its working folder: that name
# is made a link to the COM8 port there. The COM9 port is for MotionVR+, whose
# SCN6 server stand-in the program launches itself (built into <program folder>/Data/...).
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
  rm -f "$run"/plate? "$run"/COM?
  gcc -shared -fPIC -O2 -o "$run/ptyshim.so" "$here/ptyshim.c" -ldl
  dotnet build "$here/Devices.csproj" -nologo -v q >&2
  : > "$run/pids"
  ports=""
  for device in ${DEVICES:-plates motionvr motionvrplus}; do
    case $device in
      plates) ports="$ports plateL plateR" ;;
      motionvr) ports="$ports COM8" ;;
      motionvrplus) ports="$ports COM9" ;;
    esac
  done
  for port in $ports; do
    socat pty,raw,echo=0,link=/dev/ttyUSB_$port pty,raw,echo=0,link="$run/$port" &
    echo $! >> "$run/pids"
  done
  for port in $ports; do
    for _ in $(seq 50); do [ -e "$run/$port" ] && [ -e /dev/ttyUSB_$port ] && break; sleep 0.1; done
  done
  ln -sfn /dev/ttyUSB_COM8 "$program/\\\\.\\COM8"
  if [ -e "$run/plateL" ]; then
    mono "$here/bin/Debug/net48/Devices.exe" plates "$profile" "$run/plateL" "$run/plateR" &
    echo $! >> "$run/pids"
  fi
  if [ -e "$run/COM8" ]; then
    mono "$here/bin/Debug/net48/Devices.exe" motionvr "$run/COM8" &
    echo $! >> "$run/pids"
  fi
  cp "$(command -v sleep)" "$run/ForceSeatPM"
  "$run/ForceSeatPM" infinity &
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
