-- sgvaultindex upgrade for an existing database: the schema of this release is the one index_ddl.sql creates, so an
-- upgrade only records the schema version (safe to run again). The installer splits this file on GO lines.
UPDATE sgvaultindex.schemaversion SET schemaversion = '6.0.0.0'
GO
