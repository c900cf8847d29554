-- Upgrade check of folder entries (schemas before the 3.1 share fix), run on sgvault. The installer narrows the
-- repositories by replacing the FILTER_REPOSITORIES line with one that ends in WHERE r.repid IN (...).
-- A folder entry is dropped when the version it points to belongs to another object than the entry names.
DELETE FROM sgvault.tblfolderentries AS e
	USING sgvault.tblfsobjectversions AS v, sgvault.tblfsobjects AS o
	WHERE v.objverid = e.entryobjverid
	AND o.objid = e.entryobjid
	AND v.objid <> e.entryobjid
	AND o.repid IN (
		/*FILTER_REPOSITORIES*/ SELECT r.repid FROM tblrepositories r
	)
GO
