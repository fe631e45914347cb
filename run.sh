#!/usr/bin/env bash
# Starts a program of the repo under Mono (build first: dotnet build Brinotia.slnx).
#   bash run.sh editor [file ...]    EdSharp, opening the files named
here="$(cd "$(dirname "$0")" && pwd)"
case "$1" in
  editor) shift; MONO_IOMAP=all exec mono "$here/002_EdSharp/bin/Debug/EdSharp.exe" "$@" ;;
  *) echo "usage: bash run.sh editor [file ...]" >&2; exit 2 ;;
esac
