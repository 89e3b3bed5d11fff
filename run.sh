#!/usr/bin/env bash
# One entry point for this machine: installs what it lacks, builds, and tests.
#   bash run.sh test   install, build everything, start the stand-in SQL Server on a new database, run the tests
set -euo pipefail
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive

install() {
    local missing=()
    command -v mono >/dev/null || missing+=(mono-devel)
    if [ ${#missing[@]} -gt 0 ]; then
        apt-get update -qq
        apt-get install -y -qq "${missing[@]}" >/dev/null
    fi
}

build() {
    dotnet build GaltaTix.slnx -nologo -v q
    dotnet build stubs/SqlServer/SqlServerStandIn.csproj -nologo -v q
}

# The stand-in SQL Server (stubs/SqlServer) on 127.0.0.1:14330; a database file that does not exist is
# created from 001_GaltaTixDBProvider/sql/schema.sql.
start_sqlserver() {
    mkdir -p .data
    dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll --port 14330 --db "$1" \
        --schema 001_GaltaTixDBProvider/sql/schema.sql > .data/sqlserver.log 2>&1 &
    echo $! > .data/sqlserver.pid
    wait_port 14330
}

wait_port() {
    for _ in $(seq 1 60); do
        (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 0.5
    done
    echo "nothing listens on 127.0.0.1:$1" >&2
    return 1
}

stop_services() {
    if [ -f .data/sqlserver.pid ]; then kill "$(cat .data/sqlserver.pid)" 2>/dev/null || true; rm -f .data/sqlserver.pid; fi
}

case "${1:-test}" in
    test)
        install
        build
        stop_services
        rm -f .data/test.db*
        trap stop_services EXIT
        start_sqlserver .data/test.db
        dotnet test GaltaTix.slnx --no-build -nologo
        ;;
    *)
        echo "usage: bash run.sh test" >&2
        exit 2
        ;;
esac
