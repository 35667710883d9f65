#!/usr/bin/env bash
# Builds Analytical Reporting, then serves web/ at http://127.0.0.1:8080/AnalyticalReporting/
# with Mono's FastCGI server behind nginx. Stop with Ctrl+C.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port="${PORT:-8080}"
fcgi_port="${FCGI_PORT:-9000}"

need=()
command -v mono >/dev/null || need+=(mono-runtime libmono-system-web4.0-cil)
command -v fastcgi-mono-server4 >/dev/null || need+=(mono-fastcgi-server4)
command -v nginx >/dev/null || need+=(nginx-light)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}"
fi

dotnet build "$here/src/AnalyticalReporting.csproj" -nologo -v q

run="$(mktemp -d)"
ln -s "$here/web" "$run/AnalyticalReporting"
mkdir -p "$run/logs" "$run/tmp"
cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/logs/error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $run/tmp;
  fastcgi_temp_path $run/tmp;
  proxy_temp_path $run/tmp;
  server {
    listen 127.0.0.1:$port;
    root $run;
    location = / { return 302 /AnalyticalReporting/InfoView/start.aspx; }
    location /AnalyticalReporting/ {
      fastcgi_pass 127.0.0.1:$fcgi_port;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF

fastcgi-mono-server4 /applications=/AnalyticalReporting:"$here/web" /socket=tcp:127.0.0.1:$fcgi_port > "$run/logs/mono.log" 2>&1 &
mono_pid=$!
trap 'kill $mono_pid 2>/dev/null; nginx -p "$run" -c "$run/nginx.conf" -s stop 2>/dev/null; rm -rf "$run"' EXIT INT TERM
nginx -p "$run" -c "$run/nginx.conf"
echo "Analytical Reporting: http://127.0.0.1:$port/AnalyticalReporting/InfoView/start.aspx"
wait $mono_pid
