-- sgvaultindex: the find-in-files index that the index service (019) builds and the server (spfindinfiles) searches.
-- PostgreSQL: a schema of the one database (see the SQL Server stand-in). The installer splits this file on GO lines.
-- Its collation marker is kept inside this comment, so the COLLATE clause it writes stays a comment: searches choose
-- case sensitivity themselves. --INSTALL_USE CCCCCCCC
-- Every repository's data lives in the shared tables below, keyed by repid (spcreaterepositorydatatables makes a
-- repository's storage ready, spdeleteindexedrepositorydata removes it).
-- Hashes (SHA-256 of a file or of a line) arrive as four bigints a, b, c, d; they are kept as the 32 bytes those give
-- in order, each big-endian (sgvaultindex.fnhash).
CREATE SCHEMA IF NOT EXISTS sgvaultindex
GO
CREATE TABLE sgvaultindex.schemaversion (
	schemaversion text NOT NULL
)
GO
-- Index state of each repository (RepositoryIndexInfo).
CREATE TABLE sgvaultindex.indexedrepositories (
	repid integer PRIMARY KEY,
	uniquerepid text NOT NULL DEFAULT '',
	indexstatus integer NOT NULL DEFAULT 0,
	errorstatus integer NOT NULL DEFAULT 0,
	dbdataexists integer NOT NULL DEFAULT 0,
	lasttxid bigint NOT NULL DEFAULT 0,
	percentcomplete integer NOT NULL DEFAULT 0,
	lastupdate timestamp NULL,
	statusmsg text NULL
)
GO
-- One row per indexed file version.
CREATE TABLE sgvaultindex.indexedfiles (
	repid integer NOT NULL,
	objverid bigint NOT NULL,
	objid bigint NOT NULL DEFAULT 0,
	objversion bigint NOT NULL DEFAULT 0,
	prevobjverid bigint NOT NULL DEFAULT 0,
	filehash bytea NULL,
	minline bigint NOT NULL DEFAULT 0,
	maxline bigint NOT NULL DEFAULT 0,
	parsed boolean NOT NULL DEFAULT false,
	minversion bigint NOT NULL DEFAULT -1,
	indexstatus integer NOT NULL DEFAULT 0,
	txid bigint NOT NULL DEFAULT 0,
	PRIMARY KEY (repid, objverid)
)
GO
CREATE INDEX ixindexedfiles_objid ON sgvaultindex.indexedfiles (repid, objid)
GO
-- Distinct line texts of a repository, by the hash of the line.
CREATE TABLE sgvaultindex.linehashes (
	repid integer NOT NULL,
	linehash bytea NOT NULL,
	linelength integer NOT NULL DEFAULT 0,
	linetext text NOT NULL DEFAULT '',
	PRIMARY KEY (repid, linehash)
)
GO
-- The lines of each indexed file version.
CREATE TABLE sgvaultindex.filelines (
	repid integer NOT NULL,
	objverid bigint NOT NULL,
	linenumber bigint NOT NULL,
	linehash bytea NOT NULL,
	PRIMARY KEY (repid, objverid, linenumber)
)
GO
CREATE INDEX ixfilelines_hash ON sgvaultindex.filelines (repid, linehash)
GO
-- What the index service logged about items it could not index.
CREATE TABLE sgvaultindex.activitylog (
	logid bigserial PRIMARY KEY,
	repid integer NOT NULL,
	logtype integer NOT NULL DEFAULT 0,
	objid bigint NOT NULL DEFAULT 0,
	fullpathhash bytea NULL,
	fullpath text NOT NULL DEFAULT '',
	description text NOT NULL DEFAULT '',
	logdate timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE INDEX ixactivitylog_rep ON sgvaultindex.activitylog (repid, logdate)
GO
