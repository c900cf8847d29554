-- Upgrade check of share records (schemas before the 3.1 share fix), run on sgvault. The installer narrows the
-- repositories by replacing the FILTER_REPOSITORIES line with one that ends in WHERE r.repid IN (...).
-- A share record is dropped when the object it shares, or the folder it sits in, no longer exists.
DELETE FROM sgvault.tblfsobjectshares AS s
	USING sgvault.tblfsobjects AS o
	WHERE o.objid = s.objid
	AND o.repid IN (SELECT fr.repid FROM (
		/*FILTER_REPOSITORIES*/ SELECT r.repid, r.currenttxid FROM tblrepositories r
	) AS fr)
	AND (NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjects x WHERE x.objid = s.sourceobjid)
		OR NOT EXISTS (SELECT 1 FROM sgvault.tblfsobjects f WHERE f.objid = s.folderobjid))
GO
