#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono. Ends non-zero when the build or a test fails.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Garlavia.Sollerix.Zenrator.slnx -c Debug -nologo -v q
out=tests/bin/Debug/net48
arch=$(uname -m); case "$arch" in aarch64|arm64) rid=linux-arm64;; *) rid=linux-x64;; esac
cp "$out/runtimes/$rid/native/libe_sqlite3.so" "$out/" 2>/dev/null || true
runner=$(ls "$(dotnet nuget locals global-packages -l | sed "s/^global-packages: //")"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
cd "$out"
mono "$runner" Garlavia.Sollerix.Zenrator.Tests.dll -noshadow -parallel none
