-- sgvault stored procedures, as PostgreSQL procedures (see the SQL Server stand-in's convention):
--  * a procedure parameter is named like the T-SQL parameter without its at-sign, lower case; OUTPUT parameters are INOUT;
--  * the T-SQL return status is the INOUT parameter returnvalue (0 = success);
--  * result sets are the cursors rs1, rs2, ... opened in order; column order and types are what the service code reads.
-- XML parameters are read with XMLTABLE from documents <root><item a="..."/>...</root> (any element names; the
-- attribute names each procedure reads are given at the procedure).
-- The installer splits this file on GO lines.
CREATE OR REPLACE FUNCTION sgvault.fnutcnow() RETURNS timestamp LANGUAGE sql STABLE AS $$ SELECT timezone('utc', now()) $$
GO
-- A fresh 16-byte pointer for a stored stream (file data, shelved data).
CREATE OR REPLACE FUNCTION sgvault.fnnewdataptr() RETURNS bytea LANGUAGE sql VOLATILE AS $$ SELECT uuid_send(gen_random_uuid()) $$
GO
-- The version of an object that a tree revision (transaction id) sees: the newest version created by a committed
-- transaction up to that id (or by the transaction itself while it is open).
CREATE OR REPLACE FUNCTION sgvault.fnobjverat(p_objid bigint, p_txid bigint) RETURNS bigint LANGUAGE sql STABLE AS $$
	SELECT v.objverid FROM sgvault.tblfsobjectversions v
	WHERE v.objid = p_objid AND v.origintxid <= p_txid
	ORDER BY v.objversion DESC LIMIT 1
$$
GO
-- Path of the folder entries below a folder version, as rows (objverid, parent objverid, level, path, id path),
-- parents before children. The id path (object ids joined by '/') is what the path hashes are computed from.
CREATE OR REPLACE FUNCTION sgvault.fntree(p_rootobjverid bigint)
RETURNS TABLE (treelevel integer, parentobjverid bigint, objverid bigint, pinfromobjverid bigint, fullpath text, idpath text, parentidpath text)
LANGUAGE sql STABLE AS $$
	WITH RECURSIVE t(treelevel, parentobjverid, objverid, pinfromobjverid, fullpath, idpath, parentidpath) AS (
		SELECT 0, 0::bigint, v.objverid, 0::bigint, v.name, v.objid::text, ''::text
		FROM sgvault.tblfsobjectversions v WHERE v.objverid = p_rootobjverid
		UNION ALL
		SELECT t.treelevel + 1, t.objverid, e.entryobjverid, e.pinfromobjverid, t.fullpath || '/' || c.name,
			t.idpath || '/' || e.entryobjid::text, t.idpath
		FROM t
		JOIN sgvault.tblfolderentries e ON e.folderobjverid = t.objverid
		JOIN sgvault.tblfsobjectversions c ON c.objverid = e.entryobjverid
	)
	SELECT * FROM t
$$
GO
-- The root folder version of a repository at a tree revision.
CREATE OR REPLACE FUNCTION sgvault.fnrootobjverat(p_repid integer, p_txid bigint) RETURNS bigint LANGUAGE sql STABLE AS $$
	SELECT sgvault.fnobjverat(r.rootobjid, CASE WHEN p_txid IS NULL OR p_txid <= 0 THEN r.currenttxid ELSE p_txid END)
	FROM sgvault.tblrepositories r WHERE r.repid = p_repid
$$
GO
-- Full path ('$/a/b') of an object in the current tree of its repository, or NULL when it is not in the tree.
CREATE OR REPLACE FUNCTION sgvault.fnobjpath(p_objid bigint) RETURNS text LANGUAGE sql STABLE AS $$
	SELECT t.fullpath FROM sgvault.tblfsobjects o
	JOIN sgvault.tblrepositories r ON r.repid = o.repid
	CROSS JOIN LATERAL sgvault.fntree(sgvault.fnrootobjverat(r.repid, r.currenttxid)) t
	JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid
	WHERE o.objid = p_objid AND v.objid = p_objid
	LIMIT 1
$$
GO
-- The effective folder rights of a user at a path: the assignment on the nearest folder at or above the path, user
-- assignments before group assignments (several groups combine); the user's default rights when nothing is assigned.
CREATE OR REPLACE FUNCTION sgvault.fnuserrights(p_repid integer, p_userid integer, p_path text) RETURNS integer LANGUAGE plpgsql STABLE AS $$
DECLARE
	v_path text := p_path;
	v_rights integer;
BEGIN
	IF NOT coalesce((SELECT r.secenabled FROM sgvault.tblrepositories r WHERE r.repid = p_repid), false) THEN
		RETURN 7;
	END IF;
	LOOP
		SELECT sr.rights INTO v_rights FROM sgvault.tblsecurityrights sr
			WHERE sr.repid = p_repid AND sr.userid = p_userid AND lower(sgvault.fnobjpath(sr.objid)) = lower(v_path) LIMIT 1;
		IF v_rights IS NOT NULL THEN RETURN v_rights; END IF;
		SELECT bit_or(sr.rights) INTO v_rights FROM sgvault.tblsecurityrights sr
			JOIN sgmaster.groupmembers gm ON gm.groupid = sr.groupid AND gm.userid = p_userid
			WHERE sr.repid = p_repid AND lower(sgvault.fnobjpath(sr.objid)) = lower(v_path);
		IF v_rights IS NOT NULL THEN RETURN v_rights; END IF;
		EXIT WHEN position('/' in v_path) = 0;
		v_path := substring(v_path from 1 for length(v_path) - position('/' in reverse(v_path)));
	END LOOP;
	RETURN coalesce((SELECT u.defaultrights FROM sgmaster.users u WHERE u.userid = p_userid), 0);
END
$$
GO
-- A user's access to a repository as the server's access check reads it (spgetrepositoryusers): the user's own row, else
-- the most that the user's groups give (Full Admin, Access, No Access), else the repository's default.
CREATE OR REPLACE FUNCTION sgvault.fnuserrepositoryaccess(p_repid integer, p_userid integer) RETURNS text LANGUAGE sql STABLE AS $$
	SELECT coalesce((SELECT a.accesslevel FROM sgvault.tblrepositoryaccess a WHERE a.repid = p_repid AND a.jointype = 'U' AND a.xid = p_userid LIMIT 1),
		(SELECT a.accesslevel FROM sgvault.tblrepositoryaccess a JOIN sgmaster.groupmembers gm ON gm.groupid = a.xid AND gm.userid = p_userid
			JOIN sgmaster.groups g ON g.groupid = a.xid WHERE a.repid = p_repid AND a.jointype = 'G'
			ORDER BY (CASE a.accesslevel WHEN 'F' THEN 0 WHEN 'U' THEN 1 ELSE 2 END) LIMIT 1),
		(SELECT r.repdefaultaccess FROM sgvault.tblrepositories r WHERE r.repid = p_repid), 'N')::text
$$
GO
-- The folder rows a tree is built from (parents before children), in the layout the service reads:
-- level, parent path hash, parent folder version, version id, object id, version number, name, name, flags
-- (1 folder, 2 file, 4 branched, 8 snapshot, 16 virtual), pinned-from version, modified date, transaction date,
-- file length, CRC, delta length, mergeable, EOL, path hash. Path hashes are MD5 digests of the object-id path.
CREATE OR REPLACE FUNCTION sgvault.fntreerows(p_rootobjverid bigint)
RETURNS TABLE (treelevel integer, parentpathhash bytea, parentobjverid bigint, objverid bigint, objid bigint, objversion bigint,
	name text, name2 text, flags smallint, pinfromobjverid bigint, moddate timestamp, txdate timestamp, filelength bigint,
	filecrc integer, deltalength bigint, mergeable smallint, eol smallint, pathhash bytea)
LANGUAGE sql STABLE AS $$
	SELECT t.treelevel::integer, decode(md5(t.parentidpath), 'hex'), t.parentobjverid::bigint, v.objverid::bigint, v.objid::bigint,
		v.objversion::bigint, v.name::text, v.name::text, (o.objtype | (o.properties & 28))::smallint, t.pinfromobjverid::bigint,
		v.moddate::timestamp, v.txdate::timestamp, v.filelength::bigint, v.filecrc::integer, v.deltalength::bigint,
		v.mergeable::smallint, v.eol::smallint, decode(md5(t.idpath), 'hex')
	FROM sgvault.fntree(p_rootobjverid) t
	JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid
	JOIN sgvault.tblfsobjects o ON o.objid = v.objid
	ORDER BY t.treelevel, t.fullpath
$$
GO
-- A new version of an object, copied from its newest version (a folder keeps its entries); returns the new version id.
CREATE OR REPLACE FUNCTION sgvault.fnnewversion(p_objid bigint, p_txid bigint, p_moddate timestamp) RETURNS bigint LANGUAGE plpgsql AS $$
DECLARE
	v_old sgvault.tblfsobjectversions;
	v_new bigint;
BEGIN
	SELECT v.* INTO v_old FROM sgvault.tblfsobjectversions v WHERE v.objid = p_objid ORDER BY v.objversion DESC LIMIT 1;
	IF v_old.objverid IS NULL THEN
		RETURN NULL;
	END IF;
	INSERT INTO sgvault.tblfsobjectversions AS v (objid, objversion, name, origintxid, moddate, txdate, filelength, filecrc, deltalength,
			fulldeltalength, mergeable, eol, properties, miscinfo)
		VALUES (p_objid, v_old.objversion + 1, v_old.name, p_txid, coalesce(p_moddate, sgvault.fnutcnow()), sgvault.fnutcnow(), v_old.filelength,
			v_old.filecrc, v_old.deltalength, v_old.fulldeltalength, v_old.mergeable, v_old.eol, v_old.properties, v_old.miscinfo)
		RETURNING v.objverid INTO v_new;
	INSERT INTO sgvault.tblfolderentries (folderobjverid, entryobjid, entryobjverid, pinfromobjverid)
		SELECT v_new, e.entryobjid, e.entryobjverid, e.pinfromobjverid FROM sgvault.tblfolderentries e WHERE e.folderobjverid = v_old.objverid;
	INSERT INTO sgvault.tblfsobjectextproperties (objverid, propname, propvalue)
		SELECT v_new, p.propname, p.propvalue FROM sgvault.tblfsobjectextproperties p WHERE p.objverid = v_old.objverid;
	DELETE FROM sgvault.tbltransactionfsobjectversions t WHERE t.txid = p_txid AND t.objid = p_objid;
	INSERT INTO sgvault.tbltransactionfsobjectversions (txid, objid, lastobjversion) VALUES (p_txid, p_objid, v_old.objversion + 1);
	RETURN v_new;
END
$$
GO
-- Records one item of a transaction (its change type, path and the versions involved).
CREATE OR REPLACE FUNCTION sgvault.fntxdetail(p_txid bigint, p_txitem integer, p_itempath text, p_txtype smallint, p_objverid bigint,
	p_otherobjverid bigint, p_comment text, p_misc1 text DEFAULT NULL, p_misc2 text DEFAULT NULL) RETURNS void LANGUAGE sql AS $$
	DELETE FROM sgvault.tbltransactiondetails d WHERE d.txid = p_txid AND d.txitem = coalesce(p_txitem, 0);
	INSERT INTO sgvault.tbltransactiondetails (txid, txitem, itempath, txtype, itemobjverid, otherobjverid, comment, miscinfo1, miscinfo2)
		VALUES (p_txid, coalesce(p_txitem, 0), coalesce(p_itempath, ''), p_txtype, coalesce(p_objverid, 0), coalesce(p_otherobjverid, 0),
			p_comment, p_misc1, p_misc2)
$$
GO
-- The next checkout list id of a repository (every change of its checkouts gets one). The ids are unique across the
-- repositories: the check-out change event names the list by its id alone.
CREATE OR REPLACE FUNCTION sgvault.fnnextcolistid(p_repid integer) RETURNS integer LANGUAGE plpgsql AS $$
DECLARE
	v_id integer;
BEGIN
	v_id := (SELECT coalesce(max(l.colistid), 0) + 1 FROM sgvault.tblcheckoutlists l);
	UPDATE sgvault.tblcheckoutlists AS c SET colistid = v_id, changedate = sgvault.fnutcnow() WHERE c.repid = p_repid;
	IF NOT FOUND THEN
		INSERT INTO sgvault.tblcheckoutlists (repid, colistid) VALUES (p_repid, v_id);
	END IF;
	RETURN v_id;
END
$$
GO
-- Releases checkouts (rows of tblcheckoutitems) and records each release under a new checkout list id; returns that id.
-- Each released checkout is kept too, under the list id that made it (change type 1), so that the check-out's change
-- can still be read (the notify service reads it after the check-in).
CREATE OR REPLACE FUNCTION sgvault.fnreleasecheckouts(p_repid integer, p_objid bigint, p_userid integer, p_hostname text) RETURNS integer LANGUAGE plpgsql AS $$
DECLARE
	v_id integer;
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblcheckoutitems c WHERE c.repid = p_repid AND c.objid = p_objid
			AND (p_userid IS NULL OR c.userid = p_userid) AND (p_hostname IS NULL OR lower(c.hostname) = lower(p_hostname))) THEN
		RETURN NULL;
	END IF;
	v_id := sgvault.fnnextcolistid(p_repid);
	INSERT INTO sgvault.tblcheckoutchanges (repid, colistid, objid, userid, hostname, locktype, changetype, changedate)
		SELECT c.repid, c.colistid, c.objid, c.userid, c.hostname, c.locktype, 1, c.checkoutdate FROM sgvault.tblcheckoutitems c WHERE c.repid = p_repid
			AND c.objid = p_objid AND (p_userid IS NULL OR c.userid = p_userid) AND (p_hostname IS NULL OR lower(c.hostname) = lower(p_hostname));
	INSERT INTO sgvault.tblcheckoutchanges (repid, colistid, objid, userid, hostname, locktype, changetype)
		SELECT c.repid, v_id, c.objid, c.userid, c.hostname, c.locktype, 0 FROM sgvault.tblcheckoutitems c WHERE c.repid = p_repid AND c.objid = p_objid
			AND (p_userid IS NULL OR c.userid = p_userid) AND (p_hostname IS NULL OR lower(c.hostname) = lower(p_hostname));
	DELETE FROM sgvault.tblcheckoutitems c WHERE c.repid = p_repid AND c.objid = p_objid
		AND (p_userid IS NULL OR c.userid = p_userid) AND (p_hostname IS NULL OR lower(c.hostname) = lower(p_hostname));
	RETURN v_id;
END
$$
GO
-- The request type (VaultRequestType) a transaction item reads as (the folder export (017), the notify service (020) and
-- VaultWeb read these codes), for a stored item type p_txtype (the TX_ACTIONS codes the procedures store) of object
-- p_objid (p_objtype: its type with its branch (4) and snapshot (8) property bits) whose other version belongs to p_otherobjid:
-- 1 checked in, 3 file added, 5 folder added, 6 shared, 9 deleted, 11 snapshot, 12 moved, 13 pinned, 14 unpinned,
-- 15 renamed, 16 undeleted, 17 obliterated, 20 copied (branch), 21 branched from a share, 22 property changed, 23 rolled
-- back, 24 extended property changed, 26 destroyed; 0 (no request: labels, promotions) else.
CREATE OR REPLACE FUNCTION sgvault.fnnotifyrequesttype(p_txtype integer, p_objtype integer, p_objid bigint, p_otherobjid bigint)
RETURNS smallint LANGUAGE sql IMMUTABLE AS $$
	SELECT (CASE
		WHEN p_txtype = 1 THEN CASE WHEN p_objtype & 3 = 1 THEN 5 ELSE 3 END
		WHEN p_txtype = 2 THEN CASE WHEN p_otherobjid = p_objid THEN 23 ELSE 1 END
		WHEN p_txtype = 3 THEN 9
		WHEN p_txtype = 4 THEN 12
		WHEN p_txtype = 5 THEN 15
		WHEN p_txtype = 6 THEN 6
		WHEN p_txtype = 7 THEN 13
		WHEN p_txtype IN (8, 22, 23) THEN 14
		WHEN p_txtype = 9 THEN 17
		WHEN p_txtype = 10 THEN 16
		WHEN p_txtype = 11 THEN CASE WHEN p_otherobjid IS NULL THEN 22 WHEN p_otherobjid = p_objid THEN 24 ELSE 21 END
		WHEN p_txtype = 12 THEN CASE WHEN p_objtype & 8 = 8 THEN 11 ELSE 20 END
		WHEN p_txtype IN (13, 14) THEN 21
		WHEN p_txtype = 20 THEN 26
		WHEN p_txtype = 21 THEN 23
		ELSE 0 END)::smallint
$$
GO
DROP PROCEDURE IF EXISTS sgvault.pgettxitemcursors(bigint, integer)
GO
-- Opens the three result sets of a transaction's details as cursors rs<p_first>, rs<p_first+1>, rs<p_first+2>: the
-- header (begin, end, user, login, name, comment), the items, and the folder history items. p_notify: each item's type
-- is its request type (fnnotifyrequesttype, as every caller reads it) instead of the stored one. An item whose version is
-- gone (obliterated) is named by the leaf of its path.
CREATE OR REPLACE PROCEDURE sgvault.pgettxitemcursors(p_txid bigint, p_first integer, p_notify boolean DEFAULT false)
LANGUAGE plpgsql AS $$
DECLARE
	c1 refcursor := 'rs' || p_first;
	c2 refcursor := 'rs' || (p_first + 1);
	c3 refcursor := 'rs' || (p_first + 2);
BEGIN
	OPEN c1 FOR SELECT t.txbegin::timestamp, t.txdate::timestamp, t.userid::integer, coalesce(u.login, '')::text, coalesce(u.name, '')::text, t.comment::text
		FROM sgvault.tbltransactions t LEFT JOIN sgmaster.users u ON u.userid = t.userid WHERE t.txid = p_txid;
	-- the item types as a table column of the tinyint domain (a computed one reaches the client as smallint)
	CREATE TEMP TABLE IF NOT EXISTS tmptxitemtypes (txitem integer, txtype public.tinyint) ON COMMIT DROP;
	DELETE FROM tmptxitemtypes;
	INSERT INTO tmptxitemtypes
		SELECT d.txitem, CASE WHEN p_notify THEN sgvault.fnnotifyrequesttype(d.txtype, o.objtype | (o.properties & 12), v.objid, ov.objid) ELSE d.txtype END
		FROM sgvault.tbltransactiondetails d
		LEFT JOIN sgvault.tblfsobjectversions v ON v.objverid = d.itemobjverid
		LEFT JOIN sgvault.tblfsobjects o ON o.objid = v.objid
		LEFT JOIN sgvault.tblfsobjectversions ov ON ov.objverid = d.otherobjverid
		WHERE d.txid = p_txid;
	OPEN c2 FOR SELECT d.txitem::integer, coalesce(v.objid, 0)::bigint, coalesce(v.objversion, 0)::bigint, d.itemobjverid::bigint,
			coalesce(o.objtype, 0)::smallint, n.txtype, d.itempath::text, coalesce(d.miscinfo2, d.itempath)::text, d.comment::text,
			coalesce(v.name, regexp_replace(d.itempath, '^.*/', ''))::text, nullif(d.otherobjverid, 0)::bigint, coalesce(v.moddate, t.txdate)::timestamp,
			coalesce(v.mergeable, 0)::smallint, coalesce(v.eol, 0)::smallint, ov.objid::bigint, ov.objversion::bigint
		FROM sgvault.tbltransactiondetails d JOIN sgvault.tbltransactions t ON t.txid = d.txid
		JOIN tmptxitemtypes n ON n.txitem = d.txitem
		LEFT JOIN sgvault.tblfsobjectversions v ON v.objverid = d.itemobjverid
		LEFT JOIN sgvault.tblfsobjects o ON o.objid = v.objid
		LEFT JOIN sgvault.tblfsobjectversions ov ON ov.objverid = d.otherobjverid
		WHERE d.txid = p_txid AND d.txitem >= 0 ORDER BY d.txitem;
	OPEN c3 FOR SELECT h.txitem::integer, h.objid::bigint, h.objversion::bigint, h.histitemtype,
			coalesce(v.objverid, 0)::bigint, h.miscinfo1::text, h.miscinfo2::text
		FROM sgvault.tblhistoryitems h LEFT JOIN sgvault.tblfsobjectversions v ON v.objid = h.objid AND v.objversion = h.objversion
		-- a copy branch's or a snapshot's items (one per object of the copy) come with the copy's root first, the one the folder export takes
		WHERE h.txid = p_txid ORDER BY h.txitem, length(h.miscinfo2);
END
$$
GO
-- The changes between two tree revisions of a repository, as rows: level, path hash, parent path hash, parent object id,
-- version id, object id, version, name, change (the client's codes: 1 added, 2 deleted, 4 changed and renamed, 5 changed
-- under the same name, also for a folder on the way to a change), modified date, transaction date, pinned-from version,
-- flags, mergeable, EOL, length, CRC. p_allremoved: a removed folder brings its removed items with it (a folder export's
-- reverse delta names every object of the transaction).
DROP FUNCTION IF EXISTS sgvault.fndeltarows(bigint, bigint)
GO
CREATE OR REPLACE FUNCTION sgvault.fndeltarows(p_baseroot bigint, p_targetroot bigint, p_allremoved boolean DEFAULT false)
RETURNS TABLE (treelevel integer, pathhash bytea, parentpathhash bytea, parentobjid bigint, objverid bigint, objid bigint, objversion bigint,
	name text, change integer, moddate timestamp, txdate timestamp, pinfromobjverid bigint, flags smallint, mergeable smallint, eol smallint,
	filelength bigint, filecrc integer)
LANGUAGE sql STABLE AS $$
	WITH b AS (SELECT * FROM sgvault.fntree(p_baseroot)),
	t AS (SELECT * FROM sgvault.fntree(p_targetroot)),
	ch AS (
		SELECT t.idpath, t.parentidpath, t.treelevel, t.objverid, t.pinfromobjverid,
			CASE WHEN b.idpath IS NULL THEN 1 WHEN b.objverid <> t.objverid OR b.pinfromobjverid <> t.pinfromobjverid THEN 3 ELSE 0 END AS change,
			b.objverid AS baseobjverid
		FROM t LEFT JOIN b ON b.idpath = t.idpath
		UNION ALL
		SELECT b.idpath, b.parentidpath, b.treelevel, b.objverid, b.pinfromobjverid, 2, b.objverid
		FROM b WHERE NOT EXISTS (SELECT 1 FROM t WHERE t.idpath = b.idpath)
			AND (p_allremoved OR EXISTS (SELECT 1 FROM t WHERE t.idpath = b.parentidpath))),
	keep AS (
		SELECT c.* FROM ch c
		WHERE c.treelevel = 0 OR c.change <> 0
			OR EXISTS (SELECT 1 FROM ch d WHERE d.change <> 0 AND d.idpath LIKE c.idpath || '/%'))
	SELECT k.treelevel::integer, decode(md5(k.idpath), 'hex'), decode(md5(k.parentidpath), 'hex'),
		coalesce(nullif(reverse(split_part(reverse(k.parentidpath), '/', 1)), ''), '0')::bigint,
		v.objverid::bigint, v.objid::bigint, v.objversion::bigint, v.name::text,
		(CASE WHEN k.change IN (1, 2) THEN k.change WHEN bv.name IS DISTINCT FROM v.name THEN 4 ELSE 5 END)::integer,
		v.moddate::timestamp, v.txdate::timestamp,
		k.pinfromobjverid::bigint, (o.objtype | (o.properties & 28))::smallint, v.mergeable::smallint, v.eol::smallint, v.filelength::bigint, v.filecrc::integer
	FROM keep k JOIN sgvault.tblfsobjectversions v ON v.objverid = k.objverid JOIN sgvault.tblfsobjects o ON o.objid = v.objid
		LEFT JOIN sgvault.tblfsobjectversions bv ON bv.objverid = k.baseobjverid
	ORDER BY k.treelevel, k.idpath
