-- sgmaster stored procedures, as PostgreSQL procedures (see vault_sp.sql for the conventions).
-- The installer splits this file on GO lines.
DROP PROCEDURE IF EXISTS sgmaster.spchangepassword
GO
CREATE PROCEDURE sgmaster.spchangepassword(
	userid integer DEFAULT NULL,
	password text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgmaster, sgvault, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgmaster.users AS u SET password = coalesce(spchangepassword.password, ''), modifieddate = timezone('utc', now())
		WHERE u.userid = spchangepassword.userid;
	IF NOT FOUND THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgmaster.spgetactivedirectorydomains
GO
CREATE PROCEDURE sgmaster.spgetactivedirectorydomains(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgmaster, sgvault, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT s.activedirectorydomains::text FROM sgmaster.sgmastersettings s LIMIT 1;
END
$$
GO
DROP PROCEDURE IF EXISTS sgmaster.spsetactivedirectorydomains
GO
CREATE PROCEDURE sgmaster.spsetactivedirectorydomains(
	domains text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgmaster, sgvault, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgmaster.sgmastersettings AS s SET activedirectorydomains = coalesce(domains, '');
END
$$
GO
DROP PROCEDURE IF EXISTS sgmaster.spgetemailsettings
GO
CREATE PROCEDURE sgmaster.spgetemailsettings(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgmaster, sgvault, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT s.serverurl::text, s.smtpserver::text, s.smtpserverport::integer, s.smtpconnectiontimeout::integer,
		s.smtpusessl::boolean, s.smtpauthenticationtype::integer, s.smtpusername::text, s.smtppassword::text,
		s.emailfromaddress::text, s.digestsendtime::timestamp, s.digestlastsent::timestamp
		FROM sgmaster.sgmastersettings s LIMIT 1;
END
$$
GO
DROP PROCEDURE IF EXISTS sgmaster.spsetemailsettings
GO
CREATE PROCEDURE sgmaster.spsetemailsettings(
	serverurl text DEFAULT NULL,
	smtpserver text DEFAULT NULL,
	smtpserverport integer DEFAULT NULL,
	smtpconnectiontimeout integer DEFAULT NULL,
	smtpusessl boolean DEFAULT NULL,
	smtpauthenticationtype integer DEFAULT NULL,
	smtpusername text DEFAULT NULL,
	smtppassword text DEFAULT NULL,
	emailfromaddress text DEFAULT NULL,
	digestsendtime timestamp DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgmaster, sgvault, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgmaster.sgmastersettings AS s SET
		serverurl = coalesce(spsetemailsettings.serverurl, s.serverurl),
		smtpserver = coalesce(spsetemailsettings.smtpserver, s.smtpserver),
		smtpserverport = coalesce(spsetemailsettings.smtpserverport, s.smtpserverport),
		smtpconnectiontimeout = coalesce(spsetemailsettings.smtpconnectiontimeout, s.smtpconnectiontimeout),
		smtpusessl = coalesce(spsetemailsettings.smtpusessl, s.smtpusessl),
		smtpauthenticationtype = coalesce(spsetemailsettings.smtpauthenticationtype, s.smtpauthenticationtype),
		smtpusername = coalesce(spsetemailsettings.smtpusername, s.smtpusername),
		smtppassword = coalesce(spsetemailsettings.smtppassword, s.smtppassword),
		emailfromaddress = coalesce(spsetemailsettings.emailfromaddress, s.emailfromaddress),
		digestsendtime = coalesce(spsetemailsettings.digestsendtime, s.digestsendtime);
END
$$
GO
DROP PROCEDURE IF EXISTS sgmaster.spupdatedigestlastsent
GO
CREATE PROCEDURE sgmaster.spupdatedigestlastsent(
	digestlastsent timestamp DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgmaster, sgvault, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgmaster.sgmastersettings AS s SET digestlastsent = coalesce(spupdatedigestlastsent.digestlastsent, timezone('utc', now()));
END
$$
GO
DROP PROCEDURE IF EXISTS sgmaster.spgetlogin
GO
CREATE PROCEDURE sgmaster.spgetlogin(
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgmaster, sgvault, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT u.login::text FROM sgmaster.users u WHERE u.userid = spgetlogin.userid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgmaster.spgetgroupsforreporproj
GO
CREATE PROCEDURE sgmaster.spgetgroupsforreporproj(
	id integer DEFAULT NULL,
	jointype text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgmaster, sgvault, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The groups a repository (jointype R) or a work-item project (P) can use: the global groups, the groups it owns
	-- and, in a repository, the groups shared with it (given access there); id 0 lists every group. The owner name is
	-- the owning repository's, project's or user's.
	OPEN rs1 FOR SELECT g.groupid::integer, g.name::text, g.description::text, coalesce(g.ownerid, 0)::integer,
			g.ownertype::text, coalesce(CASE g.ownertype WHEN 'R' THEN r.name WHEN 'P' THEN p.name ELSE o.login END, '')::text
		FROM sgmaster.groups g
		LEFT JOIN sgvault.tblrepositories r ON g.ownertype = 'R' AND r.repid = g.ownerid AND g.ownerid <> 0
		LEFT JOIN sgmaster.users o ON o.userid = g.ownerid
		LEFT JOIN sgdragnet.tblprojects p ON g.ownertype = 'P' AND p.projectid = g.ownerid
		WHERE coalesce(id, 0) = 0 OR coalesce(g.ownerid, 0) = 0 OR g.ownertype = 'U'
			OR (g.ownertype = upper(coalesce(jointype, 'R')) AND g.ownerid = id)
			OR (upper(coalesce(jointype, 'R')) = 'R' AND EXISTS (SELECT 1 FROM sgvault.tblrepositoryaccess a
				WHERE a.repid = id AND a.jointype = 'G' AND a.xid = g.groupid))
		ORDER BY g.name;
END
$$
GO
DROP PROCEDURE IF EXISTS sgmaster.spsetsingleuser
GO
CREATE PROCEDURE sgmaster.spsetsingleuser(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgmaster, sgvault, public
AS $$
BEGIN
	-- Single-user mode for a backup or restore (SQL Server: SET SINGLE_USER WITH ROLLBACK IMMEDIATE): ends the other
	-- sessions holding locks on this database's objects, so their transactions roll back and nothing waits on them.
	PERFORM pg_terminate_backend(s.pid) FROM (SELECT DISTINCT l.pid FROM pg_locks l JOIN pg_class c ON c.oid = l.relation
		WHERE l.database = (SELECT d.oid FROM pg_database d WHERE d.datname = current_database())
			AND c.relnamespace = 'sgmaster'::regnamespace AND l.pid <> pg_backend_pid()) s;
	CALL public.sp_dboption('sgmaster', 'SINGLE_USER', NULL, returnvalue);
END
$$
GO
DROP PROCEDURE IF EXISTS sgmaster.spsetmultiuser
GO
CREATE PROCEDURE sgmaster.spsetmultiuser(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgmaster, sgvault, public
AS $$
BEGIN
	-- Back to multi-user mode (SQL Server: SET MULTI_USER); PostgreSQL keeps no access mode, the ended sessions reconnect.
	CALL public.sp_dboption('sgmaster', 'MULTI_USER', NULL, returnvalue);
END
$$
GO
