#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono and Xvfb.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"

dotnet build Cobweb.CommonUtility.slnx

export MONO_IOMAP=all
export MONO_EVENTLOG_TYPE="local:$(mktemp -d)"
export PATH="$root/stubs:$PATH"
xvfb-run -a dotnet test Cobweb.CommonUtility.slnx --no-build
