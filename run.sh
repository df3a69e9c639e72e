#!/usr/bin/env bash
# JellyPot: ./run.sh test | start | stop
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
RUN="$ROOT/run"
PORT=8080
FCGI_PORT=9081

install_missing() {
	local need=()
	command -v mono >/dev/null || need+=(mono-complete)
	command -v fastcgi-mono-server4 >/dev/null || need+=(mono-fastcgi-server4)
	command -v nginx >/dev/null || [ -x /usr/sbin/nginx ] || need+=(nginx-light)
	/usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null || need+=(python3-aiosmtpd)
	[ -e /usr/lib/libgdiplus.so ] || [ -e /usr/lib/libgdiplus.so.0 ] || ls /usr/lib/*/libgdiplus.so* >/dev/null 2>&1 || need+=(libgdiplus)
	if [ ${#need[@]} -gt 0 ]; then
		local sudo=""; [ "$(id -u)" = 0 ] || sudo=sudo
		$sudo apt-get update
		DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y "${need[@]}"
	fi
}

build() {
	dotnet build JellyPot.csproj -nologo -v q -clp:NoSummary
}

start_bg() { # name, command...
	local name=$1; shift
	nohup "$@" >"$RUN/$name.log" 2>&1 &
	echo $! >"$RUN/$name.pid"
}

case "${1:-}" in
test)
	install_missing
	build
	dotnet test tests/JellyPot.Tests/JellyPot.Tests.csproj -nologo --logger "console;verbosity=normal"
	;;
start)
	install_missing
	build
	mkdir -p "$RUN" web/bin
	cp bin/Debug/net48/Bet.JellyPot.dll bin/Debug/net48/Bet.JellyPot.pdb web/bin/ 2>/dev/null || cp bin/Debug/net48/Bet.JellyPot.dll web/bin/
	"$0" stop >/dev/null 2>&1 || true
	start_bg smtp /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525
	start_bg recaptcha /usr/bin/python3 stubs/recaptcha/server.py --port 8090
	start_bg fastcgi fastcgi-mono-server4 --applications=/:"$ROOT/web" --socket=tcp:127.0.0.1:$FCGI_PORT --printlog --loglevels=Standard
	sed -e "s|@ROOT@|$ROOT|g" -e "s|@RUN@|$RUN|g" -e "s|@PORT@|$PORT|g" -e "s|@FCGI_PORT@|$FCGI_PORT|g" conf/nginx.conf >"$RUN/nginx.conf"
	/usr/sbin/nginx -c "$RUN/nginx.conf" -p "$RUN"
	for _ in $(seq 50); do (echo >/dev/tcp/127.0.0.1/$FCGI_PORT) 2>/dev/null && break; sleep 0.2; done
	echo "JellyPot: http://127.0.0.1:$PORT/"
	;;
stop)
	[ -f "$RUN/nginx.pid" ] && /usr/sbin/nginx -c "$RUN/nginx.conf" -p "$RUN" -s quit 2>/dev/null || true
	for name in fastcgi smtp recaptcha; do
		if [ -f "$RUN/$name.pid" ]; then
			kill "$(cat "$RUN/$name.pid")" 2>/dev/null || true
			rm -f "$RUN/$name.pid"
		fi
	done
	;;
*)
	echo "usage: $0 test|start|stop" >&2; exit 2 ;;
esac
