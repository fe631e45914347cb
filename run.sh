#!/usr/bin/env bash
# Starts a program of the repo under Mono (build first: dotnet build Brinotia.slnx).
#   bash run.sh jscript [codefile]   Interactive JScript; with a code file, runs that file
#   bash run.sh editor [file ...]    EdSharp, opening the files named
here="$(cd "$(dirname "$0")" && pwd)"
export MONO_IOMAP=all
# stand-ins for Windows host programs (cmd.exe)
export PATH="$here/stubs/cmd:$PATH"
case "$1" in
  jscript) shift; exec mono "$here/InteractiveJScript/bin/Debug/InteractiveJScript.exe" "$@" ;;
  editor) shift; exec mono "$here/EdSharp/bin/Debug/EdSharp.exe" "$@" ;;
  *) echo "usage: bash run.sh jscript [codefile] | editor [file ...]" >&2; exit 2 ;;
esac
