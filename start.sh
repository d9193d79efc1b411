#!/bin/bash
# Starts the site: builds it, makes the two databases from their schema when they are missing, and
# serves the web root through Mono's FastCGI server behind nginx on 127.0.0.1. Stays up until stopped.
# Usage: ./start.sh [port] [web root]   (port 8080 and ./src unless told otherwise; SKIP_BUILD=1 skips the build)
set -e
here=$(cd "$(dirname "$0")" && pwd)
port=${1:-8080}
root=$(cd "${2:-$here/src}" && pwd)
[ "$SKIP_BUILD" = 1 ] || dotnet build "$here/SeldeNo.csproj" -nologo -v q
for db in main union; do
  [ -f "$root/App_Data/$db.db" ] || sqlite3 "$root/App_Data/$db.db" < "$root/App_Data/$db.sql"
done
mkdir -p "$root/upload"
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
user root;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/error.log;
events { worker_connections 256; }
http {
  access_log off;
  charset utf-8;
  client_max_body_size 8m;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi;
  scgi_temp_path $run/scgi;
  server {
    listen 127.0.0.1:$port;
    root $root;
    # App_Data (the databases, the cookie key) is the site's own, as under IIS.
    location ~* ^/app_data/ { return 404; }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass unix:$run/fastcgi.sock;
    }
  }
}
CONF
fastcgi-mono-server4 /applications=/:"$root" /socket=unix:"$run/fastcgi.sock" /printlog=false > "$run/fastcgi.log" 2>&1 &
mono=$!
trap 'kill $mono 2>/dev/null; nginx -c "$run/nginx.conf" -s stop 2>/dev/null; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
nginx -c "$run/nginx.conf"
echo "The site is at http://127.0.0.1:$port/ (stop with Ctrl+C)"
wait $mono
