#!/bin/sh
# Builds and starts the site on http://127.0.0.1:8080/ (see README.md).
set -e
cd "$(dirname "$0")"
dotnet build src -v q -nologo
mkdir -p run src/App_Data
[ -s src/App_Data/aspnetdb.sqlite ] || sqlite3 src/App_Data/aspnetdb.sqlite <Database/aspnetdb.sql
pkill -f fastcgi-mono-server4 || true
MONO_IOMAP=all setsid fastcgi-mono-server4 /applications=/:src /socket=tcp:127.0.0.1:9000 >run/fastcgi.log 2>&1 &
nginx -p run -c ../nginx.conf -s reload 2>/dev/null || nginx -p run -c ../nginx.conf
until curl -sf http://127.0.0.1:8080/ >/dev/null; do sleep 1; done
