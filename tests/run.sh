#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono and Xvfb.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"

dotnet build Cobweb.CommonUtility.slnx

export MONO_IOMAP=all
export MONO_EVENTLOG_TYPE="local:$(mktemp -d)"
export PATH="$root/stubs:$PATH"

# A real SMTP server on this machine for the mail tests; each mail lands in the maildir.
export COBWEB_TEST_MAILDIR="$(mktemp -d)/mail"
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox "$COBWEB_TEST_MAILDIR" &
smtp_pid=$!
trap 'kill $smtp_pid' EXIT
for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/25) 2>/dev/null && break; sleep 0.2; done

xvfb-run -a dotnet test Cobweb.CommonUtility.slnx --no-build
