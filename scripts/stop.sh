#!/usr/bin/env bash
# Stops what scripts/start.sh started.
top=$(cd "$(dirname "$0")/.." && pwd)
var=$top/var
export PATH="$PATH:/usr/sbin:/sbin"
[ -f "$var/nginx/nginx.pid" ] && nginx -c "$var/nginx/nginx.conf" -p "$var/nginx" -s stop 2>/dev/null
for name in fastcgi smtp sqlserver; do
    [ -f "$var/$name.pid" ] && kill "$(cat "$var/$name.pid")" 2>/dev/null
    rm -f "$var/$name.pid"
done
pkill -f "fastcgi-mono-server4.exe /applications=/:$top/" 2>/dev/null
[ -f "$var/mysqld.pid" ] && kill "$(cat "$var/mysqld.pid")" 2>/dev/null
sleep 1
exit 0
