#!/usr/bin/env bash
# Builds the site and starts it with what it needs, all on 127.0.0.1: MariaDB (its own data folder under
# var/), the database made anew from db/ (tables, seed rows, procedures), the SQL Server stand-in of
# stubs/SqlServer, a mail sink that keeps every message as a file under var/mail, fastcgi-mono-server4 and
# nginx. Stop it with scripts/stop.sh.
set -euo pipefail
export PATH="$PATH:/usr/sbin:/sbin"
top=$(cd "$(dirname "$0")/.." && pwd)
var=$top/var
# Web.config names the stand-in's and the mail sink's ports; the tests name the site's and MariaDB's.
site_port=8080
fcgi_port=9000
tds_port=1433
db_port=3307
smtp_port=2525
mkdir -p "$var/log" "$var/mail/new" "$var/mail/cur" "$var/mail/tmp" "$var/nginx"
cd "$top"

wait_port() { # $1 port, $2 name
    for _ in $(seq 1 120); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 0.5
    done
    echo "start: $2 did not open port $1 (see var/log)" >&2
    exit 1
}

dotnet build -nologo -v q src/RenneLin/RenneLin.csproj
dotnet build -nologo -v q stubs/SqlServer/SqlServer.csproj

if [ ! -d "$var/mysql" ]; then
    mariadb-install-db --no-defaults --user=root --datadir="$var/mysql" --auth-root-authentication-method=normal > "$var/log/mysql-install.log"
fi
mysqld --no-defaults --user=root --datadir="$var/mysql" --socket="$var/mysqld.sock" --port="$db_port" \
    --bind-address=127.0.0.1 --lower_case_table_names=1 --pid-file="$var/mysqld.pid" \
    --log-error="$var/log/mysqld.log" > /dev/null 2>&1 &
wait_port "$db_port" MariaDB
mysql --socket="$var/mysqld.sock" -uroot -e "DROP DATABASE IF EXISTS rennelin; CREATE DATABASE rennelin CHARACTER SET utf8mb4"
for f in db/*.sql; do
    mysql --socket="$var/mysqld.sock" -uroot rennelin < "$f"
done

dotnet stubs/SqlServer/bin/SqlServer.dll "$tds_port" "Server=127.0.0.1;Port=$db_port;User ID=root;Database=rennelin" \
    > "$var/log/sqlserver.log" 2>&1 &
echo $! > "$var/sqlserver.pid"
wait_port "$tds_port" "SQL Server stand-in"

/usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$smtp_port" -c aiosmtpd.handlers.Mailbox "$var/mail" > "$var/log/smtp.log" 2>&1 &
echo $! > "$var/smtp.pid"
wait_port "$smtp_port" "mail sink"

(cd "$var" && exec fastcgi-mono-server4 /applications=/:"$top/src/RenneLin" /socket=tcp:127.0.0.1:"$fcgi_port") \
    > "$var/log/fastcgi.log" 2>&1 &
echo $! > "$var/fastcgi.pid"
wait_port "$fcgi_port" fastcgi-mono-server4

cat > "$var/nginx/nginx.conf" <<CONF
daemon on;
pid $var/nginx/nginx.pid;
error_log $var/log/nginx-error.log;
events {}
http {
    access_log $var/log/nginx-access.log;
    client_body_temp_path $var/nginx/body;
    fastcgi_temp_path $var/nginx/fastcgi;
    proxy_temp_path $var/nginx/proxy;
    uwsgi_temp_path $var/nginx/uwsgi;
    scgi_temp_path $var/nginx/scgi;
    client_max_body_size 20m;
    # The one FastCGI server twice: a GET that it leaves unanswered (seen now and then under Mono) is asked again.
    upstream site {
        server 127.0.0.1:$fcgi_port max_fails=0;
        server 127.0.0.1:$fcgi_port max_fails=0;
    }
    server {
        listen 127.0.0.1:$site_port;
        root $top/src/RenneLin;
        location = / { return 302 /Login; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_read_timeout 60;
            fastcgi_pass site;
        }
    }
}
CONF
nginx -c "$var/nginx/nginx.conf" -p "$var/nginx"
wait_port "$site_port" nginx
echo "RenneLin is running at http://127.0.0.1:$site_port/"
