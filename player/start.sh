#!/usr/bin/env bash
# Starts the application: builds the player, then runs it under Mono. The person's commands come
# on standard input (see the README).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
dotnet build "$here/Player.csproj" -nologo -v q >&2
export MONO_IOMAP=all
exec mono "$here/bin/Debug/net48/Player.exe"
