-- Stands in for SQL Server's own system objects (not the product's): the server's logins (master.dbo.syslogins), its
-- databases (master..sysdatabases), each database's users (<db>..sysusers, served by fn_sysusers: the stand-in rewrites
-- the name), the login and user procedures (sp_addlogin, sp_grantlogin, sp_password, sp_droplogin, sp_grantdbaccess,
-- sp_revokedbaccess, sp_dropuser, sp_addrolemember, sp_droprolemember), fn_helpcollations(), SERVERPROPERTY(), DB_ID(),
-- DB_NAME(), sys.databases, DATABASEPROPERTYEX(), sp_dboption (ALTER DATABASE .. SET) and CONVERT(). A SQL Server database is a schema of the stand-in's PostgreSQL database; the procedures act on the
-- database the call runs in (the first schema of search_path, which the stand-in sets from the catalog, USE or the
-- three-part name). start.sh loads this file on every start; it only creates what is missing.
CREATE SCHEMA IF NOT EXISTS master;

CREATE TABLE IF NOT EXISTS master.syslogins (
	sid bytea NOT NULL DEFAULT uuid_send(gen_random_uuid()) PRIMARY KEY,
	name text NOT NULL,
	password text NULL,
	dbname text NOT NULL DEFAULT 'master',
	isntname integer NOT NULL DEFAULT 0,
	createdate timestamp NOT NULL DEFAULT timezone('utc', now())
);
CREATE UNIQUE INDEX IF NOT EXISTS ixsyslogins_name ON master.syslogins (lower(name));
INSERT INTO master.syslogins (sid, name, dbname) SELECT '\x01'::bytea, 'sa', 'master'
	WHERE NOT EXISTS (SELECT 1 FROM master.syslogins WHERE lower(name) = 'sa');

-- the users of every database (sysusers rows besides dbo) and their role memberships
CREATE TABLE IF NOT EXISTS master.dbusers (
	dbname text NOT NULL,
	uid serial NOT NULL,
	name text NOT NULL,
	sid bytea NOT NULL,
	createdate timestamp NOT NULL DEFAULT timezone('utc', now()),
	PRIMARY KEY (dbname, uid)
);
CREATE UNIQUE INDEX IF NOT EXISTS ixdbusers_name ON master.dbusers (lower(dbname), lower(name));
CREATE TABLE IF NOT EXISTS master.dbrolemembers (
	dbname text NOT NULL,
	rolename text NOT NULL,
	membername text NOT NULL,
	PRIMARY KEY (dbname, rolename, membername)
);

-- The database the current call runs in: the first schema of search_path.
CREATE OR REPLACE FUNCTION public.fn_currentdb() RETURNS text LANGUAGE sql STABLE AS $$
	SELECT lower(trim(both ' "' FROM split_part(current_setting('search_path'), ',', 1)))
$$;

-- The stand-in's server properties (its LOGINACK reports version 11.0.3128).
CREATE OR REPLACE FUNCTION public.serverproperty(p_name text) RETURNS text LANGUAGE sql STABLE AS $$
	SELECT CASE lower(p_name)
		WHEN 'productversion' THEN '11.0.3128.0'
		WHEN 'productlevel' THEN 'RTM'
		WHEN 'edition' THEN 'Developer Edition (64-bit)'
		WHEN 'engineedition' THEN '3'
		WHEN 'collation' THEN 'SQL_Latin1_General_CP1_CI_AS'
		WHEN 'machinename' THEN 'localhost'
		WHEN 'servername' THEN 'localhost'
		WHEN 'instancename' THEN NULL
		WHEN 'isintegratedsecurityonly' THEN '0'
		WHEN 'isclustered' THEN '0'
		WHEN 'isfulltextinstalled' THEN '0'
		WHEN 'issingleuser' THEN '0'
	END
$$;

