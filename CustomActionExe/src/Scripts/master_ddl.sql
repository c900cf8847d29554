-- sgmaster: the schema shared by the source-control and work-item servers (users, groups, server settings).
-- PostgreSQL: every SQL Server database of the product is a schema of one database (see the SQL Server stand-in).
-- The installer splits this file on GO lines. Its collation marker is kept inside this comment, so the COLLATE clause it
-- writes stays a comment: case-insensitive logins and names are kept by lower() indexes instead. --INSTALL_USE CCCCCCCC
DO $$
BEGIN
	IF NOT EXISTS (SELECT 1 FROM pg_type t JOIN pg_namespace n ON n.oid = t.typnamespace WHERE t.typname = 'tinyint' AND n.nspname = 'public') THEN
		CREATE DOMAIN public.tinyint AS smallint CHECK (VALUE BETWEEN 0 AND 255);
	END IF;
END
$$
GO
CREATE SCHEMA IF NOT EXISTS sgmaster
GO
CREATE TABLE sgmaster.sgmastersettings (
	schemaversion text NOT NULL,
	serverurl text NOT NULL DEFAULT '',
	smtpserver text NOT NULL DEFAULT '',
	smtpserverport integer NOT NULL DEFAULT 25,
	smtpconnectiontimeout integer NOT NULL DEFAULT 100,
	smtpusessl boolean NOT NULL DEFAULT false,
	smtpauthenticationtype integer NOT NULL DEFAULT 0,
	smtpusername text NOT NULL DEFAULT '',
	smtppassword text NOT NULL DEFAULT '',
	emailfromaddress text NOT NULL DEFAULT '',
	digestsendtime timestamp NOT NULL DEFAULT '2000-01-01 06:00:00',
	digestlastsent timestamp NOT NULL DEFAULT '2000-01-01 00:00:00',
	activedirectorydomains text NOT NULL DEFAULT ''
)
GO
CREATE TABLE sgmaster.users (
	userid serial PRIMARY KEY,
	login text NOT NULL,
	password text NOT NULL DEFAULT '',
	name text NOT NULL DEFAULT '',
	email text NOT NULL DEFAULT '',
	description text NOT NULL DEFAULT '',
	defaultrights integer NOT NULL DEFAULT 0,
	active boolean NOT NULL DEFAULT true,
	authtype smallint NOT NULL DEFAULT 0,
	authdomain text NOT NULL DEFAULT '',
	usertype integer NOT NULL DEFAULT 0,
	createdate timestamp NOT NULL DEFAULT timezone('utc', now()),
	modifieddate timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE UNIQUE INDEX ixusers_login ON sgmaster.users (lower(login))
GO
CREATE TABLE sgmaster.groups (
	groupid serial PRIMARY KEY,
	name text NOT NULL,
	description text NOT NULL DEFAULT '',
	ownerid integer NULL,
	ownertype text NOT NULL DEFAULT 'U',
	active boolean NOT NULL DEFAULT true,
	createdate timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE UNIQUE INDEX ixgroups_name ON sgmaster.groups (lower(name))
GO
CREATE TABLE sgmaster.groupmembers (
	groupid integer NOT NULL REFERENCES sgmaster.groups (groupid) ON DELETE CASCADE,
	userid integer NOT NULL REFERENCES sgmaster.users (userid) ON DELETE CASCADE,
	PRIMARY KEY (groupid, userid)
)
GO
CREATE TABLE sgmaster.upgradehistory (
	upgradeid serial PRIMARY KEY,
	productdesc text NOT NULL DEFAULT '',
	sgmasterschemaversion text NULL,
	sgvaultschemaversion text NULL,
	sgvaultindexschemaversion text NULL,
	sgnotifyschemaversion text NULL,
	upgradedate timestamp NOT NULL DEFAULT timezone('utc', now()),
	upgradeuser text NOT NULL DEFAULT '',
	elapsedtime integer NOT NULL DEFAULT 0
)
GO
