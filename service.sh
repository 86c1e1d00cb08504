#!/usr/bin/env bash
# Starts and stops the Lanlazo Touch API under its IIS stand-in: fastcgi-mono-server4 behind nginx, on 127.0.0.1.
# Settings: PORT (HTTP, default 9000), FASTCGI_PORT (default PORT+100). State, logs and PIDs go to run/.
#   ./service.sh start   builds if needed, creates src/App_Data/LanlazoTouch.db from the schema and seed when missing
#   ./service.sh stop
set -e
cd "$(dirname "$0")"
PORT=${PORT:-9000}
FASTCGI_PORT=${FASTCGI_PORT:-$((PORT + 100))}
RUN="$PWD/run"
SITE="$PWD/src"

stop() {
  for name in nginx fastcgi; do
    if [ -f "$RUN/$name.pid" ]; then kill "$(cat "$RUN/$name.pid")" 2>/dev/null || true; rm -f "$RUN/$name.pid"; fi
  done
}

case "$1" in
  start)
    stop
    mkdir -p "$RUN/tmp" "$SITE/App_Data"
    dotnet build "$SITE/SolneLia.csproj" -nologo -v q
    if [ ! -f "$SITE/App_Data/LanlazoTouch.db" ]; then
      cat "$SITE/Database/LanlazoTouch.sql" stubs/seed.sql | sqlite3 "$SITE/App_Data/LanlazoTouch.db"
    fi
    cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/tmp/body; fastcgi_temp_path $RUN/tmp/fastcgi; proxy_temp_path $RUN/tmp/proxy;
  uwsgi_temp_path $RUN/tmp/uwsgi; scgi_temp_path $RUN/tmp/scgi;
  server {
    listen 127.0.0.1:$PORT;
    root $SITE;
    location / {
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF
    nohup fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FASTCGI_PORT > "$RUN/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    nohup nginx -c "$RUN/nginx.conf" > "$RUN/nginx.log" 2>&1 &
    echo $! > "$RUN/nginx.pid"
    for i in $(seq 1 60); do
      code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/LanlazoTouch/OData4/\$metadata" || true)
      if [ "$code" = 200 ]; then echo "Lanlazo Touch API on http://127.0.0.1:$PORT/LanlazoTouch/OData4/"; exit 0; fi
      sleep 1
    done
    echo "the service did not answer \$metadata (last status $code): see $RUN/fastcgi.log" >&2; exit 1 ;;
  stop) stop ;;
  *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