-- A database's collation: the collation its tables' text columns are declared with (COLLATE in the scripts), else the
-- server's (SERVERPROPERTY('Collation'), the collation the stand-in declares for every text column it sends).
CREATE OR REPLACE FUNCTION public.fn_dbcollation(p_schema oid) RETURNS text LANGUAGE sql STABLE AS $$
	SELECT coalesce((SELECT c.collname::text FROM pg_attribute a JOIN pg_class t ON t.oid = a.attrelid JOIN pg_collation c ON c.oid = a.attcollation
		WHERE t.relnamespace = p_schema AND t.relkind IN ('r', 'p') AND a.attnum > 0 AND NOT a.attisdropped AND c.collname <> 'default'
		GROUP BY c.collname ORDER BY count(*) DESC, c.collname LIMIT 1), public.serverproperty('Collation'))
$$;

-- A database exists when its schema holds tables (start.sh makes the product's schemas empty before the installer runs);
-- master always exists.
CREATE OR REPLACE VIEW master.sysdatabases AS
	SELECT n.nspname::text AS name, n.oid::integer AS dbid, public.fn_dbcollation(n.oid) AS collation,
		timezone('utc', now())::timestamp AS crdate, 0 AS status, 90 AS cmptlevel
	FROM pg_namespace n
	WHERE n.nspname = 'master'
		OR (n.nspname NOT LIKE 'pg\_%' AND n.nspname NOT IN ('public', 'information_schema')
			AND EXISTS (SELECT 1 FROM pg_class c WHERE c.relnamespace = n.oid AND c.relkind IN ('r', 'p')));

CREATE OR REPLACE FUNCTION public.db_id(p_name text DEFAULT NULL) RETURNS integer LANGUAGE sql STABLE AS $$
	SELECT d.dbid FROM master.sysdatabases d WHERE lower(d.name) = lower(coalesce(p_name, public.fn_currentdb()))
$$;

CREATE OR REPLACE FUNCTION public.db_name(p_dbid integer DEFAULT NULL) RETURNS text LANGUAGE sql STABLE AS $$
	SELECT CASE WHEN p_dbid IS NULL THEN public.fn_currentdb() ELSE (SELECT d.name FROM master.sysdatabases d WHERE d.dbid = p_dbid) END
$$;

-- sysusers of one database: dbo (uid 1, the login sa), the fixed role db_owner (uid 16384) and the users granted access.
CREATE OR REPLACE FUNCTION public.fn_sysusers(p_dbname text)
RETURNS TABLE (uid integer, status integer, name text, sid bytea, createdate timestamp, hasdbaccess integer, islogin integer,
	isntname integer, issqluser integer, issqlrole integer)
LANGUAGE sql STABLE AS $$
	SELECT 1, 2, 'dbo'::text, '\x01'::bytea, timezone('utc', now())::timestamp, 1, 1, 0, 1, 0
	UNION ALL
	SELECT 16384, 0, 'db_owner'::text, NULL::bytea, timezone('utc', now())::timestamp, 0, 0, 0, 0, 1
	UNION ALL
	SELECT u.uid + 4, 2, u.name, u.sid, u.createdate, 1, 1, coalesce(l.isntname, 0), 1 - coalesce(l.isntname, 0), 0
	FROM master.dbusers u LEFT JOIN master.syslogins l ON l.sid = u.sid
	WHERE lower(u.dbname) = lower(p_dbname)
$$;

CREATE OR REPLACE FUNCTION public.fn_helpcollations() RETURNS TABLE (name text, description text) LANGUAGE sql IMMUTABLE AS $$
	SELECT * FROM (VALUES
		('Latin1_General_BIN', 'Latin1-General, binary sort'),
		('Latin1_General_CI_AI', 'Latin1-General, case-insensitive, accent-insensitive, kanatype-insensitive, width-insensitive'),
		('Latin1_General_CI_AS', 'Latin1-General, case-insensitive, accent-sensitive, kanatype-insensitive, width-insensitive'),
		('Latin1_General_CS_AS', 'Latin1-General, case-sensitive, accent-sensitive, kanatype-insensitive, width-insensitive'),
		('SQL_Latin1_General_CP1_CI_AS', 'Latin1-General, case-insensitive, accent-sensitive, kanatype-insensitive, width-insensitive for Unicode Data, SQL Server Sort Order 52 on Code Page 1252 for non-Unicode Data'),
		('SQL_Latin1_General_CP1_CS_AS', 'Latin1-General, case-sensitive, accent-sensitive, kanatype-insensitive, width-insensitive for Unicode Data, SQL Server Sort Order 51 on Code Page 1252 for non-Unicode Data')
	) AS c(name, description)
$$;

-- A SQL Server login with a password.
CREATE OR REPLACE PROCEDURE public.sp_addlogin(loginame text, passwd text DEFAULT NULL, defdb text DEFAULT 'master',
	deflanguage text DEFAULT NULL, sid bytea DEFAULT NULL, encryptopt text DEFAULT NULL, INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
	IF EXISTS (SELECT 1 FROM master.syslogins l WHERE lower(l.name) = lower(loginame)) THEN
		RAISE EXCEPTION 'The server principal ''%'' already exists.', loginame;
	END IF;
	INSERT INTO master.syslogins (sid, name, password, dbname, isntname)
		VALUES (coalesce(sid, uuid_send(gen_random_uuid())), loginame, md5(coalesce(passwd, '')), coalesce(defdb, 'master'), 0);
END
$$;

-- A Windows account's login.
CREATE OR REPLACE PROCEDURE public.sp_grantlogin(loginame text, INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
	IF NOT EXISTS (SELECT 1 FROM master.syslogins l WHERE lower(l.name) = lower(loginame)) THEN
		INSERT INTO master.syslogins (name, isntname) VALUES (loginame, 1);
	END IF;
END
$$;

CREATE OR REPLACE PROCEDURE public.sp_password(old text DEFAULT NULL, new text DEFAULT NULL, loginame text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
	UPDATE master.syslogins l SET password = md5(coalesce(new, '')) WHERE lower(l.name) = lower(loginame) AND l.isntname = 0;
	IF NOT FOUND THEN
		RAISE EXCEPTION 'Cannot alter the login ''%'', because it does not exist or you do not have permission.', loginame;
	END IF;
END
$$;

CREATE OR REPLACE PROCEDURE public.sp_droplogin(loginame text, INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
DECLARE
	v_sid bytea;
BEGIN
	SELECT l.sid INTO v_sid FROM master.syslogins l WHERE lower(l.name) = lower(loginame);
	IF v_sid IS NULL THEN
		RAISE EXCEPTION 'The login ''%'' does not exist.', loginame;
	END IF;
	IF EXISTS (SELECT 1 FROM master.dbusers u WHERE u.sid = v_sid) THEN
		RAISE EXCEPTION 'Login ''%'' is aliased or mapped to a user in one or more database(s). Drop the user or alias before dropping the login.', loginame;
	END IF;
	DELETE FROM master.syslogins l WHERE l.sid = v_sid;
END
$$;

-- Gives a login access to the current database as a user (named like the login unless name_in_db is given).
CREATE OR REPLACE PROCEDURE public.sp_grantdbaccess(loginame text, name_in_db text DEFAULT NULL, INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
DECLARE
	v_db text := public.fn_currentdb();
	v_sid bytea;
BEGIN
	SELECT l.sid INTO v_sid FROM master.syslogins l WHERE lower(l.name) = lower(loginame);
	IF v_sid IS NULL THEN
		RAISE EXCEPTION '''%'' is not a valid login or you do not have permission.', loginame;
	END IF;
	IF EXISTS (SELECT 1 FROM public.fn_sysusers(v_db) u WHERE lower(u.name) = lower(coalesce(name_in_db, loginame)) OR u.sid = v_sid) THEN
		RAISE EXCEPTION 'User, group, or role ''%'' already exists in the current database.', coalesce(name_in_db, loginame);
	END IF;
	INSERT INTO master.dbusers (dbname, name, sid) VALUES (v_db, coalesce(name_in_db, loginame), v_sid);
END
$$;

CREATE OR REPLACE PROCEDURE public.sp_revokedbaccess(name_in_db text, INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
DECLARE
	v_db text := public.fn_currentdb();
BEGIN
	DELETE FROM master.dbusers u WHERE lower(u.dbname) = v_db AND lower(u.name) = lower(name_in_db);
	IF NOT FOUND THEN
		RAISE EXCEPTION 'User ''%'' does not exist in the current database.', name_in_db;
	END IF;
	DELETE FROM master.dbrolemembers m WHERE lower(m.dbname) = v_db AND lower(m.membername) = lower(name_in_db);
END
$$;

CREATE OR REPLACE PROCEDURE public.sp_dropuser(name_in_db text, INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
	CALL public.sp_revokedbaccess(name_in_db, returnvalue);
END
$$;

CREATE OR REPLACE PROCEDURE public.sp_addrolemember(rolename text, membername text, INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
DECLARE
	v_db text := public.fn_currentdb();
BEGIN
	IF NOT EXISTS (SELECT 1 FROM public.fn_sysusers(v_db) u WHERE lower(u.name) = lower(rolename) AND u.issqlrole = 1) THEN
		RAISE EXCEPTION 'Cannot alter the role ''%'', because it does not exist or you do not have permission.', rolename;
	END IF;
	IF NOT EXISTS (SELECT 1 FROM public.fn_sysusers(v_db) u WHERE lower(u.name) = lower(membername)) THEN
		RAISE EXCEPTION 'User or role ''%'' does not exist in this database.', membername;
	END IF;
	INSERT INTO master.dbrolemembers (dbname, rolename, membername) VALUES (v_db, lower(rolename), lower(membername)) ON CONFLICT DO NOTHING;
END
$$;

CREATE OR REPLACE PROCEDURE public.sp_droprolemember(rolename text, membername text, INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM master.dbrolemembers m WHERE lower(m.dbname) = public.fn_currentdb() AND m.rolename = lower(sp_droprolemember.rolename) AND m.membername = lower(sp_droprolemember.membername);
END
$$;

-- COUNT is int in SQL Server (COUNT_BIG is bigint): the stand-in rewrites count(...) in client SQL to count_int(...).
CREATE OR REPLACE FUNCTION public.fn_count_step(n integer) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT n + 1';
CREATE OR REPLACE FUNCTION public.fn_count_step(n integer, v anyelement) RETURNS integer LANGUAGE sql IMMUTABLE STRICT AS 'SELECT n + 1';
CREATE OR REPLACE AGGREGATE public.count_int(*) (SFUNC = public.fn_count_step, STYPE = integer, INITCOND = '0');
CREATE OR REPLACE AGGREGATE public.count_int(anyelement) (SFUNC = public.fn_count_step, STYPE = integer, INITCOND = '0');

-- sys.databases: each database's options as PostgreSQL has them. Statistics are kept up to date by autovacuum's analyze
-- (on when autovacuum and track_counts are on and no table of the database has autovacuum_enabled = false, which
-- ALTER DATABASE .. SET AUTO_UPDATE_STATISTICS OFF sets, see sp_dboption); it runs in the background, never while a
-- query waits, so there is no asynchronous mode to switch; PostgreSQL never closes a database when its last user
-- leaves (no auto close) and has no per-database user access modes.
CREATE SCHEMA IF NOT EXISTS sys;
CREATE OR REPLACE FUNCTION public.fn_autoupdatestats(p_dbname text) RETURNS boolean LANGUAGE sql STABLE AS $$
	SELECT current_setting('autovacuum') = 'on' AND current_setting('track_counts') = 'on'
		AND NOT EXISTS (SELECT 1 FROM pg_class t JOIN pg_namespace n ON n.oid = t.relnamespace
			WHERE lower(n.nspname) = lower(p_dbname) AND t.relkind IN ('r', 'p') AND 'autovacuum_enabled=false' = ANY(t.reloptions))
$$;
CREATE OR REPLACE VIEW sys.databases AS
	SELECT d.name, d.dbid AS database_id, d.collation AS collation_name, d.cmptlevel AS compatibility_level,
		'ONLINE'::text AS state_desc, 'MULTI_USER'::text AS user_access_desc,
		current_setting('default_transaction_read_only') = 'on' AS is_read_only,
		false AS is_auto_close_on, public.fn_autoupdatestats(d.name) AS is_auto_update_stats_on,
		false AS is_auto_update_stats_async_on
	FROM master.sysdatabases d;

-- DATABASEPROPERTYEX(database, property): sql_variant, which the stand-in sends from jsonb (int for the Is* properties,
-- nvarchar for the names); NULL for an unknown database or property.
CREATE OR REPLACE FUNCTION public.databasepropertyex(p_dbname text, p_property text) RETURNS jsonb LANGUAGE sql STABLE AS $$
	SELECT CASE lower(p_property)
		WHEN 'collation' THEN to_jsonb(d.collation_name)
		WHEN 'isautoclose' THEN to_jsonb(d.is_auto_close_on::int)
		WHEN 'isautoupdatestatistics' THEN to_jsonb(d.is_auto_update_stats_on::int)
		WHEN 'isautocreatestatistics' THEN to_jsonb(d.is_auto_update_stats_on::int)
		WHEN 'status' THEN to_jsonb(d.state_desc)
		WHEN 'useraccess' THEN to_jsonb(d.user_access_desc)
		WHEN 'updateability' THEN to_jsonb(CASE WHEN d.is_read_only THEN 'READ_ONLY' ELSE 'READ_WRITE' END)
	END
	FROM sys.databases d WHERE lower(d.name) = lower(p_dbname)
$$;

-- A database option (ALTER DATABASE db SET option [value] comes here): AUTO_UPDATE_STATISTICS (or 'auto update
-- statistics') OFF turns autovacuum, and with it its analyze, off for the database's tables, ON turns it back on; the
-- options PostgreSQL has no counterpart for (AUTO_CLOSE, AUTO_UPDATE_STATISTICS_ASYNC, SINGLE_USER, MULTI_USER ...)
-- change nothing.
CREATE OR REPLACE PROCEDURE public.sp_dboption(dbname text, optname text DEFAULT NULL, optvalue text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
DECLARE
	v_table text;
BEGIN
	IF public.db_id(dbname) IS NULL THEN
		RAISE EXCEPTION 'Database ''%'' does not exist. Make sure that the name is entered correctly.', dbname;
	END IF;
	IF replace(lower(optname), ' ', '_') = 'auto_update_statistics' THEN
		IF lower(coalesce(optvalue, '')) NOT IN ('on', 'off', 'true', 'false') THEN
			RAISE EXCEPTION 'Incorrect syntax near ''%''.', coalesce(optvalue, optname);
		END IF;
		FOR v_table IN SELECT format('%I.%I', n.nspname, t.relname) FROM pg_class t JOIN pg_namespace n ON n.oid = t.relnamespace
			WHERE lower(n.nspname) = lower(dbname) AND t.relkind = 'r'
		LOOP
			IF lower(optvalue) IN ('on', 'true') THEN
				EXECUTE 'ALTER TABLE ' || v_table || ' RESET (autovacuum_enabled)';
			ELSE
				EXECUTE 'ALTER TABLE ' || v_table || ' SET (autovacuum_enabled = false)';
			END IF;
		END LOOP;
	END IF;
END
$$;

-- CONVERT(type, value): the stand-in rewrites it to fn_convert(NULL::type, value), the value cast to the type.
CREATE OR REPLACE FUNCTION public.fn_convert(p_type anyelement, p_value anycompatible) RETURNS anyelement LANGUAGE plpgsql STABLE AS $$
DECLARE
	v_result ALIAS FOR $0;
BEGIN
	EXECUTE format('SELECT $1::%s', pg_typeof(p_type)) INTO v_result USING p_value;
	RETURN v_result;
END
$$;
