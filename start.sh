#!/bin/sh
# Builds and starts the site on http://127.0.0.1:8080/ (see README.md).
set -e
cd "$(dirname "$0")"
dotnet build src -v q -nologo
dotnet build stubs/SqlServer -v q -nologo
service postgresql start
runuser -u postgres -- createuser -s root 2>/dev/null || true
psql -lqt | grep -qw loyality || { createdb loyality && psql -q -v ON_ERROR_STOP=1 loyality <Database/Loyality.sql; }
mkdir -p run src/App_Data
[ -s src/App_Data/aspnetdb.sqlite ] || sqlite3 src/App_Data/aspnetdb.sqlite <Database/aspnetdb.sql
pgrep -f SqlServer.dll >/dev/null || setsid dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll >run/sqlserver.log 2>&1 &
pgrep -f fastcgi-mono-server4 >/dev/null || { rm -f /tmp/loyality.sock; MONO_IOMAP=all setsid fastcgi-mono-server4 /applications=/:src /socket=unix:/tmp/loyality.sock >run/fastcgi.log 2>&1 & }
nginx -p run -c ../nginx.conf -s reload 2>/dev/null || nginx -p run -c ../nginx.conf
until curl -sf http://127.0.0.1:8080/ >/dev/null; do sleep 1; done
while curl -s -m1 telnet://127.0.0.1:1433 </dev/null; [ $? = 7 ]; do sleep 1; done
