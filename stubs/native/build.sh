#!/bin/sh
# Builds the native stand-ins (see the top comment of each source) into the given directory:
#   libbsched_standin.so   for Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms.BSched.dll
#   libgent_standin.so     for Dradetro.PlanningAlgorithms.GenT.dll
#   libkernel32_standin.so for kernel32 LoadLibrary
# The <assembly>.dll.config files that map the DLL names onto them ship with the assemblies that import
# them and are copied next to their assemblies by the build.
set -e
out="${1:?usage: build.sh <output dir>}"
here="$(cd "$(dirname "$0")" && pwd)"
mkdir -p "$out"
g++ -shared -fPIC -O2 -o "$out/libbsched_standin.so" "$here/bsched_standin.cpp"
g++ -shared -fPIC -O2 -o "$out/libgent_standin.so" "$here/gent_standin.cpp"
gcc -shared -fPIC -O2 -o "$out/libkernel32_standin.so" "$here/kernel32_standin.c" -ldl
