-- sgvault data for a new installation. The installer adds the server's RSA key (tblvaultsettings) and the first
-- repository itself (spaddrepository 'Initial Repository').
INSERT INTO sgvault.tblschemaversions (schemaversion) VALUES ('6.0.0')
GO
