#!/bin/bash
# The README start command. Builds the program and the stand-ins, makes the USB quad-serial
# adapter's four ports as pseudo-terminal pairs (socat) with a flight-controller stand-in on the
# far end of each, lists them for the WMI stand-in, sets what the stand-ins read, and starts the
# program under Mono (under Xvfb with the openbox window manager when there is no DISPLAY). Everything it makes lives in .run/.
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
RUN=$ROOT/.run
OUT=$ROOT/src/bin/Debug/net48
dotnet build -nologo -v q "$ROOT/src/GroundStation.csproj"
dotnet build -nologo -v q "$ROOT/stubs/sitl/sitl.csproj"
mkdir -p "$RUN/dev" "$RUN/home"
ln -sfn "$ROOT/stubs/sitl" "$RUN/home/ardupilot"   # the default gswslpath, ~/ardupilot, in the shell's home

pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
: > "$RUN/ports.tsv"
n=3
for ch in A B C D; do
  socat pty,raw,echo=0,link="$RUN/dev/ttyCH344$ch" pty,raw,echo=0,link="$RUN/dev/fc$ch" &
  pids+=($!)
  for _ in $(seq 50); do [ -e "$RUN/dev/fc$ch" ] && break; sleep 0.1; done
  mono "$ROOT/stubs/sitl/bin/Debug/net48/sitl.exe" "$RUN/dev/fc$ch" > "$RUN/fc$ch.log" 2>&1 &
  pids+=($!)
  printf 'USB-Enhanced-SERIAL-%s CH344 (COM%d)\tUSB\\VID_1A86&PID_55D5&MI_0%d\\7&2F3A&0&000%d\twch.cn\t%s\n' \
    "$ch" "$n" "$((n-3))" "$((n-3))" "$RUN/dev/ttyCH344$ch" >> "$RUN/ports.tsv"
  n=$((n+1))
done

export MONO_IOMAP=all
export PATH="$ROOT/stubs/bin:$PATH"
export WSL_HOME="$RUN/home"
export FENMETEC_WMI_PORTS="$RUN/ports.tsv"
export MONO_REGISTRY_PATH="$RUN/registry"   # the WMI stand-in writes each port's PortName here
export FENMETEC_JOYSTICK="BETAFPV LR3PRO Joystick"
export FENMETEC_JOYSTICK_STATE="$RUN/joystick.txt"
export LD_PRELOAD="$OUT/libptyshim.so"
cd "$OUT"
if [ -z "$DISPLAY" ]; then
  # A window manager gives the window focus, which Mono needs to raise Activated (title, changelog).
  xvfb-run -a -s "-screen 0 1400x900x24" sh -c '(openbox >/dev/null 2>&1 &); exec mono GroundStation.exe "$@"' sh "$@"
else
  mono GroundStation.exe "$@"
fi
