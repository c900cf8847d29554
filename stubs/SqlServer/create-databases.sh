#!/bin/bash
# Stands in for the installer's database step (CustomActionExe) on the SQL Server stand-in's PostgreSQL: drops and
# recreates the schemas sgmaster, sgvault, sgvaultindex, sgnotify , sgdragnet and runs the product's scripts
# CustomActionExe/src/Scripts/{master,vault,index,notify}_{ddl,sp,data,upgrade}.sql in the installer's order through
# psql, each split on its GO lines as the installer splits it. Run as root after start.sh (PostgreSQL must be up).
# Then stores the admin password as the installer does (SetupForm: VaultUserCrypt.HashPassword("admin", pw) and
# UPDATE sgmaster.users SET password=... WHERE userid=1), with VaultLib's own HashPassword run by Mono's csharp shell
# (VaultLib must be built; else the password stays empty and the admin can't log in). Stores the server's RSA key pair
# as the installer does (SetupForm.AddSqlData: new RSAKeyValue(), Key.ToXmlString(true) inserted as tblvaultsettings'
# keyinfo), made by the same framework call in the csharp shell; the admin service's GetRSAKey answers it. No licence key.
# Settings (environment): SQLSERVER_PGDB (default vault), VAULT_ADMIN_PASSWORD (default admin).
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
SCRIPTS="$HERE/../../CustomActionExe/src/Scripts"
DB="${SQLSERVER_PGDB:-vault}"
read -r _ _ PGPORT _ <<<"$(pg_lsclusters -h | head -1)"
[ -n "$PGPORT" ] || { echo "create-databases.sh: no PostgreSQL cluster; run start.sh first" >&2; exit 1; }
psql_vault() { su postgres -c "PGOPTIONS='-c client_min_messages=warning' psql -X -q -v ON_ERROR_STOP=1 -p $PGPORT -d $DB $*"; }

echo "DROP SCHEMA IF EXISTS sgmaster, sgvault, sgvaultindex, sgnotify, sgdragnet CASCADE;" | psql_vault
for db in master dragnet vault index notify; do
	for part in ddl sp data upgrade; do
		f="$SCRIPTS/${db}_${part}.sql"
		[ -f "$f" ] || continue
		# the installer sends each GO-separated batch on its own; psql gets them as one transaction per file
		{ echo "SET ROLE vault;"; echo "BEGIN;"; sed -E 's/^[ \t]*GO[ \t]*\r?$/;/I' "$f"; echo ";"; echo "COMMIT;"; } | psql_vault >/dev/null \
			|| { echo "create-databases.sh: $f failed" >&2; exit 1; }
	done
done
echo "CREATE SCHEMA IF NOT EXISTS sgdragnet AUTHORIZATION vault;" | psql_vault
KEYINFO="$(csharp -r:System.Security -e 'print(new System.Security.Cryptography.Xml.RSAKeyValue().Key.ToXmlString(true));')"
{ echo "\\set keyinfo '$KEYINFO'"; echo "INSERT INTO sgvault.tblvaultsettings (keyinfo) VALUES (:'keyinfo');"; } | psql_vault
VAULTLIB="$HERE/../../VaultLib/bin/Release/net48/VaultLib.dll"
if [ -f "$VAULTLIB" ]; then
	HASH="$(VAULT_ADMIN_PASSWORD="${VAULT_ADMIN_PASSWORD:-admin}" csharp -r:"$VAULTLIB" -e 'print(VaultLib.VaultUserCrypt.HashPassword("admin", System.Environment.GetEnvironmentVariable("VAULT_ADMIN_PASSWORD")));')"
	echo "UPDATE sgmaster.users SET password = '$HASH' WHERE userid = 1;" | psql_vault
else
	echo "create-databases.sh: $VAULTLIB is not built; the admin password stays unset" >&2
fi
echo "create-databases.sh: databases sgmaster, sgdragnet, sgvault, sgvaultindex, sgnotify created in PostgreSQL database $DB"
