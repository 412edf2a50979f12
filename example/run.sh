#!/usr/bin/env bash
# Runs the example against the stand-ins in stubs/: a socat pseudo-terminal pair plays the serial
# cable, the stand-ins take one end and a free TCP port, the example the other end.
set -u
cd "$(dirname "$0")/.."
dir=$(mktemp -d)
pids=""
cleanup() {
    [ -n "$pids" ] && kill $pids 2>/dev/null
    wait 2>/dev/null
    rm -rf "$dir"
}
trap cleanup EXIT

dotnet build stubs >"$dir/build.log" && dotnet build example >>"$dir/build.log" || { cat "$dir/build.log"; exit 1; }

socat pty,raw,echo=0,link="$dir/instrument" pty,raw,echo=0,link="$dir/software" &
pids="$!"
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
for i in $(seq 50); do [ -e "$dir/software" ] && break; sleep 0.1; done

dotnet stubs/bin/Debug/net10.0/Stubs.dll "$dir/instrument" "$port" >"$dir/stubs.log" 2>&1 &
pids="$pids $!"
for i in $(seq 100); do grep -q "stand-ins ready" "$dir/stubs.log" && break; sleep 0.1; done
grep -q "stand-ins ready" "$dir/stubs.log" || { cat "$dir/stubs.log"; exit 1; }

dotnet example/bin/Debug/net10.0/Example.dll "$dir/software" "$port"
