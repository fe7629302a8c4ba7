#!/bin/sh
# Builds every project of the solution, then runs the tests inside a private network namespace
# (a veth pair, 10.99.0.1 and 10.99.0.2, a global IPv6 address fd99::1 that the tool does not
# use, and the stand-in devices' addresses 10.99.0.11 to 10.99.0.16 on its loopback), so that
# nothing they bind or broadcast reaches this machine's own network.
set -e
cd "$(dirname "$0")/.."
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1 DOTNET_SKIP_FIRST_TIME_EXPERIENCE=1
dotnet build BackEnd.sln
unshare -n sh -c '
  set -e
  ip link set lo up
  for i in 11 12 13 14 15 16; do ip addr add 10.99.0.$i/32 dev lo; done
  echo 0 > /proc/sys/net/ipv6/conf/default/accept_dad
  ip link add dna0 type veth peer name dna1
  ip addr add 10.99.0.1/24 dev dna0; ip addr add 10.99.0.2/24 dev dna1
  ip link set dna0 up; ip link set dna1 up; ip route add default dev dna0
  ip -6 addr add fd99::1/64 dev dna0 nodad
  dotnet test --no-build tests/Tests.csproj "$@"' sh "$@"
