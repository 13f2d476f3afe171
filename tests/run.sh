#!/usr/bin/env bash
# The one build-and-test command: builds every part and runs the xunit tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build Lorletor.slnx -nologo -v q
# The serial-line shim lets Mono open the simulated LP800's pseudo-terminal (stubs/ptyshim.c).
mkdir -p stubs/bin && gcc -shared -fPIC -o stubs/bin/libptyshim.so stubs/ptyshim.c -ldl
export LD_PRELOAD="$PWD/stubs/bin/libptyshim.so"
dotnet test Lorletor.slnx --no-build -nologo
