#!/usr/bin/env bash
# Starts the loop tester with a simulated LP800 (stubs/lp800sim.py): builds the program if needed,
# starts the simulator on a pseudo-terminal linked at $LP800_LINK (default /dev/ttyUSB-lp800, a
# name Mono's port list offers), then the program under Mono with the pty shim preloaded, under
# Xvfb when there is no display. It also starts a simulated fire panel and EasiCheck panel
# (stubs/firepanelsim.py, stubs/easichecksim.py) to download from. The simulators stop when the
# program ends.
#
#   ./start.sh [TYPE[:AV0[:AV1]] ...] [--dual N] [--original] [/branding:NAME]
#
# The arguments give the simulated loop, one device each in loop order (see stubs/lp800sim.py);
# with none, a small fire loop. Arguments starting with / go to the program.
set -euo pipefail
cd "$(dirname "$0")"

exe=009_LorletorLoopTester/src/bin/Debug/LoopTester.exe
shim=stubs/bin/libptyshim.so
link=${LP800_LINK:-/dev/ttyUSB-lp800}

sim=() prog=()
for a in "$@"; do
  case "$a" in /*) prog+=("$a") ;; *) sim+=("$a") ;; esac
done
[ ${#sim[@]} -gt 0 ] || sim=(1:25 2:30 3:28 4:16 1:60)

if [ ! -f "$exe" ] || [ -n "$(find . -path ./tests -prune -o \( -name '*.cs' -o -name '*.csproj' -o -name '*.resx' -o -name '*.py' \) -newer "$exe" -print -quit)" ]; then
  dotnet build 009_LorletorLoopTester/src/LoopTester.csproj -nologo -v q
fi
if [ ! -f "$shim" ] || [ stubs/ptyshim.c -nt "$shim" ]; then
  mkdir -p stubs/bin
  gcc -shared -fPIC -o "$shim" stubs/ptyshim.c -ldl
fi

rm -f "$link"
python3 stubs/lp800sim.py --link "$link" "${sim[@]}" &
simpid=$!
trap 'kill $simpid 2>/dev/null || true' EXIT
for _ in $(seq 50); do [ -e "$link" ] && break; sleep 0.1; done
echo "Simulated LP800 on $link; in the program choose Connection > Connect to > LP800 and that port."

# The simulated fire and EasiCheck panels, for Database > Download from panel (the EasiCheck one
# with the LP800 set to lighting). The fire panel sends panel 1 of tests/004/site.xsi; the
# EasiCheck panel serves one download a run, so it is started again after each.
fire_link=${FIRE_LINK:-/dev/ttyUSB-firepanel} ec_link=${EC_LINK:-/dev/ttyUSB-easicheck}
ec_conf=$(mktemp)
cat > "$ec_conf" <<'EOF'
panel address=0 inputmode=1 typeid=4 rfserial=0 rffreq=0 rfsystemid=0 rssical=0 freqcal=0 name=EasiCheck panel
scael loop=1 address=1 zone=1 celltype=1 cells=4 power=120 typeid=1 rfserial=0 text=Exit
slave loop=1 address=2 zone=1 current=300 ignorecurrent=0 typeid=2 text=Corridor
EOF
python3 stubs/firepanelsim.py --link "$fire_link" download tests/004/site.xsi > /dev/null &
firepid=$!
( trap 'kill $! 2>/dev/null; exit' TERM
  while :; do python3 stubs/easichecksim.py --link "$ec_link" download "$ec_conf" 2>/dev/null & wait $!; sleep 0.5; done ) &
ecpid=$!
trap 'kill $simpid $firepid $ecpid 2>/dev/null; rm -f "$ec_conf" "$ec_link"' EXIT
for _ in $(seq 50); do [ -e "$fire_link" ] && [ -e "$ec_link" ] && break; sleep 0.1; done
echo "Simulated fire panel on $fire_link and EasiCheck panel on $ec_link: Database > Download from panel."

run=(env MONO_IOMAP=all LD_PRELOAD="$PWD/$shim" mono "$exe" "${prog[@]}")
if [ -z "${DISPLAY:-}" ]; then
  xvfb-run -a -s "-screen 0 1280x800x24" "${run[@]}"
else
  "${run[@]}"
fi
