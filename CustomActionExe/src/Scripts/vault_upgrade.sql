-- sgvault upgrade for an existing database: the schema of this release is the one vault_ddl.sql creates, so an
-- upgrade only records the schema version once (the installer may run this file twice). Split on GO lines.
INSERT INTO sgvault.tblschemaversions (schemaversion) SELECT '6.0.0.0'
	WHERE NOT EXISTS (SELECT 1 FROM sgvault.tblschemaversions v WHERE v.schemaversion = '6.0.0.0')
GO
-- The backup history of spcreatebackup (as vault_ddl.sql creates it), for a database created before it existed.
CREATE TABLE IF NOT EXISTS public.sgbackuphistory (
	filename text NOT NULL CONSTRAINT sgbackuphistory_pkey PRIMARY KEY,
	description text NOT NULL,
	backupdate timestamp NOT NULL
)
GO
