#!/usr/bin/env bash
# Сборка и все тесты: библиотека LD_PRELOAD для псевдотерминалов, затем dotnet test под Xvfb (тесты показывают окна).
set -eu
cd "$(dirname "$0")/.."
gcc -shared -fPIC -o stubs/ptyioctl.so stubs/ptyioctl/ptyioctl.c -ldl
dotnet build CrossBoardUtil.slnx
LD_PRELOAD="$PWD/stubs/ptyioctl.so" xvfb-run -a dotnet test tests/Tests.csproj --no-build "$@"
