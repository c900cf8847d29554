#!/bin/bash
# Stands in for the web server host (IIS/XSP): Debian's xsp4 fails under Mono 6.8 (TypeLoadException on
# Mono.Security.Protocol.Tls types in its Server class), so the ASP.NET applications run under Debian's other Mono
# host, fastcgi-mono-server4 (package mono-fastcgi-server4), behind nginx (package nginx-light), bound to 127.0.0.1.
# Nothing here is product code: the script writes an nginx configuration, starts both programs in the background
# and waits until the HTTP port answers.
#
# Start (one application, xsp4-like):   webhost.sh --port 8080 --address 127.0.0.1 --root DIR [--vpath /]
# Start (several applications on one port, as IIS virtual directories):
#   webhost.sh --port 80 --app /VaultService:VaultService --app /VaultIndexService:VaultIndexService ...
# HTTPS as well: --https PORT serves the same applications over TLS there too, with the certificate WEBHOST_CERT and
# its key WEBHOST_KEY (PEM files), by default a self-signed one for the address made once by openssl in the run folder.
# Stop:                                  webhost.sh --port 8080 --stop
# Settings (environment): WEBHOST_DIR (run folder, default /tmp/webhost-PORT: nginx.conf, fastcgi socket, logs,
# pids), WEBHOST_TIMEOUT (seconds a request may take, default 600), MONO_IOMAP (default all), WEBHOST_VERBOSE=1
# (fastcgi-mono-server4 logs every request to fastcgi.log).
# A missing host package is installed with apt-get when run as root.
set -e
PORT=8080
ADDRESS=127.0.0.1
ROOT=
VPATH=/
APPS=()
STOP=0
HTTPS_PORT=
while [ $# -gt 0 ]; do
	case "$1" in
		--port) PORT="$2"; shift 2 ;;
		--address) ADDRESS="$2"; shift 2 ;;
		--root) ROOT="$2"; shift 2 ;;
		--vpath) VPATH="$2"; shift 2 ;;
		--app) APPS+=("$2"); shift 2 ;;
		--stop) STOP=1; shift ;;
		--https) HTTPS_PORT="$2"; shift 2 ;;
		-h|--help) sed -n '2,17p' "$0"; exit 0 ;;
		*) echo "webhost.sh: unknown argument $1" >&2; exit 2 ;;
	esac
done
RUN="${WEBHOST_DIR:-/tmp/webhost-$PORT}"
TIMEOUT="${WEBHOST_TIMEOUT:-600}"

