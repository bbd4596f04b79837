#!/usr/bin/env bash
# Starts the booking-service stand-in and the host example with the add-in, under Xvfb.
#   bash stubs/start.sh [CALENDAR ...]      (default calendars: Praxis Labor)
# The host then reads its commands on standard input (see README); the stand-in logs every
# request it gets to stubs/BookingService/bin/service.log. LANVERIA_PORT sets its port (8787).
set -euo pipefail
cd "$(dirname "$0")/.."
port=${LANVERIA_PORT:-8787}
dotnet build stubs/Host -nologo -v q >/dev/null
dotnet build stubs/BookingService -nologo -v q >/dev/null
mono stubs/BookingService/bin/Debug/net48/BookingService.exe "$port" > stubs/BookingService/bin/service.log 2>&1 &
service=$!
trap 'kill $service' EXIT
until (echo > /dev/tcp/127.0.0.1/"$port") 2>/dev/null; do sleep 0.2; done
[ $# -gt 0 ] || set -- Praxis Labor
LANVERIA_SERVICE_URL=http://127.0.0.1:$port/ MONO_IOMAP=all xvfb-run -a mono stubs/Host/bin/Debug/net48/Host.exe "$@"
