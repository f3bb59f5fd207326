#!/usr/bin/env bash
# Part of the stand-in for the Sokia total station's serial cable (these machines have no station and no serial port):
# builds the pty shim (ptyshim.c) and runs the given command with it preloaded, so that Mono's SerialPort opens the
# socat pseudo-terminals the tests start. Needs gcc and socat. Example:
#   stubs/station/with-shim.sh xvfb-run -a dotnet test tests/JALLEREN.Tests
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
shim="$here/bin/ptyshim.so"
if [ ! -f "$shim" ] || [ "$here/ptyshim.c" -nt "$shim" ]; then
  mkdir -p "$here/bin"
  gcc -shared -fPIC -o "$shim" "$here/ptyshim.c" -ldl
fi
export LD_PRELOAD="$shim${LD_PRELOAD:+:$LD_PRELOAD}"
exec "$@"