stop_pid() {
	# ends the process whose id the file holds, if it is still the program we started
	local f="$1" name="$2" pid
	[ -f "$f" ] || return 0
	pid="$(cat "$f")"
	if [ -n "$pid" ] && kill -0 "$pid" 2>/dev/null && grep -q "$name" "/proc/$pid/cmdline" 2>/dev/null; then
		kill "$pid" 2>/dev/null || true
		for _ in $(seq 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.25; done
	fi
	rm -f "$f"
}

if [ "$STOP" = 1 ]; then
	stop_pid "$RUN/nginx.pid" nginx
	stop_pid "$RUN/fastcgi.pid" fastcgi-mono-server4
	rm -f "$RUN/fastcgi.sock"
	echo "webhost.sh: stopped the host on port $PORT"
	exit 0
fi

[ -n "$ROOT" ] && APPS+=("$VPATH:$ROOT")
[ ${#APPS[@]} -gt 0 ] || { echo "webhost.sh: give --root DIR or --app VPATH:DIR" >&2; exit 2; }

# host programs from Debian's packages
if ! command -v fastcgi-mono-server4 >/dev/null || ! [ -x /usr/sbin/nginx ]; then
	[ "$(id -u)" = 0 ] || { echo "webhost.sh: install mono-fastcgi-server4 and nginx-light first" >&2; exit 1; }
	export DEBIAN_FRONTEND=noninteractive
	apt-get install -y -q --no-install-recommends mono-fastcgi-server4 nginx-light >/dev/null \
		|| { apt-get update -q >/dev/null && apt-get install -y -q --no-install-recommends mono-fastcgi-server4 nginx-light >/dev/null; }
fi

port_open() { (exec 3<>"/dev/tcp/$ADDRESS/$1") 2>/dev/null; }
if port_open "$PORT"; then
	echo "webhost.sh: something already answers on $ADDRESS:$PORT; stop it first (webhost.sh --port $PORT --stop)" >&2
	exit 1
fi
if [ -n "$HTTPS_PORT" ] && port_open "$HTTPS_PORT"; then
	echo "webhost.sh: something already answers on $ADDRESS:$HTTPS_PORT" >&2
	exit 1
fi

# applications: VPATH:DIR pairs with absolute folders, each holding Web.config and bin/
# (nginx maps each virtual path to its folder: fastcgi-mono-server4 finds the file from SCRIPT_FILENAME)
LIST=
LOCATIONS=
for a in "${APPS[@]}"; do
	v="${a%%:*}"; d="${a#*:}"
	[ -d "$d" ] || { echo "webhost.sh: application folder $d is missing" >&2; exit 1; }
	d="$(cd "$d" && pwd)"
	v="/${v#/}"; v="${v%/}"
	LIST="${LIST:+$LIST,}${v:-/}:$d"
	if [ -z "$v" ]; then
		LOCATIONS+="		location / { root $d; include $RUN/fastcgi.conf; }"$'\n'
	else
		LOCATIONS+="		location = $v { return 301 \$scheme://\$http_host$v/\$is_args\$args; }"$'\n'
		LOCATIONS+="		location ^~ $v/ { alias $d/; include $RUN/fastcgi.conf; }"$'\n'
		# IIS matches virtual folders whatever their case and gives the session cookie the path /: other
		# spellings go to this one through the host itself, their cookie path made /
		LOCATIONS+="		location ~* ^$v(/.*)?\$ { rewrite (?i)^$v(.*)\$ $v\$1 break; proxy_pass http://$ADDRESS:$PORT;"
		LOCATIONS+=" proxy_cookie_path ~^$v/?\$ /; include $RUN/proxy.conf; }"$'\n'
	fi
done

mkdir -p "$RUN/logs" "$RUN/tmp"
stop_pid "$RUN/nginx.pid" nginx
stop_pid "$RUN/fastcgi.pid" fastcgi-mono-server4
rm -f "$RUN/fastcgi.sock"

USERLINE=
[ "$(id -u)" = 0 ] && USERLINE="user root;"
SSL=
if [ -n "$HTTPS_PORT" ]; then
	CERT="${WEBHOST_CERT:-$RUN/cert.pem}"; KEY="${WEBHOST_KEY:-$RUN/key.pem}"
	[ -f "$CERT" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=$ADDRESS" -keyout "$KEY" -out "$CERT" 2>/dev/null
	SSL="		listen $ADDRESS:$HTTPS_PORT ssl; ssl_certificate $CERT; ssl_certificate_key $KEY;"
fi
# a folder URL gets its default document, as IIS serves it; everything else goes to the application
cat >"$RUN/fastcgi.conf" <<EOF
if (-f \${request_filename}Default.aspx) { rewrite ^(.*/)\$ \$1Default.aspx last; }
if (-f \${request_filename}default.aspx) { rewrite ^(.*/)\$ \$1default.aspx last; }
if (-f \${request_filename}index.aspx) { rewrite ^(.*/)\$ \$1index.aspx last; }
if (-f \${request_filename}index.html) { rewrite ^(.*/)\$ \$1index.html last; }
fastcgi_pass webhost_fastcgi;
# fastcgi-mono-server4 sends an empty stdout record when a page flushes nothing (Response.BufferOutput = false);
# without keep_conn nginx takes that record as the end of the page
fastcgi_keep_conn on;
fastcgi_read_timeout ${TIMEOUT}s;
fastcgi_send_timeout ${TIMEOUT}s;
fastcgi_param QUERY_STRING \$query_string;
fastcgi_param REQUEST_METHOD \$request_method;
fastcgi_param CONTENT_TYPE \$content_type;
fastcgi_param CONTENT_LENGTH \$content_length;
fastcgi_param SCRIPT_NAME \$uri;
fastcgi_param SCRIPT_FILENAME \$request_filename;
fastcgi_param PATH_TRANSLATED \$request_filename;
fastcgi_param PATH_INFO "";
fastcgi_param DOCUMENT_ROOT \$document_root;
fastcgi_param REQUEST_URI \$request_uri;
fastcgi_param DOCUMENT_URI \$document_uri;
fastcgi_param SERVER_PROTOCOL \$server_protocol;
fastcgi_param REQUEST_SCHEME \$scheme;
fastcgi_param HTTPS \$https if_not_empty;
fastcgi_param GATEWAY_INTERFACE CGI/1.1;
fastcgi_param SERVER_SOFTWARE nginx;
fastcgi_param REMOTE_ADDR \$remote_addr;
fastcgi_param REMOTE_PORT \$remote_port;
fastcgi_param REMOTE_USER \$remote_user;
fastcgi_param SERVER_ADDR \$server_addr;
fastcgi_param SERVER_PORT \$server_port;
fastcgi_param SERVER_NAME \$host;
EOF
cat >"$RUN/proxy.conf" <<EOF
proxy_set_header Host \$http_host;
proxy_http_version 1.1;
proxy_request_buffering off;
proxy_buffering off;
proxy_read_timeout ${TIMEOUT}s;
proxy_send_timeout ${TIMEOUT}s;
EOF
cat >"$RUN/nginx.conf" <<EOF
# written by webhost.sh: nginx in front of fastcgi-mono-server4 (stands in for IIS/XSP)
$USERLINE
daemon off;
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/logs/error.log;
events { worker_connections 256; }
http {
	access_log $RUN/logs/access.log;
	client_body_temp_path $RUN/tmp/body;
	fastcgi_temp_path $RUN/tmp/fastcgi;
	proxy_temp_path $RUN/tmp/proxy;
	uwsgi_temp_path $RUN/tmp/uwsgi;
	scgi_temp_path $RUN/tmp/scgi;
	client_max_body_size 0;
	# kept connections are reused: fastcgi-mono-server4 keeps each kept one counted towards /maxconns once nginx drops it
	upstream webhost_fastcgi { server unix:$RUN/fastcgi.sock; keepalive 32; }
	server {
		listen $ADDRESS:$PORT;
$SSL
		server_name localhost;
$LOCATIONS	}
}
EOF

export MONO_IOMAP="${MONO_IOMAP:-all}"
FARGS=(/applications="$LIST" /socket="unix:$RUN/fastcgi.sock" /maxconns=256 /maxreqs=256)
[ "${WEBHOST_VERBOSE:-0}" = 1 ] && FARGS+=(/printlog /loglevels=All)
nohup fastcgi-mono-server4 "${FARGS[@]}" >"$RUN/logs/fastcgi.log" 2>&1 </dev/null &
echo $! >"$RUN/fastcgi.pid"
for _ in $(seq 120); do [ -S "$RUN/fastcgi.sock" ] && break; kill -0 "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || break; sleep 0.25; done
[ -S "$RUN/fastcgi.sock" ] || { echo "webhost.sh: fastcgi-mono-server4 did not start; see $RUN/logs/fastcgi.log:" >&2; cat "$RUN/logs/fastcgi.log" >&2; exit 1; }

nohup /usr/sbin/nginx -c "$RUN/nginx.conf" -p "$RUN" >"$RUN/logs/nginx.out" 2>&1 </dev/null &
for _ in $(seq 120); do port_open "$PORT" && break; sleep 0.25; done
port_open "$PORT" || { echo "webhost.sh: nginx did not start; see $RUN/logs:" >&2; cat "$RUN/logs/nginx.out" "$RUN/logs/error.log" >&2 2>/dev/null; exit 1; }
echo "webhost.sh: serving $LIST on http://$ADDRESS:$PORT${HTTPS_PORT:+ and https://$ADDRESS:$HTTPS_PORT} (fastcgi-mono-server4 pid $(cat "$RUN/fastcgi.pid"), nginx pid $(cat "$RUN/nginx.pid" 2>/dev/null)); logs in $RUN/logs"
