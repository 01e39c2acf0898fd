#!/usr/bin/env python3
# Stand-in for the simulator's Tools/autotest/sim_vehicle.py: runs the SITL stand-in (stubs/sitl) in the foreground; the real script's arguments (-v ArduCopter -L IXVADOR ...) are ignored.
import os
import sys

here = os.path.dirname(os.path.realpath(__file__))
exe = os.environ.get("SITL_EXE") or os.path.join(here, "..", "..", "bin", "Debug", "net48", "sitl.exe")
exe = os.path.normpath(exe)
if not os.path.isfile(exe):
    sys.stderr.write("sim_vehicle.py (stand-in): %s not found; build it: dotnet build stubs/sitl/sitl.csproj\n" % exe)
    sys.exit(1)
sys.stdout.flush()
os.execvp("mono", ["mono", exe])
