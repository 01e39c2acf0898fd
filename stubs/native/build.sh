#!/bin/sh
# Builds the native stand-ins (see user32.c and ptyshim.c) into OUTDIR:
#   libuser32.dll.so - DestroyIcon of user32.dll; place beside the exe
#   libptyshim.so    - LD_PRELOAD shim so Mono's SerialPort opens a pseudo-terminal
set -e
if [ -z "$1" ]; then echo "usage: $0 OUTDIR" >&2; exit 2; fi
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$1"
gcc -shared -fPIC -O2 -o "$1/libuser32.dll.so" "$here/user32.c"
gcc -shared -fPIC -O2 -o "$1/libptyshim.so" "$here/ptyshim.c" -ldl
