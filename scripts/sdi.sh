#!/bin/bash
# bash scripts/sdi.sh start : installs what is missing, builds, and starts the site on
#                             http://127.0.0.1:8080 (MariaDB, mail sink, Mono FastCGI, nginx).
# bash scripts/sdi.sh test  : the same, then runs the tests.
set -e
cd "$(dirname "$0")/.."
ROOT=$PWD
RUN=$ROOT/.run
mkdir -p "$RUN/nginx"

need=""
for p in mono-complete mono-fastcgi-server4 nginx-light mariadb-server python3-aiosmtpd; do
    dpkg -s $p >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi

dotnet build SDI.slnx -v q -nologo

if ! mysqladmin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    (mysqld_safe --user=mysql >"$RUN/mysqld.log" 2>&1 &)
    for i in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
if ! mysql -e "use sdi" 2>/dev/null; then
    mysql -e "create database sdi character set utf8mb4; create user if not exists 'sdi'@'127.0.0.1' identified by 'sdi'; grant all on sdi.* to 'sdi'@'127.0.0.1';"
    mysql sdi < db/schema.sql
fi

grep -q "smtp.mail.example" /etc/hosts || echo "127.0.0.1 smtp.mail.example smtp.empresa.example" >> /etc/hosts
if ! (echo > /dev/tcp/127.0.0.1/587) 2>/dev/null; then
    (setsid /usr/bin/python3 -u -m aiosmtpd -n -l 127.0.0.1:587 >>"$RUN/mail.log" 2>&1 &)
fi

mkdir -p src/Site/Upload/Contrato src/Site/Upload/QualificacaoCivil

if ! (echo > /dev/tcp/127.0.0.1/9000) 2>/dev/null; then
    (MONO_IOMAP=all setsid fastcgi-mono-server4 /applications=/:"$ROOT/src/Site/" /socket=tcp:127.0.0.1:9000 >"$RUN/mono.log" 2>&1 &)
fi
if ! (echo > /dev/tcp/127.0.0.1/8080) 2>/dev/null; then
    (setsid nginx -p "$RUN/nginx" -c "$ROOT/conf/nginx.conf" >"$RUN/nginx.log" 2>&1 &)
fi
for i in $(seq 120); do
    /usr/bin/python3 -c "import urllib.request; urllib.request.urlopen('http://127.0.0.1:8080/Security/Login.aspx', timeout=60)" 2>/dev/null && break
    sleep 1
done
echo "SDI: http://127.0.0.1:8080/Security/Login.aspx (mail log: $RUN/mail.log)"

if [ "$1" = "test" ]; then
    dotnet test SDI.slnx --no-build -nologo
fi
