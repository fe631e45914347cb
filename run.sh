#!/usr/bin/env bash
# Starts a program of the repo under Mono (build first: dotnet build Brinotia.slnx).
#   bash run.sh jscript [codefile]   Interactive JScript; with a code file, runs that file
here="$(cd "$(dirname "$0")" && pwd)"
export MONO_IOMAP=all
# stand-ins for Windows host programs (cmd.exe)
export PATH="$here/stubs/cmd:$PATH"
case "$1" in
  jscript) shift; exec mono "$here/003_part/bin/Debug/InteractiveJScript.exe" "$@" ;;
  *) echo "usage: bash run.sh jscript [codefile]" >&2; exit 2 ;;
esac
