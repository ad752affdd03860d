#!/usr/bin/env bash
# Starts the program with the FID sampler stand-in (stubs/fidsim) on a socat pseudo-terminal
# pair: the program's COMFID.config names /tmp/gcfid-program, the stand-in answers on
# /tmp/gcfid-device. Build first (README). Usage: bash start.sh [speed], where a speed above 1
# runs the stand-in's signal that many times faster than real time.
set -u
cd "$(dirname "$0")"
top=$(pwd)
rm -f /tmp/gcfid-program /tmp/gcfid-device
socat pty,raw,echo=0,link=/tmp/gcfid-program pty,raw,echo=0,link=/tmp/gcfid-device &
socat_pid=$!
for i in $(seq 50); do [ -e /tmp/gcfid-device ] && break; sleep 0.1; done
stubs/fidsim /tmp/gcfid-device "${1:-1}" &
fid_pid=$!
trap 'kill $fid_pid $socat_pid 2>/dev/null' EXIT
cd TelveZa/bin/Debug/net48 && MONO_IOMAP=all LD_PRELOAD="$top/stubs/libptyioctl.so" mono TelveZa.exe
