#!/usr/bin/env bash
# One entry point for this machine: installs what it lacks, builds, and tests.
#   bash run.sh test   install, build everything, start the stand-ins and MariaDB on new databases, run the tests
#   bash run.sh start  install, build and start the whole program: the staff site on http://127.0.0.1:8080/
#   bash run.sh example openId categoryId clientName uploadFile
#                      run the library example (examples/ApplyExample) on the stand-in SQL Server (.data/galtatix.db)
set -euo pipefail
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive

install() {
    local missing=()
    command -v mono >/dev/null || missing+=(mono-devel)
    command -v mariadbd >/dev/null || missing+=(mariadb-server)
    command -v nginx >/dev/null || missing+=(nginx)
    command -v fastcgi-mono-server4 >/dev/null || missing+=(mono-fastcgi-server4)
    [ -e /usr/lib/libgdiplus.so.0 ] || missing+=(libgdiplus)
    if [ ${#missing[@]} -gt 0 ]; then
        apt-get update -qq
        apt-get install -y -qq "${missing[@]}" >/dev/null
    fi
}

build() {
    dotnet build GaltaTix.slnx -nologo -v q
    dotnet build stubs/SqlServer/SqlServerStandIn.csproj -nologo -v q
    dotnet build stubs/OutsideServices/OutsideServices.csproj -nologo -v q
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

# MariaDB (Debian's) on 127.0.0.1:3307 with its own data folder; the database wechat holds the tables of
# 001_GaltaTixDBProvider/sql/wechat.sql and the user galtatix. With "new", the database is made anew.
start_mariadb() {
    local dir="$PWD/.data/mariadb"
    if [ ! -d "$dir/mysql" ]; then
        mkdir -p "$dir"
        mariadb-install-db --user=root --datadir="$dir" > .data/mariadb-install.log 2>&1
    fi
    mariadbd --user=root --datadir="$dir" --socket="$dir.sock" --port=3307 --bind-address=127.0.0.1 \
        --pid-file="$dir.pid" > .data/mariadb.log 2>&1 &
    echo $! > .data/mariadb.pid
    wait_port 3307
    [ "${1:-}" != new ] || mariadb --socket="$dir.sock" -uroot -e "DROP DATABASE IF EXISTS wechat;"
    mariadb --socket="$dir.sock" -uroot -e "CREATE DATABASE IF NOT EXISTS wechat DEFAULT CHARSET utf8mb4;
        CREATE USER IF NOT EXISTS 'galtatix'@'127.0.0.1' IDENTIFIED BY 'galtatix';
        GRANT ALL ON wechat.* TO 'galtatix'@'127.0.0.1';"
    mariadb --socket="$dir.sock" -uroot wechat < 001_GaltaTixDBProvider/sql/wechat.sql
}

# The outside services' stand-in (stubs/OutsideServices: single sign-on, WeChat's API, the business system)
# on 127.0.0.1:8090.
start_outside() {
    dotnet stubs/OutsideServices/bin/Debug/net10.0/OutsideServices.dll --port 8090 \
        --users stubs/OutsideServices/users.txt > .data/outside.log 2>&1 &
    echo $! > .data/outside.pid
    wait_port 8090
}

# The staff site: mono-fastcgi-server4 serving 005_GaltaTixWebMvc/src, behind nginx on 127.0.0.1:8080.
start_site() {
    fastcgi-mono-server4 /applications=/:"$PWD/005_GaltaTixWebMvc/src" /socket=tcp:127.0.0.1:9000 \
        > .data/fastcgi.log 2>&1 &
    echo $! > .data/fastcgi.pid
    wait_port 9000
    nginx -p "$PWD" -c 005_GaltaTixWebMvc/nginx.conf > .data/nginx.log 2>&1 &
    echo $! > .data/nginx-main.pid
    wait_port 8080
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
    for service in nginx-main fastcgi outside sqlserver mariadb; do
        if [ -f ".data/$service.pid" ]; then kill "$(cat ".data/$service.pid")" 2>/dev/null || true; rm -f ".data/$service.pid"; fi
    done
}

case "${1:-test}" in
    test)
        install
        build
        stop_services
        rm -f .data/test.db*
        trap stop_services EXIT
        start_sqlserver .data/test.db
        start_mariadb new
        start_outside
        start_site
        dotnet test GaltaTix.slnx --no-build -nologo
        ;;
    start)
        install
        build
        stop_services
        trap stop_services EXIT
        start_sqlserver .data/galtatix.db
        start_mariadb
        start_outside
        start_site
        echo "The staff site is on http://127.0.0.1:8080/ (sign in as admin/admin123 or clerk/clerk123); Ctrl+C stops it."
        wait
        ;;
    example)
        install
        build
        stop_services
        trap stop_services EXIT
        start_sqlserver .data/galtatix.db
        shift
        mono examples/ApplyExample/bin/Debug/net48/ApplyExample.exe "$@"
        ;;
    *)
        echo "usage: bash run.sh test | start | example openId categoryId clientName uploadFile" >&2
        exit 2
        ;;
esac
