-- sgmaster data for a new installation: the schema version, the server settings row and the admin user (userid 1).
-- The installer then stores the admin password digest (UPDATE users SET password = ... WHERE userid = 1); until then
-- the digest is empty and no password matches it.
INSERT INTO sgmaster.sgmastersettings (schemaversion, serverurl) VALUES ('6.0.0.0', '')
GO
INSERT INTO sgmaster.users (userid, login, password, name, email, description, defaultrights, active, authtype, authdomain, usertype)
	VALUES (1, 'admin', '', 'Administrator', '', 'Server administrator', 7, true, 0, '', 0)
GO
SELECT setval(pg_get_serial_sequence('sgmaster.users', 'userid'), (SELECT max(u.userid) FROM sgmaster.users u))
GO
INSERT INTO sgmaster.groups (name, description, ownerid, ownertype) VALUES ('Admin', 'Administrators of every repository', 1, 'U')
GO
INSERT INTO sgmaster.groupmembers (groupid, userid) SELECT g.groupid, 1 FROM sgmaster.groups g WHERE g.name = 'Admin'
GO
