#!/bin/bash
# Stand-in for the web station's hosting: assembles a web root in a temp folder (Web.config, the
# plugin and stand-in assemblies in bin/, the plugin folder) and serves it on 127.0.0.1:8089 until
# Ctrl+C. Debian 12's xsp4 does not start under its Mono 6.8 (TypeLoadException: Mono.Security has
# no Protocol.Tls), so fastcgi-mono-server4 runs the pages behind nginx. Build the solution first.
set -e
cd "$(dirname "$0")/../.."
W=$(mktemp -d)
mkdir -p "$W/bin" "$W/plugins"
cp stubs/WebRoot/Web.config "$W/"
cp PlgElasticReport/bin/Debug/net48/*.dll "$W/bin/"
cp -r PlgElasticReport/plugins/ElasticReport "$W/plugins/"
cat > "$W/nginx.conf" <<END
daemon off; pid $W/nginx.pid; error_log stderr; events {}
http { access_log off; server { listen 127.0.0.1:8089; root $W;
  location / { include /etc/nginx/fastcgi.conf; fastcgi_pass 127.0.0.1:9089; } } }
END
SCADA_SERVER_DIR="${SCADA_SERVER_DIR:-$PWD/stubs/ServerData}" \
  fastcgi-mono-server4 /applications=/:"$W" /socket=tcp:127.0.0.1:9089 &
FCGI=$!
trap 'kill $FCGI' EXIT
echo "Web root $W, serving http://127.0.0.1:8089/"
nginx -c "$W/nginx.conf"
