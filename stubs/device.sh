#!/usr/bin/env bash
# Runs a command beside the stand-in for the CAN bootloader device (device.c), which these machines
# lack: builds the stand-in and ptyioctl.c with gcc, starts the stand-in on a pseudo-terminal linked as
# $DEVICE_PORT (default /dev/ttyACM0), runs the command with ptyioctl.so preloaded, then stops the
# stand-in. The stand-in's lines go to the terminal and to $DEVICE_LOG, and its process is $DEVICE_PID,
# which the tests read.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
work=$(mktemp -d)
export DEVICE_PORT=${DEVICE_PORT:-/dev/ttyACM0} DEVICE_LOG=$work/device.log
gcc -O2 -o "$work/device" "$here/device.c" -lutil
gcc -shared -fPIC -o "$work/ptyioctl.so" "$here/ptyioctl.c" -ldl
if [ -L "$DEVICE_PORT" ]; then rm "$DEVICE_PORT"; fi
"$work/device" "$DEVICE_PORT" > >(tee "$DEVICE_LOG") &
device=$!
export DEVICE_PID=$device
trap 'kill $device; if [ -L "$DEVICE_PORT" ]; then rm "$DEVICE_PORT"; fi; rm -rf "$work"' EXIT
until [ -L "$DEVICE_PORT" ]; do kill -0 $device; sleep 0.1; done
LD_PRELOAD=$work/ptyioctl.so "$@"
