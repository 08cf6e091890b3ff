#!/usr/bin/env bash
# Builds everything (the native PsiCore stand-in, then the solution) and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"

if [ -f stubs/PsiCore/Makefile ]; then
    make -s -C stubs/PsiCore
fi
dotnet build Dorvafen.sln -nologo -v quiet

# The configuration tool's tests open windows, so they need a display. Xvfb resets whenever its
# last client closes and refuses connections meanwhile: -noreset keeps it up between the windows.
if [ -z "${DISPLAY:-}" ] && command -v xvfb-run >/dev/null; then
    xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" dotnet test tests/Dorvafen.Tests --no-build -nologo
else
    dotnet test tests/Dorvafen.Tests --no-build -nologo
fi
