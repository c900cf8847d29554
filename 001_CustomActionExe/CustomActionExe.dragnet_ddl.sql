-- sgdragnet: the stand-alone work-item tracking database of earlier releases. This server does not create it (the
-- installer refuses to run when one exists: it reads dragnetsettings.schemaversion); the script only makes the
-- schema and that settings table, for the installer's collation branch, which names this file. --INSTALL_USE CCCCCCCC
CREATE SCHEMA IF NOT EXISTS sgdragnet
GO
CREATE TABLE IF NOT EXISTS sgdragnet.dragnetsettings (
	schemaversion text NOT NULL
)
GO
