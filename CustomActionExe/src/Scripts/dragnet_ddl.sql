-- sgdragnet: the Fortress (work-item tracking) database, as a PostgreSQL schema (see the SQL Server stand-in): its tables,
-- the stored procedures that MantisSQLService and VaultServiceSQL call (PostgreSQL procedures named sp<name>, parameters
-- named as the T-SQL ones without @, result sets as the cursors rs1, rs2, ..., return status in INOUT returnvalue) and
-- the data of a new database. Users and groups are the shared ones of sgmaster (users, groups, groupmembers); a project's
-- groups are the sgmaster groups with ownertype 'P' and ownerid = the project ID. The installer splits this file on GO
-- lines. Its collation marker is kept inside this comment: --INSTALL_USE CCCCCCCC
DO $$
BEGIN
	IF NOT EXISTS (SELECT 1 FROM pg_type t JOIN pg_namespace n ON n.oid = t.typnamespace WHERE t.typname = 'tinyint' AND n.nspname = 'public') THEN
		CREATE DOMAIN public.tinyint AS smallint CHECK (VALUE BETWEEN 0 AND 255);
	END IF;
END
$$
GO
CREATE SCHEMA IF NOT EXISTS sgdragnet
GO
-- schemaversion is what the installer reads; externaluserid is the sgmaster user that external submissions are filed under
CREATE TABLE IF NOT EXISTS sgdragnet.dragnetsettings (
	schemaversion text NOT NULL
)
GO
ALTER TABLE sgdragnet.dragnetsettings ADD COLUMN IF NOT EXISTS externaluserid integer NULL
GO
-- Fortress settings of an sgmaster user
CREATE TABLE IF NOT EXISTS sgdragnet.tblusersettings (
	userid integer PRIMARY KEY,
	htmlemail integer NOT NULL DEFAULT 1
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tblsessions (
	authtoken text PRIMARY KEY,
	userid integer NOT NULL,
	created timestamp NOT NULL DEFAULT timezone('utc', now()),
	lastactivity timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tblprojects (
	projectid serial PRIMARY KEY,
	name text NOT NULL,
	description text NULL,
	active integer NOT NULL DEFAULT 1,
	allowexternalsubmission integer NOT NULL DEFAULT 0,
	allowpublicitems integer NOT NULL DEFAULT 0,
	createdate timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE UNIQUE INDEX IF NOT EXISTS ixprojects_name ON sgdragnet.tblprojects (lower(name))
GO
-- access to a project: jointype U (user) or G (group), xid the user or group ID, accesslevel N/R/M/F
CREATE TABLE IF NOT EXISTS sgdragnet.tblprojectaccess (
	projectid integer NOT NULL REFERENCES sgdragnet.tblprojects (projectid) ON DELETE CASCADE,
	xid integer NOT NULL,
	jointype char(1) NOT NULL,
	accesslevel char(1) NOT NULL DEFAULT 'R',
	PRIMARY KEY (projectid, xid, jointype)
)
GO
-- groups that see the public items of a project
CREATE TABLE IF NOT EXISTS sgdragnet.tblprojectpublicgroups (
	projectid integer NOT NULL REFERENCES sgdragnet.tblprojects (projectid) ON DELETE CASCADE,
	groupid integer NOT NULL,
	PRIMARY KEY (projectid, groupid)
)
GO
-- list values; status 1 = offered for new items (DbStatus.Enabled), 0 = disabled
CREATE TABLE IF NOT EXISTS sgdragnet.tblitemtypes (
	itemtypeid serial PRIMARY KEY,
	label text NOT NULL,
	status integer NOT NULL DEFAULT 1
)
GO
-- statustype: 0 open, 1 resolved (pending), 2 completed (closed)
CREATE TABLE IF NOT EXISTS sgdragnet.tblitemstatuses (
	statusid serial PRIMARY KEY,
	label text NOT NULL,
	statustype integer NOT NULL DEFAULT 0,
	status integer NOT NULL DEFAULT 1
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tblitempriorities (
	priorityid serial PRIMARY KEY,
	label text NOT NULL,
	status integer NOT NULL DEFAULT 1
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tblplatforms (
	platformid serial PRIMARY KEY,
	label text NOT NULL,
	status integer NOT NULL DEFAULT 1
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tbltimeunits (
	timeunitid serial PRIMARY KEY,
	label text NOT NULL,
	minutes integer NOT NULL,
	status integer NOT NULL DEFAULT 1
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tbltimelogtypes (
	timelogtypeid serial PRIMARY KEY,
	label text NOT NULL,
	billable boolean NOT NULL DEFAULT false,
	status integer NOT NULL DEFAULT 1
)
GO
-- uid: the default assignee of new items in the category, resolveruid the default resolver (0 = none)
CREATE TABLE IF NOT EXISTS sgdragnet.tblcategories (
	categoryid serial PRIMARY KEY,
	projectid integer NOT NULL REFERENCES sgdragnet.tblprojects (projectid) ON DELETE CASCADE,
	label text NOT NULL,
	uid integer NOT NULL DEFAULT 0,
	resolveruid integer NOT NULL DEFAULT 0
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tblmilestones (
	milestoneid serial PRIMARY KEY,
	projectid integer NOT NULL REFERENCES sgdragnet.tblprojects (projectid) ON DELETE CASCADE,
	name text NOT NULL,
	description text NOT NULL DEFAULT '',
	goaldate timestamp NULL,
	active integer NOT NULL DEFAULT 1
)
GO
-- an item; its subject and text are its first message (msgid), the comments are its other messages. IDs 0 mean none.
CREATE TABLE IF NOT EXISTS sgdragnet.tblitems (
	itemid serial PRIMARY KEY,
	projectid integer NOT NULL REFERENCES sgdragnet.tblprojects (projectid) ON DELETE CASCADE,
	msgid integer NOT NULL DEFAULT 0,
	itemtypeid integer NOT NULL,
	statusid integer NOT NULL,
	assigneeuid integer NOT NULL DEFAULT 0,
	resolveruid integer NOT NULL DEFAULT 0,
	categoryid integer NOT NULL DEFAULT 0,
	milestoneid integer NOT NULL DEFAULT 0,
	priorityid integer NOT NULL,
	platformid integer NOT NULL,
	timeestimateduration integer NOT NULL DEFAULT 0,
	timeestimateunitid integer NOT NULL DEFAULT 0,
	version text NULL,
	custom1 text NULL,
	custom2 text NULL,
	duedate timestamp NULL,
	accesstype integer NOT NULL DEFAULT 0,
	creatoruid integer NOT NULL,
	created timestamp NOT NULL DEFAULT timezone('utc', now()),
	lastmodifieduid integer NOT NULL DEFAULT 0,
	lastmodified timestamp NULL,
	lastcommenteduid integer NOT NULL DEFAULT 0,
	lastcommented timestamp NULL,
	rawtags text NULL
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tblmessages (
	msgid serial PRIMARY KEY,
	itemid integer NOT NULL REFERENCES sgdragnet.tblitems (itemid) ON DELETE CASCADE,
	uid integer NOT NULL,
	posted timestamp NOT NULL DEFAULT timezone('utc', now()),
	subject text NULL,
	html integer NOT NULL DEFAULT 0,
	content text NOT NULL DEFAULT ''
)
GO
CREATE INDEX IF NOT EXISTS ixmessages_itemid ON sgdragnet.tblmessages (itemid)
GO
-- fileptr stands in for the text pointer that UpdateAttachmentFileData writes the chunks through
CREATE TABLE IF NOT EXISTS sgdragnet.tblattachments (
	attid serial PRIMARY KEY,
	msgid integer NOT NULL REFERENCES sgdragnet.tblmessages (msgid) ON DELETE CASCADE,
	uid integer NOT NULL DEFAULT 0,
	filename text NOT NULL,
	filecrc integer NOT NULL DEFAULT 0,
	filelength bigint NOT NULL DEFAULT 0,
	description text NULL,
	contenttype text NULL,
	created timestamp NOT NULL DEFAULT timezone('utc', now()),
	filedata bytea NOT NULL DEFAULT '\x'::bytea,
	fileptr bytea NOT NULL DEFAULT uuid_send(gen_random_uuid())
)
GO
CREATE INDEX IF NOT EXISTS ixattachments_fileptr ON sgdragnet.tblattachments (fileptr)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tblitemtags (
	itemid integer NOT NULL REFERENCES sgdragnet.tblitems (itemid) ON DELETE CASCADE,
	tag text NOT NULL,
	idx integer NOT NULL DEFAULT 0,
	PRIMARY KEY (itemid, tag)
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tblaudittrail (
	auditid serial PRIMARY KEY,
	itemid integer NOT NULL REFERENCES sgdragnet.tblitems (itemid) ON DELETE CASCADE,
	uid integer NOT NULL,
	whenchanged timestamp NOT NULL,
	fieldname text NOT NULL,
	oldvalue text NULL,
	newvalue text NULL
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tblitemcontentdiffs (
	diffid bigserial PRIMARY KEY,
	itemid integer NOT NULL REFERENCES sgdragnet.tblitems (itemid) ON DELETE CASCADE,
	uid integer NOT NULL DEFAULT 0,
	lastmodified timestamp NOT NULL,
	origline bigint NOT NULL,
	origcount bigint NOT NULL,
	origlines text NULL,
	modline bigint NOT NULL,
	modcount bigint NOT NULL,
	modlines text NULL
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tblvaultchangesetitems (
	msgid integer NOT NULL REFERENCES sgdragnet.tblmessages (msgid) ON DELETE CASCADE,
	repid integer NOT NULL,
	txid bigint NOT NULL,
	csiid bigint NOT NULL,
	version bigint NOT NULL,
	objverid bigint NOT NULL,
	path text NOT NULL
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tbltimelogentries (
	timelogentryid serial PRIMARY KEY,
	itemid integer NOT NULL REFERENCES sgdragnet.tblitems (itemid) ON DELETE CASCADE,
	uid integer NOT NULL,
	originated timestamp NOT NULL,
	timelogtypeid integer NOT NULL,
	duration integer NOT NULL,
	timeunitid integer NOT NULL,
	totalminutes integer NOT NULL,
	comment text NULL
)
GO
-- the two custom item fields (customid 1 and 2)
CREATE TABLE IF NOT EXISTS sgdragnet.tblcustomlabels (
	customid integer PRIMARY KEY,
	label text NOT NULL,
	usewithexternalsubmission integer NOT NULL DEFAULT 0,
	requiredfield integer NOT NULL DEFAULT 0
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tblkeyworddelimiters (
	delimiter text PRIMARY KEY,
	delimitertype integer NOT NULL DEFAULT 0
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tblserialnumbers (
	serialnumber text PRIMARY KEY,
	serialtype public.tinyint NOT NULL DEFAULT 0,
	added timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tbluserpreferences (
	uid integer NOT NULL,
	prefname text NOT NULL,
	prefvalue text NOT NULL DEFAULT '',
	PRIMARY KEY (uid, prefname)
)
GO
-- e-mail notification choices: projectid 0 holds the global ones; action is the notification action code
CREATE TABLE IF NOT EXISTS sgdragnet.tblemailnotifications (
	uid integer NOT NULL,
	projectid integer NOT NULL,
	itemtypeid integer NOT NULL,
	action integer NOT NULL,
	PRIMARY KEY (uid, projectid, itemtypeid, action)
)
GO
-- paged query results kept per session (authtoken) and query (querytoken)
CREATE TABLE IF NOT EXISTS sgdragnet.tblqueryresults (
	authtoken text NOT NULL,
	querytoken text NOT NULL,
	rownum integer NOT NULL,
	itemid integer NOT NULL,
	created timestamp NOT NULL DEFAULT timezone('utc', now()),
	PRIMARY KEY (authtoken, querytoken, rownum)
)
GO
CREATE TABLE IF NOT EXISTS sgdragnet.tblsavedqueries (
	queryid serial PRIMARY KEY,
	userid integer NOT NULL,
	name text NOT NULL,
	projectid integer NOT NULL DEFAULT 0,
	keywords text NULL,
	retrievecontents integer NOT NULL DEFAULT 0,
	rowlimit integer NOT NULL DEFAULT 0,
	dateareas public.tinyint NOT NULL DEFAULT 0,
	dateto timestamp NOT NULL DEFAULT '1900-01-01',
	datefrom timestamp NOT NULL DEFAULT '1900-01-01',
	keywordareas public.tinyint NOT NULL DEFAULT 0,
	version text NULL,
	custom1 text NULL,
	custom2 text NULL,
	accesstype integer NOT NULL DEFAULT -1,
	sort1 text NULL,
	s1ascending public.tinyint NOT NULL DEFAULT 1,
	sort2 text NULL,
	s2ascending public.tinyint NOT NULL DEFAULT 1,
	tagfiltertype public.tinyint NOT NULL DEFAULT 0,
	tags text NULL
)
GO
-- the filter values of a saved query (<qf type id label/> in the XML): type is QueryItemType (0 project .. 9 platform)
CREATE TABLE IF NOT EXISTS sgdragnet.tblsavedqueryfilters (
	queryid integer NOT NULL REFERENCES sgdragnet.tblsavedqueries (queryid) ON DELETE CASCADE,
	type integer NOT NULL,
	id integer NOT NULL,
	label text NOT NULL DEFAULT ''
)
GO
-- the Fortress plugins (as sgvault.tblplugins): called at work-item events
CREATE TABLE IF NOT EXISTS sgdragnet.tblplugins (
	urlhash bytea NOT NULL,
	name text NOT NULL,
	url text NOT NULL,
	triggerevents bigint NOT NULL DEFAULT 0,
	active boolean NOT NULL DEFAULT true,
	plugintype text NOT NULL DEFAULT 'SOAP',
	PRIMARY KEY (name, urlhash)
)
GO
-- helpers: user names, admin check, effective project access (0 none, 1 read, 2 modify, 3 full), ID lists
CREATE OR REPLACE FUNCTION sgdragnet.fnsplitints(s text) RETURNS SETOF integer
LANGUAGE sql IMMUTABLE AS $$
	SELECT x::integer FROM regexp_split_to_table(coalesce(s, ''), '\s*[,;]\s*') AS x WHERE x ~ '^\s*-?[0-9]+\s*$'
$$
GO
CREATE OR REPLACE FUNCTION sgdragnet.fnusername(nuid integer) RETURNS text
LANGUAGE sql STABLE AS $$
	SELECT u.name FROM sgmaster.users u WHERE u.userid = nuid
$$
GO
CREATE OR REPLACE FUNCTION sgdragnet.fnuserlogin(nuid integer) RETURNS text
LANGUAGE sql STABLE AS $$
	SELECT u.login FROM sgmaster.users u WHERE u.userid = nuid
$$
GO
CREATE OR REPLACE FUNCTION sgdragnet.fnisadmin(nuid integer) RETURNS boolean
LANGUAGE sql STABLE AS $$
	SELECT nuid = 1 OR EXISTS (SELECT 1 FROM sgmaster.groupmembers gm JOIN sgmaster.groups g ON g.groupid = gm.groupid
		WHERE gm.userid = nuid AND (g.groupid = 1 OR lower(g.name) = 'admin'))
$$
GO
CREATE OR REPLACE FUNCTION sgdragnet.fnaccessval(c text) RETURNS integer
LANGUAGE sql IMMUTABLE AS $$
	SELECT CASE upper(trim(coalesce(c, ''))) WHEN 'R' THEN 1 WHEN 'M' THEN 2 WHEN 'F' THEN 3 ELSE 0 END
$$
GO
CREATE OR REPLACE FUNCTION sgdragnet.fnaccesschar(n integer) RETURNS text
LANGUAGE sql IMMUTABLE AS $$
	SELECT CASE n WHEN 1 THEN 'R' WHEN 2 THEN 'M' WHEN 3 THEN 'F' ELSE 'N' END
$$
GO
-- a user's own entry wins over the entries of the user's groups; among groups the highest counts
CREATE OR REPLACE FUNCTION sgdragnet.fnprojectaccess(nuid integer, nprojectid integer) RETURNS integer
LANGUAGE sql STABLE AS $$
	SELECT CASE
		WHEN NOT EXISTS (SELECT 1 FROM sgmaster.users u WHERE u.userid = nuid AND u.active) THEN 0
		WHEN sgdragnet.fnisadmin(nuid) THEN 3
		WHEN EXISTS (SELECT 1 FROM sgdragnet.tblprojectaccess a WHERE a.projectid = nprojectid AND a.jointype = 'U' AND a.xid = nuid)
			THEN (SELECT sgdragnet.fnaccessval(a.accesslevel) FROM sgdragnet.tblprojectaccess a
				WHERE a.projectid = nprojectid AND a.jointype = 'U' AND a.xid = nuid)
		ELSE coalesce((SELECT max(sgdragnet.fnaccessval(a.accesslevel)) FROM sgdragnet.tblprojectaccess a
			JOIN sgmaster.groupmembers gm ON gm.groupid = a.xid
			WHERE a.projectid = nprojectid AND a.jointype = 'G' AND gm.userid = nuid), 0)
	END
$$
GO
-- where the access comes from: A (global admin), U (user), G (group), D (default: nothing assigned)
CREATE OR REPLACE FUNCTION sgdragnet.fnaccesstype(nuid integer, nprojectid integer) RETURNS text
LANGUAGE sql STABLE AS $$
	SELECT CASE
		WHEN sgdragnet.fnisadmin(nuid) THEN 'A'
		WHEN EXISTS (SELECT 1 FROM sgdragnet.tblprojectaccess a WHERE a.projectid = nprojectid AND a.jointype = 'U' AND a.xid = nuid) THEN 'U'
		WHEN EXISTS (SELECT 1 FROM sgdragnet.tblprojectaccess a JOIN sgmaster.groupmembers gm ON gm.groupid = a.xid
			WHERE a.projectid = nprojectid AND a.jointype = 'G' AND gm.userid = nuid) THEN 'G'
		ELSE 'D'
	END
$$
GO
-- an item is visible to users with read access to its project, and its public items also to the project's public groups
CREATE OR REPLACE FUNCTION sgdragnet.fncanseeitem(nuid integer, nitemid integer) RETURNS boolean
LANGUAGE sql STABLE AS $$
	SELECT EXISTS (SELECT 1 FROM sgdragnet.tblitems i WHERE i.itemid = nitemid AND (sgdragnet.fnprojectaccess(nuid, i.projectid) > 0
		OR (i.accesstype = 1 AND EXISTS (SELECT 1 FROM sgdragnet.tblprojectpublicgroups pg JOIN sgmaster.groupmembers gm ON gm.groupid = pg.groupid
			WHERE pg.projectid = i.projectid AND gm.userid = nuid))))
$$
GO
-- every item with the columns of the list layouts, named for the sort clause that QueryItems receives
CREATE OR REPLACE VIEW sgdragnet.vwitems AS
SELECT i.itemid AS iid, i.itemtypeid AS itypeid, coalesce(t.label, '') AS itype, coalesce(m.subject, '') AS idescription,
	i.accesstype AS iaccesstype, i.statusid AS istatusid, coalesce(s.label, '') AS istatus, coalesce(s.statustype, 0) AS istatustype,
	i.assigneeuid AS iassigneeid, coalesce(ua.name, '') AS iassignee, i.resolveruid AS iresolverid, coalesce(ur.name, '') AS iresolver,
	i.projectid AS iprojectid, p.name AS iproject, i.categoryid AS icategoryid, coalesce(c.label, '') AS icategory,
	i.milestoneid AS imilestoneid, coalesce(ms.name, '') AS imilestone, coalesce(ms.name, '') AS imilestonename,
	i.priorityid AS ipriorityid, coalesce(pr.label, '') AS ipriority, i.platformid AS iplatformid, coalesce(pl.label, '') AS iplatform,
	i.timeestimateduration AS itimeestimate, i.timeestimateunitid AS itimeestimateunitid, coalesce(tu.label, '') AS itimeestimateunit,
	(i.timeestimateduration * coalesce(tu.minutes, 0))::integer AS itimeestimateminutes,
	i.creatoruid AS ireporterid, coalesce(uc.name, '') AS ireporter, i.created AS icreated,
	i.lastmodifieduid AS ilastmodifieduid, coalesce(um.name, '') AS ilastmodifieduser, i.lastmodified AS ilastmodified,
	i.lastcommenteduid AS ilastcommenteduid, coalesce(ul.name, '') AS ilastcommenteduser, i.lastcommented AS ilastcommented,
	coalesce(m.content, '') AS idetails, i.version AS iversion, coalesce(m.html, 0) AS ihtml, i.custom1 AS icustom1, i.custom2 AS icustom2,
	i.duedate AS iduedate, ms.goaldate AS imilestonegoaldate, i.rawtags AS itags, i.msgid AS imsgid,
	-- the priority's rank, the order of the Priority sort: Low, Normal (ID 1, the default of new items), High, Urgent, later ones by ID
	CASE i.priorityid WHEN 1 THEN 2 WHEN 2 THEN 1 ELSE i.priorityid END AS ipriorityrank
FROM sgdragnet.tblitems i
JOIN sgdragnet.tblprojects p ON p.projectid = i.projectid
LEFT JOIN sgdragnet.tblmessages m ON m.msgid = i.msgid
LEFT JOIN sgdragnet.tblitemtypes t ON t.itemtypeid = i.itemtypeid
LEFT JOIN sgdragnet.tblitemstatuses s ON s.statusid = i.statusid
LEFT JOIN sgdragnet.tblitempriorities pr ON pr.priorityid = i.priorityid
LEFT JOIN sgdragnet.tblplatforms pl ON pl.platformid = i.platformid
LEFT JOIN sgdragnet.tblcategories c ON c.categoryid = i.categoryid
LEFT JOIN sgdragnet.tblmilestones ms ON ms.milestoneid = i.milestoneid
LEFT JOIN sgdragnet.tbltimeunits tu ON tu.timeunitid = i.timeestimateunitid
LEFT JOIN sgmaster.users ua ON ua.userid = i.assigneeuid
LEFT JOIN sgmaster.users ur ON ur.userid = i.resolveruid
LEFT JOIN sgmaster.users uc ON uc.userid = i.creatoruid
LEFT JOIN sgmaster.users um ON um.userid = i.lastmodifieduid
LEFT JOIN sgmaster.users ul ON ul.userid = i.lastcommenteduid
GO
-- the 42-column layout of the query calls (MantisSQLService.RetrieveQueriedItems); details empty unless asked for
CREATE OR REPLACE FUNCTION sgdragnet.fnitemlist(nids integer[], bcontents boolean) RETURNS TABLE (
	c0 integer, c1 integer, c2 text, c3 text, c4 integer, c5 integer, c6 text, c7 integer, c8 text, c9 integer, c10 text,
	c11 integer, c12 text, c13 integer, c14 text, c15 integer, c16 text, c17 integer, c18 text, c19 integer, c20 text,
	c21 integer, c22 integer, c23 text, c24 integer, c25 integer, c26 text, c27 timestamp, c28 integer, c29 text, c30 timestamp,
	c31 integer, c32 text, c33 timestamp, c34 text, c35 text, c36 integer, c37 text, c38 text, c39 timestamp, c40 timestamp, c41 text)
LANGUAGE sql STABLE AS $$
	SELECT v.iid, v.itypeid, v.itype, v.idescription, v.iaccesstype, v.istatusid, v.istatus, v.iassigneeid, v.iassignee,
		v.iresolverid, v.iresolver, v.iprojectid, v.iproject, v.icategoryid, v.icategory, v.imilestoneid, v.imilestone,
		v.ipriorityid, v.ipriority, v.iplatformid, v.iplatform, v.itimeestimate, v.itimeestimateunitid, v.itimeestimateunit,
		v.itimeestimateminutes, v.ireporterid, v.ireporter, v.icreated, v.ilastmodifieduid, v.ilastmodifieduser, v.ilastmodified,
		v.ilastcommenteduid, v.ilastcommenteduser, v.ilastcommented, CASE WHEN bcontents THEN v.idetails ELSE '' END,
		v.iversion, v.ihtml, v.icustom1, v.icustom2, v.iduedate, v.imilestonegoaldate, v.itags
	FROM unnest(nids) WITH ORDINALITY AS x(id, n) JOIN sgdragnet.vwitems v ON v.iid = x.id ORDER BY x.n
$$
GO
-- the 43-column layout of one item (MantisSQLService.RetrieveMantisFullItemDetails)
CREATE OR REPLACE FUNCTION sgdragnet.fnitemfull(nitemid integer) RETURNS TABLE (
	c0 integer, c1 integer, c2 integer, c3 text, c4 integer, c5 integer, c6 text, c7 integer, c8 text, c9 integer, c10 text,
	c11 integer, c12 text, c13 integer, c14 text, c15 integer, c16 text, c17 integer, c18 text, c19 integer, c20 text,
	c21 integer, c22 integer, c23 text, c24 integer, c25 integer, c26 text, c27 timestamp, c28 integer, c29 text, c30 timestamp,
	c31 integer, c32 text, c33 timestamp, c34 text, c35 text, c36 text, c37 timestamp, c38 timestamp, c39 text,
	c40 text, c41 integer, c42 text)
LANGUAGE sql STABLE AS $$
	SELECT v.iid, v.imsgid, v.itypeid, v.itype, v.iaccesstype, v.istatusid, v.istatus, v.iassigneeid, v.iassignee,
		v.iresolverid, v.iresolver, v.iprojectid, v.iproject, v.icategoryid, v.icategory, v.imilestoneid, v.imilestone,
		v.ipriorityid, v.ipriority, v.iplatformid, v.iplatform, v.itimeestimate, v.itimeestimateunitid, v.itimeestimateunit,
		v.itimeestimateminutes, v.ireporterid, v.ireporter, v.icreated, v.ilastmodifieduid, v.ilastmodifieduser,
		coalesce(v.ilastmodified, v.icreated), v.ilastcommenteduid, v.ilastcommenteduser, coalesce(v.ilastcommented, v.icreated),
		v.iversion, v.icustom1, v.icustom2, v.iduedate, v.imilestonegoaldate, v.itags, v.idescription, v.ihtml, v.idetails
	FROM sgdragnet.vwitems v WHERE v.iid = nitemid
$$
GO
-- keeps an item's tags from <tag name idx/> XML (XmlFmtItemTags) and its raw tag text
CREATE OR REPLACE FUNCTION sgdragnet.fnsetitemtags(nitemid integer, strxml text) RETURNS void
LANGUAGE plpgsql AS $$
BEGIN
	DELETE FROM sgdragnet.tblitemtags t WHERE t.itemid = nitemid;
	IF strxml IS NOT NULL AND strxml <> '' THEN
		INSERT INTO sgdragnet.tblitemtags (itemid, tag, idx)
			SELECT nitemid, x.name, min(x.idx) FROM XMLTABLE('//tag' PASSING CAST(strxml AS xml) COLUMNS name text PATH '@name', idx integer PATH '@idx') x
			WHERE coalesce(x.name, '') <> '' GROUP BY x.name;
	END IF;
END
$$
GO
-- records a changed field in the audit trail
CREATE OR REPLACE FUNCTION sgdragnet.fnaudit(nitemid integer, nuid integer, dtwhen timestamp, strfield text, stroldval text, strnewval text) RETURNS void
LANGUAGE sql AS $$
	INSERT INTO sgdragnet.tblaudittrail (itemid, uid, whenchanged, fieldname, oldvalue, newvalue)
		SELECT nitemid, nuid, dtwhen, strfield, stroldval, strnewval WHERE stroldval IS DISTINCT FROM strnewval
$$
GO
-- the time-log layout (MantisSQLService.RetrieveMantisTimeLogEntry) of an item's entries, or only of the listed entry IDs
CREATE OR REPLACE FUNCTION sgdragnet.fntimelogentries(nitemid integer, nids integer[]) RETURNS TABLE (
	c0 integer, c1 integer, c2 timestamp, c3 integer, c4 integer, c5 integer, c6 integer, c7 text, c8 text, c9 text, c10 text)
LANGUAGE sql STABLE AS $$
	SELECT e.timelogentryid, e.uid, e.originated, e.timelogtypeid, e.duration, e.timeunitid, e.totalminutes, e.comment, u.login,
		coalesce(t.label, ''), coalesce(tu.label, '')
	FROM sgdragnet.tbltimelogentries e
	LEFT JOIN sgmaster.users u ON u.userid = e.uid
	LEFT JOIN sgdragnet.tbltimelogtypes t ON t.timelogtypeid = e.timelogtypeid
	LEFT JOIN sgdragnet.tbltimeunits tu ON tu.timeunitid = e.timeunitid
	WHERE e.itemid = nitemid AND (nids IS NULL OR e.timelogentryid = ANY (nids))
	ORDER BY e.originated, e.timelogentryid
$$
GO
-- the items visible to a user that match the filters of QueryItems, in sort order (sqlsort: an ORDER BY over vwitems columns; empty values sort as in SQL Server: first ascending, last descending)
CREATE OR REPLACE FUNCTION sgdragnet.fnqueryitems(nuid integer, nrowlimit integer, ndateareas integer, ntimefrom integer, ntimeto integer,
	dtfrom timestamp, dtto timestamp, bcasesensitive boolean, ballinclusive boolean, nkeywordareas integer, strxmlkeywords text,
	strprojects text, nprojectid integer, strcategories text, strmilestones text, strtypes text, strstatuses text, strpriorities text,
	strassignees text, strresolvers text, strreporters text, strplatforms text, strversion text, strcustom1 text, strcustom2 text,
	naccesstype integer, strsort text, bnotags boolean, strxmlanytags text, strxmlalltags text) RETURNS integer[]
LANGUAGE plpgsql STABLE AS $$
DECLARE
	nids integer[];
	nsorted integer[];
	anytags text[];
	alltags text[];
	phrases text[];
BEGIN
	IF strxmlanytags IS NOT NULL AND strxmlanytags <> '' THEN
		SELECT array_agg(lower(x.name)) INTO anytags FROM XMLTABLE('//tag' PASSING CAST(strxmlanytags AS xml) COLUMNS name text PATH '@name') x;
	END IF;
	IF strxmlalltags IS NOT NULL AND strxmlalltags <> '' THEN
		SELECT array_agg(lower(x.name)) INTO alltags FROM XMLTABLE('//tag' PASSING CAST(strxmlalltags AS xml) COLUMNS name text PATH '@name') x;
	END IF;
	-- keywords: the words of one phrase must appear in that order; * and ? are wildcards
	IF strxmlkeywords IS NOT NULL AND strxmlkeywords <> '' AND coalesce(nkeywordareas, 0) > 0 THEN
		SELECT array_agg(p.pat) INTO phrases FROM (
			SELECT '%' || string_agg(replace(replace(replace(replace(x.word, '%', '\%'), '_', '\_'), '*', '%'), '?', '_'), '%' ORDER BY x.idx) || '%' AS pat
			FROM XMLTABLE('//kw' PASSING CAST(strxmlkeywords AS xml) COLUMNS word text PATH '@word', phrase integer PATH '@phrase', idx integer PATH '@idx') x
			WHERE coalesce(x.word, '') <> '' GROUP BY coalesce(x.phrase, x.idx)) p;
	END IF;
	SELECT array_agg(v.iid) INTO nids FROM sgdragnet.vwitems v
	WHERE sgdragnet.fncanseeitem(nuid, v.iid)
		AND (coalesce(nprojectid, 0) <= 0 OR v.iprojectid = nprojectid)
		AND (strprojects IS NULL OR coalesce(nprojectid, 0) > 0 OR v.iprojectid IN (SELECT sgdragnet.fnsplitints(strprojects)))
		AND (strcategories IS NULL OR v.icategoryid IN (SELECT sgdragnet.fnsplitints(strcategories)))
		AND (strmilestones IS NULL OR v.imilestoneid IN (SELECT sgdragnet.fnsplitints(strmilestones)))
		AND (strtypes IS NULL OR v.itypeid IN (SELECT sgdragnet.fnsplitints(strtypes)))
		AND (strstatuses IS NULL OR v.istatusid IN (SELECT sgdragnet.fnsplitints(strstatuses)))
		AND (strpriorities IS NULL OR v.ipriorityid IN (SELECT sgdragnet.fnsplitints(strpriorities)))
		AND (strassignees IS NULL OR v.iassigneeid IN (SELECT sgdragnet.fnsplitints(strassignees)))
		AND (strresolvers IS NULL OR v.iresolverid IN (SELECT sgdragnet.fnsplitints(strresolvers)))
		AND (strreporters IS NULL OR v.ireporterid IN (SELECT sgdragnet.fnsplitints(strreporters)))
		AND (strplatforms IS NULL OR v.iplatformid IN (SELECT sgdragnet.fnsplitints(strplatforms)))
		AND (strversion IS NULL OR lower(v.iversion) = lower(strversion))
		AND (strcustom1 IS NULL OR lower(v.icustom1) LIKE '%' || lower(strcustom1) || '%')
		AND (strcustom2 IS NULL OR lower(v.icustom2) LIKE '%' || lower(strcustom2) || '%')
		AND (naccesstype IS NULL OR naccesstype < 0 OR v.iaccesstype = naccesstype)
		AND (ntimefrom IS NULL OR v.itimeestimateminutes >= greatest(ntimefrom, 0))
		AND (ntimeto IS NULL OR v.itimeestimateminutes <= greatest(ntimeto, 0))
		AND (coalesce(ndateareas, 0) = 0 OR (dtfrom IS NULL AND dtto IS NULL)
			OR ((ndateareas & 1) <> 0 AND v.icreated >= coalesce(dtfrom, '-infinity') AND v.icreated <= coalesce(dtto, 'infinity'))
			OR ((ndateareas & 2) <> 0 AND v.ilastmodified >= coalesce(dtfrom, '-infinity') AND v.ilastmodified <= coalesce(dtto, 'infinity'))
			OR ((ndateareas & 4) <> 0 AND v.ilastcommented >= coalesce(dtfrom, '-infinity') AND v.ilastcommented <= coalesce(dtto, 'infinity')))
		AND (NOT coalesce(bnotags, false) OR NOT EXISTS (SELECT 1 FROM sgdragnet.tblitemtags t WHERE t.itemid = v.iid))
		AND (anytags IS NULL OR EXISTS (SELECT 1 FROM sgdragnet.tblitemtags t WHERE t.itemid = v.iid AND lower(t.tag) = ANY (anytags)))
		AND (alltags IS NULL OR (SELECT count(DISTINCT lower(t.tag)) FROM sgdragnet.tblitemtags t WHERE t.itemid = v.iid AND lower(t.tag) = ANY (alltags))
			= (SELECT count(DISTINCT a) FROM unnest(alltags) a))
		AND (phrases IS NULL OR (CASE WHEN coalesce(ballinclusive, false) THEN
			NOT EXISTS (SELECT 1 FROM unnest(phrases) ph WHERE NOT sgdragnet.fnitemmatches(v.iid, ph, nkeywordareas, bcasesensitive))
			ELSE EXISTS (SELECT 1 FROM unnest(phrases) ph WHERE sgdragnet.fnitemmatches(v.iid, ph, nkeywordareas, bcasesensitive)) END));
	IF nids IS NULL THEN
		RETURN '{}';
	END IF;
	IF strsort IS NOT NULL AND strsort ~* '^\s*ORDER BY\s+[A-Za-z0-9_.]+\s+(ASC|DESC)(\s*,\s*[A-Za-z0-9_.]+\s+(ASC|DESC))*\s*$' THEN
		BEGIN
			EXECUTE 'SELECT array_agg(s.iid ORDER BY s.rn) FROM (SELECT v.iid, row_number() OVER (' || regexp_replace(regexp_replace(strsort, '\mASC\M', 'ASC NULLS FIRST', 'gi'), '\mDESC\M', 'DESC NULLS LAST', 'gi') || ', v.iid DESC) AS rn
				FROM sgdragnet.vwitems v WHERE v.iid = ANY ($1)) s' INTO nsorted USING nids;
		EXCEPTION WHEN undefined_column OR syntax_error THEN
			nsorted := NULL;
		END;
	END IF;
	IF nsorted IS NULL THEN
		SELECT array_agg(x ORDER BY x DESC) INTO nsorted FROM unnest(nids) x;
	END IF;
	IF coalesce(nrowlimit, 0) > 0 THEN
		nsorted := nsorted[1:nrowlimit];
	END IF;
	RETURN nsorted;
END
$$
GO
-- whether an item's text (areas: 1 subject, 2 details, 4 comments, 8 tags) matches a LIKE pattern
CREATE OR REPLACE FUNCTION sgdragnet.fnitemmatches(nitemid integer, strpattern text, nareas integer, bcasesensitive boolean) RETURNS boolean
LANGUAGE sql STABLE AS $$
	SELECT EXISTS (SELECT 1 FROM sgdragnet.tblitems i JOIN sgdragnet.tblmessages m ON m.itemid = i.itemid WHERE i.itemid = nitemid AND (
		((nareas & 1) <> 0 AND m.msgid = i.msgid AND CASE WHEN bcasesensitive THEN m.subject LIKE strpattern ELSE m.subject ILIKE strpattern END)
		OR ((nareas & 2) <> 0 AND m.msgid = i.msgid AND CASE WHEN bcasesensitive THEN m.content LIKE strpattern ELSE m.content ILIKE strpattern END)
		OR ((nareas & 4) <> 0 AND m.msgid <> i.msgid AND CASE WHEN bcasesensitive THEN coalesce(m.subject, '') || ' ' || m.content LIKE strpattern
			ELSE coalesce(m.subject, '') || ' ' || m.content ILIKE strpattern END)
		OR ((nareas & 8) <> 0 AND m.msgid = i.msgid AND CASE WHEN bcasesensitive THEN coalesce(i.rawtags, '') LIKE strpattern ELSE coalesce(i.rawtags, '') ILIKE strpattern END)))
$$
GO
-- a facet cloud: label, ID, count, weight (count / largest count)
CREATE OR REPLACE FUNCTION sgdragnet.fncloud(labels text[], ids integer[]) RETURNS TABLE (c0 text, c1 integer, c2 integer, c3 float8)
LANGUAGE sql IMMUTABLE AS $$
	SELECT g.label, g.id, g.n::integer, g.n::float8 / max(g.n) OVER () FROM (
		SELECT coalesce(x.label, '') AS label, x.id, count(*) AS n FROM unnest(labels, ids) AS x(label, id) GROUP BY coalesce(x.label, ''), x.id) g
	ORDER BY g.label
$$
GO
-- replaces a saved query's filter values from <qf type id label/>
CREATE OR REPLACE FUNCTION sgdragnet.fnsetqueryfilters(nqueryid integer, strxml text) RETURNS void
LANGUAGE plpgsql AS $$
BEGIN
	DELETE FROM sgdragnet.tblsavedqueryfilters f WHERE f.queryid = nqueryid;
	IF strxml IS NOT NULL AND strxml <> '' THEN
		INSERT INTO sgdragnet.tblsavedqueryfilters (queryid, type, id, label)
			SELECT nqueryid, x.type, x.id, coalesce(x.label, '') FROM XMLTABLE('//qf' PASSING CAST(strxml AS xml)
				COLUMNS type integer PATH '@type', id integer PATH '@id', label text PATH '@label') x
			WHERE x.type IS NOT NULL AND x.id IS NOT NULL;
	END IF;
END
$$
GO
-- ==== users, logins and sessions (the users are sgmaster's) ====
-- the login's user: ID, password digest, login, name, e-mail, user type, auth type, AD domain, active
DROP PROCEDURE IF EXISTS sgdragnet.spgetlogininfo
GO
CREATE PROCEDURE sgdragnet.spgetlogininfo(
	login text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT u.userid, u.password, u.login, u.name, u.email, u.usertype, u.authtype, u.authdomain, u.active
		FROM sgmaster.users u WHERE lower(u.login) = lower(spgetlogininfo.login);
END
$$
GO
-- the login of a session, or of a live Vault login whose server session ID (sgvault.tblsessions) is the ticket;
-- 51006 for an unknown session
DROP PROCEDURE IF EXISTS sgdragnet.spcheckauth
GO
CREATE PROCEDURE sgdragnet.spcheckauth(
	authtoken text DEFAULT NULL,
	INOUT login text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	nuid integer;
BEGIN
	SELECT s.userid INTO nuid FROM sgdragnet.tblsessions s WHERE s.authtoken = spcheckauth.authtoken;
	IF nuid IS NULL THEN
		SELECT v.userid INTO nuid FROM sgvault.tblsessions v WHERE v.sessionid = spcheckauth.authtoken;
	END IF;
	IF nuid IS NULL THEN
		login := NULL;
		returnvalue := 51006;
		RETURN;
	END IF;
	UPDATE sgdragnet.tblsessions AS s SET lastactivity = timezone('utc', now()) WHERE s.authtoken = spcheckauth.authtoken;
	login := sgdragnet.fnuserlogin(nuid);
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spcreatesession
GO
CREATE PROCEDURE sgdragnet.spcreatesession(
	userid integer DEFAULT NULL,
	authtoken text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	INSERT INTO sgdragnet.tblsessions AS s (authtoken, userid) VALUES (authtoken, userid)
		ON CONFLICT ON CONSTRAINT tblsessions_pkey DO UPDATE SET userid = EXCLUDED.userid, lastactivity = timezone('utc', now());
END
$$
GO
-- ends a session and drops its paged query results
DROP PROCEDURE IF EXISTS sgdragnet.spdeletesession
GO
CREATE PROCEDURE sgdragnet.spdeletesession(
	authtoken text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgdragnet.tblqueryresults q WHERE q.authtoken = spdeletesession.authtoken;
	DELETE FROM sgdragnet.tblsessions s WHERE s.authtoken = spdeletesession.authtoken;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spupdatesessionactivity
GO
CREATE PROCEDURE sgdragnet.spupdatesessionactivity(
	uid integer DEFAULT NULL,
	authtoken text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgdragnet.tblsessions AS s SET lastactivity = timezone('utc', now())
		WHERE s.authtoken = spupdatesessionactivity.authtoken AND s.userid = uid;
	IF NOT FOUND AND authtoken IS NOT NULL AND uid IS NOT NULL THEN
		INSERT INTO sgdragnet.tblsessions (authtoken, userid) VALUES (authtoken, uid) ON CONFLICT DO NOTHING;
	END IF;
END
$$
GO
-- the user external submissions are filed under (no row when there is none)
DROP PROCEDURE IF EXISTS sgdragnet.spgetexternaluserid
GO
CREATE PROCEDURE sgdragnet.spgetexternaluserid(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT d.externaluserid FROM sgdragnet.dragnetsettings d WHERE d.externaluserid IS NOT NULL LIMIT 1;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spgetbasicuserinfo
GO
CREATE PROCEDURE sgdragnet.spgetbasicuserinfo(
	uid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgmaster.users u WHERE u.userid = uid) THEN
		returnvalue := 51406;
	END IF;
	OPEN rs1 FOR SELECT u.userid, u.login, u.name, u.email, u.active FROM sgmaster.users u WHERE u.userid = uid;
END
$$
GO
-- a user, one row per group (group ID 0 when in none): DBConst.MUserGroupListReader_*
DROP PROCEDURE IF EXISTS sgdragnet.spgetuserinfo
GO
CREATE PROCEDURE sgdragnet.spgetuserinfo(
	authuid integer DEFAULT NULL,
	uid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgmaster.users u WHERE u.userid = uid) THEN
		returnvalue := 51406;
	END IF;
	OPEN rs1 FOR SELECT u.login, u.name, u.email, u.active, u.authtype, u.authdomain, coalesce(us.htmlemail, 1),
			coalesce(g.groupid, 0), CASE WHEN g.ownertype = 'P' THEN coalesce(g.ownerid, 0) ELSE 0 END, coalesce(p.name, ''),
			CASE WHEN coalesce(g.active, false) THEN 1 ELSE 0 END, coalesce(g.name, '')
		FROM sgmaster.users u
		LEFT JOIN sgdragnet.tblusersettings us ON us.userid = u.userid
		LEFT JOIN sgmaster.groupmembers gm ON gm.userid = u.userid
		LEFT JOIN sgmaster.groups g ON g.groupid = gm.groupid
		LEFT JOIN sgdragnet.tblprojects p ON g.ownertype = 'P' AND p.projectid = g.ownerid
		WHERE u.userid = uid ORDER BY g.groupid;
END
$$
GO
-- every user (of a project when projectid > 0): DBConst.MUserReader_*
DROP PROCEDURE IF EXISTS sgdragnet.splistusers
GO
CREATE PROCEDURE sgdragnet.splistusers(
	projectid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT u.userid, u.login, u.name, u.email, u.active, u.authtype, u.authdomain, coalesce(us.htmlemail, 1)
		FROM sgmaster.users u LEFT JOIN sgdragnet.tblusersettings us ON us.userid = u.userid
		WHERE coalesce(projectid, 0) <= 0 OR sgdragnet.fnprojectaccess(u.userid, projectid) > 0
		ORDER BY lower(u.login);
END
$$
GO
-- changes (or, for an unknown ID, adds) a user; 51406 when the login is taken; groupmembership replaces the memberships
DROP PROCEDURE IF EXISTS sgdragnet.spmodifyuser
GO
CREATE PROCEDURE sgdragnet.spmodifyuser(
	userid integer DEFAULT NULL,
	login text DEFAULT NULL,
	name text DEFAULT NULL,
	email text DEFAULT NULL,
	active integer DEFAULT NULL,
	password text DEFAULT NULL,
	authtype smallint DEFAULT NULL,
	htmlemail integer DEFAULT NULL,
	groupmembership text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	nuid integer := userid;
BEGIN
	IF EXISTS (SELECT 1 FROM sgmaster.users u WHERE lower(u.login) = lower(spmodifyuser.login) AND u.userid IS DISTINCT FROM nuid) THEN
		returnvalue := 51406;
		RETURN;
	END IF;
	IF nuid IS NULL OR NOT EXISTS (SELECT 1 FROM sgmaster.users u WHERE u.userid = nuid) THEN
		INSERT INTO sgmaster.users AS u (login, password, name, email, active, authtype)
			VALUES (login, coalesce(password, ''), coalesce(name, ''), coalesce(email, ''), coalesce(active, 1) = 1, coalesce(authtype, 0))
			RETURNING u.userid INTO nuid;
	ELSE
		UPDATE sgmaster.users AS u SET
			login = coalesce(spmodifyuser.login, u.login),
			name = coalesce(spmodifyuser.name, u.name),
			email = coalesce(spmodifyuser.email, u.email),
			active = CASE WHEN nuid = 1 THEN true ELSE coalesce(spmodifyuser.active = 1, u.active) END,
			password = coalesce(spmodifyuser.password, u.password),
			authtype = coalesce(spmodifyuser.authtype, u.authtype),
			modifieddate = timezone('utc', now())
			WHERE u.userid = nuid;
	END IF;
	INSERT INTO sgdragnet.tblusersettings AS s (userid, htmlemail) VALUES (nuid, coalesce(htmlemail, 1))
		ON CONFLICT ON CONSTRAINT tblusersettings_pkey DO UPDATE SET htmlemail = coalesce(spmodifyuser.htmlemail, s.htmlemail);
	IF groupmembership IS NOT NULL THEN
		DELETE FROM sgmaster.groupmembers gm WHERE gm.userid = nuid AND NOT (nuid = 1 AND gm.groupid = 1)
			AND gm.groupid NOT IN (SELECT sgdragnet.fnsplitints(groupmembership));
		INSERT INTO sgmaster.groupmembers (groupid, userid)
			SELECT g.groupid, nuid FROM sgmaster.groups g WHERE g.groupid IN (SELECT sgdragnet.fnsplitints(groupmembership))
			ON CONFLICT DO NOTHING;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spmodifypassword
GO
CREATE PROCEDURE sgdragnet.spmodifypassword(
	userid integer DEFAULT NULL,
	password text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgmaster.users AS u SET password = coalesce(spmodifypassword.password, ''), modifieddate = timezone('utc', now())
		WHERE u.userid = spmodifypassword.userid;
	IF NOT FOUND THEN
		returnvalue := 51406;
	END IF;
-- ==== groups (sgmaster's; a project's groups have ownertype 'P') ====
END
$$
GO
-- 51108 when the name is taken
DROP PROCEDURE IF EXISTS sgdragnet.spaddgroup
GO
CREATE PROCEDURE sgdragnet.spaddgroup(
	name text DEFAULT NULL,
	description text DEFAULT NULL,
	ownerid integer DEFAULT NULL,
	ownertype text DEFAULT NULL,
	INOUT groupid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF EXISTS (SELECT 1 FROM sgmaster.groups g WHERE lower(g.name) = lower(spaddgroup.name)) THEN
		returnvalue := 51108;
		RETURN;
	END IF;
	INSERT INTO sgmaster.groups AS g (name, description, ownerid, ownertype)
		VALUES (name, coalesce(description, ''), ownerid, coalesce(nullif(ownertype, ''), 'P'))
		RETURNING g.groupid INTO groupid;
END
$$
GO
-- 51405 unknown group, 51108 name taken
DROP PROCEDURE IF EXISTS sgdragnet.spmodifygroup
GO
CREATE PROCEDURE sgdragnet.spmodifygroup(
	groupid integer DEFAULT NULL,
	name text DEFAULT NULL,
	description text DEFAULT NULL,
	ownerid integer DEFAULT NULL,
	ownertype text DEFAULT NULL,
	xmlshares text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgmaster.groups g WHERE g.groupid = spmodifygroup.groupid) THEN
		returnvalue := 51405;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgmaster.groups g WHERE lower(g.name) = lower(spmodifygroup.name) AND g.groupid <> spmodifygroup.groupid) THEN
		returnvalue := 51108;
		RETURN;
	END IF;
	UPDATE sgmaster.groups AS g SET name = coalesce(spmodifygroup.name, g.name), description = coalesce(spmodifygroup.description, g.description),
		ownerid = coalesce(spmodifygroup.ownerid, g.ownerid), ownertype = coalesce(nullif(spmodifygroup.ownertype, ''), g.ownertype)
		WHERE g.groupid = spmodifygroup.groupid;
END
$$
GO
-- 51107 for the built-in admin group, 51405 unknown group
DROP PROCEDURE IF EXISTS sgdragnet.spdeletegroup
GO
CREATE PROCEDURE sgdragnet.spdeletegroup(
	userid integer DEFAULT NULL,
	groupid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF groupid = 1 THEN
		returnvalue := 51107;
		RETURN;
	END IF;
	DELETE FROM sgmaster.groups g WHERE g.groupid = spdeletegroup.groupid;
	IF NOT FOUND THEN
		returnvalue := 51405;
		RETURN;
	END IF;
	DELETE FROM sgdragnet.tblprojectaccess a WHERE a.jointype = 'G' AND a.xid = spdeletegroup.groupid;
	DELETE FROM sgdragnet.tblprojectpublicgroups pg WHERE pg.groupid = spdeletegroup.groupid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spaddgroupmember
GO
CREATE PROCEDURE sgdragnet.spaddgroupmember(
	groupid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	INSERT INTO sgmaster.groupmembers (groupid, userid)
		SELECT g.groupid, u.userid FROM sgmaster.groups g, sgmaster.users u WHERE g.groupid = spaddgroupmember.groupid AND u.userid = spaddgroupmember.userid
		ON CONFLICT DO NOTHING;
END
$$
GO
-- userid -1 removes every member (the admin stays in the admin group)
DROP PROCEDURE IF EXISTS sgdragnet.spdeletegroupmembers
GO
CREATE PROCEDURE sgdragnet.spdeletegroupmembers(
	groupid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgmaster.groupmembers gm WHERE gm.groupid = spdeletegroupmembers.groupid
		AND (coalesce(spdeletegroupmembers.userid, -1) = -1 OR gm.userid = spdeletegroupmembers.userid)
		AND NOT (gm.groupid = 1 AND gm.userid = 1);
END
$$
GO
-- a group, then its members
DROP PROCEDURE IF EXISTS sgdragnet.splistgroup
GO
CREATE PROCEDURE sgdragnet.splistgroup(
	authuid integer DEFAULT NULL,
	gid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgmaster.groups g WHERE g.groupid = gid) THEN
		returnvalue := 51405;
	END IF;
	OPEN rs1 FOR SELECT g.groupid, g.name, g.description, CASE WHEN g.ownertype = 'P' THEN coalesce(g.ownerid, 0) ELSE 0 END,
			coalesce(p.name, ''), CASE WHEN g.active THEN 1 ELSE 0 END
		FROM sgmaster.groups g LEFT JOIN sgdragnet.tblprojects p ON g.ownertype = 'P' AND p.projectid = g.ownerid
		WHERE g.groupid = gid;
	OPEN rs2 FOR SELECT u.userid, u.login FROM sgmaster.groupmembers gm JOIN sgmaster.users u ON u.userid = gm.userid
		WHERE gm.groupid = gid ORDER BY lower(u.login);
END
$$
GO
-- the groups of a project (every group when projectid <= 0)
DROP PROCEDURE IF EXISTS sgdragnet.splistgroups
GO
CREATE PROCEDURE sgdragnet.splistgroups(
	authuid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT g.groupid, g.name, g.description, CASE WHEN g.ownertype = 'P' THEN coalesce(g.ownerid, 0) ELSE 0 END,
			coalesce(p.name, ''), CASE WHEN g.active THEN 1 ELSE 0 END
		FROM sgmaster.groups g LEFT JOIN sgdragnet.tblprojects p ON g.ownertype = 'P' AND p.projectid = g.ownerid
		WHERE coalesce(projectid, 0) <= 0 OR (g.ownertype = 'P' AND g.ownerid = projectid)
		ORDER BY lower(g.name);
END
$$
GO
-- ==== projects and project access ====
-- the projects a user can see (adminonly: those the user has full access to)
DROP PROCEDURE IF EXISTS sgdragnet.splistprojects
GO
CREATE PROCEDURE sgdragnet.splistprojects(
	authuid integer DEFAULT NULL,
	adminonly boolean DEFAULT false,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT p.projectid, p.name, p.createdate, p.description, p.active, p.allowexternalsubmission, p.allowpublicitems
		FROM sgdragnet.tblprojects p
		WHERE sgdragnet.fnprojectaccess(authuid, p.projectid) >= CASE WHEN coalesce(adminonly, false) THEN 3 ELSE 1 END
		ORDER BY lower(p.name);
END
$$
GO
-- a project, then its public groups; 51009 without access
DROP PROCEDURE IF EXISTS sgdragnet.splistproject
GO
CREATE PROCEDURE sgdragnet.splistproject(
	projectid integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
BEGIN
	IF EXISTS (SELECT 1 FROM sgdragnet.tblprojects p WHERE p.projectid = splistproject.projectid)
		AND sgdragnet.fnprojectaccess(authuid, projectid) = 0 THEN
		returnvalue := 51009;
	END IF;
	OPEN rs1 FOR SELECT p.projectid, p.name, p.createdate, p.description, p.active, p.allowexternalsubmission, p.allowpublicitems
		FROM sgdragnet.tblprojects p WHERE p.projectid = splistproject.projectid AND returnvalue = 0;
	OPEN rs2 FOR SELECT g.groupid, g.name, g.description, CASE WHEN g.active THEN 1 ELSE 0 END
		FROM sgdragnet.tblprojectpublicgroups pg JOIN sgmaster.groups g ON g.groupid = pg.groupid
		WHERE pg.projectid = splistproject.projectid AND returnvalue = 0 ORDER BY lower(g.name);
END
$$
GO
-- global admins only (51009); 51108 when the name is taken
DROP PROCEDURE IF EXISTS sgdragnet.spaddproject
GO
CREATE PROCEDURE sgdragnet.spaddproject(
	authuid integer DEFAULT NULL,
	name text DEFAULT NULL,
	description text DEFAULT NULL,
	allowexternalsubmission integer DEFAULT NULL,
	allowpublicitems integer DEFAULT NULL,
	INOUT projectid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF coalesce(name, '') = '' THEN
		returnvalue := 547;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgdragnet.tblprojects p WHERE lower(p.name) = lower(spaddproject.name)) THEN
		returnvalue := 51108;
		RETURN;
	END IF;
	INSERT INTO sgdragnet.tblprojects AS p (name, description, allowexternalsubmission, allowpublicitems)
		VALUES (name, description, coalesce(allowexternalsubmission, 0), coalesce(allowpublicitems, 0))
		RETURNING p.projectid INTO projectid;
END
$$
GO
-- 51407 unknown project, 51108 name taken, 51009 without full access
DROP PROCEDURE IF EXISTS sgdragnet.spmodifyproject
GO
CREATE PROCEDURE sgdragnet.spmodifyproject(
	projectid integer DEFAULT NULL,
	name text DEFAULT NULL,
	description text DEFAULT NULL,
	active integer DEFAULT NULL,
	allowexternalsubmission integer DEFAULT NULL,
	allowpublicitems integer DEFAULT NULL,
	publicgroupids text DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgdragnet.tblprojects p WHERE p.projectid = spmodifyproject.projectid) THEN
		returnvalue := 51407;
		RETURN;
	END IF;
	IF sgdragnet.fnprojectaccess(authuid, projectid) < 3 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgdragnet.tblprojects p WHERE lower(p.name) = lower(spmodifyproject.name) AND p.projectid <> spmodifyproject.projectid) THEN
		returnvalue := 51108;
		RETURN;
	END IF;
	UPDATE sgdragnet.tblprojects AS p SET name = coalesce(nullif(spmodifyproject.name, ''), p.name), description = spmodifyproject.description,
		active = coalesce(spmodifyproject.active, p.active),
		allowexternalsubmission = coalesce(spmodifyproject.allowexternalsubmission, p.allowexternalsubmission),
		allowpublicitems = coalesce(spmodifyproject.allowpublicitems, p.allowpublicitems)
		WHERE p.projectid = spmodifyproject.projectid;
	DELETE FROM sgdragnet.tblprojectpublicgroups pg WHERE pg.projectid = spmodifyproject.projectid;
	INSERT INTO sgdragnet.tblprojectpublicgroups (projectid, groupid)
		SELECT DISTINCT spmodifyproject.projectid, g.groupid FROM sgmaster.groups g WHERE g.groupid IN (SELECT sgdragnet.fnsplitints(publicgroupids));
END
$$
GO
-- global admins only; drops the project's items and groups
DROP PROCEDURE IF EXISTS sgdragnet.spdeleteproject
GO
CREATE PROCEDURE sgdragnet.spdeleteproject(
	projectid integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	DELETE FROM sgdragnet.tblprojects p WHERE p.projectid = spdeleteproject.projectid;
	IF NOT FOUND THEN
		returnvalue := 51407;
		RETURN;
	END IF;
	DELETE FROM sgmaster.groups g WHERE g.ownertype = 'P' AND g.ownerid = spdeleteproject.projectid AND g.groupid <> 1;
	DELETE FROM sgdragnet.tblsavedqueries q WHERE q.projectid = spdeleteproject.projectid;
	DELETE FROM sgdragnet.tblemailnotifications e WHERE e.projectid = spdeleteproject.projectid;
END
$$
GO
-- return status 1 when the user has full access to the project (projectid from Fortress, projid from Vault)
DROP PROCEDURE IF EXISTS sgdragnet.spisuserprojectadmin
GO
CREATE PROCEDURE sgdragnet.spisuserprojectadmin(
	userid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	projid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	returnvalue := CASE WHEN sgdragnet.fnprojectaccess(userid, coalesce(projectid, projid)) >= 3 THEN 1 ELSE 0 END;
END
$$
GO
-- the items of a project a user may be told of (the notify service's check): 1 only the public ones (no access of his
-- own or his groups', at most a public group's), 2 all
DROP PROCEDURE IF EXISTS sgdragnet.spisuseraccesspublic
GO
CREATE PROCEDURE sgdragnet.spisuseraccesspublic(
	projectid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT CASE WHEN sgdragnet.fnprojectaccess(userid, projectid) >= 1 THEN 2 ELSE 1 END;
	returnvalue := 0;
END
$$
GO
-- the notify service's view of a comment: item id, description, project id, project, assignee id, assignee, resolver id,
-- resolver, access type, then the comment's msgid, subject, html, content and user id and login (the comment's user, and
-- again as the user told of)
DROP PROCEDURE IF EXISTS sgdragnet.spgetmessagetext
GO
CREATE PROCEDURE sgdragnet.spgetmessagetext(
	authuid integer DEFAULT NULL,
	msgid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT v.iid, v.idescription, v.iprojectid, v.iproject, v.iassigneeid, coalesce(v.iassignee, ''), v.iresolverid,
			coalesce(v.iresolver, ''), v.iaccesstype, m.msgid, m.subject, m.html, m.content,
			m.uid, coalesce(sgdragnet.fnuserlogin(m.uid), ''), m.uid, coalesce(sgdragnet.fnuserlogin(m.uid), '')
		FROM sgdragnet.tblmessages m JOIN sgdragnet.vwitems v ON v.iid = m.itemid
		WHERE m.msgid = spgetmessagetext.msgid;
	returnvalue := 0;
END
$$
GO
-- the notify service's view of an attachment: item id, description, project id, project, assignee id, assignee, resolver
-- id, resolver, access type, then the attachment's msgid, attid, description, file name and user id and login
DROP PROCEDURE IF EXISTS sgdragnet.spgetattachmentinfo
GO
CREATE PROCEDURE sgdragnet.spgetattachmentinfo(
	authuid integer DEFAULT NULL,
	attid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT v.iid, v.idescription, v.iprojectid, v.iproject, v.iassigneeid, coalesce(v.iassignee, ''), v.iresolverid,
			coalesce(v.iresolver, ''), v.iaccesstype, a.msgid, a.attid, a.description, a.filename, a.uid, coalesce(sgdragnet.fnuserlogin(a.uid), '')
		FROM sgdragnet.tblattachments a JOIN sgdragnet.tblmessages m ON m.msgid = a.msgid JOIN sgdragnet.vwitems v ON v.iid = m.itemid
		WHERE a.attid = spgetattachmentinfo.attid;
	returnvalue := 0;
END
$$
GO
-- an item's description, project id and project name (the notify service's)
DROP PROCEDURE IF EXISTS sgdragnet.spgetworkitemdescandproject
GO
CREATE PROCEDURE sgdragnet.spgetworkitemdescandproject(
	itemid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT coalesce(v.idescription, ''), v.iprojectid, v.iproject FROM sgdragnet.vwitems v WHERE v.iid = spgetworkitemdescandproject.itemid;
	returnvalue := 0;
END
$$
GO
-- a user's effective access per project, then the projects reached through a user or group assignment (not only public access)
DROP PROCEDURE IF EXISTS sgdragnet.splistuserpermissions
GO
CREATE PROCEDURE sgdragnet.splistuserpermissions(
	uid integer DEFAULT NULL,
	INOUT admingroup integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
BEGIN
	admingroup := CASE WHEN sgdragnet.fnisadmin(uid) THEN 1 ELSE 0 END;
	OPEN rs1 FOR SELECT p.projectid, sgdragnet.fnprojectaccess(uid, p.projectid) FROM sgdragnet.tblprojects p ORDER BY p.projectid;
	OPEN rs2 FOR SELECT p.projectid FROM sgdragnet.tblprojects p WHERE sgdragnet.fnprojectaccess(uid, p.projectid) > 0 ORDER BY p.projectid;
END
$$
GO
-- gives a user (U) or group (G) an access level (N/R/M/F)
DROP PROCEDURE IF EXISTS sgdragnet.spaddprojectaccess
GO
CREATE PROCEDURE sgdragnet.spaddprojectaccess(
	projid integer DEFAULT NULL,
	xid integer DEFAULT NULL,
	jointype text DEFAULT NULL,
	accesslevel text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgdragnet.tblprojects p WHERE p.projectid = projid) OR upper(coalesce(jointype, '')) NOT IN ('U', 'G') THEN
		returnvalue := 1;
		RETURN;
	END IF;
	INSERT INTO sgdragnet.tblprojectaccess AS a (projectid, xid, jointype, accesslevel)
		VALUES (projid, xid, upper(jointype), sgdragnet.fnaccesschar(sgdragnet.fnaccessval(accesslevel)))
		ON CONFLICT ON CONSTRAINT tblprojectaccess_pkey DO UPDATE SET accesslevel = EXCLUDED.accesslevel;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spremoveprojectaccess
GO
CREATE PROCEDURE sgdragnet.spremoveprojectaccess(
	projid integer DEFAULT NULL,
	xid integer DEFAULT NULL,
	jointype text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgdragnet.tblprojectaccess a WHERE a.projectid = projid AND a.xid = spremoveprojectaccess.xid
		AND a.jointype = upper(spremoveprojectaccess.jointype);
END
$$
GO
-- the projects a group has access to: project ID, level, G
DROP PROCEDURE IF EXISTS sgdragnet.splistprojectaccessbygroup
GO
CREATE PROCEDURE sgdragnet.splistprojectaccessbygroup(
	groupid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT a.projectid, a.accesslevel::text, a.jointype::text FROM sgdragnet.tblprojectaccess a
		WHERE a.jointype = 'G' AND a.xid = groupid ORDER BY a.projectid;
END
$$
GO
-- the groups assigned to a project: ID, name, description, owner ID, owner type, owner name, level, G
DROP PROCEDURE IF EXISTS sgdragnet.spgetgroupswithprojectaccessassignments
GO
CREATE PROCEDURE sgdragnet.spgetgroupswithprojectaccessassignments(
	projectid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT g.groupid, g.name, g.description, coalesce(g.ownerid, 0), g.ownertype,
			coalesce(CASE g.ownertype WHEN 'P' THEN (SELECT p.name FROM sgdragnet.tblprojects p WHERE p.projectid = g.ownerid)
				ELSE sgdragnet.fnusername(g.ownerid) END, ''),
			a.accesslevel::text, a.jointype::text
		FROM sgdragnet.tblprojectaccess a JOIN sgmaster.groups g ON g.groupid = a.xid
		WHERE a.projectid = spgetgroupswithprojectaccessassignments.projectid AND a.jointype = 'G' ORDER BY lower(g.name);
END
$$
GO
-- every user with its access to a project: ID, login, default rights, name, active, level, source, group name, group ID; active = leave out inactive users; status 1 for an unknown project
DROP PROCEDURE IF EXISTS sgdragnet.spgetprojectusers
GO
CREATE PROCEDURE sgdragnet.spgetprojectusers(
	projid integer DEFAULT NULL,
	active boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgdragnet.tblprojects p WHERE p.projectid = projid) THEN
		returnvalue := 1;
	END IF;
	OPEN rs1 FOR SELECT u.userid, u.login, u.defaultrights, u.name, u.active,
			sgdragnet.fnaccesschar(sgdragnet.fnprojectaccess(u.userid, projid)), sgdragnet.fnaccesstype(u.userid, projid),
			coalesce(ga.name, ''), coalesce(ga.groupid, 0)
		FROM sgmaster.users u
		LEFT JOIN LATERAL (SELECT g.groupid, g.name FROM sgdragnet.tblprojectaccess a JOIN sgmaster.groupmembers gm ON gm.groupid = a.xid
				JOIN sgmaster.groups g ON g.groupid = a.xid
			WHERE a.projectid = projid AND a.jointype = 'G' AND gm.userid = u.userid
			ORDER BY sgdragnet.fnaccessval(a.accesslevel) DESC, g.groupid LIMIT 1) ga ON sgdragnet.fnaccesstype(u.userid, projid) = 'G'
		WHERE returnvalue = 0 AND (NOT coalesce(active, false) OR u.active)
		ORDER BY lower(u.login);
END
$$
GO
-- ==== list values: item types, statuses, priorities, platforms (status 1 = offered, 0 = disabled); global admins change them ====
-- ID, label, status; showall 0 lists only the enabled ones
DROP PROCEDURE IF EXISTS sgdragnet.splistitemtypes
GO
CREATE PROCEDURE sgdragnet.splistitemtypes(
	showall integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT t.itemtypeid, t.label, t.status FROM sgdragnet.tblitemtypes t WHERE coalesce(showall, 0) <> 0 OR t.status = 1 ORDER BY t.itemtypeid;
END
$$
GO
-- 51108 when the label is taken; a disabled value of that label is enabled again (51011)
DROP PROCEDURE IF EXISTS sgdragnet.spadditemtype
GO
CREATE PROCEDURE sgdragnet.spadditemtype(
	label text DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT itemtypeid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	SELECT t.itemtypeid, CASE WHEN t.status = 1 THEN 51108 ELSE 51011 END INTO itemtypeid, returnvalue
		FROM sgdragnet.tblitemtypes t WHERE lower(t.label) = lower(spadditemtype.label);
	IF FOUND THEN
		UPDATE sgdragnet.tblitemtypes AS t SET status = 1 WHERE t.itemtypeid = spadditemtype.itemtypeid;
		RETURN;
	END IF;
	returnvalue := 0;
	INSERT INTO sgdragnet.tblitemtypes AS t (label) VALUES (label) RETURNING t.itemtypeid INTO itemtypeid;
END
$$
GO
-- 51108 when the label is taken, 51401 unknown ID
DROP PROCEDURE IF EXISTS sgdragnet.spmodifyitemtype
GO
CREATE PROCEDURE sgdragnet.spmodifyitemtype(
	itemtypeid integer DEFAULT NULL,
	label text DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgdragnet.tblitemtypes t WHERE lower(t.label) = lower(spmodifyitemtype.label) AND t.itemtypeid <> spmodifyitemtype.itemtypeid) THEN
		returnvalue := 51108;
		RETURN;
	END IF;
	UPDATE sgdragnet.tblitemtypes AS t SET label = coalesce(spmodifyitemtype.label, t.label) WHERE t.itemtypeid = spmodifyitemtype.itemtypeid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
-- a value items still use is disabled instead (51010); the default (ID 1) stays (51107)
DROP PROCEDURE IF EXISTS sgdragnet.spdeleteitemtype
GO
CREATE PROCEDURE sgdragnet.spdeleteitemtype(
	itemtypeid integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF itemtypeid = 1 THEN
		returnvalue := 51107;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgdragnet.tblitems i WHERE i.itemtypeid = spdeleteitemtype.itemtypeid) THEN
		UPDATE sgdragnet.tblitemtypes AS t SET status = 0 WHERE t.itemtypeid = spdeleteitemtype.itemtypeid;
		returnvalue := 51010;
		RETURN;
	END IF;
	DELETE FROM sgdragnet.tblitemtypes t WHERE t.itemtypeid = spdeleteitemtype.itemtypeid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
-- ID, label, status; showall 0 lists only the enabled ones
DROP PROCEDURE IF EXISTS sgdragnet.splistitempriorities
GO
CREATE PROCEDURE sgdragnet.splistitempriorities(
	showall integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT t.priorityid, t.label, t.status FROM sgdragnet.tblitempriorities t WHERE coalesce(showall, 0) <> 0 OR t.status = 1 ORDER BY t.priorityid;
END
$$
GO
-- 51108 when the label is taken; a disabled value of that label is enabled again (51011)
DROP PROCEDURE IF EXISTS sgdragnet.spadditempriority
GO
CREATE PROCEDURE sgdragnet.spadditempriority(
	label text DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT priorityid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	SELECT t.priorityid, CASE WHEN t.status = 1 THEN 51108 ELSE 51011 END INTO priorityid, returnvalue
		FROM sgdragnet.tblitempriorities t WHERE lower(t.label) = lower(spadditempriority.label);
	IF FOUND THEN
		UPDATE sgdragnet.tblitempriorities AS t SET status = 1 WHERE t.priorityid = spadditempriority.priorityid;
		RETURN;
	END IF;
	returnvalue := 0;
	INSERT INTO sgdragnet.tblitempriorities AS t (label) VALUES (label) RETURNING t.priorityid INTO priorityid;
END
$$
GO
-- 51108 when the label is taken, 51401 unknown ID
DROP PROCEDURE IF EXISTS sgdragnet.spmodifyitempriority
GO
CREATE PROCEDURE sgdragnet.spmodifyitempriority(
	priorityid integer DEFAULT NULL,
	label text DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgdragnet.tblitempriorities t WHERE lower(t.label) = lower(spmodifyitempriority.label) AND t.priorityid <> spmodifyitempriority.priorityid) THEN
		returnvalue := 51108;
		RETURN;
	END IF;
	UPDATE sgdragnet.tblitempriorities AS t SET label = coalesce(spmodifyitempriority.label, t.label) WHERE t.priorityid = spmodifyitempriority.priorityid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
-- a value items still use is disabled instead (51010); the default (ID 1) stays (51107)
DROP PROCEDURE IF EXISTS sgdragnet.spdeleteitempriority
GO
CREATE PROCEDURE sgdragnet.spdeleteitempriority(
	priorityid integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF priorityid = 1 THEN
		returnvalue := 51107;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgdragnet.tblitems i WHERE i.priorityid = spdeleteitempriority.priorityid) THEN
		UPDATE sgdragnet.tblitempriorities AS t SET status = 0 WHERE t.priorityid = spdeleteitempriority.priorityid;
		returnvalue := 51010;
		RETURN;
	END IF;
	DELETE FROM sgdragnet.tblitempriorities t WHERE t.priorityid = spdeleteitempriority.priorityid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
-- ID, label, status; showall 0 lists only the enabled ones
DROP PROCEDURE IF EXISTS sgdragnet.splistplatforms
GO
CREATE PROCEDURE sgdragnet.splistplatforms(
	showall integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT t.platformid, t.label, t.status FROM sgdragnet.tblplatforms t WHERE coalesce(showall, 0) <> 0 OR t.status = 1 ORDER BY t.platformid;
END
$$
GO
-- 51108 when the label is taken; a disabled value of that label is enabled again (51011)
DROP PROCEDURE IF EXISTS sgdragnet.spaddplatform
GO
CREATE PROCEDURE sgdragnet.spaddplatform(
	label text DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT platformid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	SELECT t.platformid, CASE WHEN t.status = 1 THEN 51108 ELSE 51011 END INTO platformid, returnvalue
		FROM sgdragnet.tblplatforms t WHERE lower(t.label) = lower(spaddplatform.label);
	IF FOUND THEN
		UPDATE sgdragnet.tblplatforms AS t SET status = 1 WHERE t.platformid = spaddplatform.platformid;
		RETURN;
	END IF;
	returnvalue := 0;
	INSERT INTO sgdragnet.tblplatforms AS t (label) VALUES (label) RETURNING t.platformid INTO platformid;
END
$$
GO
-- 51108 when the label is taken, 51401 unknown ID
DROP PROCEDURE IF EXISTS sgdragnet.spmodifyplatform
GO
CREATE PROCEDURE sgdragnet.spmodifyplatform(
	platformid integer DEFAULT NULL,
	label text DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgdragnet.tblplatforms t WHERE lower(t.label) = lower(spmodifyplatform.label) AND t.platformid <> spmodifyplatform.platformid) THEN
		returnvalue := 51108;
		RETURN;
	END IF;
	UPDATE sgdragnet.tblplatforms AS t SET label = coalesce(spmodifyplatform.label, t.label) WHERE t.platformid = spmodifyplatform.platformid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
-- a value items still use is disabled instead (51010); the default (ID 1) stays (51107)
DROP PROCEDURE IF EXISTS sgdragnet.spdeleteplatform
GO
CREATE PROCEDURE sgdragnet.spdeleteplatform(
	platformid integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF platformid = 1 THEN
		returnvalue := 51107;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgdragnet.tblitems i WHERE i.platformid = spdeleteplatform.platformid) THEN
		UPDATE sgdragnet.tblplatforms AS t SET status = 0 WHERE t.platformid = spdeleteplatform.platformid;
		returnvalue := 51010;
		RETURN;
	END IF;
	DELETE FROM sgdragnet.tblplatforms t WHERE t.platformid = spdeleteplatform.platformid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
-- ID, label, status, meaning (0 open, 1 resolved, 2 closed); showall 0 lists only the enabled ones
DROP PROCEDURE IF EXISTS sgdragnet.splistitemstatuses
GO
CREATE PROCEDURE sgdragnet.splistitemstatuses(
	showall integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT t.statusid, t.label, t.status, t.statustype FROM sgdragnet.tblitemstatuses t WHERE coalesce(showall, 0) <> 0 OR t.status = 1 ORDER BY t.statusid;
END
$$
GO
-- 51108 when the label is taken; a disabled value of that label is enabled again (51011)
DROP PROCEDURE IF EXISTS sgdragnet.spadditemstatus
GO
CREATE PROCEDURE sgdragnet.spadditemstatus(
	label text DEFAULT NULL,
	statustype integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT statusid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	SELECT t.statusid, CASE WHEN t.status = 1 THEN 51108 ELSE 51011 END INTO statusid, returnvalue
		FROM sgdragnet.tblitemstatuses t WHERE lower(t.label) = lower(spadditemstatus.label);
	IF FOUND THEN
		UPDATE sgdragnet.tblitemstatuses AS t SET status = 1 WHERE t.statusid = spadditemstatus.statusid;
		RETURN;
	END IF;
	returnvalue := 0;
	INSERT INTO sgdragnet.tblitemstatuses AS t (label, statustype) VALUES (label, coalesce(statustype, 0)) RETURNING t.statusid INTO statusid;
END
$$
GO
-- 51108 when the label is taken, 51401 unknown ID
DROP PROCEDURE IF EXISTS sgdragnet.spmodifyitemstatus
GO
CREATE PROCEDURE sgdragnet.spmodifyitemstatus(
	statusid integer DEFAULT NULL,
	label text DEFAULT NULL,
	statustype integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgdragnet.tblitemstatuses t WHERE lower(t.label) = lower(spmodifyitemstatus.label) AND t.statusid <> spmodifyitemstatus.statusid) THEN
		returnvalue := 51108;
		RETURN;
	END IF;
	UPDATE sgdragnet.tblitemstatuses AS t SET label = coalesce(spmodifyitemstatus.label, t.label), statustype = coalesce(spmodifyitemstatus.statustype, t.statustype) WHERE t.statusid = spmodifyitemstatus.statusid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
-- a value items still use is disabled instead (51010); the default (ID 1) stays (51107)
DROP PROCEDURE IF EXISTS sgdragnet.spdeleteitemstatus
GO
CREATE PROCEDURE sgdragnet.spdeleteitemstatus(
	statusid integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF statusid = 1 THEN
		returnvalue := 51107;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgdragnet.tblitems i WHERE i.statusid = spdeleteitemstatus.statusid) THEN
		UPDATE sgdragnet.tblitemstatuses AS t SET status = 0 WHERE t.statusid = spdeleteitemstatus.statusid;
		returnvalue := 51010;
		RETURN;
	END IF;
	DELETE FROM sgdragnet.tblitemstatuses t WHERE t.statusid = spdeleteitemstatus.statusid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
-- ==== categories and milestones of a project (full project access changes them) ====
-- ID, label, project ID, default assignee ID and name, default resolver ID and name, project name
DROP PROCEDURE IF EXISTS sgdragnet.splistcategories
GO
CREATE PROCEDURE sgdragnet.splistcategories(
	projectid integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, projectid) = 0 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	OPEN rs1 FOR SELECT c.categoryid, c.label, c.projectid, c.uid, coalesce(sgdragnet.fnusername(c.uid), ''),
			c.resolveruid, coalesce(sgdragnet.fnusername(c.resolveruid), ''), p.name
		FROM sgdragnet.tblcategories c JOIN sgdragnet.tblprojects p ON p.projectid = c.projectid
		WHERE c.projectid = splistcategories.projectid ORDER BY lower(c.label);
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.splistcategory
GO
CREATE PROCEDURE sgdragnet.splistcategory(
	projectid integer DEFAULT NULL,
	categoryid integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, projectid) = 0 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	OPEN rs1 FOR SELECT c.categoryid, c.label, c.projectid, c.uid, coalesce(sgdragnet.fnusername(c.uid), ''),
			c.resolveruid, coalesce(sgdragnet.fnusername(c.resolveruid), ''), p.name
		FROM sgdragnet.tblcategories c JOIN sgdragnet.tblprojects p ON p.projectid = c.projectid
		WHERE c.projectid = splistcategory.projectid AND c.categoryid = splistcategory.categoryid;
END
$$
GO
-- 51108 when the project has the label
DROP PROCEDURE IF EXISTS sgdragnet.spaddcategory
GO
CREATE PROCEDURE sgdragnet.spaddcategory(
	label text DEFAULT NULL,
	projectid integer DEFAULT NULL,
	uid integer DEFAULT NULL,
	resolveruid integer DEFAULT NULL,
	INOUT categoryid integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, projectid) < 3 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgdragnet.tblcategories c WHERE c.projectid = spaddcategory.projectid AND lower(c.label) = lower(spaddcategory.label)) THEN
		returnvalue := 51108;
		RETURN;
	END IF;
	INSERT INTO sgdragnet.tblcategories AS c (projectid, label, uid, resolveruid)
		VALUES (projectid, label, coalesce(uid, 0), coalesce(resolveruid, 0)) RETURNING c.categoryid INTO categoryid;
END
$$
GO
-- an unsent assignee or resolver means none
DROP PROCEDURE IF EXISTS sgdragnet.spmodifycategory
GO
CREATE PROCEDURE sgdragnet.spmodifycategory(
	categoryid integer DEFAULT NULL,
	label text DEFAULT NULL,
	uid integer DEFAULT NULL,
	resolveruid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, projectid) < 3 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgdragnet.tblcategories c WHERE c.projectid = spmodifycategory.projectid AND lower(c.label) = lower(spmodifycategory.label)
		AND c.categoryid <> spmodifycategory.categoryid) THEN
		returnvalue := 51108;
		RETURN;
	END IF;
	UPDATE sgdragnet.tblcategories AS c SET label = coalesce(spmodifycategory.label, c.label), uid = coalesce(spmodifycategory.uid, 0),
		resolveruid = coalesce(spmodifycategory.resolveruid, 0)
		WHERE c.categoryid = spmodifycategory.categoryid AND c.projectid = spmodifycategory.projectid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
-- the category's items get none
DROP PROCEDURE IF EXISTS sgdragnet.spdeletecategory
GO
CREATE PROCEDURE sgdragnet.spdeletecategory(
	projectid integer DEFAULT NULL,
	categoryid integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, projectid) < 3 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	UPDATE sgdragnet.tblitems AS i SET categoryid = 0 WHERE i.categoryid = spdeletecategory.categoryid AND i.projectid = spdeletecategory.projectid;
	DELETE FROM sgdragnet.tblcategories c WHERE c.categoryid = spdeletecategory.categoryid AND c.projectid = spdeletecategory.projectid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
-- ID, name, description, goal date, active
DROP PROCEDURE IF EXISTS sgdragnet.splistmilestones
GO
CREATE PROCEDURE sgdragnet.splistmilestones(
	authuid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, projectid) = 0 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	OPEN rs1 FOR SELECT m.milestoneid, m.name, m.description, m.goaldate, m.active FROM sgdragnet.tblmilestones m
		WHERE m.projectid = splistmilestones.projectid ORDER BY m.goaldate NULLS LAST, lower(m.name);
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.splistmilestone
GO
CREATE PROCEDURE sgdragnet.splistmilestone(
	authuid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	milestoneid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, projectid) = 0 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	OPEN rs1 FOR SELECT m.milestoneid, m.name, m.description, m.goaldate, m.active FROM sgdragnet.tblmilestones m
		WHERE m.projectid = splistmilestone.projectid AND m.milestoneid = splistmilestone.milestoneid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spaddmilestone
GO
CREATE PROCEDURE sgdragnet.spaddmilestone(
	authuid integer DEFAULT NULL,
	name text DEFAULT NULL,
	description text DEFAULT NULL,
	goaldate timestamp DEFAULT NULL,
	projectid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, projectid) < 3 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgdragnet.tblmilestones m WHERE m.projectid = spaddmilestone.projectid AND lower(m.name) = lower(spaddmilestone.name)) THEN
		returnvalue := 51108;
		RETURN;
	END IF;
	INSERT INTO sgdragnet.tblmilestones (projectid, name, description, goaldate) VALUES (projectid, name, coalesce(description, ''), goaldate);
END
$$
GO
-- 51802 when made inactive while open items use it
DROP PROCEDURE IF EXISTS sgdragnet.spmodifymilestone
GO
CREATE PROCEDURE sgdragnet.spmodifymilestone(
	authuid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	milestoneid integer DEFAULT NULL,
	name text DEFAULT NULL,
	description text DEFAULT NULL,
	goaldate timestamp DEFAULT NULL,
	active integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, projectid) < 3 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF coalesce(active, 1) = 0 AND EXISTS (SELECT 1 FROM sgdragnet.tblitems i JOIN sgdragnet.tblitemstatuses s ON s.statusid = i.statusid
		WHERE i.milestoneid = spmodifymilestone.milestoneid AND s.statustype = 0) THEN
		returnvalue := 51802;
		RETURN;
	END IF;
	IF EXISTS (SELECT 1 FROM sgdragnet.tblmilestones m WHERE m.projectid = spmodifymilestone.projectid AND lower(m.name) = lower(spmodifymilestone.name)
		AND m.milestoneid <> spmodifymilestone.milestoneid) THEN
		returnvalue := 51108;
		RETURN;
	END IF;
	UPDATE sgdragnet.tblmilestones AS m SET name = coalesce(spmodifymilestone.name, m.name), description = coalesce(spmodifymilestone.description, ''),
		goaldate = spmodifymilestone.goaldate, active = coalesce(spmodifymilestone.active, m.active)
		WHERE m.milestoneid = spmodifymilestone.milestoneid AND m.projectid = spmodifymilestone.projectid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
-- the milestone's items get none
DROP PROCEDURE IF EXISTS sgdragnet.spdeletemilestone
GO
CREATE PROCEDURE sgdragnet.spdeletemilestone(
	projectid integer DEFAULT NULL,
	milestoneid integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, projectid) < 3 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	UPDATE sgdragnet.tblitems AS i SET milestoneid = 0 WHERE i.milestoneid = spdeletemilestone.milestoneid AND i.projectid = spdeletemilestone.projectid;
	DELETE FROM sgdragnet.tblmilestones m WHERE m.milestoneid = spdeletemilestone.milestoneid AND m.projectid = spdeletemilestone.projectid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
-- ==== time units, time-log types, custom labels, keyword delimiters, serial numbers ====
END
$$
GO
-- ID, label, minutes, status
DROP PROCEDURE IF EXISTS sgdragnet.splisttimeunits
GO
CREATE PROCEDURE sgdragnet.splisttimeunits(
	showall boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT t.timeunitid, t.label, t.minutes, t.status FROM sgdragnet.tbltimeunits t
		WHERE coalesce(showall, false) OR t.status = 1 ORDER BY t.minutes;
END
$$
GO
-- ID, label, default, status
DROP PROCEDURE IF EXISTS sgdragnet.splisttimelogtypes
GO
CREATE PROCEDURE sgdragnet.splisttimelogtypes(
	showall boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT t.timelogtypeid, t.label, t.timelogtypeid = 1, t.status FROM sgdragnet.tbltimelogtypes t
		WHERE coalesce(showall, false) OR t.status = 1 ORDER BY t.timelogtypeid;
END
$$
GO
-- ID, label, used with external submission, required
DROP PROCEDURE IF EXISTS sgdragnet.splistcustomlabels
GO
CREATE PROCEDURE sgdragnet.splistcustomlabels(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT c.customid, c.label, c.usewithexternalsubmission, c.requiredfield FROM sgdragnet.tblcustomlabels c ORDER BY c.customid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spmodifycustomlabel
GO
CREATE PROCEDURE sgdragnet.spmodifycustomlabel(
	customid integer DEFAULT NULL,
	label text DEFAULT NULL,
	authuid integer DEFAULT NULL,
	usewithexternalsubmission integer DEFAULT NULL,
	requiredfield integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	UPDATE sgdragnet.tblcustomlabels AS c SET label = coalesce(spmodifycustomlabel.label, c.label),
		usewithexternalsubmission = coalesce(spmodifycustomlabel.usewithexternalsubmission, c.usewithexternalsubmission),
		requiredfield = coalesce(spmodifycustomlabel.requiredfield, c.requiredfield)
		WHERE c.customid = spmodifycustomlabel.customid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
-- the characters that split keywords, with their kind
DROP PROCEDURE IF EXISTS sgdragnet.splistkeyworddelimiters
GO
CREATE PROCEDURE sgdragnet.splistkeyworddelimiters(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT d.delimiter, d.delimitertype FROM sgdragnet.tblkeyworddelimiters d;
END
$$
GO
-- kind (tinyint), serial number
DROP PROCEDURE IF EXISTS sgdragnet.splistserialnumbers
GO
CREATE PROCEDURE sgdragnet.splistserialnumbers(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT s.serialtype, s.serialnumber FROM sgdragnet.tblserialnumbers s ORDER BY s.added;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spaddserialnumber
GO
CREATE PROCEDURE sgdragnet.spaddserialnumber(
	authuid integer DEFAULT NULL,
	serialnumber text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	INSERT INTO sgdragnet.tblserialnumbers (serialnumber) VALUES (trim(serialnumber)) ON CONFLICT DO NOTHING;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spdeleteserialnumber
GO
CREATE PROCEDURE sgdragnet.spdeleteserialnumber(
	authuid integer DEFAULT NULL,
	serialnumber text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fnisadmin(authuid) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	DELETE FROM sgdragnet.tblserialnumbers s WHERE s.serialnumber = trim(spdeleteserialnumber.serialnumber);
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
-- ==== user preferences ====
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spadduserpreference
GO
CREATE PROCEDURE sgdragnet.spadduserpreference(
	uid integer DEFAULT NULL,
	prefname text DEFAULT NULL,
	prefvalue text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	INSERT INTO sgdragnet.tbluserpreferences AS p (uid, prefname, prefvalue) VALUES (uid, prefname, coalesce(prefvalue, ''))
		ON CONFLICT ON CONSTRAINT tbluserpreferences_pkey DO UPDATE SET prefvalue = EXCLUDED.prefvalue;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spmodifyuserpreference
GO
CREATE PROCEDURE sgdragnet.spmodifyuserpreference(
	uid integer DEFAULT NULL,
	prefname text DEFAULT NULL,
	prefvalue text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	INSERT INTO sgdragnet.tbluserpreferences AS p (uid, prefname, prefvalue) VALUES (uid, prefname, coalesce(prefvalue, ''))
		ON CONFLICT ON CONSTRAINT tbluserpreferences_pkey DO UPDATE SET prefvalue = EXCLUDED.prefvalue;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spdeleteuserpreference
GO
CREATE PROCEDURE sgdragnet.spdeleteuserpreference(
	uid integer DEFAULT NULL,
	prefname text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgdragnet.tbluserpreferences p WHERE p.uid = spdeleteuserpreference.uid AND p.prefname = spdeleteuserpreference.prefname;
END
$$
GO
-- sets every <pref name value/> of the XML
DROP PROCEDURE IF EXISTS sgdragnet.spaddmodifyuserpreferences
GO
CREATE PROCEDURE sgdragnet.spaddmodifyuserpreferences(
	uid integer DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	INSERT INTO sgdragnet.tbluserpreferences AS p (uid, prefname, prefvalue)
		SELECT uid, x.name, coalesce(x.value, '') FROM XMLTABLE('//pref' PASSING CAST(xml AS xml) COLUMNS name text PATH '@name', value text PATH '@value') x
		WHERE coalesce(x.name, '') <> ''
		ON CONFLICT ON CONSTRAINT tbluserpreferences_pkey DO UPDATE SET prefvalue = EXCLUDED.prefvalue;
END
$$
GO
-- one preference (its name comes as prefvalue): name, value
DROP PROCEDURE IF EXISTS sgdragnet.splistuserpreference
GO
CREATE PROCEDURE sgdragnet.splistuserpreference(
	uid integer DEFAULT NULL,
	prefvalue text DEFAULT NULL,
	prefname text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT p.prefname, p.prefvalue FROM sgdragnet.tbluserpreferences p
		WHERE p.uid = splistuserpreference.uid AND p.prefname = coalesce(splistuserpreference.prefname, splistuserpreference.prefvalue);
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.splistuserpreferences
GO
CREATE PROCEDURE sgdragnet.splistuserpreferences(
	uid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT p.prefname, p.prefvalue FROM sgdragnet.tbluserpreferences p WHERE p.uid = splistuserpreferences.uid ORDER BY p.prefname;
END
$$
GO
-- ==== items ====
-- adds an item and its first message; unsent assignee/resolver come from the category; 51009 without modify access (external submissions need a project that allows them), 51406 unknown user
DROP PROCEDURE IF EXISTS sgdragnet.spadditem
GO
CREATE PROCEDURE sgdragnet.spadditem(
	projectid integer DEFAULT NULL,
	itemtypeid integer DEFAULT NULL,
	creatoruid integer DEFAULT NULL,
	html integer DEFAULT NULL,
	subject text DEFAULT NULL,
	content text DEFAULT NULL,
	statusid integer DEFAULT NULL,
	assigneeuid integer DEFAULT NULL,
	resolveruid integer DEFAULT NULL,
	categoryid integer DEFAULT NULL,
	milestoneid integer DEFAULT NULL,
	priorityid integer DEFAULT NULL,
	timeestimateduration integer DEFAULT NULL,
	timeestimateunitid integer DEFAULT NULL,
	version text DEFAULT NULL,
	platformid integer DEFAULT NULL,
	custom1 text DEFAULT NULL,
	custom2 text DEFAULT NULL,
	duedate timestamp DEFAULT NULL,
	accesstype integer DEFAULT NULL,
	xmlkeywords text DEFAULT NULL,
	authuid integer DEFAULT NULL,
	xmlitemtags text DEFAULT NULL,
	rawitemtags text DEFAULT NULL,
	INOUT itemid integer DEFAULT NULL,
	INOUT msgid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	dtnow timestamp := timezone('utc', now());
	nassignee integer := coalesce(assigneeuid, 0);
	nresolver integer := coalesce(resolveruid, 0);
	next integer;
BEGIN
	SELECT d.externaluserid INTO next FROM sgdragnet.dragnetsettings d LIMIT 1;
	IF NOT EXISTS (SELECT 1 FROM sgmaster.users u WHERE u.userid = coalesce(creatoruid, authuid)) THEN
		returnvalue := 51406;
		RETURN;
	END IF;
	IF sgdragnet.fnprojectaccess(authuid, projectid) < 2 AND NOT (authuid = next AND EXISTS (SELECT 1 FROM sgdragnet.tblprojects p
		WHERE p.projectid = spadditem.projectid AND p.allowexternalsubmission = 1)) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF coalesce(categoryid, 0) <> 0 THEN
		SELECT CASE WHEN nassignee = 0 THEN c.uid ELSE nassignee END, CASE WHEN nresolver = 0 THEN c.resolveruid ELSE nresolver END
			INTO nassignee, nresolver FROM sgdragnet.tblcategories c WHERE c.categoryid = spadditem.categoryid;
	END IF;
	INSERT INTO sgdragnet.tblitems AS i (projectid, itemtypeid, statusid, assigneeuid, resolveruid, categoryid, milestoneid, priorityid, platformid,
			timeestimateduration, timeestimateunitid, version, custom1, custom2, duedate, accesstype, creatoruid, created, rawtags)
		VALUES (projectid, coalesce(itemtypeid, 1), coalesce(statusid, 1), coalesce(nassignee, 0), coalesce(nresolver, 0), coalesce(categoryid, 0),
			coalesce(milestoneid, 0), coalesce(priorityid, 1), coalesce(platformid, 1), coalesce(timeestimateduration, 0), coalesce(timeestimateunitid, 0),
			version, custom1, custom2, duedate, coalesce(accesstype, 0), coalesce(creatoruid, authuid), dtnow, rawitemtags)
		RETURNING i.itemid INTO itemid;
	INSERT INTO sgdragnet.tblmessages AS m (itemid, uid, posted, subject, html, content)
		VALUES (itemid, coalesce(creatoruid, authuid), dtnow, coalesce(subject, ''), coalesce(html, 0), coalesce(content, ''))
		RETURNING m.msgid INTO msgid;
	UPDATE sgdragnet.tblitems AS i SET msgid = spadditem.msgid WHERE i.itemid = spadditem.itemid;
	PERFORM sgdragnet.fnsetitemtags(itemid, xmlitemtags);
END
$$
GO
-- whether the item exists and the user can see it
DROP PROCEDURE IF EXISTS sgdragnet.spvalidateitemid
GO
CREATE PROCEDURE sgdragnet.spvalidateitemid(
	itemid integer DEFAULT NULL,
	uid integer DEFAULT NULL,
	INOUT itemisvalid boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	itemisvalid := sgdragnet.fncanseeitem(uid, itemid);
	IF NOT EXISTS (SELECT 1 FROM sgdragnet.tblitems i WHERE i.itemid = spvalidateitemid.itemid) THEN
		returnvalue := 51402;
	END IF;
END
$$
GO
-- the item (43 columns), its messages (the first one fills in the item's text), attachments, Vault change-set items, time-log entries; 51402 when not visible
DROP PROCEDURE IF EXISTS sgdragnet.splistitem
GO
CREATE PROCEDURE sgdragnet.splistitem(
	itemid integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	getdetail integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
	rs3 refcursor := 'rs3';
	rs4 refcursor := 'rs4';
	rs5 refcursor := 'rs5';
BEGIN
	IF NOT sgdragnet.fncanseeitem(authuid, itemid) THEN
		returnvalue := 51402;
		itemid := -1;
	END IF;
	OPEN rs1 FOR SELECT * FROM sgdragnet.fnitemfull(itemid);
	-- the item's own message gives subject and content in columns 5 and 7, a comment its subject, content and user name in 3, 5 and 7
	OPEN rs2 FOR SELECT m.msgid, m.uid, coalesce(m.subject, ''), m.posted, CASE WHEN m.msgid = i.msgid THEN m.subject ELSE m.content END, m.html,
		CASE WHEN m.msgid = i.msgid THEN m.content ELSE coalesce(u.name, '') END
		FROM sgdragnet.tblmessages m JOIN sgdragnet.tblitems i ON i.itemid = m.itemid LEFT JOIN sgmaster.users u ON u.userid = m.uid WHERE m.itemid = splistitem.itemid ORDER BY m.posted, m.msgid;
	OPEN rs3 FOR SELECT a.msgid, a.attid, a.filename, a.description, i.creatoruid, i.assigneeuid
		FROM sgdragnet.tblattachments a JOIN sgdragnet.tblmessages m ON m.msgid = a.msgid JOIN sgdragnet.tblitems i ON i.itemid = m.itemid
		WHERE m.itemid = splistitem.itemid ORDER BY a.msgid, a.attid;
	OPEN rs4 FOR SELECT v.msgid, v.repid, v.txid, v.csiid, v.version, v.objverid, v.path
		FROM sgdragnet.tblvaultchangesetitems v JOIN sgdragnet.tblmessages m ON m.msgid = v.msgid
		WHERE m.itemid = splistitem.itemid ORDER BY v.msgid, v.csiid;
	IF coalesce(getdetail, 0) <> 0 THEN
		OPEN rs5 FOR SELECT * FROM sgdragnet.fntimelogentries(itemid, NULL);
	END IF;
END
$$
GO
-- changes an item (unsent subject/content stay, unsent IDs mean none), records the changes in the audit trail, adds the change comment; returns the item as it was; 51402 not visible, 51009 without modify access, 51702 inactive milestone
DROP PROCEDURE IF EXISTS sgdragnet.spmodifyitem
GO
CREATE PROCEDURE sgdragnet.spmodifyitem(
	authuid integer DEFAULT NULL,
	itemid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	itemtypeid integer DEFAULT NULL,
	html integer DEFAULT NULL,
	subject text DEFAULT NULL,
	content text DEFAULT NULL,
	xmlkeywords text DEFAULT NULL,
	statusid integer DEFAULT NULL,
	assigneeuid integer DEFAULT NULL,
	resolveruid integer DEFAULT NULL,
	categoryid integer DEFAULT NULL,
	milestoneid integer DEFAULT NULL,
	priorityid integer DEFAULT NULL,
	timeestimateduration integer DEFAULT NULL,
	timeestimateunitid integer DEFAULT NULL,
	version text DEFAULT NULL,
	platformid integer DEFAULT NULL,
	custom1 text DEFAULT NULL,
	custom2 text DEFAULT NULL,
	duedate timestamp DEFAULT NULL,
	commentsubject text DEFAULT NULL,
	commenthtml integer DEFAULT NULL,
	commentcontent text DEFAULT NULL,
	commentxmlkeywords text DEFAULT NULL,
	accesstype integer DEFAULT NULL,
	rawitemtags text DEFAULT NULL,
	tagschange integer DEFAULT NULL,
	xmlitemtags text DEFAULT NULL,
	INOUT msgid integer DEFAULT NULL,
	INOUT lastmodified timestamp DEFAULT NULL,
	INOUT commentmsgid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	r sgdragnet.vwitems%ROWTYPE;
	n sgdragnet.vwitems%ROWTYPE;
	dtnow timestamp := timezone('utc', now());
BEGIN
	IF NOT sgdragnet.fncanseeitem(authuid, itemid) THEN
		returnvalue := 51402;
		RETURN;
	END IF;
	SELECT * INTO r FROM sgdragnet.vwitems v WHERE v.iid = spmodifyitem.itemid;
	IF sgdragnet.fnprojectaccess(authuid, r.iprojectid) < 2 OR sgdragnet.fnprojectaccess(authuid, coalesce(projectid, r.iprojectid)) < 2 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	IF coalesce(milestoneid, 0) <> 0 AND milestoneid <> r.imilestoneid AND NOT EXISTS (SELECT 1 FROM sgdragnet.tblmilestones m
		WHERE m.milestoneid = spmodifyitem.milestoneid AND m.active = 1) THEN
		returnvalue := 51702;
		RETURN;
	END IF;
	OPEN rs1 FOR SELECT * FROM sgdragnet.fnitemfull(itemid);
	UPDATE sgdragnet.tblitems AS i SET projectid = coalesce(spmodifyitem.projectid, i.projectid), itemtypeid = coalesce(spmodifyitem.itemtypeid, i.itemtypeid),
		statusid = coalesce(spmodifyitem.statusid, i.statusid), assigneeuid = coalesce(assigneeuid, 0), resolveruid = coalesce(resolveruid, 0),
		categoryid = coalesce(categoryid, 0), milestoneid = coalesce(milestoneid, 0), priorityid = coalesce(spmodifyitem.priorityid, i.priorityid),
		platformid = coalesce(spmodifyitem.platformid, i.platformid),
		timeestimateduration = CASE WHEN coalesce(timeestimateunitid, 0) > 0 THEN coalesce(timeestimateduration, 0) ELSE 0 END,
		timeestimateunitid = coalesce(timeestimateunitid, 0), version = spmodifyitem.version, custom1 = spmodifyitem.custom1, custom2 = spmodifyitem.custom2,
		duedate = spmodifyitem.duedate, accesstype = coalesce(spmodifyitem.accesstype, i.accesstype),
		rawtags = CASE WHEN coalesce(tagschange, 0) <> 0 THEN rawitemtags ELSE i.rawtags END,
		lastmodifieduid = authuid, lastmodified = dtnow
		WHERE i.itemid = spmodifyitem.itemid;
	UPDATE sgdragnet.tblmessages AS m SET subject = coalesce(spmodifyitem.subject, m.subject), content = coalesce(spmodifyitem.content, m.content),
		html = coalesce(spmodifyitem.html, m.html)
		WHERE m.msgid = r.imsgid;
	IF coalesce(tagschange, 0) <> 0 THEN
		PERFORM sgdragnet.fnsetitemtags(itemid, xmlitemtags);
	END IF;
	IF commentcontent IS NOT NULL OR commentsubject IS NOT NULL THEN
		INSERT INTO sgdragnet.tblmessages AS m (itemid, uid, posted, subject, html, content)
			VALUES (itemid, authuid, dtnow, commentsubject, coalesce(commenthtml, 0), coalesce(commentcontent, ''))
			RETURNING m.msgid INTO commentmsgid;
		UPDATE sgdragnet.tblitems AS i SET lastcommenteduid = authuid, lastcommented = dtnow WHERE i.itemid = spmodifyitem.itemid;
	END IF;
	SELECT * INTO n FROM sgdragnet.vwitems v WHERE v.iid = spmodifyitem.itemid;
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Project', r.iproject, n.iproject);
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Type', r.itype, n.itype);
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Status', r.istatus, n.istatus);
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Assignee', nullif(r.iassignee, ''), nullif(n.iassignee, ''));
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Resolver', nullif(r.iresolver, ''), nullif(n.iresolver, ''));
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Category', nullif(r.icategory, ''), nullif(n.icategory, ''));
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Milestone', nullif(r.imilestone, ''), nullif(n.imilestone, ''));
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Priority', r.ipriority, n.ipriority);
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Platform', r.iplatform, n.iplatform);
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Time Estimate', r.itimeestimate || ' ' || r.itimeestimateunit, n.itimeestimate || ' ' || n.itimeestimateunit);
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Version', r.iversion, n.iversion);
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Custom1', r.icustom1, n.icustom1);
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Custom2', r.icustom2, n.icustom2);
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Due Date', to_char(r.iduedate, 'YYYY-MM-DD'), to_char(n.iduedate, 'YYYY-MM-DD'));
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Access', r.iaccesstype::text, n.iaccesstype::text);
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Tags', r.itags, n.itags);
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Description', r.idescription, n.idescription);
	PERFORM sgdragnet.fnaudit(itemid, authuid, dtnow, 'Details', r.idetails, n.idetails);
	msgid := r.imsgid;
	lastmodified := dtnow;
END
$$
GO
-- full project access deletes an item with its messages and attachments
DROP PROCEDURE IF EXISTS sgdragnet.spdeleteitem
GO
CREATE PROCEDURE sgdragnet.spdeleteitem(
	authuid integer DEFAULT NULL,
	itemid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	nproj integer;
BEGIN
	SELECT i.projectid INTO nproj FROM sgdragnet.tblitems i WHERE i.itemid = spdeleteitem.itemid;
	IF nproj IS NULL THEN
		returnvalue := 51402;
		RETURN;
	END IF;
	IF sgdragnet.fnprojectaccess(authuid, nproj) < 3 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	DELETE FROM sgdragnet.tblqueryresults q WHERE q.itemid = spdeleteitem.itemid;
	DELETE FROM sgdragnet.tblitems i WHERE i.itemid = spdeleteitem.itemid;
END
$$
GO
-- applies <item id projectid typeid access statusid assigneeid resolverid categoryid milestoneid priorityid estimate estimateunitid platformid tags .../> (-1 or a missing attribute keeps the value) to items the user may modify, adds the comment to each, and returns the items as they were
DROP PROCEDURE IF EXISTS sgdragnet.spbatchmodifyitems
GO
CREATE PROCEDURE sgdragnet.spbatchmodifyitems(
	authuid integer DEFAULT NULL,
	xml text DEFAULT NULL,
	commentsubject text DEFAULT NULL,
	commenthtml integer DEFAULT NULL,
	commentcontent text DEFAULT NULL,
	commentxmlkeywords text DEFAULT NULL,
	xmlitemtags text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	x record;
	nids integer[] := '{}';
	ncomment integer;
	dtnow timestamp := timezone('utc', now());
BEGIN
	FOR x IN SELECT * FROM XMLTABLE('//item' PASSING CAST(xml AS xml) COLUMNS id integer PATH '@id', projectid integer PATH '@projectid',
			typeid integer PATH '@typeid', access integer PATH '@access', statusid integer PATH '@statusid', assigneeid integer PATH '@assigneeid',
			resolverid integer PATH '@resolverid', categoryid integer PATH '@categoryid', milestoneid integer PATH '@milestoneid',
			priorityid integer PATH '@priorityid', estimate integer PATH '@estimate', estimateunitid integer PATH '@estimateunitid',
			platformid integer PATH '@platformid', tags text PATH '@tags') LOOP
		CONTINUE WHEN NOT EXISTS (SELECT 1 FROM sgdragnet.tblitems i WHERE i.itemid = x.id AND sgdragnet.fnprojectaccess(authuid, i.projectid) >= 2);
		nids := nids || x.id;
	END LOOP;
	OPEN rs1 FOR SELECT f.* FROM unnest(nids) AS u(id), LATERAL sgdragnet.fnitemfull(u.id) f;
	FOR x IN SELECT * FROM XMLTABLE('//item' PASSING CAST(xml AS xml) COLUMNS id integer PATH '@id', projectid integer PATH '@projectid',
			typeid integer PATH '@typeid', access integer PATH '@access', statusid integer PATH '@statusid', assigneeid integer PATH '@assigneeid',
			resolverid integer PATH '@resolverid', categoryid integer PATH '@categoryid', milestoneid integer PATH '@milestoneid',
			priorityid integer PATH '@priorityid', estimate integer PATH '@estimate', estimateunitid integer PATH '@estimateunitid',
			platformid integer PATH '@platformid', tags text PATH '@tags') LOOP
		CONTINUE WHEN NOT (x.id = ANY (nids));
		UPDATE sgdragnet.tblitems AS i SET
			projectid = CASE WHEN coalesce(x.projectid, -1) > 0 AND sgdragnet.fnprojectaccess(authuid, x.projectid) >= 2 THEN x.projectid ELSE i.projectid END,
			itemtypeid = CASE WHEN coalesce(x.typeid, -1) > 0 THEN x.typeid ELSE i.itemtypeid END,
			accesstype = CASE WHEN coalesce(x.access, -1) >= 0 THEN x.access ELSE i.accesstype END,
			statusid = CASE WHEN coalesce(x.statusid, -1) > 0 THEN x.statusid ELSE i.statusid END,
			assigneeuid = CASE WHEN coalesce(x.assigneeid, -1) >= 0 THEN x.assigneeid ELSE i.assigneeuid END,
			resolveruid = CASE WHEN coalesce(x.resolverid, -1) >= 0 THEN x.resolverid ELSE i.resolveruid END,
			categoryid = CASE WHEN coalesce(x.categoryid, -1) >= 0 THEN x.categoryid ELSE i.categoryid END,
			milestoneid = CASE WHEN coalesce(x.milestoneid, -1) >= 0 THEN x.milestoneid ELSE i.milestoneid END,
			priorityid = CASE WHEN coalesce(x.priorityid, -1) > 0 THEN x.priorityid ELSE i.priorityid END,
			timeestimateduration = CASE WHEN coalesce(x.estimate, -1) >= 0 THEN x.estimate ELSE i.timeestimateduration END,
			timeestimateunitid = CASE WHEN coalesce(x.estimateunitid, -1) >= 0 THEN x.estimateunitid ELSE i.timeestimateunitid END,
			platformid = CASE WHEN coalesce(x.platformid, -1) > 0 THEN x.platformid ELSE i.platformid END,
			lastmodifieduid = authuid, lastmodified = dtnow
			WHERE i.itemid = x.id;
		IF xmlitemtags IS NOT NULL AND xmlitemtags <> '' AND EXISTS (SELECT 1 FROM XMLTABLE('//tag' PASSING CAST(xmlitemtags AS xml)
			COLUMNS itemid integer PATH '@itemid') t WHERE t.itemid = x.id) THEN
			DELETE FROM sgdragnet.tblitemtags t WHERE t.itemid = x.id;
			INSERT INTO sgdragnet.tblitemtags (itemid, tag, idx)
				SELECT x.id, t.name, min(t.idx) FROM XMLTABLE('//tag' PASSING CAST(xmlitemtags AS xml)
					COLUMNS itemid integer PATH '@itemid', name text PATH '@name', idx integer PATH '@idx') t
				WHERE t.itemid = x.id AND coalesce(t.name, '') <> '' GROUP BY t.name;
			UPDATE sgdragnet.tblitems AS i SET rawtags = (SELECT string_agg(t.tag, ' ' ORDER BY t.idx) FROM sgdragnet.tblitemtags t WHERE t.itemid = x.id)
				WHERE i.itemid = x.id;
		END IF;
		IF commentcontent IS NOT NULL OR commentsubject IS NOT NULL THEN
			INSERT INTO sgdragnet.tblmessages AS m (itemid, uid, posted, subject, html, content)
				VALUES (x.id, authuid, dtnow, commentsubject, coalesce(commenthtml, 0), coalesce(commentcontent, ''))
				RETURNING m.msgid INTO ncomment;
			UPDATE sgdragnet.tblitems AS i SET lastcommenteduid = authuid, lastcommented = dtnow WHERE i.itemid = x.id;
		END IF;
	END LOOP;
END
$$
GO
-- the item's raw tag text
DROP PROCEDURE IF EXISTS sgdragnet.spgetitemtagstext
GO
CREATE PROCEDURE sgdragnet.spgetitemtagstext(
	authuid integer DEFAULT NULL,
	itemid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF NOT sgdragnet.fncanseeitem(authuid, itemid) THEN
		returnvalue := 51402;
	END IF;
	OPEN rs1 FOR SELECT i.rawtags FROM sgdragnet.tblitems i WHERE i.itemid = spgetitemtagstext.itemid AND returnvalue = 0;
END
$$
GO
-- the item's subject and text
DROP PROCEDURE IF EXISTS sgdragnet.spgetallitemtext
GO
CREATE PROCEDURE sgdragnet.spgetallitemtext(
	authuid integer DEFAULT NULL,
	itemid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF NOT sgdragnet.fncanseeitem(authuid, itemid) THEN
		returnvalue := 51402;
	END IF;
	OPEN rs1 FOR SELECT m.subject, m.content FROM sgdragnet.tblitems i JOIN sgdragnet.tblmessages m ON m.msgid = i.msgid
		WHERE i.itemid = spgetallitemtext.itemid AND returnvalue = 0;
END
$$
GO
-- item ID, user ID, user name, when, field, old value, new value
DROP PROCEDURE IF EXISTS sgdragnet.splistaudittrail
GO
CREATE PROCEDURE sgdragnet.splistaudittrail(
	authuid integer DEFAULT NULL,
	itemid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF NOT sgdragnet.fncanseeitem(authuid, itemid) THEN
		returnvalue := 51402;
	END IF;
	OPEN rs1 FOR SELECT a.itemid, a.uid, coalesce(u.name, ''), a.whenchanged, a.fieldname, coalesce(a.oldvalue, ''), coalesce(a.newvalue, '')
		FROM sgdragnet.tblaudittrail a LEFT JOIN sgmaster.users u ON u.userid = a.uid
		WHERE a.itemid = splistaudittrail.itemid AND returnvalue = 0 ORDER BY a.whenchanged, a.auditid;
END
$$
GO
-- one audited change (old value col 5, new value col 6)
DROP PROCEDURE IF EXISTS sgdragnet.splistitemauditfield
GO
CREATE PROCEDURE sgdragnet.splistitemauditfield(
	authuid integer DEFAULT NULL,
	itemid integer DEFAULT NULL,
	uid integer DEFAULT NULL,
	whenchanged timestamp DEFAULT NULL,
	fieldname text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF NOT sgdragnet.fncanseeitem(authuid, itemid) THEN
		returnvalue := 51402;
	END IF;
	OPEN rs1 FOR SELECT a.auditid, a.itemid, a.uid, a.whenchanged, a.fieldname, a.oldvalue, a.newvalue
		FROM sgdragnet.tblaudittrail a WHERE a.itemid = splistitemauditfield.itemid AND a.uid = splistitemauditfield.uid
			AND a.fieldname = splistitemauditfield.fieldname AND abs(extract(epoch FROM a.whenchanged - splistitemauditfield.whenchanged)) < 1
			AND returnvalue = 0 ORDER BY a.auditid LIMIT 1;
END
$$
GO
-- keeps the <diff origline origcount origlines modline modcount modlines/> of a change of the item's text
DROP PROCEDURE IF EXISTS sgdragnet.spadditemcontentdiffs
GO
CREATE PROCEDURE sgdragnet.spadditemcontentdiffs(
	authuid integer DEFAULT NULL,
	itemid integer DEFAULT NULL,
	lastmodified timestamp DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF NOT sgdragnet.fncanseeitem(authuid, itemid) THEN
		returnvalue := 51402;
		RETURN;
	END IF;
	INSERT INTO sgdragnet.tblitemcontentdiffs (itemid, uid, lastmodified, origline, origcount, origlines, modline, modcount, modlines)
		SELECT itemid, authuid, coalesce(lastmodified, timezone('utc', now())), coalesce(x.origline, 0), coalesce(x.origcount, 0), x.origlines,
			coalesce(x.modline, 0), coalesce(x.modcount, 0), x.modlines
		FROM XMLTABLE('//diff' PASSING CAST(xml AS xml) COLUMNS origline bigint PATH '@origline', origcount bigint PATH '@origcount',
			origlines text PATH '@origlines', modline bigint PATH '@modline', modcount bigint PATH '@modcount', modlines text PATH '@modlines') x;
END
$$
GO
-- the diff lines kept with one change: orig line, count, lines, mod line, count, lines (diffid is the audit ID of the change)
DROP PROCEDURE IF EXISTS sgdragnet.splistitemcontentdiff
GO
CREATE PROCEDURE sgdragnet.splistitemcontentdiff(
	authuid integer DEFAULT NULL,
	itemid integer DEFAULT NULL,
	diffid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF NOT sgdragnet.fncanseeitem(authuid, itemid) THEN
		returnvalue := 51402;
	END IF;
	OPEN rs1 FOR SELECT d.origline, d.origcount, d.origlines, d.modline, d.modcount, d.modlines
		FROM sgdragnet.tblitemcontentdiffs d
		WHERE d.itemid = splistitemcontentdiff.itemid AND returnvalue = 0 AND (d.diffid = splistitemcontentdiff.diffid
			OR d.lastmodified = (SELECT a.whenchanged FROM sgdragnet.tblaudittrail a WHERE a.auditid = splistitemcontentdiff.diffid AND a.itemid = splistitemcontentdiff.itemid))
		ORDER BY d.diffid;
END
$$
GO
-- links the <csi id version objverid path/> of a Vault change set to a comment
DROP PROCEDURE IF EXISTS sgdragnet.spaddvaultchangesetitems
GO
CREATE PROCEDURE sgdragnet.spaddvaultchangesetitems(
	authuid integer DEFAULT NULL,
	msgid integer DEFAULT NULL,
	repid integer DEFAULT NULL,
	txid bigint DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	INSERT INTO sgdragnet.tblvaultchangesetitems (msgid, repid, txid, csiid, version, objverid, path)
		SELECT msgid, repid, txid, coalesce(x.id, 0), coalesce(x.version, 0), coalesce(x.objverid, 0), coalesce(x.path, '')
		FROM XMLTABLE('//csi' PASSING CAST(xml AS xml) COLUMNS id bigint PATH '@id', version bigint PATH '@version', objverid bigint PATH '@objverid', path text PATH '@path') x;
END
$$
GO
-- ==== comments (messages), attachments, time log ====
-- adds a comment; returns the item's notification data: item ID, access, subject, project ID and name, assignee ID and login, reporter ID and login
DROP PROCEDURE IF EXISTS sgdragnet.spaddmessage
GO
CREATE PROCEDURE sgdragnet.spaddmessage(
	authuid integer DEFAULT NULL,
	itemid integer DEFAULT NULL,
	uid integer DEFAULT NULL,
	posted timestamp DEFAULT NULL,
	subject text DEFAULT NULL,
	html integer DEFAULT NULL,
	content text DEFAULT NULL,
	xmlkeywords text DEFAULT NULL,
	INOUT msgid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF NOT sgdragnet.fncanseeitem(authuid, itemid) THEN
		returnvalue := 51402;
		RETURN;
	END IF;
	INSERT INTO sgdragnet.tblmessages AS m (itemid, uid, posted, subject, html, content)
		VALUES (itemid, coalesce(uid, authuid), coalesce(posted, timezone('utc', now())), subject, coalesce(html, 0), coalesce(content, ''))
		RETURNING m.msgid INTO msgid;
	UPDATE sgdragnet.tblitems AS i SET lastcommenteduid = coalesce(spaddmessage.uid, authuid), lastcommented = coalesce(posted, timezone('utc', now()))
		WHERE i.itemid = spaddmessage.itemid;
	OPEN rs1 FOR SELECT v.iid, v.iaccesstype, v.idescription, v.iprojectid, v.iproject, v.iassigneeid,
			coalesce(sgdragnet.fnuserlogin(v.iassigneeid), ''), v.ireporterid, coalesce(sgdragnet.fnuserlogin(v.ireporterid), '')
		FROM sgdragnet.vwitems v WHERE v.iid = spaddmessage.itemid;
END
$$
GO
-- a comment's subject and text with its item's access, project, assignee, resolver and the caller's login
DROP PROCEDURE IF EXISTS sgdragnet.spgetallmessagetext
GO
CREATE PROCEDURE sgdragnet.spgetallmessagetext(
	authuid integer DEFAULT NULL,
	msgid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgdragnet.tblmessages m WHERE m.msgid = spgetallmessagetext.msgid) THEN
		returnvalue := 51403;
	ELSIF NOT EXISTS (SELECT 1 FROM sgdragnet.tblmessages m WHERE m.msgid = spgetallmessagetext.msgid AND sgdragnet.fncanseeitem(authuid, m.itemid)) THEN
		returnvalue := 51009;
	END IF;
	OPEN rs1 FOR SELECT coalesce(m.subject, ''), m.content, i.accesstype, i.projectid, i.assigneeuid, sgdragnet.fnusername(nullif(i.assigneeuid, 0)),
			i.resolveruid, coalesce(sgdragnet.fnuserlogin(authuid), '')
		FROM sgdragnet.tblmessages m JOIN sgdragnet.tblitems i ON i.itemid = m.itemid WHERE m.msgid = spgetallmessagetext.msgid AND returnvalue = 0;
END
$$
GO
-- its author or full project access changes a comment
DROP PROCEDURE IF EXISTS sgdragnet.spmodifymessage
GO
CREATE PROCEDURE sgdragnet.spmodifymessage(
	itemid integer DEFAULT NULL,
	msgid integer DEFAULT NULL,
	uid integer DEFAULT NULL,
	html integer DEFAULT NULL,
	subject text DEFAULT NULL,
	content text DEFAULT NULL,
	xmlkeywords text DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	nauthor integer;
	nproj integer;
BEGIN
	SELECT m.uid, i.projectid INTO nauthor, nproj FROM sgdragnet.tblmessages m JOIN sgdragnet.tblitems i ON i.itemid = m.itemid
		WHERE m.msgid = spmodifymessage.msgid AND m.itemid = spmodifymessage.itemid;
	IF nproj IS NULL THEN
		returnvalue := 51403;
		RETURN;
	END IF;
	IF NOT ((nauthor = authuid AND sgdragnet.fncanseeitem(authuid, itemid)) OR sgdragnet.fnprojectaccess(authuid, nproj) >= 3) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	UPDATE sgdragnet.tblmessages AS m SET subject = coalesce(spmodifymessage.subject, m.subject), content = coalesce(spmodifymessage.content, m.content),
		html = coalesce(spmodifymessage.html, m.html) WHERE m.msgid = spmodifymessage.msgid;
END
$$
GO
-- its author or full project access deletes a comment (not the item's own message)
DROP PROCEDURE IF EXISTS sgdragnet.spdeletemessage
GO
CREATE PROCEDURE sgdragnet.spdeletemessage(
	itemid integer DEFAULT NULL,
	msgid integer DEFAULT NULL,
	authuid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	nauthor integer;
	nproj integer;
	nitemmsg integer;
BEGIN
	SELECT m.uid, i.projectid, i.msgid INTO nauthor, nproj, nitemmsg FROM sgdragnet.tblmessages m JOIN sgdragnet.tblitems i ON i.itemid = m.itemid
		WHERE m.msgid = spdeletemessage.msgid AND m.itemid = spdeletemessage.itemid;
	IF nproj IS NULL OR nitemmsg = msgid THEN
		returnvalue := 51403;
		RETURN;
	END IF;
	IF NOT ((nauthor = authuid AND sgdragnet.fncanseeitem(authuid, itemid)) OR sgdragnet.fnprojectaccess(authuid, nproj) >= 3) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	DELETE FROM sgdragnet.tblmessages m WHERE m.msgid = spdeletemessage.msgid;
	UPDATE sgdragnet.tblitems AS i SET lastcommenteduid = coalesce(l.uid, 0), lastcommented = l.posted
		FROM (SELECT NULL::integer AS uid, NULL::timestamp AS posted) d
		LEFT JOIN LATERAL (SELECT m.uid, m.posted FROM sgdragnet.tblmessages m JOIN sgdragnet.tblitems i2 ON i2.itemid = m.itemid
			WHERE m.itemid = spdeletemessage.itemid AND m.msgid <> i2.msgid ORDER BY m.posted DESC, m.msgid DESC LIMIT 1) l ON true
		WHERE i.itemid = spdeletemessage.itemid;
END
$$
GO
-- adds an attachment record; the data follows in chunks through UpdateAttachmentFileData at the returned pointer; returns the notification data
DROP PROCEDURE IF EXISTS sgdragnet.spaddattachment
GO
CREATE PROCEDURE sgdragnet.spaddattachment(
	authuid integer DEFAULT NULL,
	msgid integer DEFAULT NULL,
	filename text DEFAULT NULL,
	filecrc integer DEFAULT NULL,
	filelength bigint DEFAULT NULL,
	description text DEFAULT NULL,
	contenttype text DEFAULT NULL,
	INOUT attid integer DEFAULT NULL,
	INOUT fileptr bytea DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	nitem integer;
BEGIN
	SELECT m.itemid INTO nitem FROM sgdragnet.tblmessages m WHERE m.msgid = spaddattachment.msgid;
	IF nitem IS NULL THEN
		returnvalue := 51403;
		RETURN;
	END IF;
	IF NOT sgdragnet.fncanseeitem(authuid, nitem) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	INSERT INTO sgdragnet.tblattachments AS a (msgid, uid, filename, filecrc, filelength, description, contenttype)
		VALUES (msgid, authuid, coalesce(filename, ''), coalesce(filecrc, 0), coalesce(filelength, 0), description, contenttype)
		RETURNING a.attid, a.fileptr INTO attid, fileptr;
	OPEN rs1 FOR SELECT coalesce(sgdragnet.fnuserlogin(authuid), ''), v.iid, v.idescription, v.iprojectid, v.iproject, spaddattachment.filename,
			v.iassigneeid, coalesce(sgdragnet.fnuserlogin(v.iassigneeid), ''), coalesce(sgdragnet.fnuserlogin(v.ireporterid), ''), v.iaccesstype, v.ireporterid
		FROM sgdragnet.vwitems v WHERE v.iid = nitem;
END
$$
GO
-- the uploader or full project access deletes an attachment; returns the caller's login, item ID, access, project, assignee ID and name, resolver
DROP PROCEDURE IF EXISTS sgdragnet.spdeleteattachment
GO
CREATE PROCEDURE sgdragnet.spdeleteattachment(
	authuid integer DEFAULT NULL,
	msgid integer DEFAULT NULL,
	attid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	nitem integer;
	nowner integer;
BEGIN
	SELECT m.itemid, a.uid INTO nitem, nowner FROM sgdragnet.tblattachments a JOIN sgdragnet.tblmessages m ON m.msgid = a.msgid
		WHERE a.attid = spdeleteattachment.attid AND a.msgid = spdeleteattachment.msgid;
	IF nitem IS NULL THEN
		returnvalue := 51403;
		RETURN;
	END IF;
	IF NOT ((nowner = authuid AND sgdragnet.fncanseeitem(authuid, nitem))
		OR sgdragnet.fnprojectaccess(authuid, (SELECT i.projectid FROM sgdragnet.tblitems i WHERE i.itemid = nitem)) >= 2) THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	OPEN rs1 FOR SELECT coalesce(sgdragnet.fnuserlogin(authuid), ''), i.itemid, i.accesstype, i.projectid, i.assigneeuid,
			coalesce(sgdragnet.fnusername(i.assigneeuid), ''), i.resolveruid
		FROM sgdragnet.tblitems i WHERE i.itemid = nitem;
	DELETE FROM sgdragnet.tblattachments a WHERE a.attid = spdeleteattachment.attid;
END
$$
GO
-- file name, CRC, length, description, content type
DROP PROCEDURE IF EXISTS sgdragnet.splistattachmentinfo
GO
CREATE PROCEDURE sgdragnet.splistattachmentinfo(
	authuid integer DEFAULT NULL,
	msgid integer DEFAULT NULL,
	attid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgdragnet.tblattachments a WHERE a.attid = splistattachmentinfo.attid AND a.msgid = splistattachmentinfo.msgid) THEN
		returnvalue := 51403;
	ELSIF NOT EXISTS (SELECT 1 FROM sgdragnet.tblmessages m WHERE m.msgid = splistattachmentinfo.msgid AND sgdragnet.fncanseeitem(authuid, m.itemid)) THEN
		returnvalue := 51009;
	END IF;
	OPEN rs1 FOR SELECT a.filename, a.filecrc, a.filelength, a.description, a.contenttype FROM sgdragnet.tblattachments a
		WHERE a.attid = splistattachmentinfo.attid AND a.msgid = splistattachmentinfo.msgid AND returnvalue = 0;
END
$$
GO
-- the file data
DROP PROCEDURE IF EXISTS sgdragnet.spgetattachment
GO
CREATE PROCEDURE sgdragnet.spgetattachment(
	authuid integer DEFAULT NULL,
	msgid integer DEFAULT NULL,
	attid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sgdragnet.tblattachments a WHERE a.attid = spgetattachment.attid AND a.msgid = spgetattachment.msgid) THEN
		returnvalue := 51403;
	ELSIF NOT EXISTS (SELECT 1 FROM sgdragnet.tblmessages m WHERE m.msgid = spgetattachment.msgid AND sgdragnet.fncanseeitem(authuid, m.itemid)) THEN
		returnvalue := 51009;
	END IF;
	OPEN rs1 FOR SELECT CASE WHEN a.filelength > 0 AND length(a.filedata) > a.filelength THEN substring(a.filedata FROM 1 FOR a.filelength::integer) ELSE a.filedata END
		FROM sgdragnet.tblattachments a WHERE a.attid = spgetattachment.attid AND a.msgid = spgetattachment.msgid AND returnvalue = 0;
END
$$
GO
-- the total is the duration times the unit's minutes
DROP PROCEDURE IF EXISTS sgdragnet.spaddtimelogentry
GO
CREATE PROCEDURE sgdragnet.spaddtimelogentry(
	authuid integer DEFAULT NULL,
	itemid integer DEFAULT NULL,
	uid integer DEFAULT NULL,
	originated timestamp DEFAULT NULL,
	timelogtypeid integer DEFAULT NULL,
	timeunitduration integer DEFAULT NULL,
	timeunitid integer DEFAULT NULL,
	comment text DEFAULT NULL,
	INOUT timelogentryid integer DEFAULT NULL,
	INOUT timelogentrytotalminutes integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, (SELECT i.projectid FROM sgdragnet.tblitems i WHERE i.itemid = spaddtimelogentry.itemid)) < 2 THEN
		returnvalue := 51402;
		RETURN;
	END IF;
	timelogentrytotalminutes := coalesce(timeunitduration, 0) * coalesce((SELECT t.minutes FROM sgdragnet.tbltimeunits t WHERE t.timeunitid = spaddtimelogentry.timeunitid), 0);
	INSERT INTO sgdragnet.tbltimelogentries AS e (itemid, uid, originated, timelogtypeid, duration, timeunitid, totalminutes, comment)
		VALUES (itemid, coalesce(uid, authuid), coalesce(originated, timezone('utc', now())), coalesce(timelogtypeid, 1), coalesce(timeunitduration, 0),
			coalesce(timeunitid, 1), timelogentrytotalminutes, comment)
		RETURNING e.timelogentryid INTO timelogentryid;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spedittimelogentry
GO
CREATE PROCEDURE sgdragnet.spedittimelogentry(
	authuid integer DEFAULT NULL,
	itemid integer DEFAULT NULL,
	timelogentryid integer DEFAULT NULL,
	uid integer DEFAULT NULL,
	originated timestamp DEFAULT NULL,
	timelogtypeid integer DEFAULT NULL,
	timeunitduration integer DEFAULT NULL,
	timeunitid integer DEFAULT NULL,
	comment text DEFAULT NULL,
	INOUT timelogentrytotalminutes integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, (SELECT i.projectid FROM sgdragnet.tblitems i WHERE i.itemid = spedittimelogentry.itemid)) < 2 THEN
		returnvalue := 51402;
		RETURN;
	END IF;
	timelogentrytotalminutes := coalesce(timeunitduration, 0) * coalesce((SELECT t.minutes FROM sgdragnet.tbltimeunits t WHERE t.timeunitid = spedittimelogentry.timeunitid), 0);
	UPDATE sgdragnet.tbltimelogentries AS e SET uid = coalesce(spedittimelogentry.uid, e.uid), originated = coalesce(spedittimelogentry.originated, e.originated),
		timelogtypeid = coalesce(spedittimelogentry.timelogtypeid, e.timelogtypeid), duration = coalesce(timeunitduration, 0),
		timeunitid = coalesce(spedittimelogentry.timeunitid, e.timeunitid), totalminutes = timelogentrytotalminutes, comment = spedittimelogentry.comment
		WHERE e.timelogentryid = spedittimelogentry.timelogentryid AND e.itemid = spedittimelogentry.itemid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spdeletetimelogentry
GO
CREATE PROCEDURE sgdragnet.spdeletetimelogentry(
	authuid integer DEFAULT NULL,
	itemid integer DEFAULT NULL,
	timelogentryid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, (SELECT i.projectid FROM sgdragnet.tblitems i WHERE i.itemid = spdeletetimelogentry.itemid)) < 2 THEN
		returnvalue := 51402;
		RETURN;
	END IF;
	DELETE FROM sgdragnet.tbltimelogentries e WHERE e.timelogentryid = spdeletetimelogentry.timelogentryid AND e.itemid = spdeletetimelogentry.itemid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
-- an item's time-log entries (only the <tle id/> ones of the XML when it lists any)
DROP PROCEDURE IF EXISTS sgdragnet.splisttimelogentries
GO
CREATE PROCEDURE sgdragnet.splisttimelogentries(
	authuid integer DEFAULT NULL,
	itemid integer DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	nids integer[];
BEGIN
	IF NOT sgdragnet.fncanseeitem(authuid, itemid) THEN
		returnvalue := 51402;
		itemid := -1;
	END IF;
	IF xml IS NOT NULL AND xml <> '' THEN
		SELECT array_agg(x.id) INTO nids FROM XMLTABLE('//tle' PASSING CAST(xml AS xml) COLUMNS id integer PATH '@id') x;
	END IF;
	OPEN rs1 FOR SELECT * FROM sgdragnet.fntimelogentries(itemid, nids);
END
$$
GO
-- ==== queries ====
-- finds items; paged (pageresults 1): keeps them for ListQueriedItems under a new query token of the session and returns no rows (51006 for an unknown session); else the items (42 columns) and the clouds of assignee, project, category, resolver, priority, platform, reporter, milestone, type, status and tag
DROP PROCEDURE IF EXISTS sgdragnet.spqueryitems
GO
CREATE PROCEDURE sgdragnet.spqueryitems(
	authuid integer DEFAULT NULL,
	authtoken text DEFAULT NULL,
	pageresults integer DEFAULT NULL,
	retrievecontents integer DEFAULT NULL,
	rowlimit integer DEFAULT NULL,
	dateareas integer DEFAULT NULL,
	timeestimatedminfrom integer DEFAULT NULL,
	timeestimatedminto integer DEFAULT NULL,
	datefrom timestamp DEFAULT NULL,
	dateto timestamp DEFAULT NULL,
	keywordscasesensitive integer DEFAULT NULL,
	keywordsallinclusive integer DEFAULT NULL,
	keywordareas integer DEFAULT NULL,
	xmlkeywords text DEFAULT NULL,
	projectidlist text DEFAULT NULL,
	projectid integer DEFAULT NULL,
	categoryidlist text DEFAULT NULL,
	milestoneidlist text DEFAULT NULL,
	itemtypeidlist text DEFAULT NULL,
	itemstatusidlist text DEFAULT NULL,
	itempriorityidlist text DEFAULT NULL,
	assigneeuidlist text DEFAULT NULL,
	resolveruidlist text DEFAULT NULL,
	reporteruidlist text DEFAULT NULL,
	platformidlist text DEFAULT NULL,
	itemversion text DEFAULT NULL,
	customlabel1 text DEFAULT NULL,
	customlabel2 text DEFAULT NULL,
	accesstype integer DEFAULT NULL,
	sqlsort text DEFAULT NULL,
	searchitemswithnotags boolean DEFAULT NULL,
	countanytags integer DEFAULT NULL,
	countalltags integer DEFAULT NULL,
	xmlanytags text DEFAULT NULL,
	xmlalltags text DEFAULT NULL,
	INOUT rowsretrieved integer DEFAULT NULL,
	INOUT querytoken text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
	rs3 refcursor := 'rs3';
	rs4 refcursor := 'rs4';
	rs5 refcursor := 'rs5';
	rs6 refcursor := 'rs6';
	rs7 refcursor := 'rs7';
	rs8 refcursor := 'rs8';
	rs9 refcursor := 'rs9';
	rs10 refcursor := 'rs10';
	rs11 refcursor := 'rs11';
	rs12 refcursor := 'rs12';
	nids integer[];
BEGIN
	IF coalesce(pageresults, 0) <> 0 AND NOT EXISTS (SELECT 1 FROM sgdragnet.tblsessions s WHERE s.authtoken = spqueryitems.authtoken) THEN
		returnvalue := 51006;
		rowsretrieved := 0;
		querytoken := '';
		RETURN;
	END IF;
	nids := sgdragnet.fnqueryitems(authuid, rowlimit, dateareas, timeestimatedminfrom, timeestimatedminto, datefrom, dateto,
		coalesce(keywordscasesensitive, 0) = 1, coalesce(keywordsallinclusive, 0) = 1, keywordareas, xmlkeywords, projectidlist, projectid,
		categoryidlist, milestoneidlist, itemtypeidlist, itemstatusidlist, itempriorityidlist, assigneeuidlist, resolveruidlist,
		reporteruidlist, platformidlist, itemversion, customlabel1, customlabel2, accesstype, sqlsort, searchitemswithnotags,
		CASE WHEN coalesce(countanytags, 0) > 0 THEN xmlanytags END, CASE WHEN coalesce(countalltags, 0) > 0 THEN xmlalltags END);
	rowsretrieved := coalesce(array_length(nids, 1), 0);
	querytoken := '';
	IF coalesce(pageresults, 0) <> 0 THEN
		querytoken := md5(random()::text || clock_timestamp()::text);
		INSERT INTO sgdragnet.tblqueryresults (authtoken, querytoken, rownum, itemid)
			SELECT authtoken, querytoken, x.n, x.id FROM unnest(nids) WITH ORDINALITY AS x(id, n);
		RETURN;
	END IF;
	OPEN rs1 FOR SELECT * FROM sgdragnet.fnitemlist(nids, coalesce(retrievecontents, 0) <> 0);
	OPEN rs2 FOR SELECT c.* FROM (SELECT array_agg(v.iassignee) l, array_agg(v.iassigneeid) i FROM sgdragnet.vwitems v WHERE v.iid = ANY (nids)) a, sgdragnet.fncloud(a.l, a.i) c;
	OPEN rs3 FOR SELECT c.* FROM (SELECT array_agg(v.iproject) l, array_agg(v.iprojectid) i FROM sgdragnet.vwitems v WHERE v.iid = ANY (nids)) a, sgdragnet.fncloud(a.l, a.i) c;
	OPEN rs4 FOR SELECT c.* FROM (SELECT array_agg(v.icategory) l, array_agg(v.icategoryid) i FROM sgdragnet.vwitems v WHERE v.iid = ANY (nids)) a, sgdragnet.fncloud(a.l, a.i) c;
	OPEN rs5 FOR SELECT c.* FROM (SELECT array_agg(v.iresolver) l, array_agg(v.iresolverid) i FROM sgdragnet.vwitems v WHERE v.iid = ANY (nids)) a, sgdragnet.fncloud(a.l, a.i) c;
	OPEN rs6 FOR SELECT c.* FROM (SELECT array_agg(v.ipriority) l, array_agg(v.ipriorityid) i FROM sgdragnet.vwitems v WHERE v.iid = ANY (nids)) a, sgdragnet.fncloud(a.l, a.i) c;
	OPEN rs7 FOR SELECT c.* FROM (SELECT array_agg(v.iplatform) l, array_agg(v.iplatformid) i FROM sgdragnet.vwitems v WHERE v.iid = ANY (nids)) a, sgdragnet.fncloud(a.l, a.i) c;
	OPEN rs8 FOR SELECT c.* FROM (SELECT array_agg(v.ireporter) l, array_agg(v.ireporterid) i FROM sgdragnet.vwitems v WHERE v.iid = ANY (nids)) a, sgdragnet.fncloud(a.l, a.i) c;
	OPEN rs9 FOR SELECT c.* FROM (SELECT array_agg(v.imilestone) l, array_agg(v.imilestoneid) i FROM sgdragnet.vwitems v WHERE v.iid = ANY (nids)) a, sgdragnet.fncloud(a.l, a.i) c;
	OPEN rs10 FOR SELECT c.* FROM (SELECT array_agg(v.itype) l, array_agg(v.itypeid) i FROM sgdragnet.vwitems v WHERE v.iid = ANY (nids)) a, sgdragnet.fncloud(a.l, a.i) c;
	OPEN rs11 FOR SELECT c.* FROM (SELECT array_agg(v.istatus) l, array_agg(v.istatusid) i FROM sgdragnet.vwitems v WHERE v.iid = ANY (nids)) a, sgdragnet.fncloud(a.l, a.i) c;
	OPEN rs12 FOR SELECT c.c0, c.c2, c.c3 FROM (SELECT array_agg(t.tag) l, array_agg(0) i FROM sgdragnet.tblitemtags t WHERE t.itemid = ANY (nids)) a,
		sgdragnet.fncloud(a.l, a.i) c;
END
$$
GO
-- rows startrow..endrow (from 1) of a paged query
DROP PROCEDURE IF EXISTS sgdragnet.splistquerieditems
GO
CREATE PROCEDURE sgdragnet.splistquerieditems(
	authtoken text DEFAULT NULL,
	querytoken text DEFAULT NULL,
	retrievecontents integer DEFAULT NULL,
	startrow integer DEFAULT NULL,
	endrow integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	nids integer[];
BEGIN
	SELECT array_agg(q.itemid ORDER BY q.rownum) INTO nids FROM sgdragnet.tblqueryresults q
		WHERE q.authtoken = splistquerieditems.authtoken AND q.querytoken = splistquerieditems.querytoken
			AND q.rownum BETWEEN greatest(coalesce(startrow, 1), 1) AND coalesce(nullif(endrow, 0), 2147483647);
	OPEN rs1 FOR SELECT * FROM sgdragnet.fnitemlist(coalesce(nids, '{}'), coalesce(retrievecontents, 0) <> 0);
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spdeletequerieditems
GO
CREATE PROCEDURE sgdragnet.spdeletequerieditems(
	authtoken text DEFAULT NULL,
	querytoken text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgdragnet.tblqueryresults q WHERE q.authtoken = spdeletequerieditems.authtoken AND q.querytoken = spdeletequerieditems.querytoken;
END
$$
GO
-- the items the user reported, is assigned or commented, most recent first (dateareas: 1 created, 2 modified, 4 commented)
DROP PROCEDURE IF EXISTS sgdragnet.spquerymyrecentitems
GO
CREATE PROCEDURE sgdragnet.spquerymyrecentitems(
	authuid integer DEFAULT NULL,
	rowlimit integer DEFAULT NULL,
	dateareas integer DEFAULT NULL,
	projectidlist text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	nids integer[];
BEGIN
	SELECT array_agg(x.iid ORDER BY x.d DESC NULLS LAST, x.iid DESC) INTO nids FROM (
		SELECT v.iid, greatest(CASE WHEN (coalesce(nullif(dateareas, 0), 7) & 1) <> 0 THEN v.icreated END,
			CASE WHEN (coalesce(nullif(dateareas, 0), 7) & 2) <> 0 THEN v.ilastmodified END,
			CASE WHEN (coalesce(nullif(dateareas, 0), 7) & 4) <> 0 THEN v.ilastcommented END) AS d
		FROM sgdragnet.vwitems v
		WHERE (v.ireporterid = authuid OR v.iassigneeid = authuid OR v.iresolverid = authuid OR v.ilastmodifieduid = authuid
			OR EXISTS (SELECT 1 FROM sgdragnet.tblmessages m WHERE m.itemid = v.iid AND m.uid = authuid))
			AND (projectidlist IS NULL OR v.iprojectid IN (SELECT sgdragnet.fnsplitints(projectidlist)))
			AND sgdragnet.fncanseeitem(authuid, v.iid)) x;
	IF coalesce(rowlimit, 0) > 0 THEN
		nids := nids[1:rowlimit];
	END IF;
	OPEN rs1 FOR SELECT * FROM sgdragnet.fnitemlist(coalesce(nids, '{}'), false);
END
$$
GO
-- the tags of the open items the user can see in a project: tag, count, weight
DROP PROCEDURE IF EXISTS sgdragnet.spgetopenitemtags
GO
CREATE PROCEDURE sgdragnet.spgetopenitemtags(
	authuid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	orderflatalpha boolean DEFAULT NULL,
	INOUT rowsretrieved integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT c.c0, c.c2, c.c3 FROM (SELECT array_agg(t.tag) l, array_agg(0) i FROM sgdragnet.tblitemtags t
			JOIN sgdragnet.vwitems v ON v.iid = t.itemid
			WHERE (coalesce(projectid, 0) <= 0 OR v.iprojectid = projectid) AND v.istatustype = 0 AND sgdragnet.fncanseeitem(authuid, v.iid)) a,
		sgdragnet.fncloud(a.l, a.i) c
		ORDER BY CASE WHEN coalesce(orderflatalpha, false) THEN 0 ELSE -c.c2 END, lower(c.c0);
	rowsretrieved := (SELECT count(DISTINCT t.tag) FROM sgdragnet.tblitemtags t JOIN sgdragnet.vwitems v ON v.iid = t.itemid
		WHERE (coalesce(projectid, 0) <= 0 OR v.iprojectid = projectid) AND v.istatustype = 0 AND sgdragnet.fncanseeitem(authuid, v.iid));
-- ==== saved queries (their filter values come as <qf type id label/> in <ROOT>) ====
END
$$
GO
-- 51108 when the user has a query of that name
DROP PROCEDURE IF EXISTS sgdragnet.spaddquery
GO
CREATE PROCEDURE sgdragnet.spaddquery(
	userid integer DEFAULT NULL,
	favname text DEFAULT NULL,
	projectid integer DEFAULT NULL,
	keywords text DEFAULT NULL,
	retrievecontents integer DEFAULT NULL,
	xml text DEFAULT NULL,
	version text DEFAULT NULL,
	custom1 text DEFAULT NULL,
	custom2 text DEFAULT NULL,
	accesstype integer DEFAULT NULL,
	dateareas integer DEFAULT NULL,
	datefrom timestamp DEFAULT NULL,
	dateto timestamp DEFAULT NULL,
	keywordareas integer DEFAULT NULL,
	rowlimit integer DEFAULT NULL,
	sort1 text DEFAULT NULL,
	s1ascending integer DEFAULT NULL,
	sort2 text DEFAULT NULL,
	s2ascending integer DEFAULT NULL,
	tagfiltertype integer DEFAULT NULL,
	tags text DEFAULT NULL,
	INOUT qid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF EXISTS (SELECT 1 FROM sgdragnet.tblsavedqueries q WHERE q.userid = spaddquery.userid AND lower(q.name) = lower(favname)) THEN
		returnvalue := 51108;
		RETURN;
	END IF;
	INSERT INTO sgdragnet.tblsavedqueries AS q (userid, name, projectid, keywords, retrievecontents, rowlimit, dateareas, dateto, datefrom, keywordareas,
			version, custom1, custom2, accesstype, sort1, s1ascending, sort2, s2ascending, tagfiltertype, tags)
		VALUES (userid, favname, coalesce(projectid, 0), keywords, coalesce(retrievecontents, 0), coalesce(rowlimit, 0), coalesce(dateareas, 0)::public.tinyint,
			coalesce(dateto, '1900-01-01'), coalesce(datefrom, '1900-01-01'), coalesce(keywordareas, 0), version, custom1, custom2,
			coalesce(accesstype, -1), sort1, coalesce(s1ascending, 1), sort2, coalesce(s2ascending, 1), coalesce(tagfiltertype, 0), tags)
		RETURNING q.queryid INTO qid;
	PERFORM sgdragnet.fnsetqueryfilters(qid, xml);
END
$$
GO
-- the owner replaces a saved query
DROP PROCEDURE IF EXISTS sgdragnet.spmodifyquery
GO
CREATE PROCEDURE sgdragnet.spmodifyquery(
	favid integer DEFAULT NULL,
	userid integer DEFAULT NULL,
	favname text DEFAULT NULL,
	projectid integer DEFAULT NULL,
	keywords text DEFAULT NULL,
	retrievecontents integer DEFAULT NULL,
	xml text DEFAULT NULL,
	version text DEFAULT NULL,
	custom1 text DEFAULT NULL,
	custom2 text DEFAULT NULL,
	accesstype integer DEFAULT NULL,
	dateareas integer DEFAULT NULL,
	datefrom timestamp DEFAULT NULL,
	dateto timestamp DEFAULT NULL,
	keywordareas integer DEFAULT NULL,
	rowlimit integer DEFAULT NULL,
	sort1 text DEFAULT NULL,
	s1ascending integer DEFAULT NULL,
	sort2 text DEFAULT NULL,
	s2ascending integer DEFAULT NULL,
	tagfiltertype integer DEFAULT NULL,
	tags text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgdragnet.tblsavedqueries AS q SET name = coalesce(favname, q.name), projectid = coalesce(spmodifyquery.projectid, 0), keywords = spmodifyquery.keywords,
		retrievecontents = coalesce(spmodifyquery.retrievecontents, 0), rowlimit = coalesce(spmodifyquery.rowlimit, 0), dateareas = coalesce(spmodifyquery.dateareas, 0),
		dateto = coalesce(spmodifyquery.dateto, '1900-01-01'), datefrom = coalesce(spmodifyquery.datefrom, '1900-01-01'),
		keywordareas = coalesce(spmodifyquery.keywordareas, 0), version = spmodifyquery.version, custom1 = spmodifyquery.custom1, custom2 = spmodifyquery.custom2,
		accesstype = coalesce(spmodifyquery.accesstype, -1), sort1 = spmodifyquery.sort1, s1ascending = coalesce(spmodifyquery.s1ascending, 1),
		sort2 = spmodifyquery.sort2, s2ascending = coalesce(spmodifyquery.s2ascending, 1), tagfiltertype = coalesce(spmodifyquery.tagfiltertype, 0),
		tags = spmodifyquery.tags
		WHERE q.queryid = favid AND q.userid = spmodifyquery.userid;
	IF NOT FOUND THEN
		returnvalue := 51401;
		RETURN;
	END IF;
	PERFORM sgdragnet.fnsetqueryfilters(favid, xml);
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.sprenamequery
GO
CREATE PROCEDURE sgdragnet.sprenamequery(
	favid integer DEFAULT NULL,
	favname text DEFAULT NULL,
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	IF EXISTS (SELECT 1 FROM sgdragnet.tblsavedqueries q WHERE q.userid = sprenamequery.userid AND lower(q.name) = lower(favname) AND q.queryid <> favid) THEN
		returnvalue := 51108;
		RETURN;
	END IF;
	UPDATE sgdragnet.tblsavedqueries AS q SET name = favname WHERE q.queryid = favid AND q.userid = sprenamequery.userid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spdeletequery
GO
CREATE PROCEDURE sgdragnet.spdeletequery(
	favid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgdragnet.tblsavedqueries q WHERE q.queryid = favid;
	IF NOT FOUND THEN
		returnvalue := 51401;
	END IF;
END
$$
GO
-- a user's saved queries of a project (all when projectid <= 0): ID, name
DROP PROCEDURE IF EXISTS sgdragnet.splistsavedqueries
GO
CREATE PROCEDURE sgdragnet.splistsavedqueries(
	userid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT q.queryid, q.name FROM sgdragnet.tblsavedqueries q
		WHERE q.userid = splistsavedqueries.userid AND (coalesce(projectid, 0) <= 0 OR q.projectid IN (0, projectid)) ORDER BY lower(q.name);
END
$$
GO
-- a user's saved queries with their settings, then their filter values (query ID, type, label)
DROP PROCEDURE IF EXISTS sgdragnet.splistsavedqueriesdetails
GO
CREATE PROCEDURE sgdragnet.splistsavedqueriesdetails(
	userid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
BEGIN
	OPEN rs1 FOR SELECT q.queryid, q.name, q.keywords, q.retrievecontents, q.rowlimit, q.dateareas, q.dateto, q.datefrom, q.keywordareas,
			q.userid, q.projectid, q.version, q.custom1, q.custom2, q.accesstype, q.sort1, q.s1ascending, q.sort2, q.s2ascending, q.tagfiltertype, q.tags
		FROM sgdragnet.tblsavedqueries q
		WHERE q.userid = splistsavedqueriesdetails.userid AND (coalesce(projectid, 0) <= 0 OR q.projectid IN (0, projectid)) ORDER BY lower(q.name);
	OPEN rs2 FOR SELECT f.queryid, f.type, f.label FROM sgdragnet.tblsavedqueryfilters f JOIN sgdragnet.tblsavedqueries q ON q.queryid = f.queryid
		WHERE q.userid = splistsavedqueriesdetails.userid AND (coalesce(projectid, 0) <= 0 OR q.projectid IN (0, projectid)) ORDER BY f.queryid, f.type;
END
$$
GO
-- one saved query with its settings, then its filter values (type, ID, label)
DROP PROCEDURE IF EXISTS sgdragnet.splistsavedquerydetails
GO
CREATE PROCEDURE sgdragnet.splistsavedquerydetails(
	queryid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
BEGIN
	OPEN rs1 FOR SELECT q.queryid, q.name, q.keywords, q.retrievecontents, q.rowlimit, q.dateareas, q.dateto, q.datefrom, q.keywordareas,
			q.userid, q.projectid, q.version, q.custom1, q.custom2, q.accesstype, q.sort1, q.s1ascending, q.sort2, q.s2ascending, q.tagfiltertype, q.tags
		FROM sgdragnet.tblsavedqueries q WHERE q.queryid = splistsavedquerydetails.queryid;
	OPEN rs2 FOR SELECT f.type, f.id, f.label FROM sgdragnet.tblsavedqueryfilters f WHERE f.queryid = splistsavedquerydetails.queryid ORDER BY f.type;
END
$$
GO
-- ==== project summaries ====
-- per milestone of the project's items (0 = none): ID, name, goal date, total, open, open estimate in minutes, then New items, open assigned, open unassigned, resolved, closed, open past their due date
DROP PROCEDURE IF EXISTS sgdragnet.spataglance
GO
CREATE PROCEDURE sgdragnet.spataglance(
	authuid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, projectid) = 0 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	OPEN rs1 FOR SELECT v.imilestoneid, nullif(v.imilestone, ''), max(v.imilestonegoaldate), count(*)::integer,
			(count(*) FILTER (WHERE v.istatustype = 0))::integer,
			coalesce(sum(v.itimeestimateminutes) FILTER (WHERE v.istatustype = 0), 0)::bigint,
			(count(*) FILTER (WHERE v.istatusid = 1))::integer,
			(count(*) FILTER (WHERE v.istatustype = 0 AND v.iassigneeid <> 0))::integer,
			(count(*) FILTER (WHERE v.istatustype = 0 AND v.iassigneeid = 0))::integer,
			(count(*) FILTER (WHERE v.istatustype = 1))::integer,
			(count(*) FILTER (WHERE v.istatustype = 2))::integer,
			(count(*) FILTER (WHERE v.istatustype = 0 AND v.iduedate < timezone('utc', now())))::integer
		FROM sgdragnet.vwitems v WHERE v.iprojectid = spataglance.projectid AND sgdragnet.fncanseeitem(authuid, v.iid)
		GROUP BY v.imilestoneid, v.imilestone ORDER BY max(v.imilestonegoaldate) NULLS LAST, v.imilestone;
END
$$
GO
-- per milestone, the open items grouped by a column of vwitems (colid the ID column, coldescription its label, colsort the order): milestone ID, name, goal date, value ID, -, label, count, estimate in minutes
DROP PROCEDURE IF EXISTS sgdragnet.spsummarybycolumn
GO
CREATE PROCEDURE sgdragnet.spsummarybycolumn(
	authuid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	colid text DEFAULT NULL,
	coldescription text DEFAULT NULL,
	colsort text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	cols text[];
BEGIN
	IF sgdragnet.fnprojectaccess(authuid, projectid) = 0 THEN
		returnvalue := 51009;
		RETURN;
	END IF;
	SELECT array_agg(a.attname::text) INTO cols FROM pg_attribute a WHERE a.attrelid = 'sgdragnet.vwitems'::regclass AND a.attnum > 0;
	IF NOT (lower(colid) = ANY (cols)) OR NOT (lower(coldescription) = ANY (cols)) THEN
		returnvalue := 1;
		RETURN;
	END IF;
	IF colsort IS NULL OR NOT (lower(colsort) = ANY (cols)) THEN
		colsort := coldescription;
	END IF;
	OPEN rs1 FOR EXECUTE format('SELECT v.imilestoneid, nullif(v.imilestone, %L), coalesce(max(v.imilestonegoaldate), %L::timestamp),
			(v.%I)::integer, NULL::text, (v.%I)::text, count(*)::integer, coalesce(sum(v.itimeestimateminutes), 0)::bigint
		FROM sgdragnet.vwitems v WHERE v.iprojectid = $1 AND v.istatustype = 0 AND sgdragnet.fncanseeitem($2, v.iid)
		GROUP BY v.imilestoneid, v.imilestone, v.%I, v.%I, v.%I
		ORDER BY max(v.imilestonegoaldate) NULLS LAST, v.imilestone, v.%I', '', '1900-01-01', lower(colid), lower(coldescription),
		lower(colid), lower(coldescription), lower(colsort), lower(colsort)) USING projectid, authuid;
-- ==== e-mail notifications (projectid 0 holds a user's global choices) ====
END
$$
GO
-- replaces a user's <en itemtypeid action/> choices for the project and the global ones
DROP PROCEDURE IF EXISTS sgdragnet.spupdateemailnotification
GO
CREATE PROCEDURE sgdragnet.spupdateemailnotification(
	uid integer DEFAULT NULL,
	htmlemail integer DEFAULT NULL,
	xmlproject text DEFAULT NULL,
	xmlglobal text DEFAULT NULL,
	projectid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	INSERT INTO sgdragnet.tblusersettings AS s (userid, htmlemail) VALUES (uid, coalesce(htmlemail, 1))
		ON CONFLICT ON CONSTRAINT tblusersettings_pkey DO UPDATE SET htmlemail = EXCLUDED.htmlemail;
	DELETE FROM sgdragnet.tblemailnotifications e WHERE e.uid = spupdateemailnotification.uid AND e.projectid IN (coalesce(spupdateemailnotification.projectid, 0), 0);
	IF coalesce(projectid, 0) > 0 AND xmlproject IS NOT NULL AND xmlproject <> '' THEN
		INSERT INTO sgdragnet.tblemailnotifications (uid, projectid, itemtypeid, action)
			SELECT DISTINCT uid, projectid, x.itemtypeid, x.action FROM XMLTABLE('//en' PASSING CAST(xmlproject AS xml)
				COLUMNS itemtypeid integer PATH '@itemtypeid', action integer PATH '@action') x WHERE x.itemtypeid IS NOT NULL AND x.action IS NOT NULL;
	END IF;
	IF xmlglobal IS NOT NULL AND xmlglobal <> '' THEN
		INSERT INTO sgdragnet.tblemailnotifications (uid, projectid, itemtypeid, action)
			SELECT DISTINCT uid, 0, x.itemtypeid, x.action FROM XMLTABLE('//en' PASSING CAST(xmlglobal AS xml)
				COLUMNS itemtypeid integer PATH '@itemtypeid', action integer PATH '@action') x WHERE x.itemtypeid IS NOT NULL AND x.action IS NOT NULL
			ON CONFLICT DO NOTHING;
	END IF;
END
$$
GO
-- the user's HTML flag, then the choices of the listed projects (project 0 = global): project, item type, action
DROP PROCEDURE IF EXISTS sgdragnet.splistuseremailnotifications
GO
CREATE PROCEDURE sgdragnet.splistuseremailnotifications(
	uid integer DEFAULT NULL,
	projectidlist text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
BEGIN
	OPEN rs1 FOR SELECT coalesce((SELECT s.htmlemail FROM sgdragnet.tblusersettings s WHERE s.userid = splistuseremailnotifications.uid), 1);
	OPEN rs2 FOR SELECT e.projectid, e.itemtypeid, e.action FROM sgdragnet.tblemailnotifications e
		WHERE e.uid = splistuseremailnotifications.uid AND e.projectid IN (SELECT sgdragnet.fnsplitints(projectidlist)) ORDER BY e.projectid, e.itemtypeid, e.action;
END
$$
GO
-- who is notified of an event on an item type in a project: the choice's project (0 global), user ID, name, e-mail, choices, HTML flag, item type, actions (or-ed), active; the project's own choices come first
DROP PROCEDURE IF EXISTS sgdragnet.splistprojectemailnotifications
GO
CREATE PROCEDURE sgdragnet.splistprojectemailnotifications(
	projectid integer DEFAULT NULL,
	itemtypeid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT e.projectid, u.userid, u.name, u.email, string_agg(e.action::text, ',' ORDER BY e.action), coalesce(s.htmlemail, 1), e.itemtypeid,
			bit_or(e.action), CASE WHEN u.active THEN 1 ELSE 0 END
		FROM sgdragnet.tblemailnotifications e JOIN sgmaster.users u ON u.userid = e.uid
		LEFT JOIN sgdragnet.tblusersettings s ON s.userid = u.userid
		WHERE e.projectid IN (splistprojectemailnotifications.projectid, 0) AND e.itemtypeid IN (splistprojectemailnotifications.itemtypeid, 0)
			AND u.email <> '' AND sgdragnet.fnprojectaccess(u.userid, splistprojectemailnotifications.projectid) > 0
		GROUP BY e.projectid, u.userid, u.name, u.email, s.htmlemail, e.itemtypeid, u.active
		ORDER BY CASE WHEN e.projectid = splistprojectemailnotifications.projectid THEN 0 ELSE 1 END, u.userid;
END
$$
GO
-- ==== plugins (the admin site's Fortress plugins; spgetplugininfo gives the ones called at an event) ====
DROP PROCEDURE IF EXISTS sgdragnet.spaddplugininfo
GO
CREATE PROCEDURE sgdragnet.spaddplugininfo(
	checkandupdateonkey boolean DEFAULT NULL,
	url text DEFAULT NULL,
	name text DEFAULT NULL,
	urlhash bytea DEFAULT NULL,
	triggerevents bigint DEFAULT NULL,
	active boolean DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	-- checkandupdateonkey: an existing registration with the same name and url hash is updated instead of refused.
	IF EXISTS (SELECT 1 FROM sgdragnet.tblplugins p WHERE p.name = spaddplugininfo.name AND p.urlhash = spaddplugininfo.urlhash) THEN
		IF coalesce(checkandupdateonkey, false) THEN
			UPDATE sgdragnet.tblplugins AS p SET url = spaddplugininfo.url, triggerevents = coalesce(spaddplugininfo.triggerevents, 0), active = coalesce(spaddplugininfo.active, true)
				WHERE p.name = spaddplugininfo.name AND p.urlhash = spaddplugininfo.urlhash;
		ELSE
			returnvalue := 1;
		END IF;
		RETURN;
	END IF;
	INSERT INTO sgdragnet.tblplugins (urlhash, name, url, triggerevents, active) VALUES (urlhash, name, url, coalesce(triggerevents, 0), coalesce(active, true));
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.speditplugininfo
GO
CREATE PROCEDURE sgdragnet.speditplugininfo(
	url text DEFAULT NULL,
	name text DEFAULT NULL,
	urlhash bytea DEFAULT NULL,
	triggerevents bigint DEFAULT NULL,
	active boolean DEFAULT NULL,
	urlhashold bytea DEFAULT NULL,
	nameold text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	UPDATE sgdragnet.tblplugins AS p SET urlhash = speditplugininfo.urlhash, name = speditplugininfo.name, url = speditplugininfo.url,
		triggerevents = coalesce(speditplugininfo.triggerevents, p.triggerevents), active = coalesce(speditplugininfo.active, p.active)
		WHERE p.name = nameold AND p.urlhash = urlhashold;
	IF NOT FOUND THEN returnvalue := 1; END IF;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spremoveplugininfo
GO
CREATE PROCEDURE sgdragnet.spremoveplugininfo(
	name text DEFAULT NULL,
	urlhash bytea DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
BEGIN
	DELETE FROM sgdragnet.tblplugins p WHERE p.name = spremoveplugininfo.name AND p.urlhash = spremoveplugininfo.urlhash;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spgetplugininfo
GO
CREATE PROCEDURE sgdragnet.spgetplugininfo(
	triggerevent bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	-- Active plugins listening to an event: (url, name), the two columns the readers take per plugin.
	OPEN rs1 FOR SELECT p.url::text, p.name::text
		FROM sgdragnet.tblplugins p WHERE p.active AND (p.triggerevents & coalesce(spgetplugininfo.triggerevent, 0)) <> 0 ORDER BY p.name;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spgetpluginsbyname
GO
CREATE PROCEDURE sgdragnet.spgetpluginsbyname(
	name text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT p.url::text, p.plugintype::text, p.triggerevents::bigint, p.active::boolean, p.name::text
		FROM sgdragnet.tblplugins p WHERE (spgetpluginsbyname.name IS NULL AND p.active) OR lower(p.name) = lower(spgetpluginsbyname.name) ORDER BY p.url;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spgetpluginbynameandhash
GO
CREATE PROCEDURE sgdragnet.spgetpluginbynameandhash(
	name text DEFAULT NULL,
	urlhash bytea DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT p.urlhash::bytea, p.name::text, p.url::text, p.triggerevents::bigint, p.active::boolean
		FROM sgdragnet.tblplugins p WHERE p.name = spgetpluginbynameandhash.name AND p.urlhash = spgetpluginbynameandhash.urlhash;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.splistplugins
GO
CREATE PROCEDURE sgdragnet.splistplugins(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
#variable_conflict use_variable
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT p.urlhash::bytea, p.name::text, p.url::text, p.triggerevents::bigint, p.active::boolean
		FROM sgdragnet.tblplugins p ORDER BY p.name, p.url;
END
$$
GO
-- ==== data of a new sgdragnet: the default values (ID 1 of each list is the default for new items) and a default project ====
INSERT INTO sgdragnet.dragnetsettings (schemaversion) SELECT '6.0.0.0' WHERE NOT EXISTS (SELECT 1 FROM sgdragnet.dragnetsettings)
GO
INSERT INTO sgdragnet.tblitemstatuses (statusid, label, statustype) VALUES (1, 'New', 0), (2, 'Open', 0), (3, 'In Progress', 0), (4, 'Resolved', 1),
	(5, 'Closed', 2), (6, 'Won''t Fix', 2), (7, 'Duplicate', 2) ON CONFLICT DO NOTHING
GO
INSERT INTO sgdragnet.tblitempriorities (priorityid, label) VALUES (1, 'Normal'), (2, 'Low'), (3, 'High'), (4, 'Urgent') ON CONFLICT DO NOTHING
GO
INSERT INTO sgdragnet.tblplatforms (platformid, label) VALUES (1, 'PC'), (2, 'Mac'), (3, 'Linux'), (4, 'Web'), (5, 'All') ON CONFLICT DO NOTHING
GO
INSERT INTO sgdragnet.tblitemtypes (itemtypeid, label) VALUES (1, 'Bug'), (2, 'Feature'), (3, 'Task'), (4, 'Enhancement') ON CONFLICT DO NOTHING
GO
INSERT INTO sgdragnet.tbltimeunits (timeunitid, label, minutes) VALUES (1, 'Minutes', 1), (2, 'Hours', 60), (3, 'Days', 480), (4, 'Weeks', 2400)
	ON CONFLICT DO NOTHING
GO
INSERT INTO sgdragnet.tbltimelogtypes (timelogtypeid, label, billable) VALUES (1, 'Development', true), (2, 'Testing', true), (3, 'Documentation', true),
	(4, 'Meetings', false) ON CONFLICT DO NOTHING
GO
INSERT INTO sgdragnet.tblcustomlabels (customid, label) VALUES (1, 'Custom 1'), (2, 'Custom 2') ON CONFLICT DO NOTHING
GO
-- keyword delimiters: kind 0 splits words and is dropped, kind 1 is kept as a token of its own
INSERT INTO sgdragnet.tblkeyworddelimiters (delimiter, delimitertype) VALUES (' ', 0), (E'\t', 0), (E'\r', 0), (E'\n', 0), (',', 0), ('.', 0),
	(';', 0), (':', 0), ('!', 0), ('(', 0), (')', 0), ('{', 0), ('}', 0), ('<', 0), ('>', 0), ('=', 0), ('+', 0), ('/', 0), ('|', 0), ('&', 0),
	('#', 0), ('~', 0), ('^', 0) ON CONFLICT DO NOTHING
GO
INSERT INTO sgdragnet.tblprojects (projectid, name, description) VALUES (1, 'Default Project', 'The project of a new installation') ON CONFLICT DO NOTHING
GO
DO $$
DECLARE
	r record;
BEGIN
	FOR r IN SELECT * FROM (VALUES ('tblitemstatuses', 'statusid'), ('tblitempriorities', 'priorityid'), ('tblplatforms', 'platformid'),
		('tblitemtypes', 'itemtypeid'), ('tbltimeunits', 'timeunitid'), ('tbltimelogtypes', 'timelogtypeid'), ('tblprojects', 'projectid')) AS s(t, c) LOOP
		EXECUTE format('SELECT setval(pg_get_serial_sequence(%L, %L), (SELECT max(%I) FROM sgdragnet.%I))', 'sgdragnet.' || r.t, r.c, r.c, r.t);
	END LOOP;
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spsetsingleuser
GO
CREATE PROCEDURE sgdragnet.spsetsingleuser(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
BEGIN
	-- Single-user mode for a backup or restore (SQL Server: SET SINGLE_USER WITH ROLLBACK IMMEDIATE): ends the other
	-- sessions holding locks on this database's objects, so their transactions roll back and nothing waits on them.
	PERFORM pg_terminate_backend(s.pid) FROM (SELECT DISTINCT l.pid FROM pg_locks l JOIN pg_class c ON c.oid = l.relation
		WHERE l.database = (SELECT d.oid FROM pg_database d WHERE d.datname = current_database())
			AND c.relnamespace = 'sgdragnet'::regnamespace AND l.pid <> pg_backend_pid()) s;
	CALL public.sp_dboption('sgdragnet', 'SINGLE_USER', NULL, returnvalue);
END
$$
GO
DROP PROCEDURE IF EXISTS sgdragnet.spsetmultiuser
GO
CREATE PROCEDURE sgdragnet.spsetmultiuser(
	INOUT returnvalue integer DEFAULT 0)
LANGUAGE plpgsql
SET search_path = sgdragnet, sgmaster, public
AS $$
BEGIN
	-- Back to multi-user mode (SQL Server: SET MULTI_USER); PostgreSQL keeps no access mode, the ended sessions reconnect.
	CALL public.sp_dboption('sgdragnet', 'MULTI_USER', NULL, returnvalue);
END
$$
GO
