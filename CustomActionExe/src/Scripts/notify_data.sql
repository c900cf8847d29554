-- sgnotify data for a new installation: the schema version. The installer splits this file on GO lines.
INSERT INTO sgnotify.schemaversion (schemaversion) VALUES ('6.0.0.0')
GO
