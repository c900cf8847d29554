#!/bin/bash
# Installs what is missing, builds Vault.sln and runs every test assembly under Mono; ends with "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
if [ "$(id -u)" = 0 ]; then bash .ci/setup || exit 1; fi
dotnet build Vault.sln -c Release -nologo -v q -clp:ErrorsOnly || { echo "0 passed, 1 failed (build)"; exit 1; }
# as root: PostgreSQL and the SQL Server stand-in (stubs/SqlServer) with the product's databases, for the database tests
if [ "$(id -u)" = 0 ]; then bash stubs/SqlServer/start.sh && bash stubs/SqlServer/create-databases.sh || echo "tests/run.sh: the SQL Server stand-in did not start"; fi
# as root: the server (012) and the work-item service (032) under the web host on a free port, for tests/EndToEnd.Tests (VAULT_E2E_URL); stopped at the end
if [ "$(id -u)" = 0 ]; then E2E_PORT=$((20000 + RANDOM % 20000)); bash stubs/WebHost/webhost.sh --port $E2E_PORT --app /VaultService:$PWD/012_VaultService --app /VaultPro:$PWD/032_DragnetWebService >/dev/null && export VAULT_E2E_URL=http://127.0.0.1:$E2E_PORT/VaultService; fi
PKGS=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
RUNNER="$PKGS/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
passed=0; failed=0
for dll in tests/*/bin/Release/net48/*.Tests.dll; do
	# the assemblies that reach the server run in the runner's domain: unloading their own domain aborted Mono's timer thread while it
	# sorted the timers of their finished requests (Array.Sort wraps the abort), leaving the runner spinning at exit. VaultShadowFolder's
	# keeps its domain: its App.config holds the service's settings, which the runner's domain would not have.
	domains=""; case "$dll" in *EndToEnd*|*VaultIndexService*|*DragnetVsipClient*|*VaultClientPresentationLib*|*VaultVsipClient*) domains="-appdomains denied";; esac
	out=$(MONO_IOMAP=all MONO_XMLSERIALIZER_THS=no timeout 600 xvfb-run -a mono "$RUNNER" "$dll" -nologo -noshadow -parallel none $domains 2>&1)
	echo "$out" | grep -v '^\s*$'
	line=$(echo "$out" | grep -E "Total: [0-9]+" | tail -1)
	if [ -z "$line" ]; then failed=$((failed+1)); continue; fi
	total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
	bad=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+), Failed: ([0-9]+).*/\1+\2/')
	skip=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
	failed=$((failed+bad)); passed=$((passed+total-bad-skip))
done
[ -n "${VAULT_E2E_URL:-}" ] && bash stubs/WebHost/webhost.sh --port $E2E_PORT --stop >/dev/null
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
