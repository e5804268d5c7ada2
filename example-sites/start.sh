#!/usr/bin/env bash
# Starts the two example sites on 127.0.0.1 (site A on 8081, site B on 8082, or the ports in
# VELBETO_PORT_A / VELBETO_PORT_B), each a web root served by fastcgi-mono-server4 behind nginx, and
# prints their URLs. "start.sh stop" stops them.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
run="$here/run"
stop() {
  [ -f "$run/nginx.pid" ] && kill "$(cat "$run/nginx.pid")" 2>/dev/null || true
  pkill -f "fastcgi-mono-server4.*$run" 2>/dev/null || true
  sleep 1
}
stop
[ "${1:-}" = "stop" ] && exit 0
if ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null || ! command -v mono >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete mono-fastcgi-server4 nginx-light >/dev/null
fi
[ -n "${SKIP_BUILD:-}" ] || dotnet build "$here/../VelbeTo.slnx" -nologo -v q -clp:ErrorsOnly >/dev/null
rm -rf "$run" && mkdir -p "$run/logs"
port_a=${VELBETO_PORT_A:-8081} port_b=${VELBETO_PORT_B:-8082}
declare -A ports=([a]=$port_a [b]=$port_b) fcgi=([a]=$((port_a + 1000)) [b]=$((port_b + 1000)))
servers=""
for s in a b; do
  root="$run/site$s"
  cp -r "$here/web" "$root"
  mkdir -p "$root/bin" "$root/App_Data/CMSModules/VelbeTo.Tools/Install"
  cp "$here"/../003_VelbeToTools/Install/*.xml "$root/App_Data/CMSModules/VelbeTo.Tools/Install/"
  # The module's page markup and resource strings
  cp -r "$here"/../003_VelbeToTools/CMSModules "$here"/../003_VelbeToTools/CMSResources "$root/"
  cp "$here/../stubs/sites/site$s.json" "$root/App_Data/standin.json"
  sed -i "s#@DATAFILE@#App_Data/standin.json#; s#@SITEURL@#http://127.0.0.1:${ports[$s]}/#" "$root/Web.config"
  # The extension repository's stand-in (stubs/ExtensionRepository); it and the data file's repository name this site's URL
  cp -r "$here/../stubs/ExtensionRepository" "$root/"
  sed -i "s#@SITEURL@#http://127.0.0.1:${ports[$s]}/#" "$root/App_Data/standin.json" "$root/ExtensionRepository/repository.json"
  cp "$here"/../tests/VelbeTo.Tests/bin/Debug/net48/{VelbeTo,VelbeTo.Core,VelbeTo.Tools,CMS.StandIn,VelbeTo.VendorStandIn}.dll "$root/bin/"
  MONO_IOMAP=all nohup fastcgi-mono-server4 --applications=/:"$root" --socket=tcp:127.0.0.1:${fcgi[$s]} \
    >"$run/logs/fastcgi-$s.log" 2>&1 &
  servers+="server { listen 127.0.0.1:${ports[$s]}; root $root;
    location / { fastcgi_pass 127.0.0.1:${fcgi[$s]}; include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO \"\"; fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; } }
"
done
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/logs/nginx-error.log;
events {}
http { access_log $run/logs/nginx-access.log; client_max_body_size 100m; fastcgi_read_timeout 600s;
$servers}
CONF
nginx -c "$run/nginx.conf" -p "$run"
for s in a b; do
  for i in $(seq 1 60); do
    curl -sf -o /dev/null "http://127.0.0.1:${ports[$s]}/Admin/Default.aspx" && break; sleep 1
  done
done
echo "Example site A: http://127.0.0.1:$port_a/  (agent: http://127.0.0.1:$port_a/CMSModules/VelbeTo/Agent.ashx)"
echo "Example site B: http://127.0.0.1:$port_b/  (agent: http://127.0.0.1:$port_b/CMSModules/VelbeTo/Agent.ashx)"
echo "Sign-in on both: administrator / admin-a (site A), admin-b (site B). Logs: $run/logs, App_Data/CMSModules/EventLog.log"
