-- sgvaultindex stored procedures, as PostgreSQL procedures (see the SQL Server stand-in's convention):
--  * a procedure parameter is named like the T-SQL parameter without its at-sign, lower case;
--  * the T-SQL return status is the INOUT parameter returnvalue (0 = success);
--  * result sets are the cursors rs1, rs2, ... opened in order; column order and types are what the code reads.
-- Callers: the index service (019, VaultIndexServiceSQL) and the server (008: spfindinfiles, spgetrepositoryindexinfo,
-- splistrepositoryindexinfobystatus). XML parameters are documents <ROOT>...</ROOT>; the attributes each procedure
-- reads are given at the procedure. The installer splits this file on GO lines.
-- The 32 bytes of a SHA-256 hash sent as four bigints (each big-endian, in order a, b, c, d).
CREATE OR REPLACE FUNCTION sgvaultindex.fnhash(p_a bigint, p_b bigint, p_c bigint, p_d bigint) RETURNS bytea LANGUAGE sql IMMUTABLE AS $$
	SELECT int8send(p_a) || int8send(p_b) || int8send(p_c) || int8send(p_d)
$$
GO
-- Parses an XML parameter. Line texts may hold control characters (the service writes '[' and ']' as U+0002 and
-- U+0003 inside CDATA), which XML does not allow: they are moved to U+E001..U+E01F first (see fnxmltext).
CREATE OR REPLACE FUNCTION sgvaultindex.fnxmldoc(p_xml text) RETURNS xml LANGUAGE sql IMMUTABLE AS $$
	SELECT XMLPARSE(DOCUMENT translate(coalesce(p_xml, '<ROOT/>'),
		chr(1) || chr(2) || chr(3) || chr(4) || chr(5) || chr(6) || chr(7) || chr(8) || chr(11) || chr(12) || chr(14) || chr(15)
		|| chr(16) || chr(17) || chr(18) || chr(19) || chr(20) || chr(21) || chr(22) || chr(23) || chr(24) || chr(25)
		|| chr(26) || chr(27) || chr(28) || chr(29) || chr(30) || chr(31),
		chr(57345) || chr(57346) || chr(57347) || chr(57348) || chr(57349) || chr(57350) || chr(57351) || chr(57352)
		|| chr(57355) || chr(57356) || chr(57358) || chr(57359) || chr(57360) || chr(57361) || chr(57362) || chr(57363)
		|| chr(57364) || chr(57365) || chr(57366) || chr(57367) || chr(57368) || chr(57369) || chr(57370) || chr(57371)
		|| chr(57372) || chr(57373) || chr(57374) || chr(57375)))
$$
GO
-- A line text read from fnxmldoc's document: the bracket stand-ins become '[' and ']' again, other moved control
-- characters their own selves.
CREATE OR REPLACE FUNCTION sgvaultindex.fnxmltext(p_text text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
	SELECT translate(coalesce(p_text, ''),
		chr(57346) || chr(57347) || chr(57345) || chr(57348) || chr(57349) || chr(57350) || chr(57351) || chr(57352)
		|| chr(57355) || chr(57356) || chr(57358) || chr(57359) || chr(57360) || chr(57361) || chr(57362) || chr(57363)
		|| chr(57364) || chr(57365) || chr(57366) || chr(57367) || chr(57368) || chr(57369) || chr(57370) || chr(57371)
		|| chr(57372) || chr(57373) || chr(57374) || chr(57375),
		'[]' || chr(1) || chr(4) || chr(5) || chr(6) || chr(7) || chr(8) || chr(11) || chr(12) || chr(14) || chr(15)
		|| chr(16) || chr(17) || chr(18) || chr(19) || chr(20) || chr(21) || chr(22) || chr(23) || chr(24) || chr(25)
		|| chr(26) || chr(27) || chr(28) || chr(29) || chr(30) || chr(31))
$$
GO
-- A search string as a regular expression: patternmatch 0 = the literal text, 1 = wildcards (* any run, ? one
-- character), 2 = a regular expression as given; matchword puts the match between non-word characters (wordchars is
-- a bracket-expression body such as A-Za-z0-9_, the default).
CREATE OR REPLACE FUNCTION sgvaultindex.fnsearchpattern(p_search text, p_matchword boolean, p_patternmatch integer, p_wordchars text)
RETURNS text LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE
	v_pat text;
	v_wc text := coalesce(nullif(p_wordchars, ''), 'A-Za-z0-9_');
BEGIN
	IF coalesce(p_patternmatch, 0) = 2 THEN
		v_pat := coalesce(p_search, '');
	ELSE
		v_pat := regexp_replace(coalesce(p_search, ''), '([.^$*+?()\[\]{}|\\-])', '\\\1', 'g');
		IF coalesce(p_patternmatch, 0) = 1 THEN
			v_pat := replace(replace(v_pat, '\*', '.*'), '\?', '.');
		END IF;
	END IF;
	IF coalesce(p_matchword, false) THEN
		v_pat := '(^|[^' || v_wc || '])(' || v_pat || ')([^' || v_wc || ']|$)';
	END IF;
	RETURN v_pat;
END
$$
GO
-- Index state of one repository: repid, indexstatus, errorstatus, dbdataexists, lasttxid, percentcomplete, lastupdate,
-- statusmsg. No row when the repository was never indexed.
DROP PROCEDURE IF EXISTS sgvaultindex.spgetrepositoryindexinfo
GO
CREATE PROCEDURE sgvaultindex.spgetrepositoryindexinfo(
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT i.repid, i.indexstatus, i.errorstatus, i.dbdataexists, i.lasttxid, i.percentcomplete, i.lastupdate, i.statusmsg
		FROM sgvaultindex.indexedrepositories i WHERE i.repid = spgetrepositoryindexinfo.repid;
	returnvalue := 0;
END
$$
GO
-- The index state of the repositories whose status is in statuslist (comma-separated numbers; NULL = all):
-- repid, indexstatus, percentcomplete, lastupdate, statusmsg.
DROP PROCEDURE IF EXISTS sgvaultindex.splistrepositoryindexinfobystatus
GO
CREATE PROCEDURE sgvaultindex.splistrepositoryindexinfobystatus(
	statuslist text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT i.repid, i.indexstatus, i.percentcomplete, i.lastupdate, i.statusmsg
		FROM sgvaultindex.indexedrepositories i
		WHERE statuslist IS NULL OR i.indexstatus IN (SELECT trim(s)::integer FROM unnest(string_to_array(statuslist, ',')) AS s WHERE trim(s) <> '')
		ORDER BY i.repid;
	returnvalue := 0;
END
$$
GO
-- Sets a repository's status message and returns the message it replaces (one row, NULL when there was none).
DROP PROCEDURE IF EXISTS sgvaultindex.spupdaterepositoryindexmessage
GO
CREATE PROCEDURE sgvaultindex.spupdaterepositoryindexmessage(
	repid integer DEFAULT NULL,
	statusmsg text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
	v_old text;
BEGIN
	SELECT i.statusmsg INTO v_old FROM sgvaultindex.indexedrepositories i WHERE i.repid = spupdaterepositoryindexmessage.repid FOR UPDATE;
	IF NOT FOUND THEN
		returnvalue := 1;
		RETURN;
	END IF;
	UPDATE sgvaultindex.indexedrepositories AS i SET statusmsg = spupdaterepositoryindexmessage.statusmsg, lastupdate = timezone('utc', now())
		WHERE i.repid = spupdaterepositoryindexmessage.repid;
	OPEN rs1 FOR SELECT v_old AS statusmsg;
	returnvalue := 0;
END
$$
GO
-- Makes a repository's index storage ready (dbdataexists = 1); dropexistingtables <> 0 empties what it held.
DROP PROCEDURE IF EXISTS sgvaultindex.spcreaterepositorydatatables
GO
CREATE PROCEDURE sgvaultindex.spcreaterepositorydatatables(
	repid integer DEFAULT NULL,
	uniquerepid text DEFAULT NULL,
	dropexistingtables integer DEFAULT 0,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	IF coalesce(dropexistingtables, 0) <> 0 THEN
		DELETE FROM sgvaultindex.filelines AS l WHERE l.repid = spcreaterepositorydatatables.repid;
		DELETE FROM sgvaultindex.linehashes AS h WHERE h.repid = spcreaterepositorydatatables.repid;
		DELETE FROM sgvaultindex.indexedfiles AS f WHERE f.repid = spcreaterepositorydatatables.repid;
	END IF;
	INSERT INTO sgvaultindex.indexedrepositories AS i (repid, uniquerepid, dbdataexists, lastupdate)
		VALUES (spcreaterepositorydatatables.repid, coalesce(spcreaterepositorydatatables.uniquerepid, ''), 1, timezone('utc', now()))
		ON CONFLICT ON CONSTRAINT indexedrepositories_pkey DO UPDATE SET uniquerepid = coalesce(excluded.uniquerepid, i.uniquerepid),
			dbdataexists = 1, lastupdate = excluded.lastupdate;
	returnvalue := 0;
END
$$
GO
-- Removes all index data of a repository and its index state.
DROP PROCEDURE IF EXISTS sgvaultindex.spdeleteindexedrepositorydata
GO
CREATE PROCEDURE sgvaultindex.spdeleteindexedrepositorydata(
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	DELETE FROM sgvaultindex.filelines AS l WHERE l.repid = spdeleteindexedrepositorydata.repid;
	DELETE FROM sgvaultindex.linehashes AS h WHERE h.repid = spdeleteindexedrepositorydata.repid;
	DELETE FROM sgvaultindex.indexedfiles AS f WHERE f.repid = spdeleteindexedrepositorydata.repid;
	DELETE FROM sgvaultindex.activitylog AS a WHERE a.repid = spdeleteindexedrepositorydata.repid;
	DELETE FROM sgvaultindex.indexedrepositories AS i WHERE i.repid = spdeleteindexedrepositorydata.repid;
	returnvalue := 0;
END
$$
GO
-- Sets a repository's index status (status NULL keeps it), its last indexed transaction (NULL keeps it) and its
-- message. With a status and purgeindexdata <> 0, the repository's indexed data is emptied as well.
DROP PROCEDURE IF EXISTS sgvaultindex.spupdateindexedrepositorystatus
GO
CREATE PROCEDURE sgvaultindex.spupdateindexedrepositorystatus(
	repid integer DEFAULT NULL,
	status integer DEFAULT NULL,
	purgeindexdata integer DEFAULT 0,
	lasttxid bigint DEFAULT NULL,
	statusmsg text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	INSERT INTO sgvaultindex.indexedrepositories (repid) VALUES (spupdateindexedrepositorystatus.repid)
		ON CONFLICT ON CONSTRAINT indexedrepositories_pkey DO NOTHING;
	IF status IS NOT NULL AND coalesce(purgeindexdata, 0) <> 0 THEN
		DELETE FROM sgvaultindex.filelines AS l WHERE l.repid = spupdateindexedrepositorystatus.repid;
		DELETE FROM sgvaultindex.linehashes AS h WHERE h.repid = spupdateindexedrepositorystatus.repid;
		DELETE FROM sgvaultindex.indexedfiles AS f WHERE f.repid = spupdateindexedrepositorystatus.repid;
	END IF;
	UPDATE sgvaultindex.indexedrepositories AS i SET
		indexstatus = coalesce(spupdateindexedrepositorystatus.status, i.indexstatus),
		lasttxid = coalesce(spupdateindexedrepositorystatus.lasttxid, i.lasttxid),
		statusmsg = CASE WHEN spupdateindexedrepositorystatus.status IS NULL THEN i.statusmsg ELSE spupdateindexedrepositorystatus.statusmsg END,
		lastupdate = timezone('utc', now())
		WHERE i.repid = spupdateindexedrepositorystatus.repid;
	returnvalue := 0;
END
$$
GO
-- Refreshes the planner statistics of the index tables after a build.
DROP PROCEDURE IF EXISTS sgvaultindex.spupdatestatisticsforindexedrepository
GO
CREATE PROCEDURE sgvaultindex.spupdatestatisticsforindexedrepository(
	repid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	ANALYZE sgvaultindex.indexedfiles;
	ANALYZE sgvaultindex.linehashes;
	ANALYZE sgvaultindex.filelines;
	returnvalue := 0;
END
$$
GO
-- The index status of file versions: xml holds <f ovid="objverid"/> elements; one row (repid, objverid, indexstatus)
-- per listed version that has a status.
DROP PROCEDURE IF EXISTS sgvaultindex.splistobjveridsindexstatus
GO
CREATE PROCEDURE sgvaultindex.splistobjveridsindexstatus(
	repid integer DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT f.repid::bigint, f.objverid, f.indexstatus
		FROM sgvaultindex.indexedfiles f
		WHERE f.repid = splistobjveridsindexstatus.repid
		AND f.objverid IN (SELECT x.ovid FROM XMLTABLE('//f' PASSING sgvaultindex.fnxmldoc(splistobjveridsindexstatus.xml) COLUMNS ovid bigint PATH '@ovid') AS x);
	returnvalue := 0;
END
$$
GO
-- The distinct line hashes of one indexed file version: repid, linehash (32 bytes).
DROP PROCEDURE IF EXISTS sgvaultindex.splistobjveridlinehashes
GO
CREATE PROCEDURE sgvaultindex.splistobjveridlinehashes(
	repid integer DEFAULT NULL,
	objverid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT DISTINCT l.repid::bigint, l.linehash
		FROM sgvaultindex.filelines l
		WHERE l.repid = splistobjveridlinehashes.repid AND l.objverid = splistobjveridlinehashes.objverid;
	returnvalue := 0;
END
$$
GO
-- Stores parsed files: xml holds <f x a b c d o v vid ovid l h p mv> elements (a..d the file hash, o/v/vid the file's
-- object id, version and version id, ovid the version it replaces, l..h the line numbers the element carries,
-- p 1 = parsed completely, mv the lowest version of the file in the tree), each with <l n a b c d l> lines (line number,
-- line hash, length) whose <v> is the line text. A file's lines l..h are replaced; line texts are kept once per hash.
DROP PROCEDURE IF EXISTS sgvaultindex.spaddupdateindexdata
GO
CREATE PROCEDURE sgvaultindex.spaddupdateindexdata(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	v_doc xml := sgvaultindex.fnxmldoc(spaddupdateindexdata.xml);
BEGIN
	CREATE TEMP TABLE IF NOT EXISTS tmpindexfiles (objverid bigint, objid bigint, objversion bigint, prevobjverid bigint, filehash bytea,
		minline bigint, maxline bigint, parsed boolean, minversion bigint) ON COMMIT DROP;
	CREATE TEMP TABLE IF NOT EXISTS tmpindexlines (objverid bigint, linenumber bigint, linehash bytea, linelength integer, linetext text) ON COMMIT DROP;
	DELETE FROM tmpindexfiles;
	DELETE FROM tmpindexlines;
	INSERT INTO tmpindexfiles
		SELECT x.vid, x.o, x.v, coalesce(x.ovid, 0), sgvaultindex.fnhash(x.a, x.b, x.c, x.d), coalesce(x.l, 0), coalesce(x.h, 0),
			coalesce(x.p, 0) <> 0, coalesce(x.mv, -1)
		FROM XMLTABLE('/ROOT/f' PASSING v_doc COLUMNS vid bigint PATH '@vid', o bigint PATH '@o', v bigint PATH '@v', ovid bigint PATH '@ovid',
			a bigint PATH '@a', b bigint PATH '@b', c bigint PATH '@c', d bigint PATH '@d', l bigint PATH '@l', h bigint PATH '@h',
			p integer PATH '@p', mv bigint PATH '@mv') AS x;
	INSERT INTO tmpindexlines
		SELECT x.vid, x.n, sgvaultindex.fnhash(x.a, x.b, x.c, x.d), coalesce(x.len, 0), sgvaultindex.fnxmltext(x.t)
		FROM XMLTABLE('/ROOT/f/l' PASSING v_doc COLUMNS vid bigint PATH '../@vid', n bigint PATH '@n',
			a bigint PATH '@a', b bigint PATH '@b', c bigint PATH '@c', d bigint PATH '@d', len integer PATH '@l', t text PATH 'v') AS x;

	INSERT INTO sgvaultindex.indexedfiles AS f (repid, objverid, objid, objversion, prevobjverid, filehash, minline, maxline, parsed, minversion, txid)
		SELECT spaddupdateindexdata.repid, t.objverid, t.objid, t.objversion, t.prevobjverid, t.filehash, t.minline, t.maxline, t.parsed, t.minversion,
			coalesce(spaddupdateindexdata.txid, 0)
		FROM tmpindexfiles t
		ON CONFLICT ON CONSTRAINT indexedfiles_pkey DO UPDATE SET objid = excluded.objid, objversion = excluded.objversion,
			prevobjverid = excluded.prevobjverid, filehash = excluded.filehash, minline = least(f.minline, excluded.minline),
			maxline = greatest(f.maxline, excluded.maxline), parsed = excluded.parsed, minversion = excluded.minversion, txid = excluded.txid;
	DELETE FROM sgvaultindex.filelines AS l USING tmpindexfiles t
		WHERE l.repid = spaddupdateindexdata.repid AND l.objverid = t.objverid AND l.linenumber BETWEEN t.minline AND t.maxline;
	INSERT INTO sgvaultindex.linehashes (repid, linehash, linelength, linetext)
		SELECT DISTINCT ON (t.linehash) spaddupdateindexdata.repid, t.linehash, t.linelength, t.linetext FROM tmpindexlines t
		ON CONFLICT ON CONSTRAINT linehashes_pkey DO NOTHING;
	INSERT INTO sgvaultindex.filelines (repid, objverid, linenumber, linehash)
		SELECT spaddupdateindexdata.repid, t.objverid, t.linenumber, t.linehash FROM tmpindexlines t
		ON CONFLICT ON CONSTRAINT filelines_pkey DO UPDATE SET linehash = excluded.linehash;
	returnvalue := 0;
END
$$
GO
-- Removes the index data of file versions: xml holds <f v="objverid"/> elements.
DROP PROCEDURE IF EXISTS sgvaultindex.spdelindexdatabyobjverids
GO
CREATE PROCEDURE sgvaultindex.spdelindexdatabyobjverids(
	repid integer DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	CREATE TEMP TABLE IF NOT EXISTS tmpobjverids (objverid bigint) ON COMMIT DROP;
	DELETE FROM tmpobjverids;
	INSERT INTO tmpobjverids SELECT x.v FROM XMLTABLE('//f' PASSING sgvaultindex.fnxmldoc(spdelindexdatabyobjverids.xml) COLUMNS v bigint PATH '@v') AS x;
	DELETE FROM sgvaultindex.filelines AS l USING tmpobjverids t WHERE l.repid = spdelindexdatabyobjverids.repid AND l.objverid = t.objverid;
	DELETE FROM sgvaultindex.indexedfiles AS f USING tmpobjverids t WHERE f.repid = spdelindexdatabyobjverids.repid AND f.objverid = t.objverid;
	returnvalue := 0;
END
$$
GO
-- Removes line texts no file line uses any more: xml holds <h a b c d/> hashes to check.
DROP PROCEDURE IF EXISTS sgvaultindex.spdelunusedlinehashes
GO
CREATE PROCEDURE sgvaultindex.spdelunusedlinehashes(
	repid integer DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	DELETE FROM sgvaultindex.linehashes AS h
		WHERE h.repid = spdelunusedlinehashes.repid
		AND h.linehash IN (SELECT sgvaultindex.fnhash(x.a, x.b, x.c, x.d)
			FROM XMLTABLE('//h' PASSING sgvaultindex.fnxmldoc(spdelunusedlinehashes.xml) COLUMNS a bigint PATH '@a', b bigint PATH '@b', c bigint PATH '@c', d bigint PATH '@d') AS x)
		AND NOT EXISTS (SELECT 1 FROM sgvaultindex.filelines l WHERE l.repid = h.repid AND l.linehash = h.linehash);
	returnvalue := 0;
END
$$
GO
-- Sets the index status of file versions: xml holds <f vid id v t/> (version id, object id, version, status).
DROP PROCEDURE IF EXISTS sgvaultindex.spupdateobjveridsindexstatus
GO
CREATE PROCEDURE sgvaultindex.spupdateobjveridsindexstatus(
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	INSERT INTO sgvaultindex.indexedfiles AS f (repid, objverid, objid, objversion, indexstatus, txid)
		SELECT DISTINCT ON (x.vid) spupdateobjveridsindexstatus.repid, x.vid, coalesce(x.id, 0), coalesce(x.v, 0), coalesce(x.t, 0), coalesce(spupdateobjveridsindexstatus.txid, 0)
		FROM XMLTABLE('//f' PASSING sgvaultindex.fnxmldoc(spupdateobjveridsindexstatus.xml)
			COLUMNS vid bigint PATH '@vid', id bigint PATH '@id', v bigint PATH '@v', t integer PATH '@t') AS x
		ON CONFLICT ON CONSTRAINT indexedfiles_pkey DO UPDATE SET indexstatus = excluded.indexstatus, txid = excluded.txid;
	returnvalue := 0;
END
$$
GO
-- Logs an item the index service could not index (logdate defaults to now, UTC).
DROP PROCEDURE IF EXISTS sgvaultindex.spaddactivitylogitem
GO
CREATE PROCEDURE sgvaultindex.spaddactivitylogitem(
	repid integer DEFAULT NULL,
	logtype integer DEFAULT 0,
	objid bigint DEFAULT 0,
	fullpathhash bytea DEFAULT NULL,
	fullpath text DEFAULT '',
	description text DEFAULT '',
	logdate timestamp DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	INSERT INTO sgvaultindex.activitylog (repid, logtype, objid, fullpathhash, fullpath, description, logdate)
		VALUES (spaddactivitylogitem.repid, coalesce(spaddactivitylogitem.logtype, 0), coalesce(spaddactivitylogitem.objid, 0),
			spaddactivitylogitem.fullpathhash, coalesce(spaddactivitylogitem.fullpath, ''), coalesce(spaddactivitylogitem.description, ''),
			coalesce(spaddactivitylogitem.logdate, timezone('utc', now())));
	returnvalue := 0;
END
$$
GO
-- Find in files: the lines of the given file versions (xml holds <o v="objverid"/>) that match searchstring (see
-- fnsearchpattern; matchcase <> 1 ignores case): objverid, objid, objversion, line number, line text, ordered by
-- version and line.
DROP PROCEDURE IF EXISTS sgvaultindex.spfindinfiles
GO
CREATE PROCEDURE sgvaultindex.spfindinfiles(
	repid integer DEFAULT NULL,
	searchstring text DEFAULT NULL,
	matchcase boolean DEFAULT false,
	matchword boolean DEFAULT false,
	patternmatch integer DEFAULT 0,
	wordchars text DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
	v_pat text := sgvaultindex.fnsearchpattern(spfindinfiles.searchstring, spfindinfiles.matchword, spfindinfiles.patternmatch, spfindinfiles.wordchars);
BEGIN
	OPEN rs1 FOR SELECT f.objverid, f.objid, f.objversion, l.linenumber, h.linetext
		FROM XMLTABLE('//o' PASSING sgvaultindex.fnxmldoc(spfindinfiles.xml) COLUMNS v bigint PATH '@v') AS x
		JOIN sgvaultindex.indexedfiles f ON f.repid = spfindinfiles.repid AND f.objverid = x.v
		JOIN sgvaultindex.filelines l ON l.repid = f.repid AND l.objverid = f.objverid
		JOIN sgvaultindex.linehashes h ON h.repid = l.repid AND h.linehash = l.linehash
		WHERE CASE WHEN coalesce(spfindinfiles.matchcase, false) THEN h.linetext ~ v_pat ELSE h.linetext ~* v_pat END
		ORDER BY f.objverid, l.linenumber;
	returnvalue := 0;
END
$$
GO
