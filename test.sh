#!/usr/bin/env bash
# Builds the solution and runs all tests under Mono (installs Debian's mono-complete when missing).
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete mono-fastcgi-server4 nginx-light >/dev/null
fi
dotnet build VelbeTo.slnx -nologo -v q -clp:ErrorsOnly
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export MONO_IOMAP=all
sed -i "s#http://127.0.0.1:[0-9]*/VendorService/#http://127.0.0.1:${VELBETO_PORT_A:-8081}/VendorService/#" tests/VelbeTo.Tests/bin/Debug/net48/VelbeTo.Tests.dll.config
SKIP_BUILD=1 bash example-sites/start.sh
set +e
mono "$runner" tests/VelbeTo.Tests/bin/Debug/net48/VelbeTo.Tests.dll -noshadow | tee /tmp/velbeto-tests.log
status=${PIPESTATUS[0]}
bash example-sites/start.sh stop
set -e
summary=$(grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' /tmp/velbeto-tests.log | tail -1)
if [ -n "$summary" ]; then
  read -r total errors failed skipped <<< "$(echo "$summary" | grep -oE '[0-9]+' | tr '\n' ' ')"
  echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
fi
exit "$status"
