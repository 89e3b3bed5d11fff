#!/usr/bin/env bash
# One entry point for this machine: installs what it lacks, builds, and tests.
#   bash run.sh test   install, build everything and run the tests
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
}

case "${1:-test}" in
    test)
        install
        build
        dotnet test GaltaTix.slnx --no-build -nologo
        ;;
    *)
        echo "usage: bash run.sh test" >&2
        exit 2
        ;;
esac
