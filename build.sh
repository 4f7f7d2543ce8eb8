#!/usr/bin/env bash
# Builds every part (and the native stand-ins in stubs/), then runs the tests under Mono in a virtual display.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build SafeGuard.slnx -nologo -v q
export MONO_IOMAP=all MONO_REGISTRY_PATH="$PWD/tests/bin/registry"
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll -noshadow -parallel none
