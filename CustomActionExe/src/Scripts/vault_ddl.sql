-- sgvault: the source-control database (repositories, objects, versions, file data, transactions, locks, rights).
-- The installer splits this file on GO lines. Its collation marker is kept inside this comment, so the COLLATE clause it
-- writes stays a comment: case-insensitive names are compared through lower(). --INSTALL_USE CCCCCCCC
CREATE SCHEMA IF NOT EXISTS sgvault
GO
CREATE TABLE sgvault.tblschemaversions (
	schemaversion text NOT NULL,
	installdate timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE TABLE sgvault.tblvaultsettings (
	keyinfo text NOT NULL
)
GO
CREATE TABLE sgvault.tblsessions (
	sessionid text PRIMARY KEY,
	userid integer NOT NULL,
	logindate timestamp NOT NULL DEFAULT timezone('utc', now()),
	lastaccess timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE TABLE sgvault.tblloginattempts (
	attemptid bigserial PRIMARY KEY,
	login text NOT NULL,
	hostname text NOT NULL DEFAULT '',
	sessionid text NOT NULL DEFAULT '',
	attemptdate timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE INDEX ixloginattempts_login ON sgvault.tblloginattempts (lower(login))
GO
CREATE TABLE sgvault.tblrepositories (
	repid serial PRIMARY KEY,
	name text NOT NULL,
	description text NOT NULL DEFAULT '',
	uniquerepid text NOT NULL DEFAULT gen_random_uuid()::text,
	rootobjid bigint NULL,
	currenttxid bigint NOT NULL DEFAULT 0,
	creatorid integer NOT NULL DEFAULT 1,
	creationdate timestamp NOT NULL DEFAULT timezone('utc', now()),
	secenabled boolean NOT NULL DEFAULT false,
	md5enabled boolean NOT NULL DEFAULT true,
	pegenabled boolean NOT NULL DEFAULT true,
	shareenabled boolean NOT NULL DEFAULT true,
	deleted boolean NOT NULL DEFAULT false,
	lastsecuritychange timestamp NOT NULL DEFAULT timezone('utc', now()),
	reqchkcmnt boolean NOT NULL DEFAULT false,
	reqbugid boolean NOT NULL DEFAULT false,
	enablekeyword boolean NOT NULL DEFAULT false,
	reqexclocks boolean NOT NULL DEFAULT false,
	defaulteol smallint NOT NULL DEFAULT 1,
	bugurl text NULL,
	repdefaultaccess text NOT NULL DEFAULT 'U',
	bugtrackingapp integer NOT NULL DEFAULT 0,
	bugappextradata text NULL,
	fileext text NULL,
	fileexclusion text NULL,
	folderexclusion text NULL
)
GO
CREATE UNIQUE INDEX ixrepositories_name ON sgvault.tblrepositories (lower(name)) WHERE NOT deleted
GO
CREATE TABLE sgvault.tblrepositoryaccess (
	repid integer NOT NULL REFERENCES sgvault.tblrepositories (repid) ON DELETE CASCADE,
	xid integer NOT NULL,
	jointype text NOT NULL,
	accesslevel text NOT NULL,
	PRIMARY KEY (repid, xid, jointype)
)
GO
CREATE TABLE sgvault.tbltransactions (
	txid bigserial PRIMARY KEY,
	repid integer NOT NULL REFERENCES sgvault.tblrepositories (repid) ON DELETE CASCADE,
	userid integer NOT NULL,
	txbegin timestamp NOT NULL DEFAULT timezone('utc', now()),
	txdate timestamp NOT NULL DEFAULT timezone('utc', now()),
	comment text NULL,
	committed boolean NOT NULL DEFAULT false
)
GO
CREATE INDEX ixtransactions_repid ON sgvault.tbltransactions (repid, txid)
GO
CREATE TABLE sgvault.tbltransactiondetails (
	txid bigint NOT NULL REFERENCES sgvault.tbltransactions (txid) ON DELETE CASCADE,
	txitem integer NOT NULL,
	itempath text NOT NULL DEFAULT '',
	txtype public.tinyint NOT NULL,
	itemobjverid bigint NOT NULL DEFAULT 0,
	otherobjverid bigint NOT NULL DEFAULT 0,
	comment text NULL,
	miscinfo1 text NULL,
	miscinfo2 text NULL,
	PRIMARY KEY (txid, txitem)
)
GO
CREATE TABLE sgvault.tblfsobjects (
	objid bigserial PRIMARY KEY,
	repid integer NOT NULL REFERENCES sgvault.tblrepositories (repid) ON DELETE CASCADE,
	objtype smallint NOT NULL,
	createtxid bigint NOT NULL DEFAULT 0,
	properties smallint NOT NULL DEFAULT 0,
	deleted boolean NOT NULL DEFAULT false
)
GO
CREATE TABLE sgvault.tblfsobjectversions (
	objverid bigserial PRIMARY KEY,
	objid bigint NOT NULL REFERENCES sgvault.tblfsobjects (objid) ON DELETE CASCADE,
	objversion bigint NOT NULL,
	name text NOT NULL,
	origintxid bigint NOT NULL,
	moddate timestamp NOT NULL DEFAULT timezone('utc', now()),
	txdate timestamp NOT NULL DEFAULT timezone('utc', now()),
	filelength bigint NOT NULL DEFAULT 0,
	filecrc integer NOT NULL DEFAULT 0,
	deltalength bigint NOT NULL DEFAULT 0,
	fulldeltalength bigint NOT NULL DEFAULT 0,
	mergeable smallint NOT NULL DEFAULT 0,
	eol smallint NOT NULL DEFAULT 0,
	properties smallint NOT NULL DEFAULT 0,
	miscinfo text NULL,
	UNIQUE (objid, objversion)
)
GO
CREATE INDEX ixfsobjectversions_tx ON sgvault.tblfsobjectversions (origintxid)
GO
CREATE TABLE sgvault.tblfsobjectextproperties (
	objverid bigint NOT NULL REFERENCES sgvault.tblfsobjectversions (objverid) ON DELETE CASCADE,
	propname text NOT NULL,
	propvalue text NULL,
	PRIMARY KEY (objverid, propname)
)
GO
CREATE TABLE sgvault.tblfolderentries (
	folderobjverid bigint NOT NULL REFERENCES sgvault.tblfsobjectversions (objverid) ON DELETE CASCADE,
	entryobjid bigint NOT NULL,
	entryobjverid bigint NOT NULL REFERENCES sgvault.tblfsobjectversions (objverid) ON DELETE CASCADE,
	pinfromobjverid bigint NOT NULL DEFAULT 0,
	PRIMARY KEY (folderobjverid, entryobjid)
)
GO
CREATE INDEX ixfolderentries_entry ON sgvault.tblfolderentries (entryobjid)
GO
CREATE TABLE sgvault.tbltransactionfsobjectversions (
	txid bigint NOT NULL,
	objid bigint NOT NULL,
	lastobjversion bigint NOT NULL,
	PRIMARY KEY (txid, objid)
)
GO
CREATE TABLE sgvault.tbltreerevisionfolders (
	repid integer NOT NULL REFERENCES sgvault.tblrepositories (repid) ON DELETE CASCADE,
	txid bigint NOT NULL,
	treelevel integer NOT NULL,
	parentpathhash1 bigint NOT NULL,
	parentpathhash2 bigint NOT NULL,
	folderobjverid bigint NOT NULL,
	pathhash1 bigint NOT NULL,
	pathhash2 bigint NOT NULL
)
GO
CREATE INDEX ixtreerevisionfolders ON sgvault.tbltreerevisionfolders (repid, txid)
GO
CREATE TABLE sgvault.tblhistoryitems (
	txid bigint NOT NULL,
	objid bigint NOT NULL,
	objversion bigint NOT NULL,
	histitemtype public.tinyint NOT NULL,
	txitem integer NOT NULL,
	miscinfo1 text NULL,
	miscinfo2 text NULL
)
GO
CREATE INDEX ixhistoryitems ON sgvault.tblhistoryitems (objid, txid)
GO
-- File contents: one row per stored stream (a full delta or a forward delta of one version), written in chunks
-- through the 16-byte pointer AddFile/CheckInFile hand out (text command UpdateFileData).
CREATE TABLE sgvault.tblfiledata (
	fileptr bytea PRIMARY KEY,
	objverid bigint NOT NULL REFERENCES sgvault.tblfsobjectversions (objverid) ON DELETE CASCADE,
	datatype smallint NOT NULL,
	datalength bigint NOT NULL DEFAULT 0,
	filedata bytea NOT NULL DEFAULT ''::bytea,
	UNIQUE (objverid, datatype)
)
GO
CREATE TABLE sgvault.tblpendingtransactionobjects (
	repid integer NOT NULL,
	txid bigint NOT NULL,
	objid bigint NOT NULL,
	PRIMARY KEY (repid, txid, objid)
)
GO
CREATE TABLE sgvault.tblfsobjectshares (
	shareid bigserial PRIMARY KEY,
	objid bigint NOT NULL REFERENCES sgvault.tblfsobjects (objid) ON DELETE CASCADE,
	sourceobjid bigint NOT NULL,
	sourceversion bigint NOT NULL DEFAULT 0,
	folderobjid bigint NOT NULL,
	pathhash bytea NOT NULL,
	name text NOT NULL DEFAULT '',
	sharedate timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
-- Where a branched or snapshot object came from (written by the branch and snapshot procedures): the source object and
-- version, the transaction and the kind (4 branch, 8 snapshot).
CREATE TABLE sgvault.tblbranchorigins (
	objid bigint PRIMARY KEY REFERENCES sgvault.tblfsobjects (objid) ON DELETE CASCADE,
	sourceobjid bigint NOT NULL,
	sourceobjverid bigint NOT NULL,
	txid bigint NOT NULL,
	branchtype smallint NOT NULL DEFAULT 4
)
GO
CREATE INDEX ixbranchorigins_source ON sgvault.tblbranchorigins (sourceobjid)
GO
-- Checkout lists: one change counter per repository (the list id), one row per locked object and user.
CREATE TABLE sgvault.tblcheckoutlists (
	repid integer PRIMARY KEY REFERENCES sgvault.tblrepositories (repid) ON DELETE CASCADE,
	colistid integer NOT NULL DEFAULT 0,
	changedate timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE TABLE sgvault.tblcheckoutitems (
	repid integer NOT NULL,
	objid bigint NOT NULL,
	userid integer NOT NULL,
	hostname text NOT NULL DEFAULT '',
	objverid bigint NOT NULL DEFAULT 0,
	locktype public.tinyint NOT NULL DEFAULT 0,
	localpath text NULL,
	comment text NULL,
	miscinfo text NULL,
	checkoutdate timestamp NOT NULL DEFAULT timezone('utc', now()),
	colistid integer NOT NULL DEFAULT 0,
	PRIMARY KEY (repid, objid, userid, hostname)
)
GO
-- Removed checkout rows are kept with the list id that removed them, so clients can ask for changes since a list id.
CREATE TABLE sgvault.tblcheckoutchanges (
	repid integer NOT NULL,
	colistid integer NOT NULL,
	objid bigint NOT NULL,
	userid integer NOT NULL,
	hostname text NOT NULL DEFAULT '',
	locktype public.tinyint NOT NULL DEFAULT 0,
	changetype smallint NOT NULL,
	changedate timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE INDEX ixcheckoutchanges ON sgvault.tblcheckoutchanges (repid, colistid)
GO
CREATE TABLE sgvault.tblsecurityrights (
	rightid serial PRIMARY KEY,
	repid integer NOT NULL,
	objid bigint NOT NULL,
	userid integer NULL,
	groupid integer NULL,
	rights integer NOT NULL
)
GO
CREATE TABLE sgvault.tbloptions (
	userid integer NOT NULL,
	categoryid integer NOT NULL,
	optionname text NOT NULL,
	optionvalue text NULL,
	PRIMARY KEY (userid, categoryid, optionname)
)
GO
CREATE TABLE sgvault.tbluseremailoptions (
	userid integer PRIMARY KEY,
	email text NOT NULL DEFAULT '',
	includediffs boolean NOT NULL DEFAULT false
)
GO
CREATE TABLE sgvault.tblplugins (
	urlhash bytea NOT NULL,
	name text NOT NULL,
	url text NOT NULL,
	triggerevents bigint NOT NULL DEFAULT 0,
	active boolean NOT NULL DEFAULT true,
	plugintype text NOT NULL DEFAULT 'SOAP',
	PRIMARY KEY (name, urlhash)
)
GO
CREATE TABLE sgvault.tblserialnumbers (
	sntype public.tinyint NOT NULL,
	sn text PRIMARY KEY,
	adddate timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE TABLE sgvault.tblkeywordextensions (
	repid integer NOT NULL,
	ext text NOT NULL,
	keywordcs text NULL,
	keywordce text NULL,
	PRIMARY KEY (repid, ext)
)
GO
CREATE TABLE sgvault.tblcloakedpaths (
	userid integer NOT NULL,
	repid integer NOT NULL,
	cloakhash bytea NOT NULL,
	objid bigint NOT NULL,
	absolutepath text NOT NULL,
	PRIMARY KEY (userid, repid, cloakhash)
)
GO
CREATE TABLE sgvault.tblwatchers (
	userid integer NOT NULL,
	objid bigint NOT NULL,
	watchertype integer NOT NULL,
	PRIMARY KEY (userid, objid, watchertype)
)
GO
CREATE TABLE sgvault.tblintegrations (
	integid serial PRIMARY KEY,
	typeid integer NOT NULL,
	repid integer NOT NULL,
	connstr text NOT NULL DEFAULT '',
	active boolean NOT NULL DEFAULT true,
	readonly boolean NOT NULL DEFAULT false
)
GO
CREATE TABLE sgvault.tbllabels (
	labelid bigserial PRIMARY KEY,
	repid integer NOT NULL,
	objid bigint NOT NULL,
	objverid bigint NOT NULL,
	userid integer NOT NULL,
	labeldate timestamp NOT NULL,
	label text NOT NULL,
	fullpath text NOT NULL,
	comment text NULL,
	recursive boolean NOT NULL DEFAULT true,
	labelformat integer NOT NULL DEFAULT 1,
	lastchange timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
-- Label promotions: a promoted label keeps its own item list (tbllabelitems, copied from the labelled version's tree
-- at the first promotion, then changed by each promotion); each promotion and its items are recorded.
CREATE TABLE sgvault.tbllabelitems (
	labelid bigint NOT NULL REFERENCES sgvault.tbllabels (labelid) ON DELETE CASCADE,
	idpath text NOT NULL,
	parentidpath text NOT NULL,
	treelevel integer NOT NULL,
	objverid bigint NOT NULL,
	pinfromobjverid bigint NOT NULL DEFAULT 0,
	name text NULL,
	PRIMARY KEY (labelid, idpath)
)
GO
CREATE TABLE sgvault.tbllabelpromotions (
	promotionid bigserial PRIMARY KEY,
	labelid bigint NOT NULL REFERENCES sgvault.tbllabels (labelid) ON DELETE CASCADE,
	userid integer NOT NULL,
	promotedate timestamp NOT NULL,
	comment text NULL,
	miscinfo text NULL
)
GO
CREATE TABLE sgvault.tbllabelpromotionitems (
	promotionid bigint NOT NULL REFERENCES sgvault.tbllabelpromotions (promotionid) ON DELETE CASCADE,
	itemno integer NOT NULL,
	changetype smallint NOT NULL,
	treelevel integer NOT NULL,
	parentidpath text NOT NULL,
	objid bigint NOT NULL,
	objversion bigint NOT NULL,
	objverid bigint NOT NULL,
	name text NOT NULL,
	PRIMARY KEY (promotionid, itemno)
)
GO
CREATE TABLE sgvault.tbldeletions (
	deletionid bigserial PRIMARY KEY,
	repid integer NOT NULL REFERENCES sgvault.tblrepositories (repid) ON DELETE CASCADE,
	objid bigint NOT NULL REFERENCES sgvault.tblfsobjects (objid) ON DELETE CASCADE,
	objverid bigint NOT NULL,
	ownerfolderid bigint NOT NULL,
	txid bigint NOT NULL,
	userid integer NOT NULL,
	name text NOT NULL DEFAULT '',
	systemdelete smallint NOT NULL DEFAULT 0,
	deletedate timestamp NOT NULL DEFAULT timezone('utc', now()),
	undeleted boolean NOT NULL DEFAULT false
)
GO
-- Per-session copies of the folder structure a branch or snapshot is made from.
CREATE TABLE sgvault.tblsessionbranchsandbox (
	sessionid text NOT NULL,
	repid integer NOT NULL,
	txitem integer NOT NULL,
	txtype smallint NOT NULL,
	objverid bigint NOT NULL,
	createdate timestamp NOT NULL DEFAULT timezone('utc', now()),
	PRIMARY KEY (sessionid, txitem)
)
GO
CREATE TABLE sgvault.tblshelvesets (
	ssid bigserial PRIMARY KEY,
	repid integer NOT NULL REFERENCES sgvault.tblrepositories (repid) ON DELETE CASCADE,
	userid integer NOT NULL,
	name text NOT NULL,
	shelvedate timestamp NOT NULL DEFAULT timezone('utc', now()),
	ancestorfullpath text NOT NULL DEFAULT '',
	ancestorobjpath text NOT NULL DEFAULT '',
	comment text NULL,
	workitemids text NULL
)
GO
CREATE TABLE sgvault.tblshelvesetitems (
	ssid bigint NOT NULL REFERENCES sgvault.tblshelvesets (ssid) ON DELETE CASCADE,
	ssitemid integer NOT NULL,
	name text NOT NULL DEFAULT '',
	repositorypath text NOT NULL DEFAULT '',
	details text NOT NULL DEFAULT '',
	itemtype integer NOT NULL DEFAULT 0,
	comment text NOT NULL DEFAULT '',
	objverid bigint NOT NULL DEFAULT 0,
	objfullpath text NOT NULL DEFAULT '',
	objid bigint NOT NULL DEFAULT 0,
	completeobjpath boolean NOT NULL DEFAULT true,
	modtime bigint NULL,
	ideclientrownum integer NULL,
	filelength bigint NULL,
	filecrc integer NULL,
	serialptr bytea NOT NULL DEFAULT uuid_send(gen_random_uuid()),
	serialization bytea NOT NULL DEFAULT ''::bytea,
	PRIMARY KEY (ssid, ssitemid)
)
GO
CREATE TABLE sgvault.tblshelvesetitemdata (
	fileptr bytea PRIMARY KEY,
	ssid bigint NOT NULL,
	ssitemid integer NOT NULL,
	filedata bytea NOT NULL DEFAULT ''::bytea,
	FOREIGN KEY (ssid, ssitemid) REFERENCES sgvault.tblshelvesetitems (ssid, ssitemid) ON DELETE CASCADE
)
GO
CREATE TABLE sgvault.tblmergemarkers (
	markerid serial PRIMARY KEY,
	repid integer NOT NULL,
	baseobjid bigint NOT NULL,
	srcfullpath text NOT NULL,
	targetobjid bigint NOT NULL,
	tgtfullpath text NOT NULL,
	userid integer NOT NULL,
	startversion bigint NOT NULL,
	endversion bigint NOT NULL,
	datecreated timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
-- Where an object imported from another version-control system came from.
CREATE TABLE sgvault.tblobjectexternalproperties (
	objid bigint PRIMARY KEY REFERENCES sgvault.tblfsobjects (objid) ON DELETE CASCADE,
	externkind smallint NOT NULL DEFAULT 0,
	externid integer NOT NULL DEFAULT 0,
	externpath text NOT NULL DEFAULT '',
	importtime timestamp NOT NULL DEFAULT timezone('utc', now()),
	externuser text NOT NULL DEFAULT ''
)
GO
CREATE TABLE sgvault.tblhistoryfavorites (
	favoriteid serial PRIMARY KEY,
	name text NOT NULL,
	userid integer NOT NULL,
	querytype public.tinyint NOT NULL DEFAULT 0,
	recursive boolean NOT NULL DEFAULT false,
	datefiltertype integer NOT NULL DEFAULT 0,
	datefiltermask integer NOT NULL DEFAULT 0,
	begindate timestamp NOT NULL,
	enddate timestamp NOT NULL,
	filenameexttype integer NOT NULL DEFAULT 0,
	commentfilter integer NOT NULL DEFAULT 0,
	commentfiltersubstring text NOT NULL DEFAULT '',
	labelfiltertype integer NOT NULL DEFAULT 0,
	labelname1 text NOT NULL DEFAULT '',
	labelbegindate timestamp NOT NULL,
	labelname2 text NOT NULL DEFAULT '',
	labelenddate timestamp NOT NULL,
	sort1 bigint NOT NULL DEFAULT 0,
	sort2 bigint NOT NULL DEFAULT 0,
	sort3 bigint NOT NULL DEFAULT 0
)
GO
-- Filters of a saved history query: 0 user id, 1 name substring, 2 change type, 3 number of past days.
CREATE TABLE sgvault.tblhistoryfavoriteitems (
	itemid serial PRIMARY KEY,
	favoriteid integer NOT NULL REFERENCES sgvault.tblhistoryfavorites (favoriteid) ON DELETE CASCADE,
	itemtype public.tinyint NOT NULL,
	itemvalue text NOT NULL
)
GO
CREATE TABLE sgvault.tbllabelqueryresults (
	queryid uuid NOT NULL,
	sessionid text NOT NULL,
	resultset integer NOT NULL,
	rownum bigint NOT NULL,
	labelid bigint NOT NULL,
	objid bigint NOT NULL,
	objverid bigint NOT NULL,
	labeldate timestamp NOT NULL,
	userid integer NOT NULL,
	label text NOT NULL,
	labelpath text NOT NULL,
	currentpath text NOT NULL,
	comment text NULL,
	lastchange timestamp NOT NULL,
	objtype smallint NOT NULL,
	objversion bigint NOT NULL,
	txid bigint NOT NULL,
	PRIMARY KEY (queryid, resultset, rownum)
)
GO
CREATE TABLE sgvault.tblexternalsources (
	externid serial PRIMARY KEY,
	externtype text NOT NULL,
	path text NOT NULL,
	username text NULL,
	password text NULL,
	impersonatedusername text NULL,
	impersonatedpassword text NULL
)
GO
CREATE TABLE sgvault.tblimportruns (
	importrun serial PRIMARY KEY,
	externid integer NOT NULL,
	userid integer NOT NULL,
	repid integer NOT NULL,
	importtime timestamp NOT NULL,
	externrootpath text NOT NULL,
	vaultrootpath text NOT NULL
)
GO
-- The backup history (SQL Server keeps it in msdb): one row per backup of spcreatebackup, listed by splistbackups. It
-- lives outside the schemas a restore replaces, as the backup files do.
CREATE TABLE IF NOT EXISTS public.sgbackuphistory (
	filename text NOT NULL CONSTRAINT sgbackuphistory_pkey PRIMARY KEY,
	description text NOT NULL,
	backupdate timestamp NOT NULL
)
GO
