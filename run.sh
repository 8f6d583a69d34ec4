#!/usr/bin/env bash
# Installs what SyriNix needs (Debian packages), starts MariaDB with the schema and this checkout's
# stand-in service (stopping one started from another folder), builds, then runs the tests under
# Xvfb (`./run.sh test`) or the program on this display (`./run.sh start`).
set -euo pipefail
cd "$(dirname "$0")"
PORT=8180
CONN="Server=127.0.0.1;Port=3306;Database=syrinix;Uid=syrinix;Pwd=syrinix;SslMode=None;CharSet=utf8mb4"
OUT=src/bin/Debug/net48
export MONO_IOMAP=all FONTCONFIG_FILE=$PWD/fonts.conf
mkdir -p .run

need=""
for p in mono-devel xvfb mariadb-server xdg-utils gcc fonts-wqy-microhei iproute2; do dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"; done
if [ -n "$need" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi

if ! mysqladmin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql /run/mysqld
    (mysqld_safe --user=mysql >/dev/null 2>&1 &)
    for _ in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -e "CREATE DATABASE IF NOT EXISTS syrinix CHARACTER SET utf8mb4;
  CREATE USER IF NOT EXISTS 'syrinix'@'localhost' IDENTIFIED BY 'syrinix';
  CREATE USER IF NOT EXISTS 'syrinix'@'127.0.0.1' IDENTIFIED BY 'syrinix';
  GRANT ALL ON syrinix.* TO 'syrinix'@'localhost';
  GRANT ALL ON syrinix.* TO 'syrinix'@'127.0.0.1';"
mysql syrinix < src/schema.sql

dotnet build -nologo -v q stubs/Service/Service.csproj
pid=$(ss -Hltnp "sport = :$PORT" | sed -n 's/.*pid=\([0-9]*\),.*/\1/p')
if [ -n "$pid" ] && [ "$(readlink /proc/$pid/cwd)" != "$(pwd -P)" ]; then
    kill "$pid"
    while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
fi
if ! (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null; then
    (mono stubs/Service/bin/Debug/net48/SyriNixService.exe $PORT "$CONN" stubs .run/sms_outbox.txt >.run/service.log 2>&1 &)
    for _ in $(seq 30); do (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && break; sleep 1; done
fi

if [ "${1:-start}" = test ]; then
    dotnet build -nologo -v q tests/SyriNix.Tests/SyriNix.Tests.csproj
    T=tests/SyriNix.Tests/bin/Debug/net48
    gcc -shared -fPIC -o $T/libuser32.dll.so stubs/user32.c
    xvfb-run -a -s "-screen 0 1280x1024x24" mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
        $T/SyriNix.Tests.dll -noshadow -parallel none "${@:2}" | tee .run/tests.log || true
    sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/echo "tests: $((\1-\2-\3-\4)) passed, $((\2+\3)) failed"/p' .run/tests.log | tail -1 | bash
    grep -q "Errors: 0, Failed: 0" .run/tests.log
else
    dotnet build -nologo -v q src/SyriNix.csproj
    gcc -shared -fPIC -o $OUT/libuser32.dll.so stubs/user32.c
    mono $OUT/SyriNix.exe
fi
