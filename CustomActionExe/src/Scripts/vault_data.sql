-- sgvault data for a new installation. The installer adds the server's RSA key (tblvaultsettings) and the first
-- repository itself (spaddrepository 'Initial Repository').
-- The schema version has four parts: the installer drops the dots and compares the number with its upgrade thresholds
-- (3.5.0.0 is 3500, 4.0.0.0 is 4000).
INSERT INTO sgvault.tblschemaversions (schemaversion) VALUES ('6.0.0.0')
GO
-- The default repository settings (the admin pages' repid "default", 0): options only, never a repository, so the row
-- stays deleted and out of every list; spaddrepository starts each new repository from them. Files of the mergeable
-- types (written as the admin page shows them) are kept as text, which find in files indexes.
INSERT INTO sgvault.tblrepositories (repid, name, deleted, fileext) VALUES (0, 'Default Repository Settings', true,
	'*.asp,*.aspx,*.bas,*.bat,*.c,*.cmd,*.config,*.cpp,*.cs,*.csproj,*.css,*.h,*.htm,*.html,*.ini,*.java,*.js,*.pl,*.py,*.rc,*.resx,*.sh,*.sln,*.sql,*.txt,*.vb,*.vbproj,*.xml,*.xsd,*.xsl')
GO
