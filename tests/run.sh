#!/bin/bash
# Installs what is missing, builds Vault.sln and runs every test assembly under Mono; ends with "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
if [ "$(id -u)" = 0 ]; then bash .ci/setup || exit 1; fi
dotnet build Vault.sln -c Release -nologo -v q -clp:ErrorsOnly || { echo "0 passed, 1 failed (build)"; exit 1; }
# as root: PostgreSQL and the SQL Server stand-in (stubs/SqlServer) with the product's databases, for the database tests
if [ "$(id -u)" = 0 ]; then bash stubs/SqlServer/start.sh && bash stubs/SqlServer/create-databases.sh || echo "tests/run.sh: the SQL Server stand-in did not start"; fi
# as root: the server (012) and the work-item service (032) under the web host on a free port, for tests/EndToEnd.Tests (VAULT_E2E_URL); stopped at the end
if [ "$(id -u)" = 0 ]; then E2E_PORT=$((20000 + RANDOM % 20000)); bash stubs/WebHost/webhost.sh --port $E2E_PORT --app /VaultService:$PWD/VaultService --app /VaultPro:$PWD/DragnetWebService >/dev/null && export VAULT_E2E_URL=http://127.0.0.1:$E2E_PORT/VaultService; fi
PKGS=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
RUNNER="$PKGS/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
# one X server for the whole run, its messages in $XLOG (xvfb-run started and killed one per assembly, its messages sent to
# /dev/null; one assembly once lost its display); reached again before each assembly, started anew (saying so) when it can't be
XLOG=$(mktemp /tmp/tests-xvfb.XXXXXX); XPID=
start_x() {
	[ -n "$XPID" ] && kill $XPID 2>/dev/null
	XNUM=90; while [ -e /tmp/.X$XNUM-lock ]; do XNUM=$((XNUM+1)); done
	Xvfb :$XNUM -screen 0 1280x1024x24 -nolisten tcp -noreset >>"$XLOG" 2>&1 & XPID=$!
	export DISPLAY=:$XNUM
	for _ in $(seq 100); do xdpyinfo >/dev/null 2>&1 && return 0; kill -0 $XPID 2>/dev/null || break; sleep 0.1; done
	echo "tests/run.sh: the X server $DISPLAY did not start; it said:"; cat "$XLOG"
}
x_reached() { xdpyinfo >/dev/null 2>&1 || { echo "tests/run.sh: the X server $DISPLAY can't be reached ${1}; it said:"; tail -20 "$XLOG"; false; }; }
start_x
passed=0; failed=0
for dll in tests/*/bin/Release/net48/*.Tests.dll; do
	x_reached "before $(basename "$dll")" || start_x
	# the assemblies that reach the server run in the runner's domain: unloading their own domain aborted Mono's timer thread while it
	# sorted the timers of their finished requests (Array.Sort wraps the abort), leaving the runner spinning at exit. VaultShadowFolder's
	# keeps its domain: its App.config holds the service's settings, which the runner's domain would not have.
	domains=""; case "$dll" in *EndToEnd*|*VaultIndexService*|*DragnetVsipClient*|*VaultClientPresentationLib*|*VaultVsipClient*) domains="-appdomains denied";; esac
	out=$(MONO_IOMAP=all MONO_XMLSERIALIZER_THS=no timeout 1800 mono "$RUNNER" "$dll" -nologo -noshadow -parallel none $domains 2>&1); rc=$?
	echo "$out" | grep -v '^\s*$'
	line=$(echo "$out" | grep -E "Total: [0-9]+" | tail -1)
	if [ -z "$line" ]; then
		echo "tests/run.sh: $(basename "$dll") ended without its summary (exit $rc$([ $rc = 124 ] && echo ', stopped after 1800 s'))"
		x_reached "after it"; failed=$((failed+1)); continue
	fi
	total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
	bad=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+), Failed: ([0-9]+).*/\1+\2/')
	skip=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
	failed=$((failed+bad)); passed=$((passed+total-bad-skip))
done
[ -n "${VAULT_E2E_URL:-}" ] && bash stubs/WebHost/webhost.sh --port $E2E_PORT --stop >/dev/null
kill $XPID 2>/dev/null; rm -f "$XLOG"
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