$$
GO
-- Stores the filter items of a saved history query (items: t = kind, as the kind's name or number; v = value).
CREATE OR REPLACE FUNCTION sgvault.fnsavehistoryfavoriteitems(p_favoriteid integer, p_xml text) RETURNS void LANGUAGE sql AS $$
	INSERT INTO sgvault.tblhistoryfavoriteitems (favoriteid, itemtype, itemvalue)
	SELECT p_favoriteid,
		CASE WHEN x.t ~ '^\d+$' THEN x.t::smallint
			WHEN lower(x.t) LIKE '%user' THEN 0 WHEN lower(x.t) LIKE '%substring' THEN 1
			WHEN lower(x.t) LIKE '%changetype' THEN 2 WHEN lower(x.t) LIKE '%days' THEN 3 END,
		coalesce(x.v, '')
	FROM XMLTABLE('/*/*' PASSING xmlparse(document coalesce(nullif(p_xml, ''), '<root/>')) COLUMNS t text PATH 'attribute::t', v text PATH 'attribute::v') x
	WHERE x.t IS NOT NULL
$$
GO
-- Shelvesets of a user (-1: of all users) in a repository (or the one named): id, name, creator, repository, date, common ancestor path,
-- ancestor object path, comment, creator login.
CREATE OR REPLACE FUNCTION sgvault.fnshelvesets(p_repid integer, p_userid integer, p_name text)
RETURNS TABLE (ssid bigint, name text, userid integer, repid integer, shelvedate timestamp, ancestorfullpath text, ancestorobjpath text,
	comment text, login text)
LANGUAGE sql STABLE AS $$
	SELECT s.ssid, s.name, s.userid, s.repid, s.shelvedate, s.ancestorfullpath, s.ancestorobjpath, coalesce(s.comment, ''), coalesce(u.login, '')
	FROM sgvault.tblshelvesets s LEFT JOIN sgmaster.users u ON u.userid = s.userid
	WHERE s.repid = p_repid AND (s.userid = p_userid OR p_userid = -1) AND (p_name IS NULL OR lower(s.name) = lower(p_name))
	ORDER BY s.shelvedate DESC
$$
GO
-- The repositories a group may use (items: sid = repository id, st = R (repository; P = work-item project, kept by the
-- work-item server), sp = U user or M manager): replaces the group's repository access.
CREATE OR REPLACE FUNCTION sgvault.fnsavegroupshares(p_groupid integer, p_xml text) RETURNS void LANGUAGE sql AS $$
	-- The shares name the other repositories only: a global group (owner 0) has none, and a group's own repository is
	-- left out, so the access they were given on the Repository Access page stays. The repositories where the group's
	-- access was or is now move their lastsecuritychange (spgetuserrepositorylastchange).
	UPDATE sgvault.tblrepositories AS r SET lastsecuritychange = sgvault.fnutcnow() WHERE r.repid IN (SELECT a.repid FROM sgvault.tblrepositoryaccess a WHERE a.jointype = 'G' AND a.xid = p_groupid);
	DELETE FROM sgvault.tblrepositoryaccess a WHERE a.jointype = 'G' AND a.xid = p_groupid AND p_xml IS NOT NULL
		AND EXISTS (SELECT 1 FROM sgmaster.groups g WHERE g.groupid = p_groupid AND g.ownerid <> 0 AND NOT (g.ownertype = 'R' AND g.ownerid = a.repid));
	INSERT INTO sgvault.tblrepositoryaccess (repid, xid, jointype, accesslevel)
		SELECT DISTINCT x.sid, p_groupid, 'G', CASE WHEN upper(x.sp) = 'M' THEN 'F' ELSE 'U' END
		FROM XMLTABLE('/*/*' PASSING xmlparse(document coalesce(nullif(p_xml, ''), '<root/>'))
			COLUMNS sid integer PATH 'attribute::sid', st text PATH 'attribute::st', sp text PATH 'attribute::sp') x
		JOIN sgvault.tblrepositories r ON r.repid = x.sid
		WHERE upper(coalesce(x.st, 'R')) = 'R'
			AND NOT EXISTS (SELECT 1 FROM sgvault.tblrepositoryaccess a WHERE a.repid = x.sid AND a.xid = p_groupid AND a.jointype = 'G');
	UPDATE sgvault.tblrepositories AS r SET lastsecuritychange = sgvault.fnutcnow() WHERE r.repid IN (SELECT a.repid FROM sgvault.tblrepositoryaccess a WHERE a.jointype = 'G' AND a.xid = p_groupid);
$$
GO
-- Transactions (up to a ceiling) that changed or moved the given objects (all of the repository's when p_objids is NULL), one row
-- per transaction and object, grouped by transaction: row type (2 the transaction created a branched object, 1 otherwise),
-- transaction, begin, end, user, login, object id, version, version id.
CREATE OR REPLACE FUNCTION sgvault.fnobjecttxrows(p_repid integer, p_ceiling bigint, p_xml text)
RETURNS TABLE (rowtype integer, txid bigint, txbegin timestamp, txdate timestamp, userid integer, login text, objid bigint,
	objversion bigint, objverid bigint)
LANGUAGE sql STABLE AS $$
	SELECT (CASE WHEN (o.properties & 4) <> 0 AND o.createtxid = t.txid THEN 2 ELSE 1 END)::integer, t.txid::bigint, t.txbegin::timestamp,
		t.txdate::timestamp, t.userid::integer, coalesce(u.login, '')::text, o.objid::bigint, v.objversion::bigint, v.objverid::bigint
	FROM (SELECT tv.txid, tv.objid, tv.lastobjversion FROM sgvault.tbltransactionfsobjectversions tv
		-- a move makes versions only of the old and new parent folders: the moved object's transaction is the one in
		-- which it entered a folder version and left another
		UNION SELECT fv.origintxid, e.entryobjid, ev.objversion FROM sgvault.tblfsobjectversions fv
		JOIN sgvault.tblfolderentries e ON e.folderobjverid = fv.objverid
		JOIN sgvault.tblfsobjectversions ev ON ev.objverid = e.entryobjverid
		JOIN sgvault.tblfsobjects eo ON eo.objid = e.entryobjid AND eo.repid = p_repid
		WHERE (p_xml IS NULL OR e.entryobjid IN (SELECT x.id FROM XMLTABLE('/*/*' PASSING xmlparse(document coalesce(nullif(p_xml, ''), '<root/>'))
				COLUMNS id bigint PATH 'attribute::id') x))
			AND NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjectversions pv JOIN sgvault.tblfolderentries pe ON pe.folderobjverid = pv.objverid
				WHERE pv.objid = fv.objid AND pv.objversion = fv.objversion - 1 AND pe.entryobjid = e.entryobjid)
			AND EXISTS (SELECT 1 FROM sgvault.tblfsobjectversions lv
				JOIN sgvault.tblfsobjectversions lp ON lp.objid = lv.objid AND lp.objversion = lv.objversion - 1
				JOIN sgvault.tblfolderentries le ON le.folderobjverid = lp.objverid AND le.entryobjid = e.entryobjid
				WHERE lv.origintxid = fv.origintxid AND NOT EXISTS (SELECT 1 FROM sgvault.tblfolderentries ne
					WHERE ne.folderobjverid = lv.objverid AND ne.entryobjid = e.entryobjid))) tv
	JOIN sgvault.tbltransactions t ON t.txid = tv.txid AND t.committed
	JOIN sgvault.tblfsobjects o ON o.objid = tv.objid
	JOIN sgvault.tblfsobjectversions v ON v.objid = tv.objid AND v.objversion = tv.lastobjversion
	LEFT JOIN sgmaster.users u ON u.userid = t.userid
	WHERE t.repid = p_repid AND (coalesce(p_ceiling, 0) <= 0 OR t.txid <= p_ceiling)
		AND (p_xml IS NULL OR o.objid IN (SELECT x.id FROM XMLTABLE('/*/*' PASSING xmlparse(document coalesce(nullif(p_xml, ''), '<root/>'))
			COLUMNS id bigint PATH 'attribute::id') x))
	ORDER BY t.txid, o.objid
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetrsakey
GO
CREATE PROCEDURE sgvault.spgetrsakey(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT s.keyinfo::text FROM sgvault.tblvaultsettings s LIMIT 1;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetlogininfo
GO
CREATE PROCEDURE sgvault.spgetlogininfo(
	login text DEFAULT NULL,
	hostname text DEFAULT NULL,
	sessionid text DEFAULT NULL,
	INOUT attempts integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Every lookup is recorded as a login attempt (login, host, session); the count of attempts since the last
	-- successful login comes back in attempts.
	INSERT INTO sgvault.tblloginattempts (login, hostname, sessionid) VALUES (coalesce(login, ''), coalesce(hostname, ''), coalesce(sessionid, ''));
	SELECT count(*)::integer INTO attempts FROM sgvault.tblloginattempts a WHERE lower(a.login) = lower(login);
	OPEN rs1 FOR SELECT u.userid::integer, u.password::text, u.login::text, u.name::text, u.email::text, u.description::text,
			u.authtype::smallint, u.authdomain::text, u.defaultrights::integer, u.usertype::smallint
		FROM sgmaster.users u WHERE lower(u.login) = lower(login) AND u.active;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splogin
GO
CREATE PROCEDURE sgvault.splogin(
	login text DEFAULT NULL,
	password text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_userid integer;
BEGIN
	-- The caller has checked the password; the stored digest must still be the one it checked against.
	SELECT u.userid INTO v_userid FROM sgmaster.users u
		WHERE lower(u.login) = lower(login) AND u.active AND u.password = coalesce(password, '');
	IF v_userid IS NOT NULL THEN
		DELETE FROM sgvault.tblloginattempts a WHERE lower(a.login) = lower(login);
		OPEN rs1 FOR SELECT gen_random_uuid()::uuid;
	ELSE
		OPEN rs1 FOR SELECT NULL::uuid;
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddsession
GO
CREATE PROCEDURE sgvault.spaddsession(
	sessionid text DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgmaster.users u WHERE u.userid = spaddsession.userid AND u.active) THEN
		returnvalue := 1;
		RETURN;
	END IF;
	DELETE FROM sgvault.tblsessions s WHERE s.sessionid = spaddsession.sessionid;
	INSERT INTO sgvault.tblsessions (sessionid, userid) VALUES (spaddsession.sessionid, spaddsession.userid);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeletesession
GO
CREATE PROCEDURE sgvault.spdeletesession(
	sessionid text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblsessionbranchsandbox b WHERE b.sessionid = spdeletesession.sessionid;
	DELETE FROM sgvault.tblsessions s WHERE s.sessionid = spdeletesession.sessionid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcleansessions
GO
CREATE PROCEDURE sgvault.spcleansessions(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- Run when the service starts: no session survives a restart.
	DELETE FROM sgvault.tblsessionbranchsandbox;
	DELETE FROM sgvault.tblsessions;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcleanloginattempts
GO
CREATE PROCEDURE sgvault.spcleanloginattempts(
	login text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF login IS NULL THEN
		DELETE FROM sgvault.tblloginattempts;
	ELSE
		DELETE FROM sgvault.tblloginattempts a WHERE lower(a.login) = lower(login);
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcheckadmingroup
GO
CREATE PROCEDURE sgvault.spcheckadmingroup(
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT ((CASE WHEN userid = 1 THEN 1 ELSE 0 END)
		+ (SELECT count(*) FROM sgmaster.groupmembers gm JOIN sgmaster.groups g ON g.groupid = gm.groupid
			WHERE gm.userid = spcheckadmingroup.userid AND lower(g.name) = 'admin'))::integer;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spisuserglobaladmin
GO
CREATE PROCEDURE sgvault.spisuserglobaladmin(
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	returnvalue := CASE WHEN userid = 1 OR EXISTS (SELECT 1 FROM sgmaster.groupmembers gm JOIN sgmaster.groups g ON g.groupid = gm.groupid
			WHERE gm.userid = spisuserglobaladmin.userid AND lower(g.name) = 'admin') THEN 1 ELSE 0 END;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spisuserrepositoryadmin
GO
CREATE PROCEDURE sgvault.spisuserrepositoryadmin(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- A repository admin has full-admin access ('F') to the repository, given to the user or one of the user's groups;
	-- repid -1 asks about any repository. Global admins are admins of every repository.
	CALL sgvault.spisuserglobaladmin(userid => userid, returnvalue => returnvalue);
	IF returnvalue = 0 AND EXISTS (SELECT 1 FROM sgvault.tblrepositoryaccess a
			JOIN sgvault.tblrepositories r ON r.repid = a.repid AND NOT r.deleted
			WHERE (repid = -1 OR a.repid = repid) AND a.accesslevel = 'F'
			AND ((a.jointype = 'U' AND a.xid = userid) OR (a.jointype = 'G' AND a.xid IN (SELECT gm.groupid FROM sgmaster.groupmembers gm WHERE gm.userid = spisuserrepositoryadmin.userid)))) THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcheckrepositoryadmin
GO
CREATE PROCEDURE sgvault.spcheckrepositoryadmin(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_admin integer := 0;
BEGIN
	CALL sgvault.spisuserrepositoryadmin(userid => userid, repid => repid, returnvalue => v_admin);
	OPEN rs1 FOR SELECT v_admin::integer;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcheckuserrepository
GO
CREATE PROCEDURE sgvault.spcheckuserrepository(
	repid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT retval integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_access text;
BEGIN
	-- retval 1: the user may use the repository (its access as fnuserrepositoryaccess reads it); the
	-- return status says the same (the notify service reads that).
	SELECT r.repdefaultaccess INTO v_access FROM sgvault.tblrepositories r WHERE r.repid = spcheckuserrepository.repid AND NOT r.deleted;
	IF v_access IS NULL THEN
		retval := 0;
		returnvalue := 0;
		RETURN;
	END IF;
	v_access := sgvault.fnuserrepositoryaccess(spcheckuserrepository.repid, userid);
	retval := CASE WHEN v_access IN ('U', 'F') OR userid = 1 THEN 1 ELSE 0 END;
	returnvalue := retval;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spadduser
GO
CREATE PROCEDURE sgvault.spadduser(
	login text DEFAULT NULL,
	password text DEFAULT NULL,
	name text DEFAULT NULL,
	email text DEFAULT NULL,
	description text DEFAULT NULL,
	defaultrights integer DEFAULT NULL,
	active boolean DEFAULT NULL,
	authtype smallint DEFAULT NULL,
	authdomain text DEFAULT NULL,
	usertype integer DEFAULT NULL,
	INOUT newuserid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_groupid integer;
BEGIN
	IF EXISTS (SELECT 1 FROM sgmaster.users u WHERE lower(u.login) = lower(login)) THEN
		returnvalue := -1;	-- the login is taken: the callers read -1 as their trigger error (2201)
		RETURN;
	END IF;
	INSERT INTO sgmaster.users AS u (login, password, name, email, description, defaultrights, active, authtype, authdomain, usertype)
		VALUES (login, coalesce(password, ''), coalesce(name, ''), coalesce(email, ''), coalesce(description, ''),
			coalesce(defaultrights, 0), coalesce(active, true), coalesce(authtype, 0), coalesce(authdomain, ''), coalesce(usertype, 0))
		RETURNING u.userid INTO newuserid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spedituser
GO
CREATE PROCEDURE sgvault.spedituser(
	userid integer DEFAULT NULL,
	login text DEFAULT NULL,
	password text DEFAULT NULL,
	name text DEFAULT NULL,
	email text DEFAULT NULL,
	description text DEFAULT NULL,
	defaultrights integer DEFAULT NULL,
	active boolean DEFAULT NULL,
	authtype smallint DEFAULT NULL,
	authdomain text DEFAULT NULL,
	usertype integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF EXISTS (SELECT 1 FROM sgmaster.users u WHERE lower(u.login) = lower(login) AND u.userid <> spedituser.userid) THEN
		returnvalue := -1;
		RETURN;
	END IF;
	UPDATE sgmaster.users AS u SET
		login = coalesce(spedituser.login, u.login),
		password = coalesce(spedituser.password, u.password),
		name = coalesce(spedituser.name, u.name),
		email = coalesce(spedituser.email, u.email),
		description = coalesce(spedituser.description, u.description),
		defaultrights = coalesce(spedituser.defaultrights, u.defaultrights),
		active = CASE WHEN u.userid = 1 THEN true ELSE coalesce(spedituser.active, u.active) END,
		authtype = coalesce(spedituser.authtype, u.authtype),
		authdomain = coalesce(spedituser.authdomain, u.authdomain),
		usertype = coalesce(spedituser.usertype, u.usertype),
		modifieddate = sgvault.fnutcnow()
		WHERE u.userid = spedituser.userid;
	IF NOT FOUND THEN
		returnvalue := 1;
		RETURN;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetuserlist
GO
CREATE PROCEDURE sgvault.spgetuserlist(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- One row per user and group membership (users without groups once, with NULL group columns), ordered by user.
	-- The status is -1 for an inactive user, 1 for one with a session (the admin's Users page shows it as logged in), else 0.
	OPEN rs1 FOR SELECT u.userid::integer, u.login::text, u.name::text, nullif(u.email, '')::text, u.defaultrights::integer,
			(CASE WHEN NOT u.active THEN -1 WHEN EXISTS (SELECT 1 FROM sgvault.tblsessions s WHERE s.userid = u.userid) THEN 1 ELSE 0 END)::integer, g.groupid::integer, coalesce(g.name, '')::text,
			u.authtype::smallint, u.authdomain::text, u.usertype::smallint
		FROM sgmaster.users u
		LEFT JOIN sgmaster.groupmembers gm ON gm.userid = u.userid
		LEFT JOIN sgmaster.groups g ON g.groupid = gm.groupid
		ORDER BY u.userid, g.name;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddgroup
GO
CREATE PROCEDURE sgvault.spaddgroup(
	ownerid integer DEFAULT NULL,
	ownertype text DEFAULT NULL,
	name text DEFAULT NULL,
	description text DEFAULT NULL,
	INOUT groupid integer DEFAULT NULL,
	xmlshares text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF EXISTS (SELECT 1 FROM sgmaster.groups g WHERE lower(g.name) = lower(name)) THEN
		returnvalue := -1;	-- the name is taken: the callers read -1 as their trigger error (2200)
		RETURN;
	END IF;
	INSERT INTO sgmaster.groups AS g (name, description, ownerid, ownertype)
		VALUES (name, coalesce(description, ''), ownerid, coalesce(ownertype, 'U'))
		RETURNING g.groupid INTO groupid;
	PERFORM sgvault.fnsavegroupshares(groupid, xmlshares);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.speditgroup
GO
CREATE PROCEDURE sgvault.speditgroup(
	groupid integer DEFAULT NULL,
	name text DEFAULT NULL,
	description text DEFAULT NULL,
	ownerid integer DEFAULT NULL,
	ownertype text DEFAULT NULL,
	xmlshares text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF EXISTS (SELECT 1 FROM sgmaster.groups g WHERE lower(g.name) = lower(name) AND g.groupid <> speditgroup.groupid) THEN
		returnvalue := -1;
		RETURN;
	END IF;
	UPDATE sgmaster.groups AS g SET name = coalesce(speditgroup.name, g.name), description = coalesce(speditgroup.description, g.description),
		ownerid = coalesce(speditgroup.ownerid, g.ownerid), ownertype = coalesce(speditgroup.ownertype, g.ownertype)
		WHERE g.groupid = speditgroup.groupid;
	IF NOT FOUND THEN
		returnvalue := 1;
		RETURN;
	END IF;
	IF xmlshares IS NOT NULL THEN
		PERFORM sgvault.fnsavegroupshares(groupid, xmlshares);
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeletegroup
GO
CREATE PROCEDURE sgvault.spdeletegroup(
	userid integer DEFAULT NULL,
	groupid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblsecurityrights sr WHERE sr.groupid = spdeletegroup.groupid;
	UPDATE sgvault.tblrepositories AS r SET lastsecuritychange = sgvault.fnutcnow() WHERE r.repid IN (SELECT a.repid FROM sgvault.tblrepositoryaccess a WHERE a.jointype = 'G' AND a.xid = spdeletegroup.groupid);
	DELETE FROM sgvault.tblrepositoryaccess a WHERE a.jointype = 'G' AND a.xid = groupid;
	DELETE FROM sgmaster.groups g WHERE g.groupid = spdeletegroup.groupid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddgroupmember
GO
CREATE PROCEDURE sgvault.spaddgroupmember(
	groupid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgmaster.groupmembers gm WHERE gm.groupid = spaddgroupmember.groupid AND gm.userid = spaddgroupmember.userid) THEN
		INSERT INTO sgmaster.groupmembers (groupid, userid) VALUES (groupid, userid);
		UPDATE sgvault.tblrepositories AS r SET lastsecuritychange = sgvault.fnutcnow() WHERE r.repid IN (SELECT a.repid FROM sgvault.tblrepositoryaccess a WHERE a.jointype = 'G' AND a.xid = spaddgroupmember.groupid);
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeletegroupmembers
GO
CREATE PROCEDURE sgvault.spdeletegroupmembers(
	groupid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- groupid -1: the user leaves every group; userid -1: the group loses every member; otherwise one membership.
	UPDATE sgvault.tblrepositories AS r SET lastsecuritychange = sgvault.fnutcnow() WHERE r.repid IN (SELECT a.repid FROM sgvault.tblrepositoryaccess a
		JOIN sgmaster.groupmembers gm ON gm.groupid = a.xid AND a.jointype = 'G' AND (spdeletegroupmembers.userid = -1 OR gm.userid = spdeletegroupmembers.userid)
		WHERE spdeletegroupmembers.groupid = -1 OR gm.groupid = spdeletegroupmembers.groupid);
	DELETE FROM sgmaster.groupmembers gm
		WHERE (spdeletegroupmembers.groupid = -1 OR gm.groupid = spdeletegroupmembers.groupid)
			AND (spdeletegroupmembers.userid = -1 OR gm.userid = spdeletegroupmembers.userid)
			AND NOT (spdeletegroupmembers.groupid = -1 AND spdeletegroupmembers.userid = -1);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetgrouplist
GO
CREATE PROCEDURE sgvault.spgetgrouplist(
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
BEGIN
	-- Groups with their members (one row per member), then the groups with their owners.
	OPEN rs1 FOR SELECT g.groupid::integer, g.name::text, g.description::text, u.userid::integer, coalesce(u.login, '')::text, coalesce(u.active, false)::boolean
		FROM sgmaster.groups g
		LEFT JOIN sgmaster.groupmembers gm ON gm.groupid = g.groupid
		LEFT JOIN sgmaster.users u ON u.userid = gm.userid
		ORDER BY g.groupid, u.login;
	OPEN rs2 FOR SELECT g.groupid::integer, g.name::text, g.description::text, coalesce(g.ownerid, 0)::integer, g.ownertype::text,
			coalesce(CASE g.ownertype WHEN 'R' THEN r.name WHEN 'P' THEN p.name ELSE o.login END, '')::text
		FROM sgmaster.groups g LEFT JOIN sgmaster.users o ON o.userid = g.ownerid
		LEFT JOIN sgvault.tblrepositories r ON g.ownertype = 'R' AND r.repid = g.ownerid AND g.ownerid <> 0
		LEFT JOIN sgdragnet.tblprojects p ON g.ownertype = 'P' AND p.projectid = g.ownerid
		ORDER BY g.groupid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetgroupdetails
GO
CREATE PROCEDURE sgvault.spgetgroupdetails(
	userid integer DEFAULT NULL,
	groupid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
BEGIN
	OPEN rs1 FOR SELECT g.groupid::integer, g.name::text, g.description::text, g.active::boolean, coalesce(g.ownerid, 0)::integer,
			g.ownertype::text, coalesce(CASE g.ownertype WHEN 'R' THEN r.name WHEN 'P' THEN p.name ELSE o.login END, '')::text, u.userid::integer, coalesce(u.login, '')::text, coalesce(u.active, false)::boolean
		FROM sgmaster.groups g
		LEFT JOIN sgmaster.users o ON o.userid = g.ownerid
		LEFT JOIN sgvault.tblrepositories r ON g.ownertype = 'R' AND r.repid = g.ownerid AND g.ownerid <> 0
		LEFT JOIN sgdragnet.tblprojects p ON g.ownertype = 'P' AND p.projectid = g.ownerid
		LEFT JOIN sgmaster.groupmembers gm ON gm.groupid = g.groupid
		LEFT JOIN sgmaster.users u ON u.userid = gm.userid
		WHERE g.groupid = spgetgroupdetails.groupid
		ORDER BY u.login;
	-- The repositories and what the group may do in each: (id, type R, U user / M manager / N none, name, shown).
	OPEN rs2 FOR SELECT r.repid::integer, 'R'::text,
			(CASE a.accesslevel WHEN 'U' THEN 'U' WHEN 'F' THEN 'M' ELSE 'N' END)::text, r.name::text, 1::integer
		FROM sgvault.tblrepositories r
		LEFT JOIN sgvault.tblrepositoryaccess a ON a.repid = r.repid AND a.jointype = 'G' AND a.xid = spgetgroupdetails.groupid
		WHERE NOT r.deleted ORDER BY r.name;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splistrepaccessbygroup
GO
CREATE PROCEDURE sgvault.splistrepaccessbygroup(
	groupid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT a.repid::integer, a.accesslevel::text, a.jointype::text
		FROM sgvault.tblrepositoryaccess a JOIN sgvault.tblrepositories r ON r.repid = a.repid AND NOT r.deleted
		WHERE a.jointype = 'G' AND a.xid = groupid ORDER BY a.repid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetgroupswithrepaccessassignments
GO
CREATE PROCEDURE sgvault.spgetgroupswithrepaccessassignments(
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The groups given access to the repository, with that access; the owner name is the owning repository's.
	OPEN rs1 FOR SELECT g.groupid::integer, g.name::text, g.description::text, coalesce(g.ownerid, 0)::integer, g.ownertype::text,
			coalesce(o.name, '')::text, coalesce(a.accesslevel, 'N')::text, (CASE WHEN a.xid IS NULL THEN '' ELSE 'G' END)::text
		FROM sgmaster.groups g
		LEFT JOIN sgvault.tblrepositories o ON g.ownertype = 'R' AND o.repid = g.ownerid AND g.ownerid <> 0
		JOIN sgvault.tblrepositoryaccess a ON a.repid = spgetgroupswithrepaccessassignments.repid AND a.jointype = 'G' AND a.xid = g.groupid
		ORDER BY g.name;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddrepositoryaccess
GO
CREATE PROCEDURE sgvault.spaddrepositoryaccess(
	repid integer DEFAULT NULL,
	xid integer DEFAULT NULL,
	jointype text DEFAULT NULL,
	accesslevel text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblrepositoryaccess a WHERE a.repid = spaddrepositoryaccess.repid AND a.xid = spaddrepositoryaccess.xid AND a.jointype = upper(spaddrepositoryaccess.jointype);
	INSERT INTO sgvault.tblrepositoryaccess (repid, xid, jointype, accesslevel) VALUES (repid, xid, upper(jointype), coalesce(accesslevel, 'U'));
	UPDATE sgvault.tblrepositories AS r SET lastsecuritychange = sgvault.fnutcnow() WHERE r.repid = spaddrepositoryaccess.repid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spremoverepositoryaccess
GO
CREATE PROCEDURE sgvault.spremoverepositoryaccess(
	repid integer DEFAULT NULL,
	xid integer DEFAULT NULL,
	jointype text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblrepositoryaccess a WHERE a.repid = spremoverepositoryaccess.repid AND a.xid = spremoverepositoryaccess.xid AND a.jointype = upper(spremoverepositoryaccess.jointype);
	UPDATE sgvault.tblrepositories AS r SET lastsecuritychange = sgvault.fnutcnow() WHERE r.repid = spremoverepositoryaccess.repid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetrepositoryusers
GO
CREATE PROCEDURE sgvault.spgetrepositoryusers(
	repid integer DEFAULT NULL,
	active boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_default text;
BEGIN
	-- Every user with the access they have to the repository: given to the user (U), through a group (G; of the user's
	-- groups the one giving the most, Full Admin, Access, then No Access), or the repository's default access (D); a global
	-- admin (spisuserglobaladmin) is typed A, with the access level the server's access check reads as for any other user.
	-- Columns: userid, login, default rights, name, active, access level, access type, group name, group id.
	SELECT r.repdefaultaccess INTO v_default FROM sgvault.tblrepositories r WHERE r.repid = spgetrepositoryusers.repid;
	IF v_default IS NULL THEN
		returnvalue := 1;
	END IF;
	OPEN rs1 FOR SELECT u.userid::integer, u.login::text, u.defaultrights::integer, u.name::text, u.active::boolean,
			coalesce(au.accesslevel, ag.accesslevel, v_default, 'N')::text,
			(CASE WHEN u.userid = 1 OR EXISTS (SELECT 1 FROM sgmaster.groupmembers gm JOIN sgmaster.groups g ON g.groupid = gm.groupid
				WHERE gm.userid = u.userid AND lower(g.name) = 'admin') THEN 'A' WHEN au.xid IS NOT NULL THEN 'U' WHEN ag.xid IS NOT NULL THEN 'G' ELSE 'D' END)::text,
			coalesce(ag.name, '')::text, coalesce(ag.xid, 0)::integer
		FROM sgmaster.users u
		LEFT JOIN sgvault.tblrepositoryaccess au ON au.repid = spgetrepositoryusers.repid AND au.jointype = 'U' AND au.xid = u.userid
		LEFT JOIN LATERAL (SELECT a.xid, a.accesslevel, g.name FROM sgvault.tblrepositoryaccess a
				JOIN sgmaster.groupmembers gm ON gm.groupid = a.xid AND gm.userid = u.userid
				JOIN sgmaster.groups g ON g.groupid = a.xid
				WHERE a.repid = spgetrepositoryusers.repid AND a.jointype = 'G'
				ORDER BY (CASE a.accesslevel WHEN 'F' THEN 0 WHEN 'U' THEN 1 ELSE 2 END), g.name LIMIT 1) ag ON true
		WHERE (NOT coalesce(active, false) OR u.active)
		ORDER BY u.login;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetuserrepositories
GO
CREATE PROCEDURE sgvault.spgetuserrepositories(
	userid integer DEFAULT NULL,
	adminonly boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_global integer := 0;
BEGIN
	-- The repositories a user may use (adminonly: those the user administers), with the folder-security flag.
	CALL sgvault.spisuserglobaladmin(userid => userid, returnvalue => v_global);
	OPEN rs1 FOR SELECT r.repid::integer, r.name::text, (CASE WHEN r.secenabled THEN 1 ELSE 0 END)::integer
		FROM sgvault.tblrepositories r
		WHERE NOT r.deleted AND (v_global = 1 OR (coalesce(adminonly, false) AND EXISTS (SELECT 1 FROM sgvault.tblrepositoryaccess a
			WHERE a.repid = r.repid AND a.accesslevel = 'F'
			AND ((a.jointype = 'U' AND a.xid = spgetuserrepositories.userid)
				OR (a.jointype = 'G' AND a.xid IN (SELECT gm.groupid FROM sgmaster.groupmembers gm WHERE gm.userid = spgetuserrepositories.userid)))))
			OR (NOT coalesce(adminonly, false) AND sgvault.fnuserrepositoryaccess(r.repid, spgetuserrepositories.userid) IN ('U', 'F')))
		ORDER BY r.name;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddrights
GO
CREATE PROCEDURE sgvault.spaddrights(
	objid bigint DEFAULT NULL,
	userid integer DEFAULT NULL,
	groupid integer DEFAULT NULL,
	rights integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblsecurityrights sr WHERE sr.objid = spaddrights.objid
		AND coalesce(sr.userid, 0) = coalesce(spaddrights.userid, 0) AND coalesce(sr.groupid, 0) = coalesce(spaddrights.groupid, 0);
	INSERT INTO sgvault.tblsecurityrights (repid, objid, userid, groupid, rights)
		SELECT o.repid, o.objid, nullif(spaddrights.userid, 0), nullif(spaddrights.groupid, 0), coalesce(spaddrights.rights, 0)
		FROM sgvault.tblfsobjects o WHERE o.objid = spaddrights.objid;
	UPDATE sgvault.tblrepositories AS r SET lastsecuritychange = sgvault.fnutcnow()
		WHERE r.repid = (SELECT o.repid FROM sgvault.tblfsobjects o WHERE o.objid = spaddrights.objid);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spremoverights
GO
CREATE PROCEDURE sgvault.spremoverights(
	objid bigint DEFAULT NULL,
	userid integer DEFAULT NULL,
	groupid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgvault.tblrepositories AS r SET lastsecuritychange = sgvault.fnutcnow()
		WHERE r.repid = (SELECT o.repid FROM sgvault.tblfsobjects o WHERE o.objid = spremoverights.objid);
	DELETE FROM sgvault.tblsecurityrights sr WHERE sr.objid = spremoverights.objid
		AND coalesce(sr.userid, 0) = coalesce(spremoverights.userid, 0) AND coalesce(sr.groupid, 0) = coalesce(spremoverights.groupid, 0);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcopyrights
GO
CREATE PROCEDURE sgvault.spcopyrights(
	memberid integer DEFAULT NULL,
	newuserid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- The new user's repository access, folder assignments, default rights and item tracking project access are
	-- replaced by those of an existing user.
	DELETE FROM sgvault.tblrepositoryaccess a WHERE a.jointype = 'U' AND a.xid = newuserid;
	INSERT INTO sgvault.tblrepositoryaccess (repid, xid, jointype, accesslevel)
		SELECT a.repid, newuserid, a.jointype, a.accesslevel FROM sgvault.tblrepositoryaccess a WHERE a.jointype = 'U' AND a.xid = memberid;
	DELETE FROM sgvault.tblsecurityrights sr WHERE sr.userid = newuserid;
	INSERT INTO sgvault.tblsecurityrights (repid, objid, userid, groupid, rights)
		SELECT sr.repid, sr.objid, newuserid, NULL, sr.rights FROM sgvault.tblsecurityrights sr WHERE sr.userid = memberid;
	UPDATE sgmaster.users AS u SET defaultrights = (SELECT m.defaultrights FROM sgmaster.users m WHERE m.userid = spcopyrights.memberid)
		WHERE u.userid = newuserid AND EXISTS (SELECT 1 FROM sgmaster.users m WHERE m.userid = spcopyrights.memberid);
	IF to_regclass('sgdragnet.tblprojectaccess') IS NOT NULL THEN
		DELETE FROM sgdragnet.tblprojectaccess a WHERE a.jointype = 'U' AND a.xid = newuserid;
		INSERT INTO sgdragnet.tblprojectaccess (projectid, xid, jointype, accesslevel)
			SELECT a.projectid, newuserid, a.jointype, a.accesslevel FROM sgdragnet.tblprojectaccess a WHERE a.jointype = 'U' AND a.xid = memberid;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splistrights
GO
CREATE PROCEDURE sgvault.splistrights(
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Folder assignments of a user and of the groups the user is in (folder, repository, group or 0, path, rights,
	-- user login or group name).
	OPEN rs1 FOR SELECT sr.objid::bigint, sr.repid::integer, coalesce(sr.groupid, 0)::integer, coalesce(sgvault.fnobjpath(sr.objid), '')::text,
			sr.rights::integer, coalesce(u.login, g.name, '')::text
		FROM sgvault.tblsecurityrights sr LEFT JOIN sgmaster.users u ON u.userid = sr.userid LEFT JOIN sgmaster.groups g ON g.groupid = sr.groupid
		WHERE sr.userid = splistrights.userid
			OR sr.groupid IN (SELECT gm.groupid FROM sgmaster.groupmembers gm WHERE gm.userid = splistrights.userid) ORDER BY sr.repid, 4;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splistrightsbygroup
GO
CREATE PROCEDURE sgvault.splistrightsbygroup(
	userid integer DEFAULT NULL,
	groupid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT sr.objid::bigint, sr.repid::integer, sr.groupid::integer, coalesce(sgvault.fnobjpath(sr.objid), '')::text, sr.rights::integer
		FROM sgvault.tblsecurityrights sr WHERE sr.groupid = splistrightsbygroup.groupid ORDER BY sr.repid, 4;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splistrightsbyfullpath
GO
CREATE PROCEDURE sgvault.splistrightsbyfullpath(
	repid integer DEFAULT NULL,
	fullpath text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Assignments on a folder and on the folders above it, and a row for each member of an assigned group, the folders above
	-- first (the nearest assignment is read last): (folder, repository, user, group, path, rights, login, group name).
	OPEN rs1 FOR SELECT x.objid::bigint, x.repid::integer, x.userid::integer, x.groupid::integer, x.path::text, x.rights::integer,
			coalesce(u.login, '')::text, coalesce(g.name, '')::text
		FROM (SELECT sr.*, sgvault.fnobjpath(sr.objid) AS path FROM (SELECT r.repid, r.objid, r.userid, r.groupid, r.rights FROM sgvault.tblsecurityrights r
			UNION ALL SELECT r.repid, r.objid, gm.userid, r.groupid, r.rights FROM sgvault.tblsecurityrights r JOIN sgmaster.groupmembers gm ON gm.groupid = r.groupid) sr
			WHERE sr.repid = splistrightsbyfullpath.repid) x
		LEFT JOIN sgmaster.users u ON u.userid = x.userid
		LEFT JOIN sgmaster.groups g ON g.groupid = x.groupid
		WHERE x.path IS NOT NULL AND (lower(fullpath) = lower(x.path) OR lower(fullpath) LIKE lower(x.path) || '/%')
		ORDER BY length(x.path), x.userid NULLS LAST;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splistdefaultrightsforuser
GO
CREATE PROCEDURE sgvault.splistdefaultrightsforuser(
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT u.defaultrights::integer FROM sgmaster.users u WHERE u.userid = splistdefaultrightsforuser.userid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetusersecurityrights
GO
CREATE PROCEDURE sgvault.spgetusersecurityrights(
	repid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The rights that apply to the user in a repository: (kind D/G/U, folder id, user or group id, path, rights); D is
	-- the user's default rights, a folder's groups combine (as fnuserrights), and its user row, read last, wins.
	OPEN rs1 FOR SELECT 'D'::text, 0::bigint, u.userid::integer, ''::text, u.defaultrights::integer
		FROM sgmaster.users u WHERE u.userid = spgetusersecurityrights.userid
	UNION ALL SELECT 'G'::text, sr.objid::bigint, min(sr.groupid)::integer, coalesce(sgvault.fnobjpath(sr.objid), '')::text, bit_or(sr.rights)::integer
		FROM sgvault.tblsecurityrights sr JOIN sgmaster.groupmembers gm ON gm.groupid = sr.groupid AND gm.userid = spgetusersecurityrights.userid
		WHERE sr.repid = spgetusersecurityrights.repid GROUP BY sr.objid
	UNION ALL SELECT 'U'::text, sr.objid::bigint, sr.userid::integer, coalesce(sgvault.fnobjpath(sr.objid), '')::text, sr.rights::integer
		FROM sgvault.tblsecurityrights sr WHERE sr.repid = spgetusersecurityrights.repid AND sr.userid = spgetusersecurityrights.userid
		ORDER BY 1;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetlasttreesecuritychange
GO
CREATE PROCEDURE sgvault.spgetlasttreesecuritychange(
	repid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT r.lastsecuritychange::timestamp FROM sgvault.tblrepositories r WHERE r.repid = spgetlasttreesecuritychange.repid;
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblrepositories r WHERE r.repid = spgetlasttreesecuritychange.repid) THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetoptions
GO
CREATE PROCEDURE sgvault.spgetoptions(
	userid integer DEFAULT NULL,
	categoryid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT o.optionname::text, coalesce(o.optionvalue, '')::text FROM sgvault.tbloptions o
		WHERE o.userid = spgetoptions.userid AND o.categoryid = spgetoptions.categoryid ORDER BY o.optionname;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsetoption
GO
CREATE PROCEDURE sgvault.spsetoption(
	userid integer DEFAULT NULL,
	categoryid integer DEFAULT NULL,
	optionname text DEFAULT NULL,
	optionvalue text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgvault.tbloptions AS o SET optionvalue = spsetoption.optionvalue
		WHERE o.userid = spsetoption.userid AND o.categoryid = spsetoption.categoryid AND o.optionname = spsetoption.optionname;
	IF NOT FOUND THEN
		INSERT INTO sgvault.tbloptions (userid, categoryid, optionname, optionvalue) VALUES (userid, categoryid, optionname, optionvalue);
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetuseremailoptions
GO
CREATE PROCEDURE sgvault.spgetuseremailoptions(
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT coalesce(e.email, u.email)::text, coalesce(e.includediffs, false)::boolean FROM sgmaster.users u
		LEFT JOIN sgvault.tbluseremailoptions e ON e.userid = u.userid WHERE u.userid = spgetuseremailoptions.userid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsetuseremailoptions
GO
CREATE PROCEDURE sgvault.spsetuseremailoptions(
	userid integer DEFAULT NULL,
	email text DEFAULT NULL,
	includediffs boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tbluseremailoptions e WHERE e.userid = spsetuseremailoptions.userid;
	INSERT INTO sgvault.tbluseremailoptions (userid, email, includediffs) VALUES (userid, coalesce(email, ''), coalesce(includediffs, false));
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddplugininfo
GO
CREATE PROCEDURE sgvault.spaddplugininfo(
	checkandupdateonkey boolean DEFAULT NULL,
	url text DEFAULT NULL,
	name text DEFAULT NULL,
	urlhash bytea DEFAULT NULL,
	triggerevents bigint DEFAULT NULL,
	active boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- checkandupdateonkey: an existing registration with the same name and url hash is updated instead of refused.
	IF EXISTS (SELECT 1 FROM sgvault.tblplugins p WHERE p.name = spaddplugininfo.name AND p.urlhash = spaddplugininfo.urlhash) THEN
		IF coalesce(checkandupdateonkey, false) THEN
			UPDATE sgvault.tblplugins AS p SET url = spaddplugininfo.url, triggerevents = coalesce(spaddplugininfo.triggerevents, 0), active = coalesce(spaddplugininfo.active, true)
				WHERE p.name = spaddplugininfo.name AND p.urlhash = spaddplugininfo.urlhash;
		ELSE
			returnvalue := 1;
		END IF;
		RETURN;
	END IF;
	INSERT INTO sgvault.tblplugins (urlhash, name, url, triggerevents, active) VALUES (urlhash, name, url, coalesce(triggerevents, 0), coalesce(active, true));
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.speditplugininfo
GO
CREATE PROCEDURE sgvault.speditplugininfo(
	url text DEFAULT NULL,
	name text DEFAULT NULL,
	urlhash bytea DEFAULT NULL,
	triggerevents bigint DEFAULT NULL,
	active boolean DEFAULT NULL,
	urlhashold bytea DEFAULT NULL,
	nameold text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgvault.tblplugins AS p SET urlhash = speditplugininfo.urlhash, name = speditplugininfo.name, url = speditplugininfo.url,
		triggerevents = coalesce(speditplugininfo.triggerevents, p.triggerevents), active = coalesce(speditplugininfo.active, p.active)
		WHERE p.name = nameold AND p.urlhash = urlhashold;
	IF NOT FOUND THEN returnvalue := 1; END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spremoveplugininfo
GO
CREATE PROCEDURE sgvault.spremoveplugininfo(
	name text DEFAULT NULL,
	urlhash bytea DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblplugins p WHERE p.name = spremoveplugininfo.name AND p.urlhash = spremoveplugininfo.urlhash;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsetplugintriggerevents
GO
CREATE PROCEDURE sgvault.spsetplugintriggerevents(
	name text DEFAULT NULL,
	urlhash bytea DEFAULT NULL,
	triggerevents bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgvault.tblplugins AS p SET triggerevents = coalesce(spsetplugintriggerevents.triggerevents, 0)
		WHERE p.name = spsetplugintriggerevents.name AND p.urlhash = spsetplugintriggerevents.urlhash;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetplugininfo
GO
CREATE PROCEDURE sgvault.spgetplugininfo(
	triggerevent bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Active plugins listening to an event: (url, name), the two columns the readers take per plugin.
	OPEN rs1 FOR SELECT p.url::text, p.name::text
		FROM sgvault.tblplugins p WHERE p.active AND (p.triggerevents & coalesce(spgetplugininfo.triggerevent, 0)) <> 0 ORDER BY p.name;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetpluginsbyname
GO
CREATE PROCEDURE sgvault.spgetpluginsbyname(
	name text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT p.url::text, p.plugintype::text, p.triggerevents::bigint, p.active::boolean, p.name::text
		FROM sgvault.tblplugins p WHERE (spgetpluginsbyname.name IS NULL AND p.active) OR lower(p.name) = lower(spgetpluginsbyname.name) ORDER BY p.url;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetpluginbyname
GO
CREATE PROCEDURE sgvault.spgetpluginbyname(
	name text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT p.url::text, p.plugintype::text FROM sgvault.tblplugins p WHERE lower(p.name) = lower(spgetpluginbyname.name) AND p.active ORDER BY p.url;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetpluginbynameandhash
GO
CREATE PROCEDURE sgvault.spgetpluginbynameandhash(
	name text DEFAULT NULL,
	urlhash bytea DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT p.urlhash::bytea, p.name::text, p.url::text, p.triggerevents::bigint, p.active::boolean
		FROM sgvault.tblplugins p WHERE p.name = spgetpluginbynameandhash.name AND p.urlhash = spgetpluginbynameandhash.urlhash;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splistplugins
GO
CREATE PROCEDURE sgvault.splistplugins(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT p.urlhash::bytea, p.name::text, p.url::text, p.triggerevents::bigint, p.active::boolean
		FROM sgvault.tblplugins p ORDER BY p.name, p.url;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetserialnums
GO
CREATE PROCEDURE sgvault.spgetserialnums(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT s.sntype, s.sn::text FROM sgvault.tblserialnumbers s ORDER BY s.adddate;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddserialnum
GO
CREATE PROCEDURE sgvault.spaddserialnum(
	sntype public.tinyint DEFAULT NULL,
	sn text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblserialnumbers s WHERE s.sn = spaddserialnum.sn;
	INSERT INTO sgvault.tblserialnumbers (sntype, sn) VALUES (sntype, sn);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeleteserialnum
GO
CREATE PROCEDURE sgvault.spdeleteserialnum(
	sn text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblserialnumbers s WHERE s.sn = spdeleteserialnum.sn;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeletelicensekey
GO
CREATE PROCEDURE sgvault.spdeletelicensekey(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblserialnumbers;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddrepository
GO
CREATE PROCEDURE sgvault.spaddrepository(
	name text DEFAULT NULL,
	userid integer DEFAULT NULL,
	rootname text DEFAULT NULL,
	secenabled boolean DEFAULT NULL,
	INOUT repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_txid bigint;
	v_rootobjid bigint;
BEGIN
	IF EXISTS (SELECT 1 FROM sgvault.tblrepositories r WHERE lower(r.name) = lower(name) AND NOT r.deleted) THEN
		RAISE EXCEPTION 'A repository named % already exists.', name;
	END IF;
	INSERT INTO sgvault.tblrepositories AS r (name, creatorid, secenabled) VALUES (name, coalesce(userid, 1), coalesce(secenabled, false))
		RETURNING r.repid INTO repid;
	-- It starts with the default repository settings (repid 0) and their keyword expansion file types.
	UPDATE sgvault.tblrepositories AS r SET (reqchkcmnt, reqbugid, enablekeyword, reqexclocks, defaulteol, bugurl, repdefaultaccess,
			bugtrackingapp, bugappextradata, fileext, fileexclusion, folderexclusion) =
		(SELECT d.reqchkcmnt, d.reqbugid, d.enablekeyword, d.reqexclocks, d.defaulteol, d.bugurl, d.repdefaultaccess,
			d.bugtrackingapp, d.bugappextradata, d.fileext, d.fileexclusion, d.folderexclusion FROM sgvault.tblrepositories d WHERE d.repid = 0)
		WHERE r.repid = spaddrepository.repid AND EXISTS (SELECT 1 FROM sgvault.tblrepositories d WHERE d.repid = 0);
	INSERT INTO sgvault.tblkeywordextensions (repid, ext, keywordcs, keywordce)
		SELECT repid, k.ext, k.keywordcs, k.keywordce FROM sgvault.tblkeywordextensions k WHERE k.repid = 0;
	-- The repository starts with one committed transaction that creates its root folder.
	INSERT INTO sgvault.tbltransactions AS t (repid, userid, comment, committed) VALUES (repid, coalesce(userid, 1), NULL, true)
		RETURNING t.txid INTO v_txid;
	INSERT INTO sgvault.tblfsobjects AS o (repid, objtype, createtxid) VALUES (repid, 1, v_txid) RETURNING o.objid INTO v_rootobjid;
	INSERT INTO sgvault.tblfsobjectversions (objid, objversion, name, origintxid) VALUES (v_rootobjid, 1, coalesce(rootname, '$'), v_txid);
	INSERT INTO sgvault.tbltransactionfsobjectversions (txid, objid, lastobjversion) VALUES (v_txid, v_rootobjid, 1);
	UPDATE sgvault.tblrepositories AS r SET rootobjid = v_rootobjid, currenttxid = v_txid WHERE r.repid = spaddrepository.repid;
	INSERT INTO sgvault.tblcheckoutlists (repid, colistid) VALUES (repid, 0);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.speditrepository
GO
CREATE PROCEDURE sgvault.speditrepository(
	repid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	name text DEFAULT NULL,
	secenabled boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF EXISTS (SELECT 1 FROM sgvault.tblrepositories r WHERE lower(r.name) = lower(name) AND NOT r.deleted AND r.repid <> speditrepository.repid) THEN
		RAISE EXCEPTION 'A repository named % already exists.', name;
	END IF;
	UPDATE sgvault.tblrepositories AS r SET name = coalesce(speditrepository.name, r.name),
		secenabled = coalesce(speditrepository.secenabled, r.secenabled),
		lastsecuritychange = CASE WHEN speditrepository.secenabled IS DISTINCT FROM r.secenabled THEN sgvault.fnutcnow() ELSE r.lastsecuritychange END
		WHERE r.repid = speditrepository.repid AND NOT r.deleted;
	IF NOT FOUND THEN
		RAISE EXCEPTION 'Repository % does not exist.', repid;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeleterepository
GO
CREATE PROCEDURE sgvault.spdeleterepository(
	repid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_groupid integer;
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblrepositories r WHERE r.repid = spdeleterepository.repid) THEN
		returnvalue := 1;
		RETURN;
	END IF;
	-- the repository's own groups go with it (their members, shares and rights as spdeletegroup deletes them)
	FOR v_groupid IN SELECT g.groupid FROM sgmaster.groups g WHERE g.ownertype = 'R' AND g.ownerid = spdeleterepository.repid LOOP
		CALL sgvault.spdeletegroup(userid => userid, groupid => v_groupid, returnvalue => returnvalue);
	END LOOP;
	DELETE FROM sgvault.tblcheckoutitems c WHERE c.repid = spdeleterepository.repid;
	DELETE FROM sgvault.tblcheckoutchanges c WHERE c.repid = spdeleterepository.repid;
	DELETE FROM sgvault.tblsecurityrights s WHERE s.repid = spdeleterepository.repid;
	DELETE FROM sgvault.tblpendingtransactionobjects p WHERE p.repid = spdeleterepository.repid;
	DELETE FROM sgvault.tblkeywordextensions k WHERE k.repid = spdeleterepository.repid;
	DELETE FROM sgvault.tblcloakedpaths c WHERE c.repid = spdeleterepository.repid;
	DELETE FROM sgvault.tbllabels l WHERE l.repid = spdeleterepository.repid;
	DELETE FROM sgvault.tblshelvesets s WHERE s.repid = spdeleterepository.repid;
	DELETE FROM sgvault.tblrepositories r WHERE r.repid = spdeleterepository.repid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetrepositories
GO
CREATE PROCEDURE sgvault.spgetrepositories(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	adminmode boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_global integer := 0;
BEGIN
	-- adminmode lists every repository; otherwise those the user may use; a repid above 0 keeps that one. Columns: repid, name, description, current
	-- revision, file count, folder count, size of the stored data, unique ID, folder security, check-in comments required,
	-- exclusive locks required, deleted-object count, root version, default access.
	CALL sgvault.spisuserglobaladmin(userid => userid, returnvalue => v_global);
	OPEN rs1 FOR SELECT r.repid::integer, r.name::text, r.description::text, r.currenttxid::bigint,
			(SELECT count(*) FROM sgvault.tblfsobjects o WHERE o.repid = r.repid AND o.objtype = 2 AND NOT o.deleted)::integer,
			(SELECT count(*) FROM sgvault.tblfsobjects o WHERE o.repid = r.repid AND o.objtype = 1 AND NOT o.deleted)::integer,
			coalesce((SELECT sum(octet_length(d.filedata)) FROM sgvault.tblfiledata d JOIN sgvault.tblfsobjectversions v ON v.objverid = d.objverid
				JOIN sgvault.tblfsobjects o ON o.objid = v.objid WHERE o.repid = r.repid), 0)::bigint,
			r.uniquerepid::text,
			r.secenabled::boolean, r.reqchkcmnt::boolean, r.reqexclocks::boolean,
			(SELECT count(*) FROM sgvault.tblfsobjects o WHERE o.repid = r.repid AND o.deleted)::integer,
			coalesce((SELECT v.objversion FROM sgvault.tblfsobjectversions v WHERE v.objverid = sgvault.fnrootobjverat(r.repid, r.currenttxid)), 0)::bigint,
			r.repdefaultaccess::text
		FROM sgvault.tblrepositories r
		WHERE NOT r.deleted AND (coalesce(spgetrepositories.repid, 0) <= 0 OR r.repid = spgetrepositories.repid)
			AND (coalesce(adminmode, false) OR v_global = 1 OR sgvault.fnuserrepositoryaccess(r.repid, spgetrepositories.userid) IN ('U', 'F'))
		ORDER BY r.name;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetlatestrepositoryinfo
GO
CREATE PROCEDURE sgvault.spgetlatestrepositoryinfo(
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- repid, name, current revision, folder security, MD5 enabled, shares enabled, name.
	OPEN rs1 FOR SELECT r.repid::integer, r.name::text, r.currenttxid::bigint, r.secenabled::boolean, r.md5enabled::boolean,
			r.shareenabled::boolean, r.name::text
		FROM sgvault.tblrepositories r WHERE r.repid = spgetlatestrepositoryinfo.repid AND NOT r.deleted;
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblrepositories r WHERE r.repid = spgetlatestrepositoryinfo.repid AND NOT r.deleted) THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetrepositoryinfoall
GO
CREATE PROCEDURE sgvault.spgetrepositoryinfoall(
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Statistics: repid, description, (creation date), current revision, file count, folder count, size of stored data,
	-- tree size, (unique id), folder security, comments required, exclusive locks, (creator), deleted-object count, name,
	-- root version, deleted file count, deleted folder count, default access.
	OPEN rs1 FOR SELECT r.repid::integer, r.description::text, r.creationdate::timestamp, r.currenttxid::bigint,
			(SELECT count(*) FROM sgvault.tblfsobjects o WHERE o.repid = r.repid AND o.objtype = 2 AND NOT o.deleted)::integer,
			(SELECT count(*) FROM sgvault.tblfsobjects o WHERE o.repid = r.repid AND o.objtype = 1 AND NOT o.deleted)::integer,
			coalesce((SELECT sum(octet_length(d.filedata)) FROM sgvault.tblfiledata d JOIN sgvault.tblfsobjectversions v ON v.objverid = d.objverid
				JOIN sgvault.tblfsobjects o ON o.objid = v.objid WHERE o.repid = r.repid), 0)::bigint,
			coalesce((SELECT sum(v.filelength) FROM sgvault.fntree(sgvault.fnrootobjverat(r.repid, r.currenttxid)) t
				JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid), 0)::bigint,
			r.uniquerepid::text, r.secenabled::boolean, r.reqchkcmnt::boolean, r.reqexclocks::boolean, r.creatorid::integer,
			(SELECT count(*) FROM sgvault.tblfsobjects o WHERE o.repid = r.repid AND o.deleted)::integer,
			r.name::text,
			coalesce((SELECT v.objversion FROM sgvault.tblfsobjectversions v WHERE v.objverid = sgvault.fnrootobjverat(r.repid, r.currenttxid)), 0)::bigint,
			(SELECT count(*) FROM sgvault.tblfsobjects o WHERE o.repid = r.repid AND o.objtype = 2 AND o.deleted)::integer,
			(SELECT count(*) FROM sgvault.tblfsobjects o WHERE o.repid = r.repid AND o.objtype = 1 AND o.deleted)::integer,
			r.repdefaultaccess::text
		FROM sgvault.tblrepositories r WHERE r.repid = spgetrepositoryinfoall.repid AND NOT r.deleted;
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblrepositories r WHERE r.repid = spgetrepositoryinfoall.repid AND NOT r.deleted) THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splistrepositoryoptions
GO
CREATE PROCEDURE sgvault.splistrepositoryoptions(
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
	rs3 refcursor := 'rs3';
	rs4 refcursor := 'rs4';
BEGIN
	OPEN rs1 FOR SELECT r.reqchkcmnt::boolean, r.reqexclocks::boolean, r.defaulteol::smallint, r.enablekeyword::boolean, r.bugurl::text,
			r.bugtrackingapp::integer, r.reqbugid::boolean, r.repdefaultaccess::text, r.bugappextradata::text
		FROM sgvault.tblrepositories r WHERE r.repid = splistrepositoryoptions.repid;
	-- Mergeable file extensions, excluded files, excluded folders (each stored as a comma-separated list).
	OPEN rs2 FOR SELECT x::text FROM sgvault.tblrepositories r, regexp_split_to_table(r.fileext, ',') x
		WHERE r.repid = splistrepositoryoptions.repid AND x <> '';
	OPEN rs3 FOR SELECT x::text FROM sgvault.tblrepositories r, regexp_split_to_table(r.fileexclusion, ',') x
		WHERE r.repid = splistrepositoryoptions.repid AND x <> '';
	OPEN rs4 FOR SELECT x::text FROM sgvault.tblrepositories r, regexp_split_to_table(r.folderexclusion, ',') x
		WHERE r.repid = splistrepositoryoptions.repid AND x <> '';
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsetrepositoryoptions
GO
CREATE PROCEDURE sgvault.spsetrepositoryoptions(
	repid integer DEFAULT NULL,
	reqchkcmnt boolean DEFAULT NULL,
	reqbugid boolean DEFAULT NULL,
	enablekeyword boolean DEFAULT NULL,
	reqexclocks boolean DEFAULT NULL,
	defaulteol smallint DEFAULT NULL,
	bugurl text DEFAULT NULL,
	repdefaultaccess text DEFAULT NULL,
	bugtrackingapp integer DEFAULT NULL,
	bugappextradata text DEFAULT NULL,
	fileext text DEFAULT NULL,
	fileexclusion text DEFAULT NULL,
	folderexclusion text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgvault.tblrepositories AS r SET
		reqchkcmnt = coalesce(spsetrepositoryoptions.reqchkcmnt, r.reqchkcmnt),
		reqbugid = coalesce(spsetrepositoryoptions.reqbugid, r.reqbugid),
		enablekeyword = coalesce(spsetrepositoryoptions.enablekeyword, r.enablekeyword),
		reqexclocks = coalesce(spsetrepositoryoptions.reqexclocks, r.reqexclocks),
		defaulteol = coalesce(spsetrepositoryoptions.defaulteol, r.defaulteol),
		bugurl = coalesce(spsetrepositoryoptions.bugurl, r.bugurl),
		repdefaultaccess = coalesce(spsetrepositoryoptions.repdefaultaccess, r.repdefaultaccess),
		lastsecuritychange = CASE WHEN coalesce(spsetrepositoryoptions.repdefaultaccess, r.repdefaultaccess) <> r.repdefaultaccess THEN sgvault.fnutcnow() ELSE r.lastsecuritychange END,
		bugtrackingapp = coalesce(spsetrepositoryoptions.bugtrackingapp, r.bugtrackingapp),
		bugappextradata = coalesce(spsetrepositoryoptions.bugappextradata, r.bugappextradata),
		fileext = spsetrepositoryoptions.fileext,
		fileexclusion = spsetrepositoryoptions.fileexclusion,
		folderexclusion = spsetrepositoryoptions.folderexclusion
		WHERE r.repid = spsetrepositoryoptions.repid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetkeywordextensions
GO
CREATE PROCEDURE sgvault.spgetkeywordextensions(
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT k.ext::text, k.keywordcs::text, k.keywordce::text FROM sgvault.tblkeywordextensions k
		WHERE k.repid = spgetkeywordextensions.repid ORDER BY k.ext;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddkeywordextension
GO
CREATE PROCEDURE sgvault.spaddkeywordextension(
	repid integer DEFAULT NULL,
	keywordext text DEFAULT NULL,
	keywordcs text DEFAULT NULL,
	keywordce text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblkeywordextensions k WHERE k.repid = spaddkeywordextension.repid AND lower(k.ext) = lower(keywordext);
	INSERT INTO sgvault.tblkeywordextensions (repid, ext, keywordcs, keywordce) VALUES (repid, keywordext, keywordcs, keywordce);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spremovekeywordextensions
GO
CREATE PROCEDURE sgvault.spremovekeywordextensions(
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblkeywordextensions k WHERE k.repid = spremovekeywordextensions.repid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetuserrepositorylastchange
GO
CREATE PROCEDURE sgvault.spgetuserrepositorylastchange(
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The date of the newest change in the repository or in who may use it (UTC): a committed change, a change of its
	-- access (lastsecuritychange) or of a user; the server's access check reads its users' access again when it moves.
	OPEN rs1 FOR SELECT greatest(coalesce(max(t.txdate), r.creationdate), r.lastsecuritychange, (SELECT max(u.modifieddate) FROM sgmaster.users u))::timestamp
		FROM sgvault.tblrepositories r
		LEFT JOIN sgvault.tbltransactions t ON t.repid = r.repid AND t.committed
		WHERE r.repid = spgetuserrepositorylastchange.repid GROUP BY r.creationdate, r.lastsecuritychange;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetrepositorytree
GO
CREATE PROCEDURE sgvault.spgetrepositorytree(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
	rs3 refcursor := 'rs3';
	v_root bigint;
BEGIN
	-- The tree at a revision (txid; 0 or less: the current one): the repository header (in the order 008 hands it to
	-- VaultRepository: name, security, check-in comments and exclusive locks flags, unique id), the share hints (each place of a
	-- shared object: its id and its parent's path hash, the key BuildTree looks its rows up by), the folder rows.
	v_root := sgvault.fnrootobjverat(repid, txid);
	IF v_root IS NULL THEN
		returnvalue := 1;
	END IF;
	OPEN rs1 FOR SELECT r.repid::integer, r.name::text, r.currenttxid::bigint, r.secenabled::boolean, r.reqchkcmnt::boolean,
			r.reqexclocks::boolean, r.uniquerepid::text, r.repdefaultaccess::text
		FROM sgvault.tblrepositories r WHERE r.repid = spgetrepositorytree.repid AND NOT r.deleted;
	OPEN rs2 FOR SELECT t.objid::bigint, t.objverid::bigint, t.parentobjverid::bigint, 0::bigint, t.parentpathhash::bytea
		FROM sgvault.fntreerows(v_root) t WHERE t.objid IN (SELECT s.objid FROM sgvault.tblfsobjectshares s);
	OPEN rs3 FOR SELECT * FROM sgvault.fntreerows(v_root);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetfolderentries
GO
CREATE PROCEDURE sgvault.spgetfolderentries(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	objversion bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_objverid bigint;
BEGIN
	-- The folder rows below one version of a folder (objversion 0 or less: its newest version).
	SELECT v.objverid INTO v_objverid FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfsobjects o ON o.objid = v.objid
		WHERE v.objid = spgetfolderentries.objid AND o.repid = spgetfolderentries.repid
			AND (coalesce(spgetfolderentries.objversion, 0) <= 0 OR v.objversion = spgetfolderentries.objversion)
		ORDER BY v.objversion DESC LIMIT 1;
	IF v_objverid IS NULL THEN
		returnvalue := 1;
	END IF;
	OPEN rs1 FOR SELECT * FROM sgvault.fntreerows(v_objverid);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetfsobjectinfo
GO
CREATE PROCEDURE sgvault.spgetfsobjectinfo(
	repid integer DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- flags (1 folder, 2 file, plus property bits), mergeable, EOL, object id, version, modified date, name.
	OPEN rs1 FOR SELECT (o.objtype | (o.properties & 28))::smallint, v.mergeable::smallint, v.eol::smallint, v.objid::bigint,
			v.objversion::bigint, v.moddate::timestamp, v.name::text
		FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfsobjects o ON o.objid = v.objid
		WHERE v.objverid = spgetfsobjectinfo.objverid AND o.repid = spgetfsobjectinfo.repid;
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjectversions v WHERE v.objverid = spgetfsobjectinfo.objverid) THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetfsobjectinfobydate
GO
CREATE PROCEDURE sgvault.spgetfsobjectinfobydate(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	moddate timestamp DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
	v_objverid bigint;
BEGIN
	-- The version of an object that was current at a date: its version id, then its info as spgetfsobjectinfo.
	SELECT v.objverid INTO v_objverid FROM sgvault.tblfsobjectversions v JOIN sgvault.tbltransactions t ON t.txid = v.origintxid
		JOIN sgvault.tblfsobjects o ON o.objid = v.objid
		WHERE v.objid = spgetfsobjectinfobydate.objid AND o.repid = spgetfsobjectinfobydate.repid AND t.committed AND t.txdate <= moddate
		ORDER BY v.objversion DESC LIMIT 1;
	IF v_objverid IS NULL THEN
		returnvalue := 1;
	END IF;
	OPEN rs1 FOR SELECT v_objverid::bigint WHERE v_objverid IS NOT NULL;
	OPEN rs2 FOR SELECT (o.objtype | (o.properties & 28))::smallint, v.mergeable::smallint, v.eol::smallint, v.objid::bigint,
			v.objversion::bigint, v.moddate::timestamp, v.name::text
		FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfsobjects o ON o.objid = v.objid WHERE v.objverid = v_objverid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetfileinfo
GO
CREATE PROCEDURE sgvault.spgetfileinfo(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- objid, version, modified date, transaction date, name, length, CRC, delta length, flags, mergeable, EOL, stored length.
	OPEN rs1 FOR SELECT v.objid::bigint, v.objversion::bigint, v.moddate::timestamp, v.txdate::timestamp, v.name::text, v.filelength::bigint,
			v.filecrc::integer, v.deltalength::bigint, (o.objtype | (o.properties & 28))::smallint, v.mergeable::smallint, v.eol::smallint,
			coalesce((SELECT d.datalength FROM sgvault.tblfiledata d WHERE d.objverid = v.objverid ORDER BY d.datatype LIMIT 1), v.fulldeltalength)::bigint
		FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfsobjects o ON o.objid = v.objid
		WHERE v.objverid = spgetfileinfo.objverid AND o.repid = spgetfileinfo.repid;
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjectversions v WHERE v.objverid = spgetfileinfo.objverid) THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetobjectversionproperties
GO
CREATE PROCEDURE sgvault.spgetobjectversionproperties(
	repid integer DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_type smallint;
	v_root bigint;
BEGIN
	SELECT o.objtype INTO v_type FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfsobjects o ON o.objid = v.objid
		WHERE v.objverid = spgetobjectversionproperties.objverid;
	IF v_type = 1 THEN
		-- Folder: file count, folder count, version, modified date, transaction date, name, total file size below it, comment.
		OPEN rs1 FOR SELECT (SELECT count(*) FROM sgvault.fntree(v.objverid) t JOIN sgvault.tblfsobjectversions c ON c.objverid = t.objverid
					JOIN sgvault.tblfsobjects co ON co.objid = c.objid WHERE co.objtype = 2)::integer,
				(SELECT count(*) FROM sgvault.fntree(v.objverid) t WHERE t.treelevel > 0 AND EXISTS (SELECT 1 FROM sgvault.tblfsobjectversions c
					JOIN sgvault.tblfsobjects co ON co.objid = c.objid WHERE c.objverid = t.objverid AND co.objtype = 1))::integer,
				v.objversion::bigint, v.moddate::timestamp, v.txdate::timestamp, v.name::text,
				coalesce((SELECT sum(c.filelength) FROM sgvault.fntree(v.objverid) t JOIN sgvault.tblfsobjectversions c ON c.objverid = t.objverid), 0)::bigint,
				coalesce(d.comment, tx.comment, '')::text
			FROM sgvault.tblfsobjectversions v LEFT JOIN sgvault.tbltransactions tx ON tx.txid = v.origintxid
			LEFT JOIN sgvault.tbltransactiondetails d ON d.txid = tx.txid AND d.itemobjverid = v.objverid WHERE v.objverid = spgetobjectversionproperties.objverid;
	ELSE
		-- File: mergeable, EOL, name, modified date, transaction date, version, length, comment.
		OPEN rs1 FOR SELECT v.mergeable::smallint, v.eol::smallint, v.name::text, v.moddate::timestamp, v.txdate::timestamp,
				v.objversion::bigint, v.filelength::bigint, coalesce(d.comment, tx.comment, '')::text
			FROM sgvault.tblfsobjectversions v LEFT JOIN sgvault.tbltransactions tx ON tx.txid = v.origintxid
			LEFT JOIN sgvault.tbltransactiondetails d ON d.txid = tx.txid AND d.itemobjverid = v.objverid WHERE v.objverid = spgetobjectversionproperties.objverid;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetobjveridbyversion
GO
CREATE PROCEDURE sgvault.spgetobjveridbyversion(
	objid bigint DEFAULT NULL,
	version bigint DEFAULT NULL,
	INOUT objverid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	SELECT v.objverid INTO objverid FROM sgvault.tblfsobjectversions v
		WHERE v.objid = spgetobjveridbyversion.objid AND v.objversion = spgetobjveridbyversion.version;
	IF objverid IS NULL THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetcurrentobjverid
GO
CREATE PROCEDURE sgvault.spgetcurrentobjverid(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	INOUT objverid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- The version of an object in the repository's current tree.
	SELECT sgvault.fnobjverat(o.objid, r.currenttxid) INTO objverid FROM sgvault.tblfsobjects o JOIN sgvault.tblrepositories r ON r.repid = o.repid
		WHERE o.objid = spgetcurrentobjverid.objid AND o.repid = spgetcurrentobjverid.repid;
	IF objverid IS NULL THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetfirstversion
GO
CREATE PROCEDURE sgvault.spgetfirstversion(
	objid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- objid, first version number, first version id.
	OPEN rs1 FOR SELECT v.objid::bigint, v.objversion::bigint, v.objverid::bigint FROM sgvault.tblfsobjectversions v
		WHERE v.objid = spgetfirstversion.objid ORDER BY v.objversion LIMIT 1;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetorigintxid
GO
CREATE PROCEDURE sgvault.spgetorigintxid(
	objverid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT v.origintxid::bigint FROM sgvault.tblfsobjectversions v WHERE v.objverid = spgetorigintxid.objverid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splockrepository
GO
CREATE PROCEDURE sgvault.splockrepository(
	repid integer DEFAULT NULL,
	locktype public.tinyint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- The application lock a commit holds on a repository until its SQL transaction ends. Return codes follow the
	-- application-lock convention: 0 granted at once, 1 granted after waiting.
	IF pg_try_advisory_xact_lock(1, repid) THEN
		returnvalue := 0;
	ELSE
		PERFORM pg_advisory_xact_lock(1, repid);
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splockcheckoutlist
GO
CREATE PROCEDURE sgvault.splockcheckoutlist(
	repid integer DEFAULT NULL,
	locktype public.tinyint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- The lock on a repository's checkout list (lock type: which request list), held until the SQL transaction ends.
	IF pg_try_advisory_xact_lock(2 + coalesce(locktype, 0), repid) THEN
		returnvalue := 0;
	ELSE
		PERFORM pg_advisory_xact_lock(2 + coalesce(locktype, 0), repid);
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spopentransaction
GO
CREATE PROCEDURE sgvault.spopentransaction(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	txcomment text DEFAULT NULL,
	INOUT txid bigint DEFAULT NULL,
	INOUT txbegin timestamp DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblrepositories r WHERE r.repid = spopentransaction.repid AND NOT r.deleted) THEN
		returnvalue := 1;
		RETURN;
	END IF;
	txbegin := coalesce(txbegin, sgvault.fnutcnow());
	INSERT INTO sgvault.tbltransactions AS t (repid, userid, txbegin, txdate, comment)
		VALUES (repid, userid, txbegin, sgvault.fnutcnow(), txcomment)
		RETURNING t.txid INTO txid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spclosetransaction
GO
CREATE PROCEDURE sgvault.spclosetransaction(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_now timestamp;
BEGIN
	-- Commits the transaction: it becomes the repository's current revision, dated as it began (now, or an import's given date).
	UPDATE sgvault.tbltransactions AS t SET committed = true, txdate = t.txbegin WHERE t.txid = spclosetransaction.txid AND t.repid = spclosetransaction.repid
		RETURNING t.txdate INTO v_now;
	IF NOT FOUND THEN
		returnvalue := 1;
		RETURN;
	END IF;
	UPDATE sgvault.tblfsobjectversions AS v SET txdate = v_now WHERE v.origintxid = spclosetransaction.txid;
	UPDATE sgvault.tblrepositories AS r SET currenttxid = greatest(r.currenttxid, spclosetransaction.txid) WHERE r.repid = spclosetransaction.repid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcreatetransactiondetail
GO
CREATE PROCEDURE sgvault.spcreatetransactiondetail(
	txid bigint DEFAULT NULL,
	txitem integer DEFAULT NULL,
	itempath text DEFAULT NULL,
	txtype public.tinyint DEFAULT NULL,
	itemobjverid bigint DEFAULT NULL,
	otherobjverid bigint DEFAULT NULL,
	txcomment text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	PERFORM sgvault.fntxdetail(txid, txitem, itempath, txtype::smallint, itemobjverid, otherobjverid, txcomment);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddfolder
GO
CREATE PROCEDURE sgvault.spaddfolder(
	repid integer DEFAULT NULL,
	name text DEFAULT NULL,
	moddate timestamp DEFAULT NULL,
	txid bigint DEFAULT NULL,
	txitem integer DEFAULT NULL,
	itempath text DEFAULT NULL,
	txcomment text DEFAULT NULL,
	INOUT objid bigint DEFAULT NULL,
	INOUT objverid bigint DEFAULT NULL,
	INOUT objversion bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- A new folder object with its first version, created by the transaction (transaction item type 1: add).
	INSERT INTO sgvault.tblfsobjects AS o (repid, objtype, createtxid) VALUES (repid, 1, txid) RETURNING o.objid INTO objid;
	objversion := 1;
	INSERT INTO sgvault.tblfsobjectversions AS v (objid, objversion, name, origintxid, moddate)
		VALUES (objid, 1, name, txid, coalesce(moddate, sgvault.fnutcnow())) RETURNING v.objverid INTO objverid;
	INSERT INTO sgvault.tbltransactionfsobjectversions (txid, objid, lastobjversion) VALUES (txid, objid, 1);
	PERFORM sgvault.fntxdetail(txid, txitem, itempath, 1::smallint, objverid, 0, txcomment);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddfile
GO
CREATE PROCEDURE sgvault.spaddfile(
	repid integer DEFAULT NULL,
	name text DEFAULT NULL,
	filelength bigint DEFAULT NULL,
	filedeltalength bigint DEFAULT NULL,
	filecrc integer DEFAULT NULL,
	moddate timestamp DEFAULT NULL,
	txid bigint DEFAULT NULL,
	itempath text DEFAULT NULL,
	txitem integer DEFAULT NULL,
	txcomment text DEFAULT NULL,
	INOUT objid bigint DEFAULT NULL,
	INOUT objverid bigint DEFAULT NULL,
	INOUT objversion bigint DEFAULT NULL,
	INOUT fileptr bytea DEFAULT NULL,
	INOUT eolid smallint DEFAULT NULL,
	INOUT mergeable smallint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_ext text := CASE WHEN position('.' in coalesce(name, '')) > 0 THEN lower(reverse(split_part(reverse(name), '.', 1))) END;
	v_mergeable smallint := 0;
BEGIN
	-- A new file object (or, for an objid of an existing file, a new version of it) with the whole file as its first
	-- stored stream; filedeltalength bytes are then written through fileptr (transaction item type 1: add).
	SELECT (CASE WHEN v_ext IS NOT NULL AND v_ext IN (SELECT ltrim(trim(x), '*.') FROM unnest(string_to_array(lower(coalesce(r.fileext, '')), ',')) x) THEN 1 ELSE 0 END)::smallint,
			r.defaulteol
		INTO v_mergeable, eolid FROM sgvault.tblrepositories r WHERE r.repid = spaddfile.repid;
	mergeable := v_mergeable;
	IF v_mergeable = 0 THEN
		eolid := 0;
	END IF;
	IF coalesce(objid, 0) > 0 AND EXISTS (SELECT 1 FROM sgvault.tblfsobjects o WHERE o.objid = spaddfile.objid AND o.repid = spaddfile.repid) THEN
		objverid := sgvault.fnnewversion(objid, txid, moddate);
		UPDATE sgvault.tblfsobjectversions AS v SET name = spaddfile.name, filelength = coalesce(spaddfile.filelength, 0), filecrc = coalesce(spaddfile.filecrc, 0),
			deltalength = coalesce(filedeltalength, 0), fulldeltalength = coalesce(filedeltalength, 0), mergeable = v_mergeable, eol = coalesce(eolid, 0)
			WHERE v.objverid = spaddfile.objverid;
	ELSE
		INSERT INTO sgvault.tblfsobjects AS o (repid, objtype, createtxid) VALUES (repid, 2, txid) RETURNING o.objid INTO objid;
		INSERT INTO sgvault.tblfsobjectversions AS v (objid, objversion, name, origintxid, moddate, filelength, filecrc, deltalength, fulldeltalength, mergeable, eol)
			VALUES (objid, 1, name, txid, coalesce(moddate, sgvault.fnutcnow()), coalesce(filelength, 0), coalesce(filecrc, 0),
				coalesce(filedeltalength, 0), coalesce(filedeltalength, 0), v_mergeable, coalesce(eolid, 0))
			RETURNING v.objverid INTO objverid;
		INSERT INTO sgvault.tbltransactionfsobjectversions (txid, objid, lastobjversion) VALUES (txid, objid, 1);
	END IF;
	SELECT v.objversion INTO objversion FROM sgvault.tblfsobjectversions v WHERE v.objverid = spaddfile.objverid;
	fileptr := sgvault.fnnewdataptr();
	INSERT INTO sgvault.tblfiledata (fileptr, objverid, datatype, datalength) VALUES (fileptr, objverid, 1, coalesce(filedeltalength, 0));
	PERFORM sgvault.fntxdetail(txid, txitem, itempath, 1::smallint, objverid, 0, txcomment);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcheckinfile
GO
CREATE PROCEDURE sgvault.spcheckinfile(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	filelength bigint DEFAULT NULL,
	forwarddeltalength bigint DEFAULT NULL,
	fulldeltalength bigint DEFAULT NULL,
	filecrc integer DEFAULT NULL,
	moddate timestamp DEFAULT NULL,
	txid bigint DEFAULT NULL,
	txitem integer DEFAULT NULL,
	itempath text DEFAULT NULL,
	txcomment text DEFAULT NULL,
	alreadymodifiedintx boolean DEFAULT NULL,
	INOUT objverid bigint DEFAULT NULL,
	INOUT objversion bigint DEFAULT NULL,
	INOUT mergeable smallint DEFAULT NULL,
	INOUT eolid smallint DEFAULT NULL,
	INOUT forwarddeltafileptr bytea DEFAULT NULL,
	INOUT fulldeltafileptr bytea DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- A new version of a file (or, when the file already changed in this transaction, that version again) with a
	-- forward delta from the previous version and a full delta; both are written through the returned pointers
	-- (transaction item type 2: check in).
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjects o WHERE o.objid = spcheckinfile.objid AND o.repid = spcheckinfile.repid AND o.objtype = 2) THEN
		returnvalue := 1;
		RETURN;
	END IF;
	IF coalesce(alreadymodifiedintx, false) THEN
		SELECT v.objverid INTO objverid FROM sgvault.tblfsobjectversions v WHERE v.objid = spcheckinfile.objid AND v.origintxid = spcheckinfile.txid
			ORDER BY v.objversion DESC LIMIT 1;
	END IF;
	IF objverid IS NULL THEN
		objverid := sgvault.fnnewversion(objid, txid, moddate);
	END IF;
	UPDATE sgvault.tblfsobjectversions AS v SET filelength = coalesce(spcheckinfile.filelength, 0), filecrc = coalesce(spcheckinfile.filecrc, 0),
		deltalength = coalesce(forwarddeltalength, 0), fulldeltalength = coalesce(spcheckinfile.fulldeltalength, 0),
		moddate = coalesce(spcheckinfile.moddate, v.moddate)
		WHERE v.objverid = spcheckinfile.objverid
		RETURNING v.objversion, v.mergeable, v.eol INTO objversion, mergeable, eolid;
	DELETE FROM sgvault.tblfiledata d WHERE d.objverid = spcheckinfile.objverid;
	forwarddeltafileptr := sgvault.fnnewdataptr();
	INSERT INTO sgvault.tblfiledata (fileptr, objverid, datatype, datalength) VALUES (forwarddeltafileptr, objverid, 2, coalesce(forwarddeltalength, 0));
	IF coalesce(fulldeltalength, 0) > 0 THEN
		fulldeltafileptr := sgvault.fnnewdataptr();
		INSERT INTO sgvault.tblfiledata (fileptr, objverid, datatype, datalength) VALUES (fulldeltafileptr, objverid, 1, fulldeltalength);
	END IF;
	PERFORM sgvault.fntxdetail(txid, txitem, itempath, 2::smallint, objverid, 0, txcomment);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.sprollbackfile
GO
CREATE PROCEDURE sgvault.sprollbackfile(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	rootobjverid bigint DEFAULT NULL,
	rootobjversion bigint DEFAULT NULL,
	moddate timestamp DEFAULT NULL,
	txid bigint DEFAULT NULL,
	txitem integer DEFAULT NULL,
	itempath text DEFAULT NULL,
	txcomment text DEFAULT NULL,
	forwarddeltalength bigint DEFAULT NULL,
	fulldeltalength bigint DEFAULT NULL,
	INOUT objverid bigint DEFAULT NULL,
	INOUT objversion bigint DEFAULT NULL,
	INOUT mergeable smallint DEFAULT NULL,
	INOUT eolid smallint DEFAULT NULL,
	INOUT forwarddeltafileptr bytea DEFAULT NULL,
	INOUT fulldeltafileptr bytea DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_old sgvault.tblfsobjectversions;
BEGIN
	-- A new version of a file with the contents of an older version (rootobjverid); the caller writes its deltas
	-- through the returned pointers (transaction item type 2: check in).
	SELECT v.* INTO v_old FROM sgvault.tblfsobjectversions v WHERE v.objverid = rootobjverid AND v.objid = sprollbackfile.objid;
	IF v_old.objverid IS NULL THEN
		returnvalue := 1;
		RETURN;
	END IF;
	objverid := sgvault.fnnewversion(objid, txid, moddate);
	UPDATE sgvault.tblfsobjectversions AS v SET filelength = v_old.filelength, filecrc = v_old.filecrc, deltalength = coalesce(forwarddeltalength, 0),
		fulldeltalength = coalesce(sprollbackfile.fulldeltalength, 0), moddate = coalesce(sprollbackfile.moddate, v_old.moddate)
		WHERE v.objverid = sprollbackfile.objverid
		RETURNING v.objversion, v.mergeable, v.eol INTO objversion, mergeable, eolid;
	forwarddeltafileptr := sgvault.fnnewdataptr();
	INSERT INTO sgvault.tblfiledata (fileptr, objverid, datatype, datalength) VALUES (forwarddeltafileptr, objverid, 2, coalesce(forwarddeltalength, 0));
	IF coalesce(fulldeltalength, 0) > 0 THEN
		fulldeltafileptr := sgvault.fnnewdataptr();
		INSERT INTO sgvault.tblfiledata (fileptr, objverid, datatype, datalength) VALUES (fulldeltafileptr, objverid, 1, fulldeltalength);
	END IF;
	PERFORM sgvault.fntxdetail(txid, txitem, itempath, 2::smallint, objverid, rootobjverid, txcomment);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeletefulldelta
GO
CREATE PROCEDURE sgvault.spdeletefulldelta(
	objverid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- A version keeps only its forward delta once a newer version holds a full delta.
	DELETE FROM sgvault.tblfiledata d WHERE d.objverid = spdeletefulldelta.objverid AND d.datatype = 1
		AND EXISTS (SELECT 1 FROM sgvault.tblfiledata f WHERE f.objverid = spdeletefulldelta.objverid AND f.datatype = 2);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spupdatebranchfulldeltalength
GO
CREATE PROCEDURE sgvault.spupdatebranchfulldeltalength(
	objverid bigint DEFAULT NULL,
	fullfiledeltalength bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgvault.tblfsobjectversions AS v SET fulldeltalength = coalesce(fullfiledeltalength, 0) WHERE v.objverid = spupdatebranchfulldeltalength.objverid;
	UPDATE sgvault.tblfiledata AS d SET datalength = coalesce(fullfiledeltalength, 0) WHERE d.objverid = spupdatebranchfulldeltalength.objverid AND d.datatype = 1;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetdeltachainforfullfile
GO
CREATE PROCEDURE sgvault.spgetdeltachainforfullfile(
	objverid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_objid bigint;
	v_version bigint;
	v_base bigint;
BEGIN
	-- The streams that rebuild one version: the newest full delta at or before it, then the forward deltas up to it.
	-- Rows: stream id (version id), length, kind (1 full, 2 forward), data.
	SELECT v.objid, v.objversion INTO v_objid, v_version FROM sgvault.tblfsobjectversions v WHERE v.objverid = spgetdeltachainforfullfile.objverid;
	SELECT max(v.objversion) INTO v_base FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfiledata d ON d.objverid = v.objverid AND d.datatype = 1
		WHERE v.objid = v_objid AND v.objversion <= v_version;
	IF v_base IS NULL THEN
		returnvalue := 1;
	END IF;
	OPEN rs1 FOR SELECT v.objverid::bigint, octet_length(d.filedata)::bigint, d.datatype::integer, d.filedata::bytea
		FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfiledata d ON d.objverid = v.objverid
		WHERE v.objid = v_objid AND ((v.objversion = v_base AND d.datatype = 1) OR (v.objversion > v_base AND v.objversion <= v_version AND d.datatype = 2))
		ORDER BY v.objversion;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetdeltachain
GO
CREATE PROCEDURE sgvault.spgetdeltachain(
	startobjverid bigint DEFAULT NULL,
	endobjverid bigint DEFAULT NULL,
	chainlimit bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_objid bigint;
	v_start bigint;
	v_end bigint;
	v_count bigint;
BEGIN
	-- The forward deltas that turn one version of a file (start) into a later one (end), oldest first.
	-- Return 1: start is not an earlier version of the same file; 2: the chain is longer than chainlimit or
	-- incomplete, so the caller fetches the full file instead.
	SELECT v.objid, v.objversion INTO v_objid, v_start FROM sgvault.tblfsobjectversions v WHERE v.objverid = startobjverid;
	SELECT v.objversion INTO v_end FROM sgvault.tblfsobjectversions v WHERE v.objverid = endobjverid AND v.objid = v_objid;
	IF v_start IS NULL OR v_end IS NULL OR v_start > v_end THEN
		returnvalue := 1;
	ELSE
		SELECT count(*) INTO v_count FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfiledata d ON d.objverid = v.objverid AND d.datatype = 2
			WHERE v.objid = v_objid AND v.objversion > v_start AND v.objversion <= v_end;
		IF v_count <> v_end - v_start OR (coalesce(chainlimit, 0) > 0 AND v_count > chainlimit) THEN
			returnvalue := 2;
		END IF;
	END IF;
	OPEN rs1 FOR SELECT v.objverid::bigint, octet_length(d.filedata)::bigint, d.datatype::integer, d.filedata::bytea
		FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfiledata d ON d.objverid = v.objverid AND d.datatype = 2
		WHERE returnvalue = 0 AND v.objid = v_objid AND v.objversion > v_start AND v.objversion <= v_end
		ORDER BY v.objversion;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spbubblefolders
GO
CREATE PROCEDURE sgvault.spbubblefolders(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	r record;
	v_new bigint;
BEGIN
	-- New versions of the folders whose contents change in the transaction (items: id = folder object id,
	-- ov = the version the change starts from). A folder that already has a version from this transaction keeps it.
	-- Rows: folder id, old version id, new version id, new version number, modified date.
	CREATE TEMP TABLE IF NOT EXISTS tmpbubbles (objid bigint, oldobjverid bigint, newobjverid bigint) ON COMMIT DROP;
	DELETE FROM tmpbubbles;
	FOR r IN SELECT x.id, x.ov FROM XMLTABLE('/*/*' PASSING xmlparse(document xml) COLUMNS id bigint PATH 'attribute::id', ov bigint PATH 'attribute::ov') x LOOP
		SELECT v.objverid INTO v_new FROM sgvault.tblfsobjectversions v WHERE v.objid = r.id AND v.origintxid = spbubblefolders.txid
			ORDER BY v.objversion DESC LIMIT 1;
		IF v_new IS NULL THEN
			v_new := sgvault.fnnewversion(r.id, txid, sgvault.fnutcnow());
		END IF;
		IF v_new IS NULL THEN
			returnvalue := 1;
		END IF;
		-- the folders of the transaction's moves (4), obliterates (9) and deletes (3) are named by their new versions
		UPDATE sgvault.tbltransactiondetails AS d SET itemobjverid = v_new WHERE d.txid = spbubblefolders.txid AND d.txtype IN (4, 9) AND d.itemobjverid = r.ov;
		UPDATE sgvault.tbltransactiondetails AS d SET otherobjverid = v_new WHERE d.txid = spbubblefolders.txid AND d.txtype IN (3, 4, 9) AND d.otherobjverid = r.ov;
		INSERT INTO tmpbubbles VALUES (r.id, r.ov, v_new);
	END LOOP;
	OPEN rs1 FOR SELECT b.objid::bigint, b.oldobjverid::bigint, v.objverid::bigint, v.objversion::bigint, v.moddate::timestamp
		FROM tmpbubbles b JOIN sgvault.tblfsobjectversions v ON v.objverid = b.newobjverid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsavefolderentrydeltas
GO
CREATE PROCEDURE sgvault.spsavefolderentrydeltas(
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	r record;
BEGIN
	-- Folder entry changes (items: bf/be/bp = base folder version, base entry version, base pin; tf/te/tp = target
	-- folder version, target entry version, target pin). A base entry leaves the target folder, a target entry enters
	-- it (replacing the entry of the same object); a folder that is new in the target is filled from its items.
	FOR r IN SELECT x.bf, x.be, x.bp, x.tf, x.te, x.tp FROM XMLTABLE('/*/*' PASSING xmlparse(document xml)
			COLUMNS bf bigint PATH 'attribute::bf', be bigint PATH 'attribute::be', bp bigint PATH 'attribute::bp',
				tf bigint PATH 'attribute::tf', te bigint PATH 'attribute::te', tp bigint PATH 'attribute::tp') x LOOP
		IF coalesce(r.tf, 0) = 0 THEN
			CONTINUE;
		END IF;
		IF coalesce(r.bf, 0) <> 0 AND r.bf <> r.tf AND NOT EXISTS (SELECT 1 FROM sgvault.tblfolderentries e WHERE e.folderobjverid = r.tf) THEN
			INSERT INTO sgvault.tblfolderentries (folderobjverid, entryobjid, entryobjverid, pinfromobjverid)
				SELECT r.tf, e.entryobjid, e.entryobjverid, e.pinfromobjverid FROM sgvault.tblfolderentries e WHERE e.folderobjverid = r.bf;
		END IF;
		IF coalesce(r.be, 0) <> 0 THEN
			DELETE FROM sgvault.tblfolderentries e WHERE e.folderobjverid = r.tf
				AND e.entryobjid = (SELECT v.objid FROM sgvault.tblfsobjectversions v WHERE v.objverid = r.be);
		END IF;
		IF coalesce(r.te, 0) <> 0 THEN
			DELETE FROM sgvault.tblfolderentries e WHERE e.folderobjverid = r.tf
				AND e.entryobjid = (SELECT v.objid FROM sgvault.tblfsobjectversions v WHERE v.objverid = r.te);
			INSERT INTO sgvault.tblfolderentries (folderobjverid, entryobjid, entryobjverid, pinfromobjverid)
				SELECT r.tf, v.objid, v.objverid, coalesce(r.tp, 0) FROM sgvault.tblfsobjectversions v WHERE v.objverid = r.te;
		END IF;
	END LOOP;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsavecurrenttreefolders
GO
CREATE PROCEDURE sgvault.spsavecurrenttreefolders(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	lasttxid bigint DEFAULT NULL,
	saveasdelta boolean DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	r record;
BEGIN
	-- The folders of the tree at revision txid (items: l = level, tph1/tph2 = path hash, tf = folder version,
	-- tpph1/tpph2 = parent path hash). Saved as a delta, only the changed folders are given; the full list is
	-- rebuilt from the previous revision (lasttxid).
	IF coalesce(saveasdelta, false) AND coalesce(lasttxid, 0) > 0 THEN
		INSERT INTO sgvault.tbltreerevisionfolders (repid, txid, treelevel, parentpathhash1, parentpathhash2, folderobjverid, pathhash1, pathhash2)
			SELECT f.repid, txid, f.treelevel, f.parentpathhash1, f.parentpathhash2, f.folderobjverid, f.pathhash1, f.pathhash2
			FROM sgvault.tbltreerevisionfolders f WHERE f.repid = spsavecurrenttreefolders.repid AND f.txid = lasttxid;
	END IF;
	FOR r IN SELECT x.* FROM XMLTABLE('/*/*' PASSING xmlparse(document xml) COLUMNS l integer PATH 'attribute::l',
			bph1 bigint PATH 'attribute::bph1', bph2 bigint PATH 'attribute::bph2', bf bigint PATH 'attribute::bf',
			tph1 bigint PATH 'attribute::tph1', tph2 bigint PATH 'attribute::tph2', tf bigint PATH 'attribute::tf',
			tpph1 bigint PATH 'attribute::tpph1', tpph2 bigint PATH 'attribute::tpph2') x LOOP
		IF coalesce(r.bf, 0) <> 0 THEN
			DELETE FROM sgvault.tbltreerevisionfolders f WHERE f.repid = spsavecurrenttreefolders.repid AND f.txid = spsavecurrenttreefolders.txid
				AND f.folderobjverid = r.bf AND f.pathhash1 = coalesce(r.bph1, 0) AND f.pathhash2 = coalesce(r.bph2, 0);
		END IF;
		IF coalesce(r.tf, 0) <> 0 THEN
			INSERT INTO sgvault.tbltreerevisionfolders (repid, txid, treelevel, parentpathhash1, parentpathhash2, folderobjverid, pathhash1, pathhash2)
				VALUES (repid, txid, coalesce(r.l, 0), coalesce(r.tpph1, 0), coalesce(r.tpph2, 0), r.tf, coalesce(r.tph1, 0), coalesce(r.tph2, 0));
		END IF;
	END LOOP;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcreatehistoryitems
GO
CREATE PROCEDURE sgvault.spcreatehistoryitems(
	txid bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- Folder history items (items: id = folder id, v = folder version, t = history item type, i = transaction item,
	-- m1/m2 = details).
	INSERT INTO sgvault.tblhistoryitems (txid, objid, objversion, histitemtype, txitem, miscinfo1, miscinfo2)
		SELECT txid, x.id, x.v, x.t, coalesce(x.i, 0), x.m1, x.m2 FROM XMLTABLE('/*/*' PASSING xmlparse(document xml)
			COLUMNS id bigint PATH 'attribute::id', v bigint PATH 'attribute::v', t integer PATH 'attribute::t', i integer PATH 'attribute::i',
				m1 text PATH 'attribute::m1', m2 text PATH 'attribute::m2') x;
	-- A move's (4), a share's (6) and an obliterate's (9) transaction item, recorded without details (spcreatetransactiondetail,
	-- spsharefsobject), takes them from its folder history item (130 moved to: the name and the new path; 190 shared: the
	-- source path and the share's path; 140 obliterated: the name and the path).
	UPDATE sgvault.tbltransactiondetails AS d SET miscinfo1 = h.miscinfo1, miscinfo2 = h.miscinfo2
		FROM sgvault.tblhistoryitems h
		WHERE d.txid = spcreatehistoryitems.txid AND h.txid = d.txid AND h.txitem = d.txitem AND d.miscinfo1 IS NULL AND d.miscinfo2 IS NULL
			AND ((d.txtype = 4 AND h.histitemtype = 130) OR (d.txtype = 6 AND h.histitemtype = 190) OR (d.txtype = 9 AND h.histitemtype = 140));
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddpendingtransactionobjects
GO
CREATE PROCEDURE sgvault.spaddpendingtransactionobjects(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	objidlist text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- objidlist: comma-separated object ids (with a trailing comma) that a running commit is about to remove.
	INSERT INTO sgvault.tblpendingtransactionobjects (repid, txid, objid)
		SELECT DISTINCT repid, txid, x::bigint FROM regexp_split_to_table(coalesce(objidlist, ''), ',') x
		WHERE btrim(x) ~ '^-?\d+$' AND NOT EXISTS (SELECT 1 FROM sgvault.tblpendingtransactionobjects p
			WHERE p.repid = spaddpendingtransactionobjects.repid AND p.txid = spaddpendingtransactionobjects.txid AND p.objid = x::bigint);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetpendingtransactionobjects
GO
CREATE PROCEDURE sgvault.spgetpendingtransactionobjects(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Objects that other running commits are about to remove (all of the repository's when txid is 0 or less).
	OPEN rs1 FOR SELECT DISTINCT p.objid::bigint FROM sgvault.tblpendingtransactionobjects p
		WHERE p.repid = spgetpendingtransactionobjects.repid AND (coalesce(txid, 0) <= 0 OR p.txid <> txid);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeletependingtransactionobjects
GO
CREATE PROCEDURE sgvault.spdeletependingtransactionobjects(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblpendingtransactionobjects p WHERE p.repid = spdeletependingtransactionobjects.repid AND p.txid = spdeletependingtransactionobjects.txid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.sprefreshsecurityassignments
GO
CREATE PROCEDURE sgvault.sprefreshsecurityassignments(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	lasttxid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- Folder rights follow their folders; a commit that moved folders (lasttxid .. txid) changes the paths they apply to,
	-- so clients must refresh their security view.
	IF EXISTS (SELECT 1 FROM sgvault.tblsecurityrights s WHERE s.repid = sprefreshsecurityassignments.repid) THEN
		UPDATE sgvault.tblrepositories AS r SET lastsecuritychange = sgvault.fnutcnow() WHERE r.repid = sprefreshsecurityassignments.repid;
	END IF;
	-- Assignments on objects that no longer exist are dropped.
	DELETE FROM sgvault.tblsecurityrights s WHERE s.repid = sprefreshsecurityassignments.repid
		AND NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjects o WHERE o.objid = s.objid AND NOT o.deleted);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.sprenamefsobject
GO
CREATE PROCEDURE sgvault.sprenamefsobject(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	oldname text DEFAULT NULL,
	newname text DEFAULT NULL,
	moddate timestamp DEFAULT NULL,
	txid bigint DEFAULT NULL,
	txitem integer DEFAULT NULL,
	itempath text DEFAULT NULL,
	txcomment text DEFAULT NULL,
	currentuserid integer DEFAULT NULL,
	alreadymodifiedintx boolean DEFAULT NULL,
	INOUT objverid bigint DEFAULT NULL,
	INOUT objversion bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- (transaction item type 5: rename)
	IF coalesce(alreadymodifiedintx, false) THEN
		SELECT v.objverid INTO objverid FROM sgvault.tblfsobjectversions v WHERE v.objid = sprenamefsobject.objid AND v.origintxid = sprenamefsobject.txid
			ORDER BY v.objversion DESC LIMIT 1;
	END IF;
	IF objverid IS NULL THEN
		objverid := sgvault.fnnewversion(objid, txid, moddate);
	END IF;
	IF objverid IS NULL THEN
		returnvalue := 1;
		RETURN;
	END IF;
	UPDATE sgvault.tblfsobjectversions AS v SET name = newname WHERE v.objverid = sprenamefsobject.objverid RETURNING v.objversion INTO objversion;
	-- the old name and the new path (the item's second path, which VaultWeb links to)
	PERFORM sgvault.fntxdetail(txid, txitem, itempath, 5::smallint, objverid, 0, txcomment, oldname,
		regexp_replace(coalesce(itempath, ''), '[^/]*$', '') || newname);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsetobjectversionproperties
GO
CREATE PROCEDURE sgvault.spsetobjectversionproperties(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	eolid smallint DEFAULT NULL,
	mergeable smallint DEFAULT NULL,
	moddate timestamp DEFAULT NULL,
	txid bigint DEFAULT NULL,
	txitem integer DEFAULT NULL,
	itempath text DEFAULT NULL,
	txcomment text DEFAULT NULL,
	INOUT newobjverid bigint DEFAULT NULL,
	INOUT newobjversion bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- (transaction item type 11: property change)
	SELECT v.objverid INTO newobjverid FROM sgvault.tblfsobjectversions v WHERE v.objid = spsetobjectversionproperties.objid AND v.origintxid = spsetobjectversionproperties.txid
		ORDER BY v.objversion DESC LIMIT 1;
	IF newobjverid IS NULL THEN
		newobjverid := sgvault.fnnewversion(objid, txid, moddate);
	END IF;
	IF newobjverid IS NULL THEN
		returnvalue := 1;
		RETURN;
	END IF;
	UPDATE sgvault.tblfsobjectversions AS v SET eol = coalesce(eolid, v.eol), mergeable = coalesce(spsetobjectversionproperties.mergeable, v.mergeable)
		WHERE v.objverid = newobjverid RETURNING v.objversion INTO newobjversion;
	PERFORM sgvault.fntxdetail(txid, txitem, itempath, 11::smallint, newobjverid, 0, txcomment);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeletefsobject
GO
CREATE PROCEDURE sgvault.spdeletefsobject(
	userid integer DEFAULT NULL,
	hostname text DEFAULT NULL,
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	ownerfolderid bigint DEFAULT NULL,
	moddate timestamp DEFAULT NULL,
	txid bigint DEFAULT NULL,
	txitem integer DEFAULT NULL,
	itempath text DEFAULT NULL,
	txcomment text DEFAULT NULL,
	xml text DEFAULT NULL,
	systemdelete public.tinyint DEFAULT NULL,
	INOUT deletionid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_name text;
BEGIN
	-- Records the deletion of an object from a folder (transaction item type 3: delete; its other version is the folder's,
	-- renamed to the folder's new version by spbubblefolders); the folder's new entry list comes
	-- from the commit's folder entry changes. The deletion id is what undelete and obliterate refer to.
	SELECT v.name INTO v_name FROM sgvault.tblfsobjectversions v WHERE v.objverid = spdeletefsobject.objverid;
	INSERT INTO sgvault.tbldeletions AS d (repid, objid, objverid, ownerfolderid, txid, userid, name, systemdelete, deletedate)
		VALUES (repid, objid, objverid, ownerfolderid, txid, userid, coalesce(v_name, ''), coalesce(systemdelete, 0),
			(SELECT t.txbegin FROM sgvault.tbltransactions t WHERE t.txid = spdeletefsobject.txid))
		RETURNING d.deletionid INTO deletionid;
	UPDATE sgvault.tblfsobjects AS o SET deleted = true WHERE o.objid = spdeletefsobject.objid;
	DELETE FROM sgvault.tblcheckoutitems c WHERE c.repid = spdeletefsobject.repid AND c.objid = spdeletefsobject.objid;
	IF coalesce(systemdelete, 0) = 0 THEN
		PERFORM sgvault.fntxdetail(txid, txitem, itempath, 3::smallint, objverid, coalesce((SELECT v.objverid FROM sgvault.tblfsobjectversions v
			WHERE v.objid = ownerfolderid ORDER BY v.objversion DESC LIMIT 1), 0), txcomment);
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splistdeletedobjects
GO
CREATE PROCEDURE sgvault.splistdeletedobjects(
	repid integer DEFAULT NULL,
	ownerfolderid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Objects deleted from a folder and not brought back: deletion id, type, name, deletion date, object id, version id,
	-- modified date.
	OPEN rs1 FOR SELECT d.deletionid::bigint, o.objtype::smallint, d.name::text, d.deletedate::timestamp, d.objid::bigint, d.objverid::bigint,
			coalesce(v.moddate, d.deletedate)::timestamp
		FROM sgvault.tbldeletions d JOIN sgvault.tblfsobjects o ON o.objid = d.objid
		LEFT JOIN sgvault.tblfsobjectversions v ON v.objverid = d.objverid
		WHERE d.repid = splistdeletedobjects.repid AND d.ownerfolderid = splistdeletedobjects.ownerfolderid AND NOT d.undeleted
		ORDER BY d.name, d.deletedate;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spundeletefsobject
GO
CREATE PROCEDURE sgvault.spundeletefsobject(
	name text DEFAULT NULL,
	deletionid bigint DEFAULT NULL,
	repid integer DEFAULT NULL,
	ownerfolderid bigint DEFAULT NULL,
	INOUT objid bigint DEFAULT NULL,
	txid bigint DEFAULT NULL,
	txitem integer DEFAULT NULL,
	itempath text DEFAULT NULL,
	txcomment text DEFAULT NULL,
	INOUT objverid bigint DEFAULT NULL,
	INOUT objectproperties smallint DEFAULT NULL,
	INOUT pinnedfromobjverid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
	v_d sgvault.tbldeletions;
BEGIN
	-- Brings a deleted object back (transaction item type 10: undelete); the folder gets it through the commit's entry
	-- changes. Rows: the object restored (id, version id), then the folders below it that come back with it.
	SELECT d.* INTO v_d FROM sgvault.tbldeletions d WHERE d.deletionid = spundeletefsobject.deletionid AND d.repid = spundeletefsobject.repid AND NOT d.undeleted;
	IF v_d.deletionid IS NULL THEN
		returnvalue := 1;
		RETURN;
	END IF;
	UPDATE sgvault.tbldeletions AS d SET undeleted = true WHERE d.deletionid = v_d.deletionid;
	UPDATE sgvault.tblfsobjects AS o SET deleted = false WHERE o.objid = v_d.objid;
	objid := v_d.objid;
	objverid := v_d.objverid;
	pinnedfromobjverid := 0;
	SELECT o.properties INTO objectproperties FROM sgvault.tblfsobjects o WHERE o.objid = v_d.objid;
	IF name IS NOT NULL AND name <> v_d.name THEN
		objverid := sgvault.fnnewversion(v_d.objid, txid, NULL);
		UPDATE sgvault.tblfsobjectversions AS v SET name = spundeletefsobject.name WHERE v.objverid = spundeletefsobject.objverid;
	END IF;
	PERFORM sgvault.fntxdetail(txid, txitem, itempath, 10::smallint, objverid, 0, txcomment);
	OPEN rs1 FOR SELECT v_d.objid::bigint, objverid::bigint;
	OPEN rs2 FOR SELECT v.objid::bigint, t.objverid::bigint FROM sgvault.fntree(spundeletefsobject.objverid) t
		JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid JOIN sgvault.tblfsobjects o ON o.objid = v.objid
		WHERE t.treelevel > 0 AND o.objtype = 1;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splockitems
GO
CREATE PROCEDURE sgvault.splockitems(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	hostname text DEFAULT NULL,
	xml text DEFAULT NULL,
	comment text DEFAULT NULL,
	miscinfo text DEFAULT NULL,
	INOUT retcolistid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	r record;
	v_status integer;
	v_exclusive boolean;
	v_reqexcl boolean;
	v_any boolean := false;
BEGIN
	-- Checks out items (items: i = entry, o = object id, ov = version checked out, f = folder id, ct = checkout type
	-- (2 exclusive), p = item path, lp = local path). Rows: entry, status (0 done, 1 no such object, 6 object of another
	-- repository, 8 checked out exclusively by another user, 10 exclusive checkout refused because others have it
	-- checked out, 11 about to be removed by another running commit: the
	-- committing connection alone sees its own open transaction, whose renamed or moved items it checks out again). The checkout list id of the change comes back in retcolistid.
	CREATE TEMP TABLE IF NOT EXISTS tmplockresults (entid integer, status integer) ON COMMIT DROP;
	DELETE FROM tmplockresults;
	SELECT rp.reqexclocks INTO v_reqexcl FROM sgvault.tblrepositories rp WHERE rp.repid = splockitems.repid;
	FOR r IN SELECT x.* FROM XMLTABLE('/*/*' PASSING xmlparse(document xml) COLUMNS i integer PATH 'attribute::i', o bigint PATH 'attribute::o',
			ov bigint PATH 'attribute::ov', f bigint PATH 'attribute::f', ct integer PATH 'attribute::ct', p text PATH 'attribute::p',
			lp text PATH 'attribute::lp') x LOOP
		v_exclusive := coalesce(v_reqexcl, false) OR r.ct = 2;
		IF NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjects o WHERE o.objid = r.o) THEN
			v_status := 1;
		ELSIF NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjects o WHERE o.objid = r.o AND o.repid = splockitems.repid) THEN
			v_status := 6;
		ELSIF EXISTS (SELECT 1 FROM sgvault.tblpendingtransactionobjects p WHERE p.repid = splockitems.repid AND p.objid IN (r.o, r.f)
				AND NOT EXISTS (SELECT 1 FROM sgvault.tbltransactions t WHERE t.txid = p.txid)) THEN
			v_status := 11;
		ELSIF EXISTS (SELECT 1 FROM sgvault.tblcheckoutitems c WHERE c.repid = splockitems.repid AND c.objid = r.o AND c.locktype = 2
				AND NOT (c.userid = splockitems.userid AND lower(c.hostname) = lower(coalesce(hostname, '')))) THEN
			v_status := 8;
		ELSIF v_exclusive AND EXISTS (SELECT 1 FROM sgvault.tblcheckoutitems c WHERE c.repid = splockitems.repid AND c.objid = r.o
				AND NOT (c.userid = splockitems.userid AND lower(c.hostname) = lower(coalesce(hostname, '')))) THEN
			v_status := 10;
		ELSE
			v_status := 0;
			IF NOT v_any THEN
				retcolistid := sgvault.fnnextcolistid(repid);
				v_any := true;
			END IF;
			DELETE FROM sgvault.tblcheckoutitems c WHERE c.repid = splockitems.repid AND c.objid = r.o AND c.userid = splockitems.userid
				AND lower(c.hostname) = lower(coalesce(hostname, ''));
			INSERT INTO sgvault.tblcheckoutitems (repid, objid, userid, hostname, objverid, locktype, localpath, comment, miscinfo, colistid)
				VALUES (repid, r.o, userid, coalesce(hostname, ''), coalesce(r.ov, 0), CASE WHEN v_exclusive THEN 2 ELSE 1 END, r.lp, comment, miscinfo, retcolistid);
		END IF;
		INSERT INTO tmplockresults VALUES (r.i, v_status);
	END LOOP;
	IF NOT v_any THEN
		SELECT c.colistid INTO retcolistid FROM sgvault.tblcheckoutlists c WHERE c.repid = splockitems.repid;
	END IF;
	OPEN rs1 FOR SELECT t.entid::integer, t.status::integer FROM tmplockresults t;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spreleaselocks
GO
CREATE PROCEDURE sgvault.spreleaselocks(
	userid integer DEFAULT NULL,
	hostname text DEFAULT NULL,
	repid integer DEFAULT NULL,
	xml text DEFAULT NULL,
	joinonuserid boolean DEFAULT NULL,
	INOUT retcolistid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	r record;
	v_id integer;
	v_first integer;
BEGIN
	-- Undoes checkouts (items: i = entry, o = object id, uid = user, hn = host). With joinonuserid only the checkouts of that
	-- user (and host) are released, otherwise every checkout of the object. The new list id, NULL when nothing was released;
	-- every release of the call is recorded under it (the check-out change event names that list alone).
	FOR r IN SELECT x.* FROM XMLTABLE('/*/*' PASSING xmlparse(document xml) COLUMNS i integer PATH 'attribute::i', o bigint PATH 'attribute::o',
			uid integer PATH 'attribute::uid', hn text PATH 'attribute::hn') x LOOP
		IF coalesce(joinonuserid, true) THEN
			v_id := sgvault.fnreleasecheckouts(repid, r.o, coalesce(r.uid, userid), coalesce(nullif(r.hn, ''), hostname));
		ELSE
			v_id := sgvault.fnreleasecheckouts(repid, r.o, NULL, NULL);
		END IF;
		retcolistid := coalesce(v_id, retcolistid);
		v_first := coalesce(v_first, v_id);
	END LOOP;
	UPDATE sgvault.tblcheckoutchanges AS c SET colistid = retcolistid WHERE c.repid = repid AND c.colistid >= v_first AND c.colistid < retcolistid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spadminreleaselock
GO
CREATE PROCEDURE sgvault.spadminreleaselock(
	repid integer DEFAULT NULL,
	hostname text DEFAULT NULL,
	objid bigint DEFAULT NULL,
	INOUT retcolistid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- An administrator undoes every checkout of one object.
	retcolistid := sgvault.fnreleasecheckouts(repid, objid, NULL, NULL);
	IF retcolistid IS NULL THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spadminreleaselocks
GO
CREATE PROCEDURE sgvault.spadminreleaselocks(
	repid integer DEFAULT NULL,
	xml text DEFAULT NULL,
	hostname text DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT retcolistid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	r record;
	v_id integer;
	v_first integer;
BEGIN
	-- An administrator (userid, the one acting) undoes every user's checkouts of several objects (items: oid = object id),
	-- all under one new list id.
	FOR r IN SELECT x.oid FROM XMLTABLE('/*/*' PASSING xmlparse(document xml) COLUMNS oid bigint PATH 'attribute::oid') x LOOP
		v_id := sgvault.fnreleasecheckouts(repid, r.oid, NULL, NULL);
		retcolistid := coalesce(v_id, retcolistid);
		v_first := coalesce(v_first, v_id);
	END LOOP;
	UPDATE sgvault.tblcheckoutchanges AS c SET colistid = retcolistid WHERE c.repid = repid AND c.colistid >= v_first AND c.colistid < retcolistid;
	IF retcolistid IS NULL THEN
		SELECT c.colistid INTO retcolistid FROM sgvault.tblcheckoutlists c WHERE c.repid = spadminreleaselocks.repid;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetlockedfilechanges
GO
CREATE PROCEDURE sgvault.spgetlockedfilechanges(
	txid bigint DEFAULT NULL,
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	basecheckoutlistid bigint DEFAULT NULL,
	targetcheckoutlistid bigint DEFAULT NULL,
	INOUT refreshlist boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_oldest integer;
BEGIN
	-- Checkout changes between two checkout list ids: status 1 rows are the checkouts in place (one row per user, rows of
	-- one object together), status 0 rows the releases since the base id. When the base id is 0 or older than the kept
	-- history, the whole list is sent and refreshlist is set. Columns: status, object id, host, lock type, version checked
	-- out, date, comment, local path, misc info, (creating user), login, version id checked out, repository path of the
	-- checked-out file (in the current tree; NULL for releases). The rows are gathered in
	-- a temporary table so that the lock type stays a column of the tinyint domain.
	SELECT min(ch.colistid) INTO v_oldest FROM sgvault.tblcheckoutchanges ch WHERE ch.repid = spgetlockedfilechanges.repid;
	refreshlist := coalesce(basecheckoutlistid, 0) <= 0 OR (v_oldest IS NOT NULL AND basecheckoutlistid < v_oldest - 1);
	CREATE TEMP TABLE IF NOT EXISTS tmpcheckoutchanges (status integer, objid bigint, hostname text, locktype public.tinyint, objversion bigint,
		changedate timestamp, comment text, localpath text, miscinfo text, createuser text, login text, objverid bigint, reppath text) ON COMMIT DROP;
	DELETE FROM tmpcheckoutchanges;
	INSERT INTO tmpcheckoutchanges
		SELECT 1, c.objid, c.hostname, c.locktype, coalesce(v.objversion, 0), c.checkoutdate, c.comment, c.localpath, c.miscinfo, NULL, u.login, c.objverid,
			sgvault.fnobjpath(c.objid)
		FROM sgvault.tblcheckoutitems c JOIN sgmaster.users u ON u.userid = c.userid
		LEFT JOIN sgvault.tblfsobjectversions v ON v.objverid = c.objverid
		WHERE c.repid = spgetlockedfilechanges.repid AND (refreshlist OR c.objid IN (SELECT x.objid FROM sgvault.tblcheckoutitems x
				WHERE x.repid = spgetlockedfilechanges.repid AND x.colistid > basecheckoutlistid
					AND (coalesce(targetcheckoutlistid, 0) <= 0 OR x.colistid <= targetcheckoutlistid)));
	IF NOT refreshlist THEN
		INSERT INTO tmpcheckoutchanges
			SELECT 0, ch.objid, ch.hostname, ch.locktype, 0, ch.changedate, NULL, NULL, NULL, NULL, coalesce(u.login, ''), 0, NULL
			FROM sgvault.tblcheckoutchanges ch LEFT JOIN sgmaster.users u ON u.userid = ch.userid
			WHERE ch.repid = spgetlockedfilechanges.repid AND ch.colistid > basecheckoutlistid AND ch.changetype = 0
				AND (coalesce(targetcheckoutlistid, 0) <= 0 OR ch.colistid <= targetcheckoutlistid);
	END IF;
	OPEN rs1 FOR SELECT t.status, t.objid, t.hostname, t.locktype, t.objversion, t.changedate, t.comment, t.localpath, t.miscinfo,
			t.createuser, t.login, t.objverid, t.reppath
		FROM tmpcheckoutchanges t ORDER BY t.status DESC, t.objid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetlockedfilechangeswithsecurity
GO
CREATE PROCEDURE sgvault.spgetlockedfilechangeswithsecurity(
	txid bigint DEFAULT NULL,
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	basecheckoutlistid bigint DEFAULT NULL,
	targetcheckoutlistid bigint DEFAULT NULL,
	INOUT refreshlist boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_rs refcursor;
BEGIN
	-- As spgetlockedfilechanges; the service applies the user's folder rights to the rows.
	CALL sgvault.spgetlockedfilechanges(repid => repid, basecheckoutlistid => basecheckoutlistid, targetcheckoutlistid => targetcheckoutlistid,
		refreshlist => refreshlist, returnvalue => returnvalue);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetcurrentcheckoutinfo
GO
CREATE PROCEDURE sgvault.spgetcurrentcheckoutinfo(
	repid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The current checkout list id of a repository and the date of its last security change.
	OPEN rs1 FOR SELECT c.colistid::bigint, r.lastsecuritychange::timestamp FROM sgvault.tblrepositories r
		LEFT JOIN sgvault.tblcheckoutlists c ON c.repid = r.repid WHERE r.repid = spgetcurrentcheckoutinfo.repid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetfilelockstatus
GO
CREATE PROCEDURE sgvault.spgetfilelockstatus(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	currentuserid integer DEFAULT NULL,
	INOUT retval public.tinyint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- retval: 0 not checked out, 1 checked out by the current user, 2 checked out by others, 3 checked out exclusively by
	-- another user; NULL when the object does not exist.
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjects o WHERE o.objid = spgetfilelockstatus.objid AND o.repid = spgetfilelockstatus.repid) THEN
		retval := NULL;
		RETURN;
	END IF;
	retval := CASE
		WHEN EXISTS (SELECT 1 FROM sgvault.tblcheckoutitems c WHERE c.repid = spgetfilelockstatus.repid AND c.objid = spgetfilelockstatus.objid AND c.userid <> currentuserid AND c.locktype = 2) THEN 3
		WHEN EXISTS (SELECT 1 FROM sgvault.tblcheckoutitems c WHERE c.repid = spgetfilelockstatus.repid AND c.objid = spgetfilelockstatus.objid AND c.userid = currentuserid) THEN 1
		WHEN EXISTS (SELECT 1 FROM sgvault.tblcheckoutitems c WHERE c.repid = spgetfilelockstatus.repid AND c.objid = spgetfilelockstatus.objid) THEN 2
		ELSE 0 END;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsafetoupdatefile
GO
CREATE PROCEDURE sgvault.spsafetoupdatefile(
	repid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	hostname text DEFAULT NULL,
	objid bigint DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	INOUT objversion bigint DEFAULT NULL,
	INOUT safetoupdate boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_current bigint;
BEGIN
	-- Whether a user may overwrite a file with a new version based on objverid: 1 no such object, 5 no current version,
	-- 2 another user has it checked out exclusively, 3 objverid is not the current version (history only).
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjects o WHERE o.objid = spsafetoupdatefile.objid AND o.repid = spsafetoupdatefile.repid) THEN
		objversion := 0;
		returnvalue := 1;
		RETURN;
	END IF;
	SELECT sgvault.fnobjverat(objid, r.currenttxid) INTO v_current FROM sgvault.tblrepositories r WHERE r.repid = spsafetoupdatefile.repid;
	IF v_current IS NULL THEN
		objversion := 0;
		returnvalue := 5;
		RETURN;
	END IF;
	SELECT v.objversion INTO objversion FROM sgvault.tblfsobjectversions v WHERE v.objverid = v_current;
	IF EXISTS (SELECT 1 FROM sgvault.tblcheckoutitems c WHERE c.repid = spsafetoupdatefile.repid AND c.objid = spsafetoupdatefile.objid AND c.locktype = 2
			AND NOT (c.userid = spsafetoupdatefile.userid AND lower(c.hostname) = lower(coalesce(hostname, '')))) THEN
		safetoupdate := false;
		returnvalue := 2;
	ELSIF v_current <> objverid THEN
		safetoupdate := false;
		returnvalue := 3;
	ELSE
		safetoupdate := true;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeletecheckoutlists
GO
CREATE PROCEDURE sgvault.spdeletecheckoutlists(
	repid integer DEFAULT NULL,
	daysold integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- Drops the checkout change history older than daysold days.
	DELETE FROM sgvault.tblcheckoutchanges ch WHERE ch.repid = spdeletecheckoutlists.repid
		AND ch.changedate < sgvault.fnutcnow() - make_interval(days => coalesce(daysold, 0));
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetobjectversionlist
GO
CREATE PROCEDURE sgvault.spgetobjectversionlist(
	objid bigint DEFAULT NULL,
	startversion bigint DEFAULT NULL,
	sortlist integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The versions of an object from startversion on: version id, version, transaction date, origin transaction,
	-- committer, modified date, (properties). sortlist 1: oldest first, otherwise newest first.
	OPEN rs1 FOR SELECT v.objverid::bigint, v.objversion::bigint, v.txdate::timestamp, v.origintxid::bigint, coalesce(u.login, '')::text,
			v.moddate::timestamp, v.properties::integer
		FROM sgvault.tblfsobjectversions v JOIN sgvault.tbltransactions t ON t.txid = v.origintxid
		LEFT JOIN sgmaster.users u ON u.userid = t.userid
		WHERE v.objid = spgetobjectversionlist.objid AND v.objversion >= coalesce(startversion, 0)
		ORDER BY CASE WHEN sortlist = 1 THEN v.objversion ELSE -v.objversion END;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetobjectversionlistincludingtrunk
GO
CREATE PROCEDURE sgvault.spgetobjectversionlistincludingtrunk(
	objid bigint DEFAULT NULL,
	startversion bigint DEFAULT NULL,
	sortlist integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	CALL sgvault.spgetobjectversionlist(objid => objid, startversion => startversion, sortlist => sortlist, returnvalue => returnvalue);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetobjectversionsincludingtrunk
GO
CREATE PROCEDURE sgvault.spgetobjectversionsincludingtrunk(
	objid bigint DEFAULT NULL,
	version bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- version -> version id of an object up to a version.
	OPEN rs1 FOR SELECT v.objversion::bigint, v.objverid::bigint FROM sgvault.tblfsobjectversions v
		WHERE v.objid = spgetobjectversionsincludingtrunk.objid AND (coalesce(version, 0) <= 0 OR v.objversion <= version) ORDER BY v.objversion;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetversionsforvcdiff
GO
CREATE PROCEDURE sgvault.spgetversionsforvcdiff(
	userid integer DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The version ids of the same object up to and including objverid, newest first (candidates to diff against).
	OPEN rs1 FOR SELECT p.objverid::bigint FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfsobjectversions p ON p.objid = v.objid AND p.objversion <= v.objversion
		WHERE v.objverid = spgetversionsforvcdiff.objverid ORDER BY p.objversion DESC;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgettxhistory
GO
CREATE PROCEDURE sgvault.spgettxhistory(
	objid bigint DEFAULT NULL,
	rowlimit integer DEFAULT NULL,
	begindate timestamp DEFAULT NULL,
	enddate timestamp DEFAULT NULL,
	startversion bigint DEFAULT NULL,
	userfilterlist text DEFAULT NULL,
	sortlist text DEFAULT NULL,
	musthavecomment boolean DEFAULT NULL,
	txcomment text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The version history of one object: object id, version, version id, flags (1 folder, 2 file), transaction,
	-- transaction date, login, user name, comment. userfilterlist and sortlist are comma-separated.
	OPEN rs1 FOR SELECT v.objid::bigint, v.objversion::bigint, v.objverid::bigint, o.objtype::smallint, t.txid::bigint, t.txdate::timestamp,
			coalesce(u.login, '')::text, coalesce(u.name, '')::text, coalesce(d.comment, t.comment)::text
		FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfsobjects o ON o.objid = v.objid
		JOIN sgvault.tbltransactions t ON t.txid = v.origintxid AND t.committed
		LEFT JOIN sgmaster.users u ON u.userid = t.userid
		LEFT JOIN LATERAL (SELECT td.comment FROM sgvault.tbltransactiondetails td WHERE td.txid = t.txid AND td.itemobjverid = v.objverid
			AND td.comment IS NOT NULL LIMIT 1) d ON true
		WHERE v.objid = spgettxhistory.objid AND v.objversion >= coalesce(startversion, 0)
			AND (begindate IS NULL OR t.txdate >= begindate) AND (enddate IS NULL OR t.txdate <= enddate)
			AND (userfilterlist IS NULL OR t.userid::text = ANY (string_to_array(replace(userfilterlist, ' ', ''), ',')))
			AND (NOT coalesce(musthavecomment, false) OR coalesce(d.comment, t.comment, '') <> '')
			AND (txcomment IS NULL OR coalesce(d.comment, t.comment, '') ILIKE '%' || txcomment || '%')
		ORDER BY CASE WHEN split_part(coalesce(sortlist, ''), ',', 1) = '1' THEN v.objversion ELSE -v.objversion END
		LIMIT CASE WHEN coalesce(rowlimit, 0) > 0 THEN rowlimit END;
END
$$
GO
-- The history item type (VaultHistoryItem.HistItemType, as VaultWeb's history page and the client read it) of a
-- transaction item of type p_txtype (the codes the procedures store) on object p_objid whose other version belongs to
-- p_otherobjid: 70 created, 60 checked in (230 rolled back: the other version is the same file's), 80 deleted,
-- 130 moved, 180 renamed, 190 shared, 150 pinned, 220 unpinned, 140 obliterated, 210 undeleted, 160 property changed,
-- 20 branched (copied, or a branch stored with the client's request type 11: the other version is another object's;
-- the service shows it as 30, branched from), 50 branched from a share, 90 labeled; 0 (unknown) else.
CREATE OR REPLACE FUNCTION sgvault.fnhistitemtype(p_txtype integer, p_objid bigint, p_otherobjid bigint) RETURNS smallint LANGUAGE sql IMMUTABLE AS $$
	SELECT (CASE
		WHEN p_txtype = 1 THEN 70
		WHEN p_txtype = 2 THEN CASE WHEN p_otherobjid = p_objid THEN 230 ELSE 60 END
		WHEN p_txtype = 3 THEN 80
		WHEN p_txtype = 4 THEN 130
		WHEN p_txtype = 5 THEN 180
		WHEN p_txtype = 6 THEN 190
		WHEN p_txtype = 7 THEN 150
		WHEN p_txtype IN (8, 22, 23) THEN 220
		WHEN p_txtype = 9 THEN 140
		WHEN p_txtype = 10 THEN 210
		WHEN p_txtype = 11 THEN CASE WHEN p_otherobjid <> p_objid THEN 20 ELSE 160 END
		WHEN p_txtype = 12 THEN 20
		WHEN p_txtype IN (13, 14) THEN 50
		WHEN p_txtype IN (15, 17, 18, 19) THEN 90
		WHEN p_txtype = 21 THEN 230
		ELSE 0 END)::smallint
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spqueryhistory
GO
CREATE PROCEDURE sgvault.spqueryhistory(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	objid bigint DEFAULT NULL,
	objprops smallint DEFAULT NULL,
	fullpath text DEFAULT NULL,
	recursive boolean DEFAULT NULL,
	separator text DEFAULT NULL,
	splitchar text DEFAULT NULL,
	namefiltertype public.tinyint DEFAULT NULL,
	namefilterlist text DEFAULT NULL,
	userfilterlist text DEFAULT NULL,
	itemtypelist text DEFAULT NULL,
	begindate timestamp DEFAULT NULL,
	enddate timestamp DEFAULT NULL,
	musthavecomment boolean DEFAULT NULL,
	txcomment text DEFAULT NULL,
	sortlist text DEFAULT NULL,
	rowlimit integer DEFAULT NULL,
	showlabels boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_root bigint;
	v_rev bigint;
	v_from timestamp;
	v_to timestamp;
	v_order text := '';
	v_sort text;
	v_n bigint;
	v_col bigint;
	v_desc boolean;
	v_expr text;
BEGIN
	-- The history of an item, and of everything below a folder when recursive: one row per change of an item (its
	-- transaction items) and per change inside a folder (its folder history items).
	-- Columns: object id, version, version id, flags, name, name at the time, login, user name, transaction,
	-- transaction date, history item type (fnhistitemtype), misc 1, misc 2, comment, date. Filters: user ids, transaction
	-- item types and name substrings (lists split on splitchar; namefiltertype 1 = names containing one, 2 = names ending with
	-- one, an extension that 008 sends with its '.'; none = the whole name), dates, comments; at most rowlimit rows.
	-- Label rows (showlabels, which 008 sends false when an action filter leaves labels out; or an item type list asking for
	-- CREATE_LABEL, 15): one per label of an item: type 90 (labeled), misc 1 the label, misc 2 its path, the label's date,
	-- user and comment, transaction 0. Order: sortlist (008's Sorts entries, comma-separated: the column in bits 16-30,
	-- 1 name, 2 user, 3 date, 4 version, 5 action, 6 comment; bit 31 set = descending; all column bits set (0x7FFF) = the
	-- column in the low word, descending, as the web history asks, 0x7FFF0003), then newest first.
	-- Dates as 008 sends them (the history filter's options, label filters and "in the past N days"): both = between
	-- begindate and enddate; begindate alone = up to it (Before, before a label); enddate alone = from it on (After,
	-- since a label, the past N days: end date today - N). SQL Server's least date (1753-01-01, a favorite's "no date")
	-- counts as none. The rows are gathered in a temporary table so that the history item type is a column of the tinyint domain.
	SELECT coalesce(nullif(txid, 0), r.currenttxid) INTO v_rev FROM sgvault.tblrepositories r WHERE r.repid = spqueryhistory.repid;
	v_root := sgvault.fnobjverat(objid, v_rev);
	IF begindate < '1753-01-02' THEN begindate := NULL; END IF;
	IF enddate < '1753-01-02' THEN enddate := NULL; END IF;
	IF begindate IS NOT NULL AND enddate IS NOT NULL THEN
		v_from := begindate;
		v_to := enddate;
	ELSE
		v_from := enddate;
		v_to := begindate;
	END IF;
	CREATE TEMP TABLE IF NOT EXISTS tmphistoryrows (objid bigint, objversion bigint, objverid bigint, objtype smallint, name text,
		histname text, login text, username text, txid bigint, txdate timestamp, histitemtype public.tinyint, miscinfo1 text,
		miscinfo2 text, comment text, txbegin timestamp) ON COMMIT DROP;
	DELETE FROM tmphistoryrows;
	CREATE TEMP TABLE IF NOT EXISTS tmphistoryobjects (objid bigint, name text, objtype smallint) ON COMMIT DROP;
	DELETE FROM tmphistoryobjects;
	INSERT INTO tmphistoryobjects
		SELECT DISTINCT cur.objid, cur.name, o.objtype FROM sgvault.fntree(v_root) tr
			JOIN sgvault.tblfsobjectversions cur ON cur.objverid = tr.objverid
			JOIN sgvault.tblfsobjects o ON o.objid = cur.objid
			WHERE (tr.treelevel = 0 OR coalesce(recursive, false) OR tr.treelevel = 1)
				-- only the items the user may read (tr.fullpath starts with the top item's own name)
				AND (sgvault.fnuserrights(spqueryhistory.repid, spqueryhistory.userid,
					spqueryhistory.fullpath || substr(tr.fullpath, length(split_part(tr.fullpath, '/', 1)) + 1)) & 1) = 1;
	INSERT INTO tmphistoryrows
		WITH items AS (SELECT * FROM tmphistoryobjects),
		h AS (
			SELECT v.objid, v.objversion, v.objverid, i.objtype, i.name, v.name AS histname, d.txid, d.txtype,
				-- a snapshot's own copy (COPIED, 12, with the snapshot bit 8) reads as 202: snapshot from its source (misc 1)
				(CASE WHEN d.txtype = 12 AND o.properties & 8 = 8 THEN 202 ELSE sgvault.fnhistitemtype(d.txtype, v.objid, ov.objid) END) AS histtype,
				d.itempath, d.miscinfo1, d.miscinfo2, d.comment, ov.objid AS otherobjid
			FROM items i JOIN sgvault.tblfsobjectversions v ON v.objid = i.objid JOIN sgvault.tblfsobjects o ON o.objid = v.objid
			JOIN sgvault.tbltransactiondetails d ON d.itemobjverid = v.objverid
			LEFT JOIN sgvault.tblfsobjectversions ov ON ov.objverid = nullif(d.otherobjverid, 0)
			-- a change recorded on a folder that has its own history item for it (a move's old folder) is listed once
			WHERE NOT EXISTS (SELECT 1 FROM sgvault.tblhistoryitems x WHERE x.txid = d.txid AND x.txitem = d.txitem AND x.objid = v.objid)
			UNION ALL
			SELECT hi.objid, hi.objversion, coalesce(v.objverid, 0), i.objtype, i.name, coalesce(v.name, i.name), hi.txid, d.txtype,
				hi.histitemtype::smallint, NULL, hi.miscinfo1, hi.miscinfo2, d.comment, NULL
			FROM items i JOIN sgvault.tblhistoryitems hi ON hi.objid = i.objid
			LEFT JOIN sgvault.tblfsobjectversions v ON v.objid = hi.objid AND v.objversion = hi.objversion
			LEFT JOIN sgvault.tbltransactiondetails d ON d.txid = hi.txid AND d.txitem = hi.txitem)
		SELECT h.objid::bigint, h.objversion::bigint, h.objverid::bigint, h.objtype::smallint, h.name::text, h.histname::text,
				coalesce(u.login, '')::text, coalesce(u.name, '')::text, t.txid::bigint, t.txdate::timestamp, h.histtype,
				(CASE WHEN h.itempath IS NULL THEN h.miscinfo1
					WHEN h.histtype = 20 THEN coalesce(sgvault.fnobjpath(h.otherobjid), h.miscinfo1)
					WHEN h.histtype = 180 THEN regexp_replace(h.miscinfo2, '^.*/', '')
					WHEN h.histtype IN (80, 190, 210) THEN coalesce(h.miscinfo1, h.itempath)
					WHEN h.histtype IN (150, 220) THEN coalesce(h.miscinfo1, h.histname)
					ELSE h.miscinfo1 END)::text,
				(CASE WHEN h.itempath IS NULL THEN h.miscinfo2
					WHEN h.histtype = 20 THEN h.itempath
					WHEN h.histtype = 180 THEN h.miscinfo1
					WHEN h.histtype IN (150, 220) THEN coalesce(h.miscinfo2, h.objversion::text)
					ELSE h.miscinfo2 END)::text,
				coalesce(h.comment, t.comment)::text, t.txbegin::timestamp
			FROM h
			JOIN sgvault.tbltransactions t ON t.txid = h.txid AND t.committed
			LEFT JOIN sgmaster.users u ON u.userid = t.userid
			WHERE (userfilterlist IS NULL OR t.userid::text = ANY (string_to_array(replace(userfilterlist, ' ', ''), coalesce(splitchar, ','))))
				AND (itemtypelist IS NULL OR h.txtype::text = ANY (string_to_array(replace(itemtypelist, ' ', ''), coalesce(splitchar, ','))))
				AND (v_from IS NULL OR t.txdate >= v_from) AND (v_to IS NULL OR t.txdate <= v_to)
				AND (NOT coalesce(musthavecomment, false) OR coalesce(h.comment, t.comment, '') <> '')
				AND (txcomment IS NULL OR coalesce(h.comment, t.comment, '') ILIKE '%' || txcomment || '%')
				AND (namefilterlist IS NULL OR EXISTS (SELECT 1 FROM regexp_split_to_table(namefilterlist, coalesce(splitchar, ',')) nf
					WHERE nf <> '' AND lower(h.histname) LIKE CASE WHEN namefiltertype IN (1, 2) THEN '%' ELSE '' END || replace(replace(lower(nf), '*', '%'), '?', '_') || CASE WHEN namefiltertype = 1 THEN '%' ELSE '' END));
	IF coalesce(showlabels, true) OR '15' = ANY (string_to_array(replace(coalesce(itemtypelist, ''), ' ', ''), coalesce(splitchar, ','))) THEN
		INSERT INTO tmphistoryrows
			SELECT l.objid::bigint, coalesce(v.objversion, 0)::bigint, l.objverid::bigint, i.objtype, i.name, coalesce(v.name, i.name)::text,
				coalesce(u.login, '')::text, coalesce(u.name, '')::text, 0::bigint, l.labeldate::timestamp, 90::public.tinyint, l.label::text, l.fullpath::text,
				l.comment::text, l.labeldate::timestamp
			FROM tmphistoryobjects i JOIN sgvault.tbllabels l ON l.objid = i.objid AND l.repid = spqueryhistory.repid
			LEFT JOIN sgvault.tblfsobjectversions v ON v.objverid = l.objverid
			LEFT JOIN sgmaster.users u ON u.userid = l.userid
			WHERE (userfilterlist IS NULL OR l.userid::text = ANY (string_to_array(replace(userfilterlist, ' ', ''), coalesce(splitchar, ','))))
				AND (v_from IS NULL OR l.labeldate >= v_from) AND (v_to IS NULL OR l.labeldate <= v_to)
				AND (NOT coalesce(musthavecomment, false) OR coalesce(l.comment, '') <> '')
				AND (txcomment IS NULL OR coalesce(l.comment, '') ILIKE '%' || txcomment || '%')
				AND (namefilterlist IS NULL OR EXISTS (SELECT 1 FROM regexp_split_to_table(namefilterlist, coalesce(splitchar, ',')) nf
					WHERE nf <> '' AND lower(coalesce(v.name, i.name)) LIKE CASE WHEN namefiltertype IN (1, 2) THEN '%' ELSE '' END || replace(replace(lower(nf), '*', '%'), '?', '_') || CASE WHEN namefiltertype = 1 THEN '%' ELSE '' END));
	END IF;
	FOREACH v_sort IN ARRAY string_to_array(replace(coalesce(sortlist, ''), ' ', ''), coalesce(splitchar, ',')) LOOP
		CONTINUE WHEN v_sort !~ '^[0-9]{1,18}$';
		v_n := v_sort::bigint;
		v_col := (v_n >> 16) & 32767;
		v_desc := (v_n & 2147483648) <> 0;
		IF v_col = 32767 THEN
			v_col := v_n & 65535;
			v_desc := true;
		END IF;
		v_expr := CASE v_col WHEN 1 THEN 'lower(r.name)' WHEN 2 THEN 'lower(r.login)' WHEN 3 THEN 'r.txdate' WHEN 4 THEN 'r.objversion'
			WHEN 5 THEN 'r.histitemtype' WHEN 6 THEN 'lower(coalesce(r.comment, ''''))' END;
		CONTINUE WHEN v_expr IS NULL;
		v_order := v_order || v_expr || CASE WHEN v_desc THEN ' DESC, ' ELSE ' ASC, ' END;
	END LOOP;
	OPEN rs1 FOR EXECUTE 'SELECT r.* FROM tmphistoryrows r ORDER BY ' || v_order || 'r.txdate DESC, r.objid LIMIT $1'
		USING CASE WHEN coalesce(rowlimit, 0) > 0 THEN rowlimit END;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spupdatetxcomment
GO
CREATE PROCEDURE sgvault.spupdatetxcomment(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	userid integer DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	txcomment text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- Changes the comment of a committed transaction (objverid 0) or of one item of it; only its author or an admin may.
	IF NOT EXISTS (SELECT 1 FROM sgvault.tbltransactions t WHERE t.txid = spupdatetxcomment.txid AND t.repid = spupdatetxcomment.repid
			AND (t.userid = spupdatetxcomment.userid OR spupdatetxcomment.userid = 1)) THEN
		returnvalue := 1;
		RETURN;
	END IF;
	IF coalesce(objverid, 0) = 0 THEN
		UPDATE sgvault.tbltransactions AS t SET comment = txcomment WHERE t.txid = spupdatetxcomment.txid;
		UPDATE sgvault.tbltransactiondetails AS d SET comment = txcomment WHERE d.txid = spupdatetxcomment.txid;
	ELSE
		UPDATE sgvault.tbltransactiondetails AS d SET comment = txcomment WHERE d.txid = spupdatetxcomment.txid AND d.itemobjverid = spupdatetxcomment.objverid;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetusernameandcommentforobjversion
GO
CREATE PROCEDURE sgvault.spgetusernameandcommentforobjversion(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	objid bigint DEFAULT NULL,
	objversion bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Who made a version of an object and with which comment: login, comment, version id, transaction date.
	OPEN rs1 FOR SELECT coalesce(u.login, '')::text, coalesce(d.comment, t.comment, '')::text, v.objverid::bigint, t.txdate::timestamp
		FROM sgvault.tblfsobjectversions v JOIN sgvault.tbltransactions t ON t.txid = v.origintxid
		LEFT JOIN sgmaster.users u ON u.userid = t.userid
		LEFT JOIN sgvault.tbltransactiondetails d ON d.txid = t.txid AND d.itemobjverid = v.objverid
		WHERE v.objid = spgetusernameandcommentforobjversion.objid AND v.objversion = spgetusernameandcommentforobjversion.objversion
			AND t.repid = spgetusernameandcommentforobjversion.repid
		LIMIT 1;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spobjownsobjverid
GO
CREATE PROCEDURE sgvault.spobjownsobjverid(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	objid bigint DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	checktrunk boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- returns 1 when objverid is a version of objid (created up to txid); 0 otherwise (008 reads 1 as "owns").
	returnvalue := CASE WHEN EXISTS (SELECT 1 FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfsobjects o ON o.objid = v.objid
			WHERE v.objverid = spobjownsobjverid.objverid AND v.objid = spobjownsobjverid.objid AND o.repid = spobjownsobjverid.repid
			AND (coalesce(txid, 0) <= 0 OR v.origintxid <= txid)) THEN 1 ELSE 0 END;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spisobjectunderneathfolder
GO
CREATE PROCEDURE sgvault.spisobjectunderneathfolder(
	repid integer DEFAULT NULL,
	folderobjid bigint DEFAULT NULL,
	objid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- returns 1 when the object is the folder or lies below it in the current tree, 0 otherwise.
	returnvalue := CASE WHEN EXISTS (SELECT 1 FROM sgvault.tblrepositories r
		CROSS JOIN LATERAL sgvault.fntree(sgvault.fnobjverat(folderobjid, r.currenttxid)) t
		JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid
		WHERE r.repid = spisobjectunderneathfolder.repid AND v.objid = spisobjectunderneathfolder.objid) THEN 1 ELSE 0 END;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcloakpath
GO
CREATE PROCEDURE sgvault.spcloakpath(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	cloakhash bytea DEFAULT NULL,
	absolutepath text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblcloakedpaths c WHERE c.userid = spcloakpath.userid AND c.repid = spcloakpath.repid AND c.cloakhash = spcloakpath.cloakhash;
	INSERT INTO sgvault.tblcloakedpaths (userid, repid, cloakhash, objid, absolutepath) VALUES (userid, repid, cloakhash, objid, absolutepath);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spuncloakpath
GO
CREATE PROCEDURE sgvault.spuncloakpath(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	cloakhash bytea DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblcloakedpaths c WHERE c.userid = spuncloakpath.userid AND c.repid = spuncloakpath.repid AND c.cloakhash = spuncloakpath.cloakhash;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetcloakedpaths
GO
CREATE PROCEDURE sgvault.spgetcloakedpaths(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT c.absolutepath::text, c.objid::bigint FROM sgvault.tblcloakedpaths c
		WHERE c.userid = spgetcloakedpaths.userid AND c.repid = spgetcloakedpaths.repid ORDER BY c.absolutepath;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsubscribewatcher
GO
CREATE PROCEDURE sgvault.spsubscribewatcher(
	userid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	watchertype integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblwatchers w WHERE w.userid = spsubscribewatcher.userid AND w.objid = spsubscribewatcher.objid AND w.watchertype = spsubscribewatcher.watchertype) THEN
		INSERT INTO sgvault.tblwatchers (userid, objid, watchertype) VALUES (userid, objid, coalesce(watchertype, 0));
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spunsubscribewatcher
GO
CREATE PROCEDURE sgvault.spunsubscribewatcher(
	userid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	watchertype integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblwatchers w WHERE w.userid = spunsubscribewatcher.userid AND w.objid = spunsubscribewatcher.objid
		AND (watchertype IS NULL OR w.watchertype = watchertype);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splistwatchers
GO
CREATE PROCEDURE sgvault.splistwatchers(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Watched objects of a repository (of one user when userid is given): user, object, watcher type, object type.
	OPEN rs1 FOR SELECT w.userid::integer, w.objid::bigint, w.watchertype::integer, o.objtype::smallint
		FROM sgvault.tblwatchers w JOIN sgvault.tblfsobjects o ON o.objid = w.objid
		WHERE o.repid = splistwatchers.repid AND (coalesce(splistwatchers.userid, 0) = 0 OR w.userid = splistwatchers.userid)
		ORDER BY w.userid, w.objid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddintegration
GO
CREATE PROCEDURE sgvault.spaddintegration(
	typeid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	connstr text DEFAULT NULL,
	active boolean DEFAULT NULL,
	readonly boolean DEFAULT NULL,
	INOUT integid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	INSERT INTO sgvault.tblintegrations AS i (typeid, repid, connstr, active, readonly)
		VALUES (typeid, repid, coalesce(connstr, ''), coalesce(active, true), coalesce(readonly, false)) RETURNING i.integid INTO integid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.speditintegration
GO
CREATE PROCEDURE sgvault.speditintegration(
	integid integer DEFAULT NULL,
	connstr text DEFAULT NULL,
	active boolean DEFAULT NULL,
	readonly boolean DEFAULT NULL,
	INOUT success boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgvault.tblintegrations AS i SET connstr = coalesce(speditintegration.connstr, i.connstr), active = coalesce(speditintegration.active, i.active),
		readonly = coalesce(speditintegration.readonly, i.readonly) WHERE i.integid = speditintegration.integid;
	success := FOUND;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeleteintegration
GO
CREATE PROCEDURE sgvault.spdeleteintegration(
	integid integer DEFAULT NULL,
	INOUT success boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblintegrations i WHERE i.integid = spdeleteintegration.integid;
	success := FOUND;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetintegrations
GO
CREATE PROCEDURE sgvault.spgetintegrations(
	active boolean DEFAULT NULL,
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- integration id, type, active, read-only, connection string (of one repository when repid is given).
	OPEN rs1 FOR SELECT i.integid::integer, i.typeid::integer, i.active::boolean, i.readonly::boolean, i.connstr::text
		FROM sgvault.tblintegrations i WHERE (coalesce(spgetintegrations.repid, 0) = 0 OR i.repid = spgetintegrations.repid)
			AND (NOT coalesce(spgetintegrations.active, false) OR i.active) ORDER BY i.integid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsavemergemarker
GO
CREATE PROCEDURE sgvault.spsavemergemarker(
	repid integer DEFAULT NULL,
	baseobjid bigint DEFAULT NULL,
	srcfullpath text DEFAULT NULL,
	targetobjid bigint DEFAULT NULL,
	tgtfullpath text DEFAULT NULL,
	userid integer DEFAULT NULL,
	startversion bigint DEFAULT NULL,
	endversion bigint DEFAULT NULL,
	INOUT markerid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	INSERT INTO sgvault.tblmergemarkers AS m (repid, baseobjid, srcfullpath, targetobjid, tgtfullpath, userid, startversion, endversion)
		VALUES (repid, baseobjid, coalesce(srcfullpath, ''), targetobjid, coalesce(tgtfullpath, ''), userid, coalesce(startversion, 0), coalesce(endversion, 0))
		RETURNING m.markerid INTO markerid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splistmergemarkers
GO
CREATE PROCEDURE sgvault.splistmergemarkers(
	repid integer DEFAULT NULL,
	baseobjid bigint DEFAULT NULL,
	targetobjid bigint DEFAULT NULL,
	startversion bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Merges from one object into another: marker id, source path, target path, user, login, date, first and last version merged.
	OPEN rs1 FOR SELECT m.markerid::integer, m.srcfullpath::text, m.tgtfullpath::text, m.userid::integer, coalesce(u.login, '')::text,
			m.datecreated::timestamp, m.startversion::bigint, m.endversion::bigint
		FROM sgvault.tblmergemarkers m LEFT JOIN sgmaster.users u ON u.userid = m.userid
		WHERE m.repid = splistmergemarkers.repid AND m.baseobjid = splistmergemarkers.baseobjid AND m.targetobjid = splistmergemarkers.targetobjid
			AND m.endversion >= coalesce(startversion, 0)
		ORDER BY m.markerid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetuserlastmergemarker
GO
CREATE PROCEDURE sgvault.spgetuserlastmergemarker(
	repid integer DEFAULT NULL,
	baseobjid bigint DEFAULT NULL,
	targetobjid bigint DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT m.markerid::integer, m.srcfullpath::text, m.tgtfullpath::text, m.userid::integer, m.datecreated::timestamp,
			m.startversion::bigint, m.endversion::bigint
		FROM sgvault.tblmergemarkers m
		WHERE m.repid = spgetuserlastmergemarker.repid AND m.baseobjid = spgetuserlastmergemarker.baseobjid
			AND m.targetobjid = spgetuserlastmergemarker.targetobjid AND m.userid = spgetuserlastmergemarker.userid
		ORDER BY m.markerid DESC LIMIT 1;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetextobjectversionproperties
GO
CREATE PROCEDURE sgvault.spgetextobjectversionproperties(
	objverid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT p.propname::text, p.propvalue::text FROM sgvault.tblfsobjectextproperties p
		WHERE p.objverid = spgetextobjectversionproperties.objverid ORDER BY p.propname;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsetextobjectversionproperties
GO
CREATE PROCEDURE sgvault.spsetextobjectversionproperties(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	moddate timestamp DEFAULT NULL,
	txid bigint DEFAULT NULL,
	txitem integer DEFAULT NULL,
	itempath text DEFAULT NULL,
	txcomment text DEFAULT NULL,
	miscinfo1 text DEFAULT NULL,
	miscinfo2 text DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	INOUT newobjverid bigint DEFAULT NULL,
	INOUT newobjversion bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- Sets extended properties (items: n = name, v = value; a missing value removes the property) on a new version of the
	-- object (transaction item type 11: property change).
	SELECT v.objverid, v.objversion INTO newobjverid, newobjversion FROM sgvault.tblfsobjectversions v
		WHERE v.objid = spsetextobjectversionproperties.objid AND v.origintxid = spsetextobjectversionproperties.txid ORDER BY v.objversion DESC LIMIT 1;
	IF newobjverid IS NULL THEN
		newobjverid := sgvault.fnnewversion(objid, txid, moddate);
		SELECT v.objversion INTO newobjversion FROM sgvault.tblfsobjectversions v WHERE v.objverid = newobjverid;
	END IF;
	IF newobjverid IS NULL THEN
		returnvalue := 1;
		RETURN;
	END IF;
	DELETE FROM sgvault.tblfsobjectextproperties p WHERE p.objverid = newobjverid
		AND p.propname IN (SELECT x.n FROM XMLTABLE('/*/*' PASSING xmlparse(document xml) COLUMNS n text PATH 'attribute::n') x);
	INSERT INTO sgvault.tblfsobjectextproperties (objverid, propname, propvalue)
		SELECT newobjverid, x.n, x.v FROM XMLTABLE('/*/*' PASSING xmlparse(document xml) COLUMNS n text PATH 'attribute::n', v text PATH 'attribute::v') x
		WHERE x.n IS NOT NULL AND x.v IS NOT NULL;
	-- An item of a VSS hand-off (externid, path, importrun) also records where it came from, as GetExternalProperties reads it.
	INSERT INTO sgvault.tblobjectexternalproperties AS e (objid, externkind, externid, externpath, importtime, externuser)
		SELECT objid, coalesce(s.externtype::smallint, 0), x.externid::integer, x.path, coalesce(r.importtime, sgvault.fnutcnow()), coalesce(u.login, '')
		FROM XMLTABLE('/*' PASSING xmlparse(document xml) COLUMNS externid text PATH '*[@n="externid"]/@v',
			path text PATH '*[@n="path"]/@v', importrun text PATH '*[@n="importrun"]/@v') x
		LEFT JOIN sgvault.tblexternalsources s ON s.externid = x.externid::integer
		LEFT JOIN sgvault.tblimportruns r ON r.importrun = x.importrun::integer
		LEFT JOIN sgmaster.users u ON u.userid = r.userid
		WHERE x.externid IS NOT NULL AND x.path IS NOT NULL
		ON CONFLICT ON CONSTRAINT tblobjectexternalproperties_pkey DO UPDATE SET externkind = excluded.externkind, externid = excluded.externid,
			externpath = excluded.externpath, importtime = excluded.importtime, externuser = excluded.externuser;
	PERFORM sgvault.fntxdetail(txid, txitem, itempath, 11::smallint, newobjverid, objverid, txcomment, miscinfo1, miscinfo2);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetobjectexternalproperties
GO
CREATE PROCEDURE sgvault.spgetobjectexternalproperties(
	objid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Where an imported object came from: source kind, source id, source path, import time, source user.
	OPEN rs1 FOR SELECT e.externkind::smallint, e.externid::integer, e.externpath::text, e.importtime::timestamp, e.externuser::text
		FROM sgvault.tblobjectexternalproperties e WHERE e.objid = spgetobjectexternalproperties.objid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsetvirtualprop
GO
CREATE PROCEDURE sgvault.spsetvirtualprop(
	objid bigint DEFAULT NULL,
	objectproperties integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- Property bits of an object (4 branched, 8 snapshot, 16 virtual).
	UPDATE sgvault.tblfsobjects AS o SET properties = coalesce(objectproperties, 0)::smallint WHERE o.objid = spsetvirtualprop.objid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spfindversionsbycrcs
GO
CREATE PROCEDURE sgvault.spfindversionsbycrcs(
	repid integer DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Versions of files whose contents match (items: id = entry, crc, len): version id, entry, object id, version.
	OPEN rs1 FOR SELECT v.objverid::bigint, x.id::integer, v.objid::bigint, v.objversion::bigint
		FROM XMLTABLE('/*/*' PASSING xmlparse(document xml) COLUMNS id integer PATH 'attribute::id', crc integer PATH 'attribute::crc',
			len bigint PATH 'attribute::len') x
		JOIN sgvault.tblfsobjectversions v ON v.filecrc = x.crc AND (x.len IS NULL OR v.filelength = x.len)
		JOIN sgvault.tblfsobjects o ON o.objid = v.objid AND o.repid = spfindversionsbycrcs.repid AND o.objtype = 2
		ORDER BY x.id, v.objverid DESC;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetupgradehistory
GO
CREATE PROCEDURE sgvault.spgetupgradehistory(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT h.upgradeid::integer, h.productdesc::text, h.upgradedate::timestamp, h.upgradeuser::text, h.elapsedtime::integer,
			coalesce(h.sgmasterschemaversion, '')::text, h.sgvaultindexschemaversion::text, coalesce(h.sgvaultschemaversion, '')::text
		FROM sgmaster.upgradehistory h ORDER BY h.upgradedate DESC;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.sprestoredatabases
GO
CREATE PROCEDURE sgvault.sprestoredatabases(
	sgmasterbackupfilename text DEFAULT NULL,
	sgvaultbackupfilename text DEFAULT NULL,
	sgdragnetbackupfilename text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_dir text := regexp_replace(current_setting('data_directory'), '/[^/]+/?$', '') || '/backup/' || current_database();
	v_conn text := format('-p %s -d %L', current_setting('port')::integer, current_database());
	v_files text[] := ARRAY[sgmasterbackupfilename, sgvaultbackupfilename, sgdragnetbackupfilename];
	v_schemas text[] := ARRAY['sgmaster', 'sgvault', 'sgdragnet'];
	v_drop text := '';
	v_restore text := '';
	i integer;
BEGIN
	-- Restores the databases sgmaster, sgvault and sgdragnet (schemas here) whose backup file is given, from the files of
	-- spcreatebackup (<backup directory>/<file name>): a program on the database machine drops each such schema with its
	-- objects (psql), then loads it from its file (pg_restore). The program works in its own sessions: this call comes on
	-- the master connection, between spsetsingleuser and spsetmultiuser, and holds no lock on these schemas.
	IF v_dir !~ '^/[A-Za-z0-9/._-]+$' THEN
		RAISE EXCEPTION 'Invalid backup directory ''%''.', v_dir;
	END IF;
	FOR i IN 1..3 LOOP
		CONTINUE WHEN v_files[i] IS NULL;
		IF v_files[i] !~ '^[A-Za-z0-9_][A-Za-z0-9 ._-]{0,254}$' THEN
			RAISE EXCEPTION 'Invalid backup file name ''%''.', v_files[i];
		END IF;
		IF (pg_stat_file(v_dir || '/' || v_files[i], true)).size IS NULL THEN
			RAISE EXCEPTION 'The backup file ''%'' does not exist.', v_files[i];
		END IF;
		v_drop := v_drop || CASE WHEN v_drop = '' THEN '' ELSE ', ' END || v_schemas[i];
		v_restore := v_restore || format(' && pg_restore %s --exit-on-error %L', v_conn, v_dir || '/' || v_files[i]);
	END LOOP;
	IF v_drop = '' THEN
		RAISE EXCEPTION 'No backup file to restore.';
	END IF;
	EXECUTE format('COPY (SELECT 1) TO PROGRAM %L', format('psql -X -q -v ON_ERROR_STOP=1 %s -c %L', v_conn,
		'DROP SCHEMA IF EXISTS ' || v_drop || ' CASCADE') || v_restore);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgettxitems
GO
CREATE PROCEDURE sgvault.spgettxitems(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgvault.tbltransactions t WHERE t.txid = spgettxitems.txid AND (repid IS NULL OR t.repid = repid)) THEN
		returnvalue := 1;
		RETURN;
	END IF;
	-- the item types as request types (VaultRequestType), as 017's export, VaultWeb and 021 read them
	CALL sgvault.pgettxitemcursors(txid, 1, true);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgettxitemsbytxid
GO
CREATE PROCEDURE sgvault.spgettxitemsbytxid(
	txid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The repository of a transaction (id, name), then the transaction as spgettxitems (its item types as request types).
	OPEN rs1 FOR SELECT r.repid::integer, r.name::text FROM sgvault.tbltransactions t JOIN sgvault.tblrepositories r ON r.repid = t.repid
		WHERE t.txid = spgettxitemsbytxid.txid;
	IF NOT EXISTS (SELECT 1 FROM sgvault.tbltransactions t WHERE t.txid = spgettxitemsbytxid.txid) THEN
		returnvalue := 1;
		RETURN;
	END IF;
	CALL sgvault.pgettxitemcursors(txid, 2, true);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetrepositorydelta
GO
CREATE PROCEDURE sgvault.spgetrepositorydelta(
	repid integer DEFAULT NULL,
	baserevid bigint DEFAULT NULL,
	targetrevid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_base bigint;
	v_target bigint;
BEGIN
	-- The tree changes between two revisions (baserevid 0: everything is added).
	v_target := sgvault.fnrootobjverat(repid, targetrevid);
	v_base := CASE WHEN coalesce(baserevid, 0) > 0 THEN sgvault.fnrootobjverat(repid, baserevid) END;
	IF v_target IS NULL THEN
		returnvalue := 1;
	END IF;
	OPEN rs1 FOR SELECT * FROM sgvault.fndeltarows(v_base, v_target);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetfolderexportdelta
GO
CREATE PROCEDURE sgvault.spgetfolderexportdelta(
	sessionid text DEFAULT NULL,
	repid integer DEFAULT NULL,
	baserevid bigint DEFAULT NULL,
	targetrevid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- As spgetrepositorydelta, for a folder export between two revisions (the export asks for the reverse delta of a
	-- transaction, down to revision 0: the empty tree).
	OPEN rs1 FOR SELECT * FROM sgvault.fndeltarows(CASE WHEN coalesce(baserevid, 0) > 0 THEN sgvault.fnrootobjverat(repid, baserevid) END,
		CASE WHEN coalesce(targetrevid, 0) > 0 THEN sgvault.fnrootobjverat(repid, targetrevid) END, true);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddhistoryfavorite
GO
CREATE PROCEDURE sgvault.spaddhistoryfavorite(
	favoritename text DEFAULT NULL,
	userid integer DEFAULT NULL,
	querytype public.tinyint DEFAULT NULL,
	recursive boolean DEFAULT NULL,
	datefiltertype integer DEFAULT NULL,
	datefiltermask integer DEFAULT NULL,
	begindate timestamp DEFAULT NULL,
	enddate timestamp DEFAULT NULL,
	filenameexttype integer DEFAULT NULL,
	commentfilter integer DEFAULT NULL,
	commentfiltersubstring text DEFAULT NULL,
	labelfiltertype integer DEFAULT NULL,
	labelname1 text DEFAULT NULL,
	labelbegindate timestamp DEFAULT NULL,
	labelname2 text DEFAULT NULL,
	labelenddate timestamp DEFAULT NULL,
	sort1 bigint DEFAULT NULL,
	sort2 bigint DEFAULT NULL,
	sort3 bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_id integer;
BEGIN
	-- A saved history query; xml items (t = filter kind name or number, v = value) hold its user, name, change-type and
	-- day filters.
	INSERT INTO sgvault.tblhistoryfavorites AS f (name, userid, querytype, recursive, datefiltertype, datefiltermask, begindate, enddate,
			filenameexttype, commentfilter, commentfiltersubstring, labelfiltertype, labelname1, labelbegindate, labelname2, labelenddate,
			sort1, sort2, sort3)
		VALUES (coalesce(favoritename, ''), userid, coalesce(querytype, 0), coalesce(recursive, false), coalesce(datefiltertype, 0),
			coalesce(datefiltermask, 0), coalesce(begindate, '1900-01-01'), coalesce(enddate, '1900-01-01'), coalesce(filenameexttype, 0),
			coalesce(commentfilter, 0), coalesce(commentfiltersubstring, ''), coalesce(labelfiltertype, 0), coalesce(labelname1, ''),
			coalesce(labelbegindate, '1900-01-01'), coalesce(labelname2, ''), coalesce(labelenddate, '1900-01-01'),
			coalesce(sort1, 0), coalesce(sort2, 0), coalesce(sort3, 0))
		RETURNING f.favoriteid INTO v_id;
	PERFORM sgvault.fnsavehistoryfavoriteitems(v_id, xml);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spmodifyhistoryfavorite
GO
CREATE PROCEDURE sgvault.spmodifyhistoryfavorite(
	favoriteid integer DEFAULT NULL,
	favoritename text DEFAULT NULL,
	userid integer DEFAULT NULL,
	querytype public.tinyint DEFAULT NULL,
	recursive boolean DEFAULT NULL,
	datefiltertype integer DEFAULT NULL,
	datefiltermask integer DEFAULT NULL,
	begindate timestamp DEFAULT NULL,
	enddate timestamp DEFAULT NULL,
	filenameexttype integer DEFAULT NULL,
	commentfilter integer DEFAULT NULL,
	commentfiltersubstring text DEFAULT NULL,
	labelfiltertype integer DEFAULT NULL,
	labelname1 text DEFAULT NULL,
	labelbegindate timestamp DEFAULT NULL,
	labelname2 text DEFAULT NULL,
	labelenddate timestamp DEFAULT NULL,
	sort1 bigint DEFAULT NULL,
	sort2 bigint DEFAULT NULL,
	sort3 bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgvault.tblhistoryfavorites AS f SET name = coalesce(favoritename, f.name), querytype = coalesce(spmodifyhistoryfavorite.querytype, f.querytype),
		recursive = coalesce(spmodifyhistoryfavorite.recursive, f.recursive), datefiltertype = coalesce(spmodifyhistoryfavorite.datefiltertype, f.datefiltertype),
		datefiltermask = coalesce(spmodifyhistoryfavorite.datefiltermask, f.datefiltermask), begindate = coalesce(spmodifyhistoryfavorite.begindate, f.begindate),
		enddate = coalesce(spmodifyhistoryfavorite.enddate, f.enddate), filenameexttype = coalesce(spmodifyhistoryfavorite.filenameexttype, f.filenameexttype),
		commentfilter = coalesce(spmodifyhistoryfavorite.commentfilter, f.commentfilter),
		commentfiltersubstring = coalesce(spmodifyhistoryfavorite.commentfiltersubstring, f.commentfiltersubstring),
		labelfiltertype = coalesce(spmodifyhistoryfavorite.labelfiltertype, f.labelfiltertype), labelname1 = coalesce(spmodifyhistoryfavorite.labelname1, f.labelname1),
		labelbegindate = coalesce(spmodifyhistoryfavorite.labelbegindate, f.labelbegindate), labelname2 = coalesce(spmodifyhistoryfavorite.labelname2, f.labelname2),
		labelenddate = coalesce(spmodifyhistoryfavorite.labelenddate, f.labelenddate), sort1 = coalesce(spmodifyhistoryfavorite.sort1, f.sort1),
		sort2 = coalesce(spmodifyhistoryfavorite.sort2, f.sort2), sort3 = coalesce(spmodifyhistoryfavorite.sort3, f.sort3)
		WHERE f.favoriteid = spmodifyhistoryfavorite.favoriteid AND f.userid = spmodifyhistoryfavorite.userid;
	IF NOT FOUND THEN
		returnvalue := 1;
		RETURN;
	END IF;
	DELETE FROM sgvault.tblhistoryfavoriteitems i WHERE i.favoriteid = spmodifyhistoryfavorite.favoriteid;
	PERFORM sgvault.fnsavehistoryfavoriteitems(favoriteid, xml);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeletehistoryfavorite
GO
CREATE PROCEDURE sgvault.spdeletehistoryfavorite(
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- xml items: id = saved query to delete.
	DELETE FROM sgvault.tblhistoryfavorites f WHERE f.favoriteid IN (SELECT x.id FROM XMLTABLE('/*/*' PASSING xmlparse(document xml)
		COLUMNS id integer PATH 'attribute::id') x);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splisthistoryfavorites
GO
CREATE PROCEDURE sgvault.splisthistoryfavorites(
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT f.favoriteid::integer, f.name::text, f.querytype FROM sgvault.tblhistoryfavorites f
		WHERE f.userid = splisthistoryfavorites.userid ORDER BY f.name;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splisthistoryfavoriteitem
GO
CREATE PROCEDURE sgvault.splisthistoryfavoriteitem(
	favoriteid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
BEGIN
	OPEN rs1 FOR SELECT f.favoriteid::integer, f.name::text, f.userid::integer, f.querytype, f.recursive::boolean, f.datefiltertype::integer,
			f.datefiltermask::integer, f.begindate::timestamp, f.enddate::timestamp, f.filenameexttype::integer, f.commentfilter::integer,
			f.commentfiltersubstring::text, f.labelfiltertype::integer, f.labelname1::text, f.labelbegindate::timestamp, f.labelname2::text,
			f.labelenddate::timestamp, f.sort1::bigint, f.sort2::bigint, f.sort3::bigint
		FROM sgvault.tblhistoryfavorites f WHERE f.favoriteid = splisthistoryfavoriteitem.favoriteid;
	OPEN rs2 FOR SELECT i.itemtype, i.itemvalue::text, coalesce(u.login, '')::text FROM sgvault.tblhistoryfavoriteitems i
		LEFT JOIN sgmaster.users u ON i.itemtype = 0 AND u.userid::text = i.itemvalue
		WHERE i.favoriteid = splisthistoryfavoriteitem.favoriteid ORDER BY i.itemtype, i.itemid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splisthistoryfavoritesdetails
GO
CREATE PROCEDURE sgvault.splisthistoryfavoritesdetails(
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
BEGIN
	OPEN rs1 FOR SELECT f.favoriteid::integer, f.name::text, f.userid::integer, f.querytype, f.recursive::boolean, f.datefiltertype::integer,
			f.datefiltermask::integer, f.begindate::timestamp, f.enddate::timestamp, f.filenameexttype::integer, f.commentfilter::integer,
			f.commentfiltersubstring::text, f.labelfiltertype::integer, f.labelname1::text, f.labelbegindate::timestamp, f.labelname2::text,
			f.labelenddate::timestamp, f.sort1::bigint, f.sort2::bigint, f.sort3::bigint
		FROM sgvault.tblhistoryfavorites f WHERE f.userid = splisthistoryfavoritesdetails.userid ORDER BY f.name;
	OPEN rs2 FOR SELECT i.favoriteid::integer, i.itemtype, i.itemvalue::text, coalesce(u.login, '')::text
		FROM sgvault.tblhistoryfavoriteitems i JOIN sgvault.tblhistoryfavorites f ON f.favoriteid = i.favoriteid
		LEFT JOIN sgmaster.users u ON i.itemtype = 0 AND u.userid::text = i.itemvalue
		WHERE f.userid = splisthistoryfavoritesdetails.userid ORDER BY i.favoriteid, i.itemtype, i.itemid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsaveshelveset
GO
CREATE PROCEDURE sgvault.spsaveshelveset(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	ssid bigint DEFAULT NULL,
	ssname text DEFAULT NULL,
	shelvedate timestamp DEFAULT NULL,
	ancestorfullpath text DEFAULT NULL,
	ancestorobjpath text DEFAULT NULL,
	comment text DEFAULT NULL,
	workitemids text DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_ssid bigint := ssid;
BEGIN
	-- Saves a shelveset (new, or replacing the items of ssid) with its items (i = item id, n = name, p = repository path,
	-- d = details, t = type, c = comment, ov = version id, op = object path, o = object id, cp = object path complete,
	-- mt = modified time in ticks, r = client row). Returns the shelveset id.
	IF coalesce(v_ssid, 0) > 0 AND EXISTS (SELECT 1 FROM sgvault.tblshelvesets s WHERE s.ssid = v_ssid AND s.userid = spsaveshelveset.userid) THEN
		UPDATE sgvault.tblshelvesets AS s SET name = ssname, shelvedate = coalesce(spsaveshelveset.shelvedate, sgvault.fnutcnow()),
			ancestorfullpath = coalesce(spsaveshelveset.ancestorfullpath, ''), ancestorobjpath = coalesce(spsaveshelveset.ancestorobjpath, ''),
			comment = spsaveshelveset.comment, workitemids = spsaveshelveset.workitemids WHERE s.ssid = v_ssid;
		DELETE FROM sgvault.tblshelvesetitems i WHERE i.ssid = v_ssid;
	ELSE
		DELETE FROM sgvault.tblshelvesets s WHERE s.repid = spsaveshelveset.repid AND s.userid = spsaveshelveset.userid AND lower(s.name) = lower(ssname);
		INSERT INTO sgvault.tblshelvesets AS s (repid, userid, name, shelvedate, ancestorfullpath, ancestorobjpath, comment, workitemids)
			VALUES (repid, userid, ssname, coalesce(shelvedate, sgvault.fnutcnow()), coalesce(ancestorfullpath, ''), coalesce(ancestorobjpath, ''),
				comment, workitemids)
			RETURNING s.ssid INTO v_ssid;
	END IF;
	INSERT INTO sgvault.tblshelvesetitems (ssid, ssitemid, name, repositorypath, details, itemtype, comment, objverid, objfullpath, objid,
			completeobjpath, modtime, ideclientrownum)
		SELECT v_ssid, x.i, coalesce(x.n, ''), coalesce(x.p, ''), coalesce(x.d, ''), coalesce(x.t, 0), coalesce(x.c, ''), coalesce(x.ov, 0),
			coalesce(x.op, ''), coalesce(x.o, 0), coalesce(x.cp, 0) <> 0, x.mt, x.r
		FROM XMLTABLE('/*/*' PASSING xmlparse(document xml) COLUMNS i integer PATH 'attribute::i', n text PATH 'attribute::n',
			p text PATH 'attribute::p', d text PATH 'attribute::d', t integer PATH 'attribute::t', c text PATH 'attribute::c',
			ov bigint PATH 'attribute::ov', op text PATH 'attribute::op', o bigint PATH 'attribute::o', cp integer PATH 'attribute::cp',
			mt bigint PATH 'attribute::mt', r integer PATH 'attribute::r') x;
	OPEN rs1 FOR SELECT v_ssid::bigint;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spshelvefile
GO
CREATE PROCEDURE sgvault.spshelvefile(
	ssid bigint DEFAULT NULL,
	ssitemid integer DEFAULT NULL,
	filelength bigint DEFAULT NULL,
	filecrc integer DEFAULT NULL,
	INOUT fileptr bytea DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- Stores the contents of one shelved file; the caller writes filelength bytes through fileptr (text command UpdateShelveData).
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblshelvesetitems i WHERE i.ssid = spshelvefile.ssid AND i.ssitemid = spshelvefile.ssitemid) THEN
		returnvalue := 1;
		RETURN;
	END IF;
	DELETE FROM sgvault.tblshelvesetitemdata d WHERE d.ssid = spshelvefile.ssid AND d.ssitemid = spshelvefile.ssitemid;
	UPDATE sgvault.tblshelvesetitems AS i SET filelength = spshelvefile.filelength, filecrc = spshelvefile.filecrc
		WHERE i.ssid = spshelvefile.ssid AND i.ssitemid = spshelvefile.ssitemid;
	fileptr := sgvault.fnnewdataptr();
	INSERT INTO sgvault.tblshelvesetitemdata (fileptr, ssid, ssitemid) VALUES (fileptr, ssid, ssitemid);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgettextptr
GO
CREATE PROCEDURE sgvault.spgettextptr(
	ssid integer DEFAULT NULL,
	ssitemid integer DEFAULT NULL,
	INOUT textptr bytea DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- The pointer through which an item's serialized change is written (text command UpdateShelvesetItemSerialization).
	SELECT i.serialptr INTO textptr FROM sgvault.tblshelvesetitems i WHERE i.ssid = spgettextptr.ssid AND i.ssitemid = spgettextptr.ssitemid;
	IF textptr IS NULL THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetshelvedfile
GO
CREATE PROCEDURE sgvault.spgetshelvedfile(
	ssid bigint DEFAULT NULL,
	ssitemid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- length, CRC and contents of a shelved file.
	OPEN rs1 FOR SELECT coalesce(i.filelength, octet_length(d.filedata))::bigint, coalesce(i.filecrc, 0)::integer, d.filedata::bytea
		FROM sgvault.tblshelvesetitemdata d JOIN sgvault.tblshelvesetitems i ON i.ssid = d.ssid AND i.ssitemid = d.ssitemid
		WHERE d.ssid = spgetshelvedfile.ssid AND d.ssitemid = spgetshelvedfile.ssitemid;
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblshelvesetitemdata d WHERE d.ssid = spgetshelvedfile.ssid AND d.ssitemid = spgetshelvedfile.ssitemid) THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetshelvesetlist
GO
CREATE PROCEDURE sgvault.spgetshelvesetlist(
	repid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT * FROM sgvault.fnshelvesets(repid, userid, NULL);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spshelvesetexists
GO
CREATE PROCEDURE sgvault.spshelvesetexists(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	ssname text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT s.ssid::bigint FROM sgvault.tblshelvesets s
		WHERE s.repid = spshelvesetexists.repid AND s.userid = spshelvesetexists.userid AND lower(s.name) = lower(ssname);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetshelvesetdetails
GO
CREATE PROCEDURE sgvault.spgetshelvesetdetails(
	repid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	ssname text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
	rs3 refcursor := 'rs3';
	v_ssid bigint;
BEGIN
	-- The shelveset, its items (with their serialized changes, then the stored file's length and CRC) and the work items it refers to.
	SELECT s.ssid INTO v_ssid FROM sgvault.tblshelvesets s
		WHERE s.repid = spgetshelvesetdetails.repid AND s.userid = spgetshelvesetdetails.userid AND lower(s.name) = lower(ssname);
	IF v_ssid IS NULL THEN
		returnvalue := 1;
	END IF;
	OPEN rs1 FOR SELECT * FROM sgvault.fnshelvesets(repid, userid, ssname);
	OPEN rs2 FOR SELECT i.name::text, i.repositorypath::text, i.details::text, i.itemtype::integer, i.comment::text, i.objverid::bigint,
			i.objfullpath::text, i.objid::bigint, i.completeobjpath::boolean, i.ssitemid::integer, i.modtime::bigint, i.ideclientrownum::integer,
			i.serialization::bytea, coalesce(i.filelength, 0)::bigint, coalesce(i.filecrc, 0)::integer
		FROM sgvault.tblshelvesetitems i WHERE i.ssid = v_ssid ORDER BY i.ssitemid;
	OPEN rs3 FOR SELECT btrim(w)::integer FROM sgvault.tblshelvesets s, regexp_split_to_table(coalesce(s.workitemids, ''), ',') w
		WHERE s.ssid = v_ssid AND btrim(w) ~ '^\d+$';
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.sprenameshelveset
GO
CREATE PROCEDURE sgvault.sprenameshelveset(
	repid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	ssname text DEFAULT NULL,
	ssnewname text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF EXISTS (SELECT 1 FROM sgvault.tblshelvesets s WHERE s.repid = sprenameshelveset.repid AND s.userid = sprenameshelveset.userid AND lower(s.name) = lower(ssnewname)) THEN
		returnvalue := 2;
		RETURN;
	END IF;
	UPDATE sgvault.tblshelvesets AS s SET name = ssnewname
		WHERE s.repid = sprenameshelveset.repid AND s.userid = sprenameshelveset.userid AND lower(s.name) = lower(ssname);
	IF NOT FOUND THEN
		returnvalue := 1;
		RETURN;
	END IF;
	OPEN rs1 FOR SELECT * FROM sgvault.fnshelvesets(repid, userid, ssnewname);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeleteshelveset
GO
CREATE PROCEDURE sgvault.spdeleteshelveset(
	repid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	ssname text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblshelvesets s WHERE s.repid = spdeleteshelveset.repid AND s.userid = spdeleteshelveset.userid AND lower(s.name) = lower(ssname);
	IF NOT FOUND THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddobjectlabel
GO
CREATE PROCEDURE sgvault.spaddobjectlabel(
	repid integer DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	userid integer DEFAULT NULL,
	labeldate timestamp DEFAULT NULL,
	label text DEFAULT NULL,
	fullpath text DEFAULT NULL,
	comment text DEFAULT NULL,
	recursive boolean DEFAULT NULL,
	INOUT labelid bigint DEFAULT NULL,
	INOUT rootpath text DEFAULT NULL,
	INOUT objid bigint DEFAULT NULL,
	INOUT objectproperties smallint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_existing sgvault.tbllabels;
BEGIN
	-- Labels one version of an object (a folder version fixes its whole subtree). Return 1 when the label name is already
	-- used on the object (labelid, rootpath and objid then describe that label), 2 when the version doesn't exist.
	SELECT v.objid INTO objid FROM sgvault.tblfsobjectversions v WHERE v.objverid = spaddobjectlabel.objverid;
	IF objid IS NULL THEN
		returnvalue := 2;
		RETURN;
	END IF;
	SELECT l.* INTO v_existing FROM sgvault.tbllabels l WHERE l.repid = spaddobjectlabel.repid AND l.objid = spaddobjectlabel.objid AND lower(l.label) = lower(spaddobjectlabel.label);
	IF v_existing.labelid IS NOT NULL THEN
		labelid := v_existing.labelid;
		rootpath := v_existing.fullpath;
		returnvalue := 1;
		RETURN;
	END IF;
	INSERT INTO sgvault.tbllabels AS l (repid, objid, objverid, userid, labeldate, label, fullpath, comment, recursive)
		VALUES (repid, objid, objverid, userid, coalesce(labeldate, sgvault.fnutcnow()), label, coalesce(fullpath, ''), comment, coalesce(recursive, true))
		RETURNING l.labelid INTO labelid;
	rootpath := fullpath;
	SELECT o.properties INTO objectproperties FROM sgvault.tblfsobjects o WHERE o.objid = spaddobjectlabel.objid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeleteobjectlabel
GO
CREATE PROCEDURE sgvault.spdeleteobjectlabel(
	repid integer DEFAULT NULL,
	labelid bigint DEFAULT NULL,
	objid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tbllabels l WHERE l.repid = spdeleteobjectlabel.repid AND l.labelid = spdeleteobjectlabel.labelid
		AND (coalesce(spdeleteobjectlabel.objid, 0) = 0 OR l.objid = spdeleteobjectlabel.objid);
	IF NOT FOUND THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spupdatelabelcomment
GO
CREATE PROCEDURE sgvault.spupdatelabelcomment(
	repid integer DEFAULT NULL,
	labelid bigint DEFAULT NULL,
	userid integer DEFAULT NULL,
	labelcomment text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgvault.tbllabels AS l SET comment = labelcomment, lastchange = sgvault.fnutcnow()
		WHERE l.repid = spupdatelabelcomment.repid AND l.labelid = spupdatelabelcomment.labelid;
	IF NOT FOUND THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetlabeldates
GO
CREATE PROCEDURE sgvault.spgetlabeldates(
	objid bigint DEFAULT NULL,
	labelname1 text DEFAULT NULL,
	labelname2 text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The dates of two labels of an object (by name): label, date.
	OPEN rs1 FOR SELECT l.label::text, l.labeldate::timestamp FROM sgvault.tbllabels l
		WHERE l.objid = spgetlabeldates.objid AND lower(l.label) IN (lower(coalesce(labelname1, '')), lower(coalesce(labelname2, '')))
		ORDER BY l.labeldate;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spobjidinlabel
GO
CREATE PROCEDURE sgvault.spobjidinlabel(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	labelid bigint DEFAULT NULL,
	INOUT retval integer DEFAULT NULL,
	INOUT labelformat integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- retval 1 when the object is part of the label (the labelled object or inside the labelled folder version).
	SELECT l.labelformat INTO labelformat FROM sgvault.tbllabels l WHERE l.labelid = spobjidinlabel.labelid AND l.repid = spobjidinlabel.repid;
	IF labelformat IS NULL THEN
		retval := 0;
		returnvalue := 1;
		RETURN;
	END IF;
	retval := CASE WHEN EXISTS (SELECT 1 FROM sgvault.tbllabels l CROSS JOIN LATERAL sgvault.fnlabeltree(l.labelid) t
		JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid
		WHERE l.labelid = spobjidinlabel.labelid AND v.objid = spobjidinlabel.objid) THEN 1 ELSE 0 END;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetlabelstructure
GO
CREATE PROCEDURE sgvault.spgetlabelstructure(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	fullpath text DEFAULT NULL,
	objid bigint DEFAULT NULL,
	labelsubpath text DEFAULT NULL,
	INOUT labelid bigint DEFAULT NULL,
	INOUT label text DEFAULT NULL,
	INOUT rootobjid bigint DEFAULT NULL,
	INOUT lastchange timestamp DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
	v_l sgvault.tbllabels;
	v_t record;
BEGIN
	-- The tree a label fixed (by id, or by name on the object or on the nearest folder above it) for the object: the label's
	-- path and the object's sub path in the labelled tree (labelsubpath, when given, picks it), then the rows of the object's
	-- labelled version (a folder's with what is below it, from level 0).
	IF coalesce(labelid, 0) > 0 THEN
		SELECT l.* INTO v_l FROM sgvault.tbllabels l WHERE l.labelid = spgetlabelstructure.labelid AND l.repid = spgetlabelstructure.repid;
	ELSE
		SELECT l.* INTO v_l FROM sgvault.tbllabels l WHERE l.repid = spgetlabelstructure.repid AND (l.objid = spgetlabelstructure.objid
			OR lower(coalesce(fullpath, sgvault.fnobjpath(spgetlabelstructure.objid))) LIKE lower(sgvault.fnobjpath(l.objid)) || '/%')
			AND lower(l.label) = lower(spgetlabelstructure.label) ORDER BY length(sgvault.fnobjpath(l.objid)) DESC LIMIT 1;
	END IF;
	SELECT t.idpath, t.treelevel, substr(t.fullpath, length(split_part(t.fullpath, '/', 1)) + 2) AS subpath INTO v_t
		FROM sgvault.fnlabeltree(v_l.labelid) t JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid
		WHERE v.objid = spgetlabelstructure.objid
			AND (coalesce(labelsubpath, '') = '' OR lower(substr(t.fullpath, length(split_part(t.fullpath, '/', 1)) + 2)) = lower(labelsubpath))
		ORDER BY t.treelevel LIMIT 1;
	IF v_l.labelid IS NULL OR v_t.idpath IS NULL THEN
		returnvalue := 2;
		RETURN;
	END IF;
	labelid := v_l.labelid;
	label := v_l.label;
	rootobjid := v_l.objid;
	lastchange := v_l.lastchange;
	OPEN rs1 FOR SELECT v_l.fullpath::text, v_t.subpath::text;
	OPEN rs2 FOR SELECT r.treelevel - v_t.treelevel, r.parentpathhash, r.parentobjverid, r.objverid, r.objid, r.objversion, r.name, r.name2,
			r.flags, r.pinfromobjverid, r.moddate, r.txdate, r.filelength, r.filecrc, r.deltalength, r.mergeable, r.eol, r.pathhash
		FROM sgvault.fnlabelrows(v_l.labelid) r WHERE r.pathhash IN (SELECT decode(md5(t.idpath), 'hex') FROM sgvault.fnlabeltree(v_l.labelid) t
			WHERE t.idpath = v_t.idpath OR t.idpath LIKE v_t.idpath || '/%')
		ORDER BY r.treelevel;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spbeginlabelquery
GO
CREATE PROCEDURE sgvault.spbeginlabelquery(
	sessionid text DEFAULT NULL,
	repid integer DEFAULT NULL,
	labeltreetype smallint DEFAULT NULL,
	userid integer DEFAULT NULL,
	fullpath text DEFAULT NULL,
	objid bigint DEFAULT NULL,
	objprops smallint DEFAULT NULL,
	recursive boolean DEFAULT NULL,
	inherited boolean DEFAULT NULL,
	objtypeflags smallint DEFAULT NULL,
	rowlimit bigint DEFAULT NULL,
	startversion bigint DEFAULT NULL,
	INOUT labelqueryid uuid DEFAULT NULL,
	INOUT rowsretrieved bigint DEFAULT NULL,
	INOUT rowsretrievedrecursive bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_path text;
BEGIN
	-- Collects the labels of an object (result set 1) and, when recursive, the labels of the objects below it (result set 2)
	-- for the session, rows numbered from 0 as the callers page them; the rows are read with spgetlabelqueryresults and dropped by spendlabelquery.
	labelqueryid := gen_random_uuid();
	v_path := coalesce(fullpath, sgvault.fnobjpath(objid), '');
	INSERT INTO sgvault.tbllabelqueryresults (queryid, sessionid, resultset, rownum, labelid, objid, objverid, labeldate, userid, label, labelpath,
			currentpath, comment, lastchange, objtype, objversion, txid)
		SELECT labelqueryid, coalesce(sessionid, ''), CASE WHEN v.objid = spbeginlabelquery.objid THEN 1 ELSE 2 END,
			row_number() OVER (PARTITION BY (v.objid = spbeginlabelquery.objid) ORDER BY l.labeldate DESC) - 1,
			l.labelid, v.objid, v.objverid, l.labeldate, l.userid, l.label, l.fullpath, coalesce(sgvault.fnobjpath(v.objid), l.fullpath), l.comment,
			l.lastchange, o.objtype, v.objversion, v.origintxid
		FROM sgvault.tbllabels l LEFT JOIN LATERAL (SELECT t.objverid FROM sgvault.fnlabeltree(l.labelid) t
				JOIN sgvault.tblfsobjectversions tv ON tv.objverid = t.objverid WHERE coalesce(inherited, false) AND tv.objid = spbeginlabelquery.objid
				AND lower(v_path) LIKE lower(sgvault.fnobjpath(l.objid)) || '/%' LIMIT 1) i ON true
			JOIN sgvault.tblfsobjectversions v ON v.objverid = coalesce(i.objverid, l.objverid) JOIN sgvault.tblfsobjects o ON o.objid = v.objid
		WHERE l.repid = spbeginlabelquery.repid AND (l.objid = spbeginlabelquery.objid OR i.objverid IS NOT NULL
			OR (coalesce(recursive, false) AND lower(coalesce(sgvault.fnobjpath(l.objid), '')) LIKE lower(v_path) || '/%'))
			-- only the labels of the items the user may read
			AND (sgvault.fnuserrights(spbeginlabelquery.repid, spbeginlabelquery.userid, coalesce(sgvault.fnobjpath(v.objid), l.fullpath)) & 1) = 1;
	SELECT count(*) FILTER (WHERE q.resultset = 1), count(*) FILTER (WHERE q.resultset = 2) INTO rowsretrieved, rowsretrievedrecursive
		FROM sgvault.tbllabelqueryresults q WHERE q.queryid = labelqueryid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetlabelqueryresults
GO
CREATE PROCEDURE sgvault.spgetlabelqueryresults(
	sessionid text DEFAULT NULL,
	labelqueryid uuid DEFAULT NULL,
	queryresultset integer DEFAULT NULL,
	beginrange bigint DEFAULT NULL,
	endrange bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Rows beginrange .. endrange (from 0, both included) of a result set of a label query: label type (1 the object's, 2 below it), label id,
	-- labelled object, transaction, object id, flags, version, version id, date, user, name, login, label, creation path,
	-- label path, current path, number of changes, last change, comment.
	OPEN rs1 FOR SELECT q.resultset::smallint, q.labelid::bigint, q.objid::bigint, q.txid::bigint, q.objid::bigint, q.objtype::smallint,
			q.objversion::bigint, q.objverid::bigint, q.labeldate::timestamp, q.userid::integer, coalesce(u.name, '')::text, coalesce(u.login, '')::text,
			q.label::text, q.labelpath::text, q.labelpath::text, q.currentpath::text, 0::integer, q.lastchange::timestamp, q.comment::text
		FROM sgvault.tbllabelqueryresults q LEFT JOIN sgmaster.users u ON u.userid = q.userid
		WHERE q.queryid = labelqueryid AND q.sessionid = coalesce(sessionid, '') AND q.resultset = coalesce(queryresultset, 1)
			AND q.rownum BETWEEN coalesce(beginrange, 0) AND coalesce(endrange, 9223372036854775807)
		ORDER BY q.rownum;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spendlabelquery
GO
CREATE PROCEDURE sgvault.spendlabelquery(
	sessionid text DEFAULT NULL,
	labelqueryid text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tbllabelqueryresults q WHERE q.sessionid = coalesce(spendlabelquery.sessionid, '') AND q.queryid::text = lower(labelqueryid);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spobliteratefsobject
GO
CREATE PROCEDURE sgvault.spobliteratefsobject(
	deletionid bigint DEFAULT NULL,
	ownerfolderid bigint DEFAULT NULL,
	objid bigint DEFAULT NULL,
	reallyobliterate bigint DEFAULT NULL,
	separator text DEFAULT NULL,
	INOUT branchconflict bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_d sgvault.tbldeletions;
BEGIN
	-- Removes a deleted object and all its versions for good. reallyobliterate 0 only lists what would go (full paths,
	-- separated by separator); an object that is still in a tree somewhere is refused (branchconflict 1).
	SELECT d.* INTO v_d FROM sgvault.tbldeletions d WHERE d.deletionid = spobliteratefsobject.deletionid AND d.objid = spobliteratefsobject.objid
		AND NOT d.undeleted;
	IF v_d.deletionid IS NULL THEN
		returnvalue := 1;
		RETURN;
	END IF;
	branchconflict := CASE WHEN EXISTS (SELECT 1 FROM sgvault.tblrepositories r
		CROSS JOIN LATERAL sgvault.fntree(sgvault.fnrootobjverat(r.repid, r.currenttxid)) t
		JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid WHERE r.repid = v_d.repid AND v.objid = v_d.objid) THEN 1 ELSE 0 END;
	OPEN rs1 FOR SELECT (coalesce(sgvault.fnobjpath(v_d.ownerfolderid), '') || coalesce(separator, '/') || v_d.name)::text;
	IF branchconflict = 0 AND coalesce(reallyobliterate, 0) <> 0 THEN
		DELETE FROM sgvault.tblcheckoutitems c WHERE c.objid = v_d.objid;
		DELETE FROM sgvault.tblsecurityrights s WHERE s.objid = v_d.objid;
		DELETE FROM sgvault.tbllabels l WHERE l.objid = v_d.objid;
		DELETE FROM sgvault.tblfsobjects o WHERE o.objid = v_d.objid;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddexternalsource
GO
CREATE PROCEDURE sgvault.spaddexternalsource(
	externid integer DEFAULT NULL,
	externtype text DEFAULT NULL,
	path text DEFAULT NULL,
	username text DEFAULT NULL,
	password text DEFAULT NULL,
	impersonatedusername text DEFAULT NULL,
	impersonatedpassword text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgvault.tblexternalsources AS e SET externtype = coalesce(spaddexternalsource.externtype, e.externtype), path = coalesce(spaddexternalsource.path, e.path),
		username = spaddexternalsource.username, password = spaddexternalsource.password,
		impersonatedusername = spaddexternalsource.impersonatedusername, impersonatedpassword = spaddexternalsource.impersonatedpassword
		WHERE e.externid = spaddexternalsource.externid;
	IF NOT FOUND THEN
		INSERT INTO sgvault.tblexternalsources (externtype, path, username, password, impersonatedusername, impersonatedpassword)
			VALUES (coalesce(externtype, ''), coalesce(path, ''), username, password, impersonatedusername, impersonatedpassword);
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splistexternalsources
GO
CREATE PROCEDURE sgvault.splistexternalsources(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- (ID, type, path, user, password, impersonated user, its encrypted password), as ListExternalSources reads them
	OPEN rs1 FOR SELECT e.externid::integer, (CASE WHEN upper(e.externtype) IN ('VSS', 'S') THEN 1
				WHEN e.externtype ~ '^[0-9]+$' THEN e.externtype::integer ELSE 0 END)::smallint, e.path::text,
			e.username::text, e.password::text, e.impersonatedusername::text, e.impersonatedpassword::text
		FROM sgvault.tblexternalsources e ORDER BY e.externid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spaddimportrun
GO
CREATE PROCEDURE sgvault.spaddimportrun(
	externid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	importtime timestamp DEFAULT NULL,
	externrootpath text DEFAULT NULL,
	vaultrootpath text DEFAULT NULL,
	INOUT importrun integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	INSERT INTO sgvault.tblimportruns AS i (externid, userid, repid, importtime, externrootpath, vaultrootpath)
		VALUES (externid, userid, repid, coalesce(importtime, sgvault.fnutcnow()), coalesce(externrootpath, ''), coalesce(vaultrootpath, ''))
		RETURNING i.importrun INTO importrun;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetfsobjectshares
GO
CREATE PROCEDURE sgvault.spgetfsobjectshares(
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Shared objects of a repository: share id, object, source object, source version, path hash, name, share date.
	OPEN rs1 FOR SELECT s.shareid::bigint, s.objid::bigint, s.sourceobjid::bigint, s.sourceversion::bigint, s.pathhash::bytea, s.name::text, s.sharedate::timestamp
		FROM sgvault.tblfsobjectshares s JOIN sgvault.tblfsobjects o ON o.objid = s.objid WHERE o.repid = spgetfsobjectshares.repid AND NOT o.deleted
		ORDER BY s.objid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetobjectsharesincludingdeleted
GO
CREATE PROCEDURE sgvault.spgetobjectsharesincludingdeleted(
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT s.shareid::bigint, s.objid::bigint, s.sourceobjid::bigint, s.sourceversion::bigint, s.pathhash::bytea, s.name::text,
			s.sharedate::timestamp, s.folderobjid::bigint
		FROM sgvault.tblfsobjectshares s JOIN sgvault.tblfsobjects o ON o.objid = s.objid WHERE o.repid = spgetobjectsharesincludingdeleted.repid
		ORDER BY s.objid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetobjectshareownerids
GO
CREATE PROCEDURE sgvault.spgetobjectshareownerids(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The folders that hold the shares of an object.
	OPEN rs1 FOR SELECT DISTINCT s.folderobjid::bigint FROM sgvault.tblfsobjectshares s JOIN sgvault.tblfsobjects o ON o.objid = s.objid
		WHERE o.repid = spgetobjectshareownerids.repid AND s.objid = spgetobjectshareownerids.objid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetfsobjectsharesforpath
GO
CREATE PROCEDURE sgvault.spgetfsobjectsharesforpath(
	repid integer DEFAULT NULL,
	fullpathhash bytea DEFAULT NULL,
	fullpath text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT s.shareid::bigint, s.objid::bigint, s.pathhash::bytea, s.sharedate::timestamp, s.sourceobjid::bigint, s.sourceversion::bigint,
			s.name::text, s.folderobjid::bigint
		FROM sgvault.tblfsobjectshares s JOIN sgvault.tblfsobjects o ON o.objid = s.objid
		WHERE o.repid = spgetfsobjectsharesforpath.repid AND (s.pathhash = fullpathhash OR lower(coalesce(sgvault.fnobjpath(s.objid), '')) = lower(fullpath));
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcheckhistoricalreadaccess
GO
CREATE PROCEDURE sgvault.spcheckhistoricalreadaccess(
	objid bigint DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT fullpath text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_repid integer;
BEGIN
	-- fullpath comes back when the user may read the object at that path (its current path when none is given),
	-- and NULL otherwise (read right: bit 1).
	SELECT o.repid INTO v_repid FROM sgvault.tblfsobjects o WHERE o.objid = spcheckhistoricalreadaccess.objid;
	fullpath := coalesce(nullif(fullpath, ''), sgvault.fnobjpath(objid));
	IF v_repid IS NULL OR fullpath IS NULL OR (sgvault.fnuserrights(v_repid, userid, fullpath) & 1) = 0 THEN
		fullpath := NULL;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcopyobjectrights
GO
CREATE PROCEDURE sgvault.spcopyobjectrights(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	objid bigint DEFAULT NULL,
	newobjid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- A copied object (branch, share) gets the folder rights assigned to its source.
	INSERT INTO sgvault.tblsecurityrights (repid, objid, userid, groupid, rights)
		SELECT s.repid, newobjid, s.userid, s.groupid, s.rights FROM sgvault.tblsecurityrights s
		WHERE s.objid = spcopyobjectrights.objid AND NOT EXISTS (SELECT 1 FROM sgvault.tblsecurityrights x WHERE x.objid = spcopyobjectrights.newobjid
			AND coalesce(x.userid, 0) = coalesce(s.userid, 0) AND coalesce(x.groupid, 0) = coalesce(s.groupid, 0));
	IF FOUND THEN
		UPDATE sgvault.tblrepositories AS r SET lastsecuritychange = sgvault.fnutcnow() WHERE r.repid = spcopyobjectrights.repid;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spchangedfolderpath
GO
CREATE PROCEDURE sgvault.spchangedfolderpath(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- Paths are derived from the tree on every read (rights, cloaks and shares refer to object ids), so a renamed folder
	-- (items: folders whose path changed) only makes clients refresh the paths their security view uses.
	IF EXISTS (SELECT 1 FROM sgvault.tblsecurityrights s WHERE s.repid = spchangedfolderpath.repid) THEN
		UPDATE sgvault.tblrepositories AS r SET lastsecuritychange = sgvault.fnutcnow() WHERE r.repid = spchangedfolderpath.repid;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spmovedfolderpath
GO
CREATE PROCEDURE sgvault.spmovedfolderpath(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	xmlcloaks text DEFAULT NULL,
	xmlobjectrights text DEFAULT NULL,
	xmlshares text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- As spchangedfolderpath, for moved folders; cloaks keep the path the user cloaked, so a moved cloaked folder (items:
	-- o = object id, p = new absolute path) gets its new path.
	IF xmlcloaks IS NOT NULL AND xmlcloaks <> '' THEN
		UPDATE sgvault.tblcloakedpaths AS c SET absolutepath = x.p
			FROM XMLTABLE('/*/*' PASSING xmlparse(document xmlcloaks) COLUMNS o bigint PATH 'attribute::o', p text PATH 'attribute::p') x
			WHERE c.repid = spmovedfolderpath.repid AND c.objid = x.o AND x.p IS NOT NULL;
	END IF;
	IF EXISTS (SELECT 1 FROM sgvault.tblsecurityrights s WHERE s.repid = spmovedfolderpath.repid) THEN
		UPDATE sgvault.tblrepositories AS r SET lastsecuritychange = sgvault.fnutcnow() WHERE r.repid = spmovedfolderpath.repid;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcreatesessionbranchsandbox
GO
CREATE PROCEDURE sgvault.spcreatesessionbranchsandbox(
	sessionid text DEFAULT NULL,
	repid integer DEFAULT NULL,
	txitem integer DEFAULT NULL,
	txtype public.tinyint DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- Remembers, for the session, the folder version a branch or snapshot (transaction item txitem) is made from.
	DELETE FROM sgvault.tblsessionbranchsandbox b WHERE b.sessionid = spcreatesessionbranchsandbox.sessionid AND b.txitem = spcreatesessionbranchsandbox.txitem;
	INSERT INTO sgvault.tblsessionbranchsandbox (sessionid, repid, txitem, txtype, objverid) VALUES (sessionid, repid, coalesce(txitem, 0), coalesce(txtype, 0), objverid);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeletesessionbranchsandbox
GO
CREATE PROCEDURE sgvault.spdeletesessionbranchsandbox(
	sessionid text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgvault.tblsessionbranchsandbox b WHERE b.sessionid = spdeletesessionbranchsandbox.sessionid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spchecksessionbranchsandboxforobliteration
GO
CREATE PROCEDURE sgvault.spchecksessionbranchsandboxforobliteration(
	sessionid text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- Entries whose source version was obliterated since they were made are dropped.
	DELETE FROM sgvault.tblsessionbranchsandbox b WHERE b.sessionid = spchecksessionbranchsandboxforobliteration.sessionid
		AND NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjectversions v WHERE v.objverid = b.objverid);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spconvertlabelformat
GO
CREATE PROCEDURE sgvault.spconvertlabelformat(
	labelid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- Switches a label between its two formats (1 and 2).
	UPDATE sgvault.tbllabels AS l SET labelformat = CASE WHEN l.labelformat = 1 THEN 2 ELSE 1 END, lastchange = sgvault.fnutcnow()
		WHERE l.labelid = spconvertlabelformat.labelid;
	IF NOT FOUND THEN
		returnvalue := 1;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetbranchstructure
GO
CREATE PROCEDURE sgvault.spgetbranchstructure(
	repid integer DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	withcurrentnames boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The folder rows below one folder version (withcurrentnames: entries carry their names in the current tree).
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjectversions v WHERE v.objverid = spgetbranchstructure.objverid) THEN
		returnvalue := 1;
	END IF;
	OPEN rs1 FOR SELECT t.treelevel, t.parentpathhash, t.parentobjverid, t.objverid, t.objid, t.objversion,
			(CASE WHEN coalesce(withcurrentnames, false) THEN coalesce((SELECT c.name FROM sgvault.tblfsobjectversions c WHERE c.objverid =
				sgvault.fnobjverat(t.objid, r.currenttxid)), t.name) ELSE t.name END)::text,
			t.name2, t.flags, t.pinfromobjverid, t.moddate, t.txdate, t.filelength, t.filecrc, t.deltalength, t.mergeable, t.eol, t.pathhash
		FROM sgvault.fntreerows(objverid) t CROSS JOIN sgvault.tblrepositories r WHERE r.repid = spgetbranchstructure.repid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetlatestunpinnedbranchstructure
GO
CREATE PROCEDURE sgvault.spgetlatestunpinnedbranchstructure(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The folder rows below the newest version of a folder, pinned entries included (they are part of the folder).
	OPEN rs1 FOR SELECT t.* FROM sgvault.tblrepositories r CROSS JOIN LATERAL sgvault.fntreerows(sgvault.fnobjverat(objid, r.currenttxid)) t
		WHERE r.repid = spgetlatestunpinnedbranchstructure.repid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetlatestunpinnedundeletedbranchstructure
GO
CREATE PROCEDURE sgvault.spgetlatestunpinnedundeletedbranchstructure(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- As spgetlatestunpinnedbranchstructure, with the objects deleted from its folders (and not brought back) as they
	-- were deleted: a folder export with its deleted items (the ones an undelete could bring back).
	OPEN rs1 FOR WITH cur AS (SELECT t.* FROM sgvault.tblrepositories r CROSS JOIN LATERAL sgvault.fntreerows(sgvault.fnobjverat(objid, r.currenttxid)) t
			WHERE r.repid = spgetlatestunpinnedundeletedbranchstructure.repid)
		SELECT * FROM cur
		UNION ALL
		SELECT t.* FROM sgvault.tbldeletions d CROSS JOIN LATERAL sgvault.fntreerows(d.objverid) t
		WHERE d.repid = spgetlatestunpinnedundeletedbranchstructure.repid AND NOT d.undeleted
			AND d.ownerfolderid IN (SELECT cur.objid FROM cur);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetfsobjecttxids
GO
CREATE PROCEDURE sgvault.spgetfsobjecttxids(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The transactions up to txid that changed the objects listed (items: id = object id).
	OPEN rs1 FOR SELECT * FROM sgvault.fnobjecttxrows(repid, txid, coalesce(xml, '<root/>'));
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetindirectfolderstxids
GO
CREATE PROCEDURE sgvault.spgetindirectfolderstxids(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- As spgetfsobjecttxids, for the folders above exported items (items: id = folder id).
	OPEN rs1 FOR SELECT * FROM sgvault.fnobjecttxrows(repid, txid, coalesce(xml, '<root/>'));
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetreptxidsobjids
GO
CREATE PROCEDURE sgvault.spgetreptxidsobjids(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
BEGIN
	-- Every transaction up to txid with the objects it changed, then the objects of the repository (in its tree or deleted).
	OPEN rs1 FOR SELECT * FROM sgvault.fnobjecttxrows(repid, txid, NULL);
	OPEN rs2 FOR SELECT o.objid::bigint FROM sgvault.tblfsobjects o WHERE o.repid = spgetreptxidsobjids.repid
		AND (coalesce(txid, 0) <= 0 OR o.createtxid <= txid);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetparentpathsfromfolderentries
GO
CREATE PROCEDURE sgvault.spgetparentpathsfromfolderentries(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	txid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	r record;
	c refcursor;
	n integer := 0;
	v_root bigint;
BEGIN
	-- For every place the object (the version objverid) has in the tree at txid, one result set with the folders from
	-- the root down to it, in the layout of spgetrepositorydelta (all rows added).
	v_root := sgvault.fnrootobjverat(repid, txid);
	FOR r IN SELECT t.idpath FROM sgvault.fntree(v_root) t JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid
			WHERE v.objid = spgetparentpathsfromfolderentries.objid AND (coalesce(spgetparentpathsfromfolderentries.objverid, 0) = 0 OR t.objverid = spgetparentpathsfromfolderentries.objverid)
			ORDER BY t.idpath LOOP
		n := n + 1;
		c := 'rs' || n;
		OPEN c FOR SELECT d.* FROM sgvault.fndeltarows(NULL, v_root) d
			WHERE split_part(r.idpath, '/', d.treelevel + 1) = d.objid::text;
	END LOOP;
END
$$
GO
-- Share hints: every place of the given objects in the current tree of a repository (deletionid 0) and every place they
-- were deleted from (deletionid of tbldeletions): parent path hash (MD5 of the parent's object-id path), object id, the
-- version id there, the holding folder's id and version id, the parent's object-id path, when the object came there
-- (its share date, else when it was added or deleted), deletion id.
CREATE OR REPLACE FUNCTION sgvault.fnsharehints(p_repid integer, p_objids bigint[])
RETURNS TABLE (parentpathhash bytea, objid bigint, objverid bigint, folderobjid bigint, folderobjverid bigint, parentpath text,
	sharedate timestamp, deletionid bigint)
LANGUAGE sql STABLE AS $$
	WITH t AS (SELECT * FROM sgvault.fntree(sgvault.fnrootobjverat(p_repid, 0)))
	SELECT h.* FROM (
		SELECT decode(md5(t.parentidpath), 'hex'), v.objid::bigint, t.objverid::bigint,
			reverse(split_part(reverse(t.parentidpath), '/', 1))::bigint, t.parentobjverid::bigint, t.parentidpath::text,
			coalesce((SELECT max(s.sharedate) FROM sgvault.tblfsobjectshares s WHERE s.objid = v.objid
				AND s.folderobjid = reverse(split_part(reverse(t.parentidpath), '/', 1))::bigint),
				(SELECT x.txdate FROM sgvault.tbltransactions x JOIN sgvault.tblfsobjects o ON o.createtxid = x.txid WHERE o.objid = v.objid),
				v.txdate)::timestamp,
			0::bigint
		FROM t JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid
		WHERE t.treelevel > 0 AND v.objid = ANY (p_objids)
		UNION ALL
		SELECT decode(md5(coalesce(f.idpath, d.ownerfolderid::text)), 'hex'), d.objid::bigint, d.objverid::bigint, d.ownerfolderid::bigint,
			coalesce(f.objverid, 0)::bigint, coalesce(f.idpath, d.ownerfolderid::text)::text,
			coalesce((SELECT max(s.sharedate) FROM sgvault.tblfsobjectshares s WHERE s.objid = d.objid AND s.folderobjid = d.ownerfolderid),
				d.deletedate)::timestamp,
			d.deletionid::bigint
		FROM sgvault.tbldeletions d
		LEFT JOIN LATERAL (SELECT t.idpath, t.objverid FROM t JOIN sgvault.tblfsobjectversions fv ON fv.objverid = t.objverid
			WHERE fv.objid = d.ownerfolderid LIMIT 1) f ON true
		WHERE d.repid = p_repid AND NOT d.undeleted AND d.objid = ANY (p_objids)
	) h (parentpathhash, objid, objverid, folderobjid, folderobjverid, parentpath, sharedate, deletionid)
	ORDER BY h.objid, h.parentpath, h.deletionid
$$
GO
-- The object ids an XML list names (items: id = object id; also o, oid or objid).
CREATE OR REPLACE FUNCTION sgvault.fnxmlobjids(p_xml text) RETURNS bigint[] LANGUAGE sql IMMUTABLE AS $$
	SELECT coalesce(array_agg(x.id), '{}'::bigint[]) FROM XMLTABLE('/*/*' PASSING xmlparse(document coalesce(nullif(p_xml, ''), '<root/>'))
		COLUMNS id bigint PATH '(@id|@o|@oid|@objid)[1]') x WHERE x.id IS NOT NULL
$$
GO
-- Copies the tree below one folder (or file) version as new objects, for a branch (p_flag 4) or a snapshot (p_flag 8):
-- every object once (an object that sits in several places is shared in the copy the same way), each with a first
-- version made by the transaction (the root named p_rootname), the file data, extended properties and folder rights of
-- its source (a file's data from the newest version up to the source holding a full delta: a rename's holds none);
-- objects in p_exclude are left out with everything below them. The folder entries of the copies are
-- written; the copy's root is linked into its new parent folder by the transaction's folder entry deltas. Returns the
-- root's new version id and, in p_rights, how many folder rights were copied.
CREATE OR REPLACE FUNCTION sgvault.fnbranchtree(p_repid integer, p_srcroot bigint, p_txid bigint, p_rootname text, p_moddate timestamp,
	p_flag integer, p_exclude bigint[], OUT p_newroot bigint, OUT p_rights integer)
LANGUAGE plpgsql AS $$
DECLARE
	r record;
	v_objid bigint;
	v_objverid bigint;
	v_srcrootobjid bigint;
BEGIN
	CREATE TEMP TABLE IF NOT EXISTS tmpbranchmap (oldobjid bigint, oldobjverid bigint, newobjid bigint, newobjverid bigint) ON COMMIT DROP;
	DELETE FROM tmpbranchmap;
	SELECT v.objid INTO v_srcrootobjid FROM sgvault.tblfsobjectversions v WHERE v.objverid = p_srcroot;
	FOR r IN SELECT DISTINCT ON (v.objid) v.*, o.objtype, o.properties AS objproperties, t.treelevel
			FROM sgvault.fntree(p_srcroot) t
			JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid
			JOIN sgvault.tblfsobjects o ON o.objid = v.objid
			WHERE NOT (string_to_array(t.idpath, '/')::bigint[] && coalesce(p_exclude, '{}'::bigint[]))
			ORDER BY v.objid, t.treelevel LOOP
		INSERT INTO sgvault.tblfsobjects AS o (repid, objtype, createtxid, properties)
			VALUES (p_repid, r.objtype, p_txid, ((r.objproperties & ~12) | p_flag)::smallint) RETURNING o.objid INTO v_objid;
		INSERT INTO sgvault.tblfsobjectversions AS v (objid, objversion, name, origintxid, moddate, txdate, filelength, filecrc, deltalength,
				fulldeltalength, mergeable, eol, properties, miscinfo)
			VALUES (v_objid, 1, CASE WHEN r.objid = v_srcrootobjid AND coalesce(p_rootname, '') <> '' THEN p_rootname ELSE r.name END, p_txid,
				coalesce(p_moddate, r.moddate), sgvault.fnutcnow(), r.filelength, r.filecrc, r.deltalength, r.fulldeltalength, r.mergeable,
				r.eol, r.properties, r.miscinfo)
			RETURNING v.objverid INTO v_objverid;
		INSERT INTO sgvault.tblfiledata (fileptr, objverid, datatype, datalength, filedata)
			SELECT sgvault.fnnewdataptr(), v_objverid, d.datatype, d.datalength, d.filedata FROM sgvault.tblfiledata d
			WHERE d.objverid = (SELECT w.objverid FROM sgvault.tblfsobjectversions w JOIN sgvault.tblfiledata f ON f.objverid = w.objverid AND f.datatype = 1
				WHERE w.objid = r.objid AND w.objversion <= r.objversion ORDER BY w.objversion DESC LIMIT 1);
		INSERT INTO sgvault.tblfsobjectextproperties (objverid, propname, propvalue)
			SELECT v_objverid, p.propname, p.propvalue FROM sgvault.tblfsobjectextproperties p WHERE p.objverid = r.objverid;
		INSERT INTO sgvault.tbltransactionfsobjectversions (txid, objid, lastobjversion) VALUES (p_txid, v_objid, 1);
		INSERT INTO sgvault.tblbranchorigins (objid, sourceobjid, sourceobjverid, txid, branchtype) VALUES (v_objid, r.objid, r.objverid, p_txid, p_flag);
		INSERT INTO tmpbranchmap VALUES (r.objid, r.objverid, v_objid, v_objverid);
	END LOOP;
	-- the entries of the copied folders: the copies of the source entries that were copied
	INSERT INTO sgvault.tblfolderentries (folderobjverid, entryobjid, entryobjverid, pinfromobjverid)
		SELECT f.newobjverid, c.newobjid, c.newobjverid, 0
		FROM tmpbranchmap f
		JOIN sgvault.tblfolderentries e ON e.folderobjverid = f.oldobjverid
		JOIN tmpbranchmap c ON c.oldobjid = e.entryobjid;
	-- an object copied once but placed several times is a share in the copy: one share record per further place
	INSERT INTO sgvault.tblfsobjectshares (objid, sourceobjid, sourceversion, folderobjid, pathhash, name, sharedate)
		SELECT m.newobjid, m.newobjid, 1, reverse(split_part(reverse(t.parentidpath), '/', 1))::bigint, decode(md5(t.idpath), 'hex'),
			v.name, sgvault.fnutcnow()
		FROM (SELECT t.*, row_number() OVER (PARTITION BY t.objverid ORDER BY t.treelevel, t.idpath) AS n FROM sgvault.fntree(
			(SELECT m.newobjverid FROM tmpbranchmap m WHERE m.oldobjverid = p_srcroot)) t) t
		JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid
		JOIN tmpbranchmap m ON m.newobjverid = t.objverid
		WHERE t.n > 1;
	INSERT INTO sgvault.tblsecurityrights (repid, objid, userid, groupid, rights)
		SELECT s.repid, m.newobjid, s.userid, s.groupid, s.rights FROM sgvault.tblsecurityrights s JOIN tmpbranchmap m ON m.oldobjid = s.objid;
	GET DIAGNOSTICS p_rights = ROW_COUNT;
	IF p_rights > 0 THEN
		UPDATE sgvault.tblrepositories AS rp SET lastsecuritychange = sgvault.fnutcnow() WHERE rp.repid = p_repid;
	END IF;
	SELECT m.newobjverid INTO p_newroot FROM tmpbranchmap m WHERE m.oldobjverid = p_srcroot;
END
$$
GO
-- The source of a branch or snapshot: the version remembered for the session's transaction item
-- (spcreatesessionbranchsandbox), else the first XML item naming one (ov = version id, or id = object id: its version at
-- the repository's current revision), else the version at the item path ('$/a/b') in the current tree.
CREATE OR REPLACE FUNCTION sgvault.fnbranchsource(p_sessionid text, p_repid integer, p_txitem integer, p_xml text, p_itempath text)
RETURNS bigint LANGUAGE sql STABLE AS $$
	SELECT coalesce(
		(SELECT b.objverid FROM sgvault.tblsessionbranchsandbox b WHERE b.sessionid = p_sessionid AND b.repid = p_repid
			AND b.txitem = coalesce(p_txitem, 0)),
		(SELECT coalesce(x.ov, sgvault.fnobjverat(x.id, r.currenttxid))
			FROM XMLTABLE('/*/*' PASSING xmlparse(document coalesce(nullif(p_xml, ''), '<root/>'))
				COLUMNS ov bigint PATH 'attribute::ov', id bigint PATH 'attribute::id') x
			CROSS JOIN sgvault.tblrepositories r WHERE r.repid = p_repid AND (x.ov IS NOT NULL OR x.id IS NOT NULL) LIMIT 1),
		(SELECT t.objverid FROM sgvault.fntree(sgvault.fnrootobjverat(p_repid, 0)) t WHERE lower(t.fullpath) = lower(rtrim(p_itempath, '/'))
			LIMIT 1))
$$
GO
-- A branch replaces a shared object at the place p_itempath ('$/a/b') reaches it: the share record of that place goes.
CREATE OR REPLACE FUNCTION sgvault.fnendshareatpath(p_repid integer, p_srcobjverid bigint, p_itempath text) RETURNS void LANGUAGE sql AS $$
	DELETE FROM sgvault.tblfsobjectshares s
	USING sgvault.fntree(sgvault.fnrootobjverat(p_repid, 0)) t, sgvault.tblfsobjectversions v
	WHERE v.objverid = p_srcobjverid AND s.objid = v.objid AND t.objverid = p_srcobjverid AND lower(t.fullpath) = lower(rtrim(p_itempath, '/'))
		AND s.folderobjid = reverse(split_part(reverse(t.parentidpath), '/', 1))::bigint
$$
GO
-- The objects an XML list leaves out of a branch (items: ex = object id).
CREATE OR REPLACE FUNCTION sgvault.fnbranchexclusions(p_xml text) RETURNS bigint[] LANGUAGE sql IMMUTABLE AS $$
	SELECT coalesce(array_agg(x.ex), '{}'::bigint[]) FROM XMLTABLE('/*/*' PASSING xmlparse(document coalesce(nullif(p_xml, ''), '<root/>'))
		COLUMNS ex bigint PATH 'attribute::ex') x WHERE x.ex IS NOT NULL
$$
GO
-- The share hints of a copied tree, in the layout the tree builder keys them by: object id, version id, holding folder id,
-- holding folder version id, parent path hash; one row per place of every object that sits in more than one place.
CREATE OR REPLACE FUNCTION sgvault.fntreesharehints(p_root bigint)
RETURNS TABLE (objid bigint, objverid bigint, folderobjid bigint, folderobjverid bigint, parentpathhash bytea)
LANGUAGE sql STABLE AS $$
	SELECT v.objid::bigint, t.objverid::bigint, reverse(split_part(reverse(t.parentidpath), '/', 1))::bigint, t.parentobjverid::bigint,
		decode(md5(t.parentidpath), 'hex')
	FROM (SELECT t.*, count(*) OVER (PARTITION BY t.objverid) AS n FROM sgvault.fntree(p_root) t) t
	JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid
	WHERE t.n > 1 AND t.treelevel > 0
	ORDER BY v.objid, t.parentidpath
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetobjidsortedsharehints
GO
CREATE PROCEDURE sgvault.spgetobjidsortedsharehints(
	repid integer DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The share hints of the objects listed (items: id = object id), sorted by object id: parent path hash, object id,
	-- version id, holding folder id, its version id, parent object-id path, share date, deletion id (0 for a place in the
	-- current tree).
	OPEN rs1 FOR SELECT * FROM sgvault.fnsharehints(repid, sgvault.fnxmlobjids(xml));
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsharefsobject
GO
CREATE PROCEDURE sgvault.spsharefsobject(
	repid integer DEFAULT NULL,
	xml text DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	folderobjverid bigint DEFAULT NULL,
	moddate timestamp DEFAULT NULL,
	txid bigint DEFAULT NULL,
	txitem integer DEFAULT NULL,
	itempath text DEFAULT NULL,
	txcomment text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	r record;
	v_date timestamp := coalesce(moddate, sgvault.fnutcnow());
BEGIN
	-- Records shares (items: id = shared object id, f = id of the folder it is shared into, n = its name there,
	-- ph = hex MD5 of the object-id path of the new place (default: of the folder's path and the object id),
	-- sid/sv = the object and version it was shared from (default: the object itself, its newest version)). The entry
	-- itself comes with the transaction's folder entry deltas. With objverid (the shared version) the share is also the
	-- transaction item txitem (type 6, share; folderobjverid = the version of the folder it went into). Returns 1 when an
	-- object or folder does not exist in the repository.
	FOR r IN SELECT x.* FROM XMLTABLE('/*/*' PASSING xmlparse(document coalesce(nullif(xml, ''), '<root/>'))
			COLUMNS id bigint PATH '(@id|@o|@objid)[1]', f bigint PATH '(@f|@fid|@folderobjid)[1]', n text PATH '(@n|@name)[1]',
				ph text PATH 'attribute::ph', sid bigint PATH 'attribute::sid', sv bigint PATH 'attribute::sv') x LOOP
		IF NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjects o WHERE o.objid = r.id AND o.repid = spsharefsobject.repid)
				OR NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjects o WHERE o.objid = r.f AND o.repid = spsharefsobject.repid) THEN
			returnvalue := 1;
			RETURN;
		END IF;
		DELETE FROM sgvault.tblfsobjectshares s WHERE s.objid = r.id AND s.folderobjid = r.f;
		INSERT INTO sgvault.tblfsobjectshares (objid, sourceobjid, sourceversion, folderobjid, pathhash, name, sharedate)
			SELECT r.id, coalesce(r.sid, r.id), coalesce(r.sv, (SELECT max(v.objversion) FROM sgvault.tblfsobjectversions v WHERE v.objid = coalesce(r.sid, r.id)), 0),
				r.f, coalesce(decode(nullif(r.ph, ''), 'hex'),
					decode(md5(coalesce((SELECT t.idpath FROM sgvault.fntree(sgvault.fnrootobjverat(spsharefsobject.repid, 0)) t
						JOIN sgvault.tblfsobjectversions fv ON fv.objverid = t.objverid WHERE fv.objid = r.f LIMIT 1), r.f::text) || '/' || r.id::text), 'hex')),
				coalesce(r.n, (SELECT v.name FROM sgvault.tblfsobjectversions v WHERE v.objid = r.id ORDER BY v.objversion DESC LIMIT 1), ''),
				v_date;
	END LOOP;
	IF coalesce(objverid, 0) <> 0 THEN
		PERFORM sgvault.fntxdetail(txid, txitem, itempath, 6::smallint, objverid, coalesce(folderobjverid, 0), txcomment);
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsharebranchshareremoval
GO
CREATE PROCEDURE sgvault.spsharebranchshareremoval(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	folderobjid bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_n integer;
BEGIN
	-- A share is branched (the place in folderobjid gets its own copy): its share record goes. With parent paths
	-- (items: p = the object-id path of a parent folder) only the records of those places go. Rows: the folders that
	-- still share the object. Returns 1 when the object has no share record there.
	DELETE FROM sgvault.tblfsobjectshares s USING sgvault.tblfsobjects o
		WHERE o.objid = s.objid AND o.repid = spsharebranchshareremoval.repid AND s.objid = spsharebranchshareremoval.objid
			AND s.folderobjid = spsharebranchshareremoval.folderobjid
			AND (coalesce(xml, '') = '' OR s.pathhash IN (SELECT decode(md5(x.p || '/' || spsharebranchshareremoval.objid::text), 'hex')
				FROM XMLTABLE('/*/*' PASSING xmlparse(document xml) COLUMNS p text PATH '(@p|@path)[1]') x WHERE x.p IS NOT NULL)
				OR NOT EXISTS (SELECT 1 FROM XMLTABLE('/*/*' PASSING xmlparse(document xml) COLUMNS p text PATH '(@p|@path)[1]') x WHERE x.p IS NOT NULL));
	GET DIAGNOSTICS v_n = ROW_COUNT;
	IF v_n = 0 THEN
		returnvalue := 1;
	END IF;
	OPEN rs1 FOR SELECT DISTINCT s.folderobjid::bigint FROM sgvault.tblfsobjectshares s
		WHERE s.objid = spsharebranchshareremoval.objid ORDER BY 1;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetpathchangeaffecteditems
GO
CREATE PROCEDURE sgvault.spgetpathchangeaffecteditems(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	ownerfolderid bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	xmlshares text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
	rs3 refcursor := 'rs3';
	v_objs bigint[];
BEGIN
	-- What a coming move, rename or delete of objid (in folder ownerfolderid) touches: the object and everything below it
	-- in the current tree, and the objects listed in xml (items: id = object id). Result sets: the cloaks on them (user,
	-- 0, object id, cloak hash, cloaked path), the folder rights assigned to them (object id, user, group, path, rights),
	-- the share hints of them and of the objects listed in xmlshares (object id, holding folder id, parent path hash,
	-- parent object-id path, deletion id, share date, version id, holding folder version id).
	SELECT coalesce(array_agg(DISTINCT v.objid), '{}'::bigint[]) INTO v_objs
		FROM sgvault.fntree(sgvault.fnrootobjverat(repid, 0)) t JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid
		WHERE (string_to_array(t.idpath, '/')::bigint[]) @> ARRAY[objid]
			AND (coalesce(ownerfolderid, 0) = 0 OR '/' || t.idpath || '/' LIKE '%/' || ownerfolderid::text || '/' || objid::text || '/%');
	v_objs := v_objs || ARRAY[objid] || sgvault.fnxmlobjids(xml);
	OPEN rs1 FOR SELECT c.userid::integer, 0::integer, c.objid::bigint, c.cloakhash::bytea, c.absolutepath::text
		FROM sgvault.tblcloakedpaths c WHERE c.repid = spgetpathchangeaffecteditems.repid AND c.objid = ANY (v_objs)
		ORDER BY c.absolutepath;
	OPEN rs2 FOR SELECT s.objid::bigint, coalesce(s.userid, 0)::integer, coalesce(s.groupid, 0)::integer,
			coalesce(sgvault.fnobjpath(s.objid), '')::text, s.rights::integer
		FROM sgvault.tblsecurityrights s WHERE s.repid = spgetpathchangeaffecteditems.repid AND s.objid = ANY (v_objs)
		ORDER BY s.objid;
	OPEN rs3 FOR SELECT h.objid, h.folderobjid, h.parentpathhash, h.parentpath, h.deletionid, h.sharedate, h.objverid, h.folderobjverid
		FROM sgvault.fnsharehints(repid, v_objs || sgvault.fnxmlobjids(xmlshares)) h
		WHERE h.objid IN (SELECT s.objid FROM sgvault.tblfsobjectshares s) OR h.objid = ANY (sgvault.fnxmlobjids(xmlshares));
END
$$
GO
-- The history items (tblhistoryitems) of a copy in transaction item p_txitem: type p_type (30 branched from, 202 snapshot
-- from) on the copy's root p_newroot, with p_all on every object in it (017's folder export maps the copy's objects by
-- their ids); each names its source's path (below p_srcpath), then its own (below p_newpath).
CREATE OR REPLACE FUNCTION sgvault.fncopyhistoryitems(p_txid bigint, p_txitem integer, p_type integer, p_newroot bigint, p_srcpath text,
	p_newpath text, p_all boolean) RETURNS void LANGUAGE sql AS $$
	INSERT INTO sgvault.tblhistoryitems (txid, objid, objversion, histitemtype, txitem, miscinfo1, miscinfo2)
		SELECT DISTINCT ON (v.objid) p_txid, v.objid, v.objversion, p_type, coalesce(p_txitem, 0),
			p_srcpath || regexp_replace(t.fullpath, '^[^/]*', ''), p_newpath || regexp_replace(t.fullpath, '^[^/]*', '')
		FROM sgvault.fntree(p_newroot) t JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid
		WHERE p_all OR t.treelevel = 0
		ORDER BY v.objid, t.treelevel, t.fullpath
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spbranchfolder
GO
CREATE PROCEDURE sgvault.spbranchfolder(
	sessionid text DEFAULT NULL,
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	txitem integer DEFAULT NULL,
	txtype public.tinyint DEFAULT NULL,
	txbegin timestamp DEFAULT NULL,
	itempath text DEFAULT NULL,
	rootname text DEFAULT NULL,
	xml text DEFAULT NULL,
	moddate timestamp DEFAULT NULL,
	txcomment text DEFAULT NULL,
	INOUT copiedsecurityrights integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
	rs3 refcursor := 'rs3';
	v_src bigint;
	v_copy record;
BEGIN
	-- Branches a folder: the source folder version (fnbranchsource: the session's sandbox for txitem, else xml items
	-- ov/id, else the folder at itempath) is copied as new branched objects (fnbranchtree; items ex = objects left out), the root named rootname.
	-- moddate given: every copy gets it; else each keeps its source's. Transaction item txitem records the branch
	-- (type DELINK, the new root version and the source version); where itempath reaches a shared source, that share
	-- ends (the branch takes its place). Result sets: the root (legacy modification time
	-- (UTC seconds), the new root's pin: 0), the share hints of the copy, the copy's folder rows (spgetrepositorytree
	-- layout). Return codes (TX_BRANCH_ERROR): 4 no such source folder, 6 no name.
	v_src := sgvault.fnbranchsource(sessionid, repid, txitem, xml, itempath);
	IF v_src IS NULL OR NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfsobjects o ON o.objid = v.objid
			WHERE v.objverid = v_src AND o.repid = spbranchfolder.repid AND o.objtype = 1) THEN
		returnvalue := 4;
		RETURN;
	END IF;
	IF coalesce(trim(rootname), '') = '' THEN
		returnvalue := 6;
		RETURN;
	END IF;
	SELECT * INTO v_copy FROM sgvault.fnbranchtree(repid, v_src, txid, rootname, moddate, 4, sgvault.fnbranchexclusions(xml));
	PERFORM sgvault.fnendshareatpath(repid, v_src, itempath);
	copiedsecurityrights := v_copy.p_rights;
	-- The item is stored as TX_ACTIONS.DELINK (14: the shared item became a branch of its own), which 008's history filter
	-- asks for under Branch (UNSHARE, DELINK); txtype is the request's type (VaultRequestType), which the tx item does not keep,
	-- except 12 (COPIED, 008's VAULT_TX_ADDED_BRANCH_FOLDER: a copy branch to a new path), stored as it is (read as 20, copy branch).
	PERFORM sgvault.fntxdetail(txid, txitem, itempath, (CASE WHEN txtype = 12 THEN 12 ELSE 14 END)::smallint, v_copy.p_newroot, v_src, txcomment, rootname);
	-- a copy branch: the new folder and every object in it are "branched from" (30) their sources
	IF txtype = 12 THEN
		PERFORM sgvault.fncopyhistoryitems(txid, txitem, 30, v_copy.p_newroot, sgvault.fnobjpath((SELECT v.objid FROM sgvault.tblfsobjectversions v
			WHERE v.objverid = v_src)), itempath, true);
	END IF;
	OPEN rs1 FOR SELECT floor(extract(epoch FROM coalesce(moddate, txbegin, sgvault.fnutcnow())))::bigint, 0::bigint;
	OPEN rs2 FOR SELECT * FROM sgvault.fntreesharehints(v_copy.p_newroot);
	OPEN rs3 FOR SELECT * FROM sgvault.fntreerows(v_copy.p_newroot);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spbranchfile
GO
CREATE PROCEDURE sgvault.spbranchfile(
	sessionid text DEFAULT NULL,
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	txitem integer DEFAULT NULL,
	txtype public.tinyint DEFAULT NULL,
	txbegin timestamp DEFAULT NULL,
	itempath text DEFAULT NULL,
	rootname text DEFAULT NULL,
	xml text DEFAULT NULL,
	moddate timestamp DEFAULT NULL,
	txcomment text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_src bigint;
	v_copy record;
BEGIN
	-- Branches a file, as spbranchfolder does a folder (stored as DELINK, 14; a copy branch, txtype 12, as COPIED). One row: version id, object id, version, name, flags, modified
	-- date, transaction date, mergeable, EOL, length, CRC, delta length. Return codes: 4 no such source file, 6 no name.
	v_src := sgvault.fnbranchsource(sessionid, repid, txitem, xml, itempath);
	IF v_src IS NULL OR NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfsobjects o ON o.objid = v.objid
			WHERE v.objverid = v_src AND o.repid = spbranchfile.repid AND o.objtype = 2) THEN
		returnvalue := 4;
		RETURN;
	END IF;
	IF coalesce(trim(rootname), '') = '' THEN
		returnvalue := 6;
		RETURN;
	END IF;
	SELECT * INTO v_copy FROM sgvault.fnbranchtree(repid, v_src, txid, rootname, moddate, 4, NULL);
	PERFORM sgvault.fnendshareatpath(repid, v_src, itempath);
	PERFORM sgvault.fntxdetail(txid, txitem, itempath, (CASE WHEN txtype = 12 THEN 12 ELSE 14 END)::smallint, v_copy.p_newroot, v_src, txcomment, rootname);
	-- a copy branch: the new file is "branched from" (30) its source
	IF txtype = 12 THEN
		PERFORM sgvault.fncopyhistoryitems(txid, txitem, 30, v_copy.p_newroot, sgvault.fnobjpath((SELECT v.objid FROM sgvault.tblfsobjectversions v
			WHERE v.objverid = v_src)), itempath, false);
	END IF;
	OPEN rs1 FOR SELECT v.objverid::bigint, v.objid::bigint, v.objversion::bigint, v.name::text, (o.objtype | (o.properties & 28))::smallint,
			v.moddate::timestamp, v.txdate::timestamp, v.mergeable::smallint, v.eol::smallint, v.filelength::bigint, v.filecrc::integer,
			v.deltalength::bigint
		FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfsobjects o ON o.objid = v.objid WHERE v.objverid = v_copy.p_newroot;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spbranchfsobjects
GO
CREATE PROCEDURE sgvault.spbranchfsobjects(
	repid integer DEFAULT NULL,
	rootobjverid bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	miscinfo1 text DEFAULT NULL,
	parentpath text DEFAULT NULL,
	moddate timestamp DEFAULT NULL,
	txid bigint DEFAULT NULL,
	txitem integer DEFAULT NULL,
	itempath text DEFAULT NULL,
	txtype public.tinyint DEFAULT NULL,
	txcomment text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	v_copy record;
BEGIN
	-- Branches (txtype 1) or snapshots (other types) the tree below version rootobjverid (items: ex = objects left out),
	-- the root named miscinfo1 when given, into the folder at parentpath. Rows, the root first: kind (1 root, 0 other),
	-- error (0), flags, object id, version id, version, name, mergeable, EOL, length, CRC, delta length, pinned parent
	-- version (0). Return code 4: no such version. The transaction item is stored as COPIED (12) either way: the copy's
	-- branch (4) or snapshot (8) bit makes its readers see a copy branch (20) or a snapshot (11).
	IF NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfsobjects o ON o.objid = v.objid
			WHERE v.objverid = rootobjverid AND o.repid = spbranchfsobjects.repid) THEN
		returnvalue := 4;
		OPEN rs1 FOR SELECT 1::integer, 4::integer;
		RETURN;
	END IF;
	SELECT * INTO v_copy FROM sgvault.fnbranchtree(repid, rootobjverid, txid, miscinfo1, moddate,
		CASE WHEN coalesce(txtype, 1) = 1 THEN 4 ELSE 8 END, sgvault.fnbranchexclusions(xml));
	PERFORM sgvault.fntxdetail(txid, txitem, itempath, 12::smallint, v_copy.p_newroot, rootobjverid, txcomment, miscinfo1, parentpath);
	OPEN rs1 FOR SELECT (CASE WHEN t.treelevel = 0 THEN 1 ELSE 0 END)::integer, 0::integer, t.flags, t.objid, t.objverid, t.objversion, t.name,
			t.mergeable, t.eol, t.filelength, t.filecrc, t.deltalength, 0::bigint
		FROM sgvault.fntreerows(v_copy.p_newroot) t;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcreatesnapshot
GO
CREATE PROCEDURE sgvault.spcreatesnapshot(
	repid integer DEFAULT NULL,
	objid bigint DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	moddate timestamp DEFAULT NULL,
	labelname text DEFAULT NULL,
	txid bigint DEFAULT NULL,
	txitem integer DEFAULT NULL,
	itempath text DEFAULT NULL,
	txcomment text DEFAULT NULL,
	miscinfo1 text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
	v_src bigint;
	v_copy record;
BEGIN
	-- A snapshot of a folder: its version objverid (0: its version at the repository's current revision) is copied as
	-- snapshot objects (fnbranchtree), the root named labelname; transaction item txitem records it. Result sets: the
	-- share hints of the copy, its folder rows. Return code 1: no such folder version, 6: no name.
	v_src := CASE WHEN coalesce(objverid, 0) <> 0 THEN objverid
		ELSE (SELECT sgvault.fnobjverat(spcreatesnapshot.objid, r.currenttxid) FROM sgvault.tblrepositories r WHERE r.repid = spcreatesnapshot.repid) END;
	IF v_src IS NULL OR NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjectversions v JOIN sgvault.tblfsobjects o ON o.objid = v.objid
			WHERE v.objverid = v_src AND o.repid = spcreatesnapshot.repid AND (coalesce(spcreatesnapshot.objid, 0) = 0 OR v.objid = spcreatesnapshot.objid)) THEN
		returnvalue := 1;
		RETURN;
	END IF;
	IF coalesce(trim(labelname), '') = '' THEN
		returnvalue := 6;
		RETURN;
	END IF;
	SELECT * INTO v_copy FROM sgvault.fnbranchtree(repid, v_src, txid, labelname, moddate, 8, NULL);
	PERFORM sgvault.fntxdetail(txid, txitem, itempath, 12::smallint, v_copy.p_newroot, v_src, txcomment, miscinfo1);
	-- every object of the snapshot is "snapshot from" (202) its source (miscinfo1: the source's path)
	PERFORM sgvault.fncopyhistoryitems(txid, txitem, 202, v_copy.p_newroot, miscinfo1, itempath, true);
	OPEN rs1 FOR SELECT * FROM sgvault.fntreesharehints(v_copy.p_newroot);
	OPEN rs2 FOR SELECT * FROM sgvault.fntreerows(v_copy.p_newroot);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetallbranchobjids
GO
CREATE PROCEDURE sgvault.spgetallbranchobjids(
	objid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The objects branched from objid, and the branches of those, and so on.
	OPEN rs1 FOR WITH RECURSIVE b(objid) AS (
			SELECT o.objid FROM sgvault.tblbranchorigins o WHERE o.sourceobjid = spgetallbranchobjids.objid
			UNION
			SELECT o.objid FROM sgvault.tblbranchorigins o JOIN b ON o.sourceobjid = b.objid)
		SELECT b.objid::bigint FROM b ORDER BY 1;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetallbranchpoints
GO
CREATE PROCEDURE sgvault.spgetallbranchpoints(
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Every branch made in the repository (not snapshots): source object, its type flags, source version id, branch
	-- object, the branch's first version id, transaction.
	OPEN rs1 FOR SELECT b.sourceobjid::bigint, (s.objtype | (s.properties & 28))::smallint, b.sourceobjverid::bigint, b.objid::bigint,
			(SELECT v.objverid FROM sgvault.tblfsobjectversions v WHERE v.objid = b.objid ORDER BY v.objversion LIMIT 1)::bigint, b.txid::bigint
		FROM sgvault.tblbranchorigins b JOIN sgvault.tblfsobjects o ON o.objid = b.objid JOIN sgvault.tblfsobjects s ON s.objid = b.sourceobjid
		WHERE o.repid = spgetallbranchpoints.repid AND b.branchtype = 4
		ORDER BY b.txid, b.objid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splistbackups
GO
CREATE PROCEDURE sgvault.splistbackups(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The backup history that spcreatebackup keeps: file name, description and date (UTC), newest first.
	OPEN rs1 FOR SELECT h.filename::text, h.description::text, h.backupdate::timestamp
		FROM public.sgbackuphistory h ORDER BY h.backupdate DESC;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spcreatebackup
GO
CREATE PROCEDURE sgvault.spcreatebackup(
	filename text DEFAULT NULL,
	description text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_dir text := regexp_replace(current_setting('data_directory'), '/[^/]+/?$', '') || '/backup/' || current_database();
	v_conn text := format('-p %s -d %L', current_setting('port')::integer, current_database());
	v_snapshot text := pg_export_snapshot();
	v_program text;
	v_schema text;
BEGIN
	-- Backs up the databases sgmaster, sgvault and sgdragnet (schemas here), as SQL Server writes backup files on its own
	-- machine: pg_dump, run on the database machine, writes each schema as of this call's snapshot to
	-- <backup directory>/<schema>_<filename> (custom format; the backup directory is backup/<database> beside the server's
	-- data directory); the backup is then recorded in the backup history. Values reach the shell only checked and quoted.
	IF filename IS NULL OR filename !~ '^[A-Za-z0-9_][A-Za-z0-9 ._-]{0,199}$' THEN
		RAISE EXCEPTION 'Invalid backup file name ''%''.', coalesce(filename, '');
	END IF;
	IF v_dir !~ '^/[A-Za-z0-9/._-]+$' OR v_snapshot !~ '^[0-9A-F-]+$' THEN
		RAISE EXCEPTION 'Invalid backup directory ''%''.', v_dir;
	END IF;
	v_program := format('mkdir -p %L', v_dir);
	FOREACH v_schema IN ARRAY ARRAY['sgmaster', 'sgvault', 'sgdragnet'] LOOP
		v_program := v_program || format(' && pg_dump %s --snapshot=%L -n %L -Fc -f %L', v_conn, v_snapshot, v_schema,
			v_dir || '/' || v_schema || '_' || filename);
	END LOOP;
	EXECUTE format('COPY (SELECT 1) TO PROGRAM %L', v_program);
	INSERT INTO public.sgbackuphistory (filename, description, backupdate)
		VALUES (filename, coalesce(description, ''), now() AT TIME ZONE 'UTC')
		ON CONFLICT ON CONSTRAINT sgbackuphistory_pkey DO UPDATE SET description = EXCLUDED.description, backupdate = EXCLUDED.backupdate;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spdeletebackup
GO
CREATE PROCEDURE sgvault.spdeletebackup(
	filename text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_dir text := regexp_replace(current_setting('data_directory'), '/[^/]+/?$', '') || '/backup/' || current_database();
BEGIN
	-- Deletes a backup of spcreatebackup: its files <backup directory>/<schema>_<filename> and its history entry.
	IF NOT EXISTS (SELECT 1 FROM public.sgbackuphistory h WHERE h.filename = filename) THEN
		RAISE EXCEPTION 'There is no backup ''%''.', coalesce(filename, '');
	END IF;
	IF filename !~ '^[A-Za-z0-9_][A-Za-z0-9 ._-]{0,199}$' OR v_dir !~ '^/[A-Za-z0-9/._-]+$' THEN
		RAISE EXCEPTION 'Invalid backup file name ''%''.', filename;
	END IF;
	EXECUTE format('COPY (SELECT 1) TO PROGRAM %L', format('rm -f %L %L %L', v_dir || '/sgmaster_' || filename,
		v_dir || '/sgvault_' || filename, v_dir || '/sgdragnet_' || filename));
	DELETE FROM public.sgbackuphistory h WHERE h.filename = filename;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsetsingleuser
GO
CREATE PROCEDURE sgvault.spsetsingleuser(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
BEGIN
	-- Single-user mode for a backup or restore (SQL Server: SET SINGLE_USER WITH ROLLBACK IMMEDIATE): ends the other
	-- sessions holding locks on this database's objects, so their transactions roll back and nothing waits on them.
	PERFORM pg_terminate_backend(s.pid) FROM (SELECT DISTINCT l.pid FROM pg_locks l JOIN pg_class c ON c.oid = l.relation
		WHERE l.database = (SELECT d.oid FROM pg_database d WHERE d.datname = current_database())
			AND c.relnamespace = 'sgvault'::regnamespace AND l.pid <> pg_backend_pid()) s;
	CALL public.sp_dboption('sgvault', 'SINGLE_USER', NULL, returnvalue);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spsetmultiuser
GO
CREATE PROCEDURE sgvault.spsetmultiuser(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
BEGIN
	-- Back to multi-user mode (SQL Server: SET MULTI_USER); PostgreSQL keeps no access mode, the ended sessions reconnect.
	CALL public.sp_dboption('sgvault', 'MULTI_USER', NULL, returnvalue);
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.splistalluserworkitemnotificationcriteria
GO
CREATE PROCEDURE sgvault.splistalluserworkitemnotificationcriteria(
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The work item projects a user gets e-mail about (the notification service's project subscriptions of all item
	-- types): project id, project name (its id: the work item projects are not in these databases), e-mail action.
	OPEN rs1 FOR SELECT p.projectid::integer, p.projectid::text, p.notifyaction::integer
		FROM sgnotify.projectsubscriptions p WHERE p.userid = splistalluserworkitemnotificationcriteria.userid AND p.itemtypeid = 0
		ORDER BY p.projectid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spupdateemailnotification
GO
CREATE PROCEDURE sgvault.spupdateemailnotification(
	uid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	enabled boolean DEFAULT NULL,
	emailaction integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- Turns a user's e-mail about a work item project on (with the action emailaction) or off: the notification
	-- service's project subscription of all item types.
	IF coalesce(enabled, false) THEN
		UPDATE sgnotify.projectsubscriptions AS p SET notifyaction = coalesce(emailaction, 0)
			WHERE p.userid = uid AND p.projectid = spupdateemailnotification.projectid AND p.itemtypeid = 0;
		IF NOT FOUND THEN
			INSERT INTO sgnotify.projectsubscriptions (projectid, userid, itemtypeid, notifyaction) VALUES (projectid, uid, 0, coalesce(emailaction, 0));
		END IF;
	ELSE
		DELETE FROM sgnotify.projectsubscriptions p WHERE p.userid = uid AND p.projectid = spupdateemailnotification.projectid AND p.itemtypeid = 0;
	END IF;
END
$$
GO
-- The MD5 of an ASCII text (an object-id path) as the service computes it (of its UTF-16 bytes), as its two bigints
-- (bytes 0-7 and 8-15, big-endian).
CREATE OR REPLACE FUNCTION sgvault.fnmd5u16(p_text text, OUT hi bigint, OUT lo bigint) LANGUAGE sql IMMUTABLE AS $$
	SELECT ('x' || substr(h, 1, 16))::bit(64)::bigint, ('x' || substr(h, 17, 16))::bit(64)::bigint
	FROM (SELECT md5(decode(regexp_replace(encode(convert_to(p_text, 'UTF8'), 'hex'), '(..)', '\100', 'g'), 'hex')) AS h) x
$$
GO
-- The tree a label fixes, in the layout of fntree: the promoted label's own item list, else the tree of the labelled version.
CREATE OR REPLACE FUNCTION sgvault.fnlabeltree(p_labelid bigint)
RETURNS TABLE (treelevel integer, parentobjverid bigint, objverid bigint, pinfromobjverid bigint, fullpath text, idpath text, parentidpath text)
LANGUAGE sql STABLE AS $$
	WITH RECURSIVE t(treelevel, parentobjverid, objverid, pinfromobjverid, fullpath, idpath, parentidpath) AS (
		SELECT 0, 0::bigint, i.objverid, i.pinfromobjverid, coalesce(i.name, v.name), i.idpath, ''::text
		FROM sgvault.tbllabelitems i JOIN sgvault.tblfsobjectversions v ON v.objverid = i.objverid
		WHERE i.labelid = p_labelid AND i.treelevel = 0
		UNION ALL
		SELECT t.treelevel + 1, t.objverid, i.objverid, i.pinfromobjverid, t.fullpath || '/' || coalesce(i.name, v.name), i.idpath, t.idpath
		FROM t JOIN sgvault.tbllabelitems i ON i.labelid = p_labelid AND i.parentidpath = t.idpath
		JOIN sgvault.tblfsobjectversions v ON v.objverid = i.objverid
	)
	SELECT * FROM t
	UNION ALL
	SELECT f.* FROM sgvault.tbllabels l CROSS JOIN LATERAL sgvault.fntree(l.objverid) f
	WHERE l.labelid = p_labelid AND NOT EXISTS (SELECT 1 FROM sgvault.tbllabelitems i WHERE i.labelid = p_labelid)
$$
GO
-- The folder rows of a label's tree, in the layout of fntreerows.
CREATE OR REPLACE FUNCTION sgvault.fnlabelrows(p_labelid bigint)
RETURNS TABLE (treelevel integer, parentpathhash bytea, parentobjverid bigint, objverid bigint, objid bigint, objversion bigint,
	name text, name2 text, flags smallint, pinfromobjverid bigint, moddate timestamp, txdate timestamp, filelength bigint,
	filecrc integer, deltalength bigint, mergeable smallint, eol smallint, pathhash bytea)
LANGUAGE sql STABLE AS $$
	SELECT t.treelevel::integer, decode(md5(t.parentidpath), 'hex'), t.parentobjverid::bigint, v.objverid::bigint, v.objid::bigint,
		v.objversion::bigint, reverse(split_part(reverse(t.fullpath), '/', 1))::text, reverse(split_part(reverse(t.fullpath), '/', 1))::text,
		(o.objtype | (o.properties & 28))::smallint, t.pinfromobjverid::bigint,
		v.moddate::timestamp, v.txdate::timestamp, v.filelength::bigint, v.filecrc::integer, v.deltalength::bigint,
		v.mergeable::smallint, v.eol::smallint, decode(md5(t.idpath), 'hex')
	FROM sgvault.fnlabeltree(p_labelid) t
	JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid
	JOIN sgvault.tblfsobjects o ON o.objid = v.objid
	ORDER BY t.treelevel, t.fullpath
$$
GO
DROP PROCEDURE IF EXISTS sgvault.sppromotelabel
GO
CREATE PROCEDURE sgvault.sppromotelabel(
	userid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	labelid bigint DEFAULT NULL,
	objid bigint DEFAULT NULL,
	label text DEFAULT NULL,
	oldlabel text DEFAULT NULL,
	trackchanges boolean DEFAULT NULL,
	xml text DEFAULT NULL,
	labeldate timestamp DEFAULT NULL,
	INOUT lastchange timestamp DEFAULT NULL,
	INOUT rootpath text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	v_l sgvault.tbllabels;
	v_other sgvault.tbllabels;
	r record;
	v_parent text;
	v_path text;
	v_promotion bigint;
	v_now timestamp := sgvault.fnutcnow();
BEGIN
	-- Renames a label (oldlabel -> label) and promotes items into or out of it. xml items (in tree order, a folder before
	-- what is below it): t = 1 add, 2 remove; l = tree level; pph1/pph2 = the service's MD5 of the object-id path of the
	-- parent folder in the label (fnmd5u16); id, v, ov = object, version, version id; n = name. The first promotion
	-- copies the labelled tree into the label's own item list. lastchange must be the label's last change (else 7: the
	-- label changed meanwhile, read it again) and becomes the new one. Return codes: 6 no such label on the object,
	-- 8 the new name is used by another label of the object (rootpath: its path), 5 an added item's parent folder is not
	-- in the label. With trackchanges the promotion is recorded (spgetlabelpromotions).
	SELECT l.* INTO v_l FROM sgvault.tbllabels l WHERE l.labelid = sppromotelabel.labelid AND l.repid = sppromotelabel.repid
		AND (coalesce(sppromotelabel.objid, 0) = 0 OR l.objid = sppromotelabel.objid) FOR UPDATE;
	IF v_l.labelid IS NULL THEN
		returnvalue := 6;
		RETURN;
	END IF;
	-- datetime keeps 1/300 s: a value that went through the client compares to within that
	IF lastchange IS NOT NULL AND abs(extract(epoch FROM v_l.lastchange - lastchange)) > 0.004 THEN
		returnvalue := 7;
		RETURN;
	END IF;
	IF oldlabel IS NOT NULL AND lower(oldlabel) <> lower(coalesce(label, oldlabel)) THEN
		SELECT l.* INTO v_other FROM sgvault.tbllabels l WHERE l.repid = v_l.repid AND l.objid = v_l.objid AND lower(l.label) = lower(sppromotelabel.label)
			AND l.labelid <> v_l.labelid;
		IF v_other.labelid IS NOT NULL THEN
			rootpath := v_other.fullpath;
			returnvalue := 8;
			RETURN;
		END IF;
		UPDATE sgvault.tbllabels AS l SET label = sppromotelabel.label WHERE l.labelid = v_l.labelid;
	END IF;
	IF labeldate IS NOT NULL THEN
		UPDATE sgvault.tbllabels AS l SET labeldate = sppromotelabel.labeldate WHERE l.labelid = v_l.labelid;
	END IF;
	IF coalesce(xml, '') <> '' THEN
		IF NOT EXISTS (SELECT 1 FROM sgvault.tbllabelitems i WHERE i.labelid = v_l.labelid) THEN
			INSERT INTO sgvault.tbllabelitems (labelid, idpath, parentidpath, treelevel, objverid, pinfromobjverid)
				SELECT DISTINCT ON (t.idpath) v_l.labelid, t.idpath, t.parentidpath, t.treelevel, t.objverid, t.pinfromobjverid FROM sgvault.fntree(v_l.objverid) t;
		END IF;
		IF coalesce(trackchanges, false) THEN
			INSERT INTO sgvault.tbllabelpromotions AS p (labelid, userid, promotedate) VALUES (v_l.labelid, coalesce(userid, 0), v_now)
				RETURNING p.promotionid INTO v_promotion;
		END IF;
		FOR r IN SELECT x.*, row_number() OVER () AS itemno FROM XMLTABLE('/*/*' PASSING xmlparse(document xml)
				COLUMNS t integer PATH 'attribute::t', l integer PATH 'attribute::l', pph1 bigint PATH 'attribute::pph1',
					pph2 bigint PATH 'attribute::pph2', id bigint PATH 'attribute::id', v bigint PATH 'attribute::v',
					ov bigint PATH 'attribute::ov', n text PATH 'attribute::n') x LOOP
			SELECT i.idpath INTO v_parent FROM sgvault.tbllabelitems i CROSS JOIN LATERAL sgvault.fnmd5u16(i.idpath) h
				WHERE i.labelid = v_l.labelid AND h.hi = coalesce(r.pph1, 0) AND h.lo = coalesce(r.pph2, 0) LIMIT 1;
			IF v_parent IS NULL THEN
				IF r.t = 2 THEN
					CONTINUE;	-- removed already, with the folder above it
				END IF;
				returnvalue := 5;
				RETURN;
			END IF;
			v_path := v_parent || '/' || r.id::text;
			IF r.t = 2 THEN
				DELETE FROM sgvault.tbllabelitems i WHERE i.labelid = v_l.labelid AND (i.idpath = v_path OR i.idpath LIKE v_path || '/%');
			ELSE
				INSERT INTO sgvault.tbllabelitems AS i (labelid, idpath, parentidpath, treelevel, objverid, pinfromobjverid, name)
					VALUES (v_l.labelid, v_path, v_parent, coalesce(r.l, array_length(string_to_array(v_path, '/'), 1) - 1), r.ov, 0, nullif(r.n, ''))
					ON CONFLICT ON CONSTRAINT tbllabelitems_pkey DO UPDATE SET objverid = excluded.objverid, name = excluded.name;
			END IF;
			IF v_promotion IS NOT NULL THEN
				INSERT INTO sgvault.tbllabelpromotionitems (promotionid, itemno, changetype, treelevel, parentidpath, objid, objversion, objverid, name)
					VALUES (v_promotion, r.itemno, coalesce(r.t, 1), coalesce(r.l, 0), v_parent, r.id, coalesce(r.v, 0), coalesce(r.ov, 0), coalesce(r.n, ''));
			END IF;
		END LOOP;
	END IF;
	lastchange := v_now;
	UPDATE sgvault.tbllabels AS l SET lastchange = v_now WHERE l.labelid = v_l.labelid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spgetlabelpromotions
GO
CREATE PROCEDURE sgvault.spgetlabelpromotions(
	repid integer DEFAULT NULL,
	labelid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
BEGIN
	-- The recorded promotions of a label: user, login, date, comment, misc info; then their items, by promotion: user,
	-- date, change type (1 add, 2 remove), tree level, the service's MD5s of the parent's and the item's object-id paths
	-- (32 bytes), MD5 of the item's object-id path, name, object, version id, version, the item's path in the label.
	-- Return 1 when there is no such label.
	IF NOT EXISTS (SELECT 1 FROM sgvault.tbllabels l WHERE l.labelid = spgetlabelpromotions.labelid AND l.repid = spgetlabelpromotions.repid) THEN
		returnvalue := 1;
	END IF;
	OPEN rs1 FOR SELECT p.userid::integer, coalesce(u.login, '')::text, p.promotedate::timestamp, coalesce(p.comment, '')::text, p.miscinfo::text
		FROM sgvault.tbllabelpromotions p JOIN sgvault.tbllabels l ON l.labelid = p.labelid LEFT JOIN sgmaster.users u ON u.userid = p.userid
		WHERE p.labelid = spgetlabelpromotions.labelid AND l.repid = spgetlabelpromotions.repid
		ORDER BY p.promotedate, p.promotionid;
	OPEN rs2 FOR SELECT p.userid::integer, p.promotedate::timestamp, i.changetype::integer, i.treelevel::integer,
			(int8send(ph.hi) || int8send(ph.lo) || int8send(h.hi) || int8send(h.lo))::bytea, (int8send(h.hi) || int8send(h.lo))::bytea,
			i.name::text, i.objid::bigint, i.objverid::bigint, i.objversion::bigint,
			(l.fullpath || coalesce((SELECT substr(t.fullpath, strpos(t.fullpath || '/', '/')) FROM sgvault.fnlabeltree(l.labelid) t
				WHERE t.idpath = i.parentidpath LIMIT 1), '') || '/' || i.name)::text
		FROM sgvault.tbllabelpromotionitems i JOIN sgvault.tbllabelpromotions p ON p.promotionid = i.promotionid
		JOIN sgvault.tbllabels l ON l.labelid = p.labelid
		CROSS JOIN LATERAL sgvault.fnmd5u16(i.parentidpath) ph CROSS JOIN LATERAL sgvault.fnmd5u16(i.parentidpath || '/' || i.objid::text) h
		WHERE p.labelid = spgetlabelpromotions.labelid AND l.repid = spgetlabelpromotions.repid
		ORDER BY p.promotedate, p.promotionid, i.itemno;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spconvertlabelpathstoobjidpaths
GO
CREATE PROCEDURE sgvault.spconvertlabelpathstoobjidpaths(
	repid integer DEFAULT NULL,
	labelid bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The object-id paths ('/' and the ids from the label's root down) of paths in a label (items: i = entry, p = the
	-- item's path, from the label's root folder name or from its repository path). Rows: entry, object-id path; paths
	-- not in the label give no row.
	OPEN rs1 FOR SELECT DISTINCT ON (x.i) x.i::integer, ('/' || t.idpath)::text
		FROM XMLTABLE('/*/*' PASSING xmlparse(document coalesce(nullif(xml, ''), '<root/>'))
			COLUMNS i integer PATH '(@i|@idx)[1]', p text PATH '(@p|@path)[1]') x
		JOIN sgvault.tbllabels l ON l.labelid = spconvertlabelpathstoobjidpaths.labelid AND l.repid = spconvertlabelpathstoobjidpaths.repid
		JOIN sgvault.fnlabeltree(l.labelid) t ON lower(rtrim(x.p, '/')) IN (lower(t.fullpath),
			lower(l.fullpath || substr(t.fullpath, strpos(t.fullpath || '/', '/'))))
		ORDER BY x.i, t.treelevel;
END
$$
GO
DROP PROCEDURE IF EXISTS sgvault.spchecklabelfiles
GO
CREATE PROCEDURE sgvault.spchecklabelfiles(
	repid integer DEFAULT NULL,
	labelid bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgvault, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- The versions a label holds of files (items: i = entry, c = depth of the parent folder, h1/h2 = the service's MD5 of
	-- the parent's object-id path (preferred when the file is in the label more than once), id = object), one row per entry
	-- in entry order as the service (023 ProcessCheckLabelResults) reads it: entry, status of the entry (0 found; 1212, the
	-- data layer's VAULTERR_FILE_NOT_EXIST, when the label holds no version of the file, the other columns then 0), object,
	-- pinned-from version, version id, version, length, CRC, modified date, transaction date, EOL, delta length.
	-- Return 1 when there is no such label.
	IF NOT EXISTS (SELECT 1 FROM sgvault.tbllabels l WHERE l.labelid = spchecklabelfiles.labelid AND l.repid = spchecklabelfiles.repid) THEN
		returnvalue := 1;
	END IF;
	OPEN rs1 FOR WITH lf AS MATERIALIZED (
			SELECT t.treelevel, t.pinfromobjverid, t.parentidpath, v.objid, v.objverid, v.objversion, v.filelength, v.filecrc, v.moddate,
				v.txdate, v.eol, v.deltalength
			FROM sgvault.tbllabels l
			JOIN sgvault.fnlabeltree(l.labelid) t ON true
			JOIN sgvault.tblfsobjectversions v ON v.objverid = t.objverid
			JOIN sgvault.tblfsobjects o ON o.objid = v.objid AND o.objtype = 2
			WHERE l.labelid = spchecklabelfiles.labelid AND l.repid = spchecklabelfiles.repid)
		SELECT x.i::integer, CASE WHEN f.objverid IS NULL THEN 1212 ELSE 0 END::integer, coalesce(f.objid, x.id, 0)::bigint,
			coalesce(f.pinfromobjverid, 0)::bigint, coalesce(f.objverid, 0)::bigint, coalesce(f.objversion, 0)::bigint,
			coalesce(f.filelength, 0)::bigint, coalesce(f.filecrc, 0)::integer, coalesce(f.moddate, '1900-01-01')::timestamp,
			coalesce(f.txdate, '1900-01-01')::timestamp, coalesce(f.eol, 0)::smallint, coalesce(f.deltalength, 0)::bigint
		FROM XMLTABLE('/*/*' PASSING xmlparse(document coalesce(nullif(xml, ''), '<root/>'))
			COLUMNS i integer PATH '(@i|@idx)[1]', h1 bigint PATH 'attribute::h1', h2 bigint PATH 'attribute::h2', id bigint PATH '(@id|@o)[1]') x
		LEFT JOIN LATERAL (SELECT lf.* FROM lf CROSS JOIN LATERAL sgvault.fnmd5u16(lf.parentidpath) h WHERE lf.objid = x.id
			ORDER BY (h.hi = coalesce(x.h1, 0) AND h.lo = coalesce(x.h2, 0)) DESC, lf.treelevel LIMIT 1) f ON true
		ORDER BY x.i;
END
$$
GO
