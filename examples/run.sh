#!/bin/bash
# Builds what the example needs, starts the VM590 stand-in on stubs/sample.txt, reads it with the
# example into OUTPUTFILE and OUTPUTFILE.excel.txt, then stops the stand-in.
set -e
out=${1:?usage: examples/run.sh OUTPUTFILE}
root=$(cd "$(dirname "$0")/.." && pwd)
gcc -shared -fPIC -o "$root/stubs/ptyioctl.so" "$root/stubs/ptyioctl.c" -ldl
dotnet build "$root/examples/Example.csproj" -v q -nologo > /dev/null
dotnet build "$root/stubs/VM590Stub/VM590Stub.csproj" -v q -nologo > /dev/null
port=/tmp/vm590-example
mono "$root/stubs/VM590Stub/bin/Debug/net48/VM590Stub.exe" $port "$root/stubs/sample.txt" &
trap "kill $!" EXIT
while [ ! -e $port ]; do sleep 0.1; done
LD_PRELOAD="$root/stubs/ptyioctl.so" xvfb-run -a -s -noreset mono "$root/examples/bin/Debug/net48/Example.exe" $port "$out"
