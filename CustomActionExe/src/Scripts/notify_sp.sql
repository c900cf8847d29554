-- sgnotify stored procedures, as PostgreSQL procedures (see the SQL Server stand-in's convention):
--  * a procedure parameter is named like the T-SQL parameter without its at-sign, lower case; OUTPUT parameters are INOUT;
--  * the T-SQL return status is the INOUT parameter returnvalue (0 = success);
--  * result sets are the cursors rs1, rs2, ... opened in order; column order and types are what the code reads.
-- Callers: the notification service (020, VaultNotifyServiceSQL) and the server (008, VaultSqlSystem: the criteria
-- procedures). Users, logins and sessions are read from sgmaster and sgvault (schemas of the same database).
-- The installer splits this file on GO lines.
-- A 64-bit event mask as the 32-bit integer the readers take (GetInt32), bits above 31 dropped.
CREATE OR REPLACE FUNCTION sgnotify.fnmask32(p_mask bigint) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
	SELECT (CASE WHEN (coalesce(p_mask, 0) & 4294967295) > 2147483647 THEN (coalesce(p_mask, 0) & 4294967295) - 4294967296
		ELSE coalesce(p_mask, 0) & 4294967295 END)::integer
$$
GO
-- A user's general and e-mail options: emailnotification, emaildigest, emailhtml, appnotification, suppressmine,
-- email. No row when the user never saved any.
DROP PROCEDURE IF EXISTS sgnotify.spgetnotificationcriteria
GO
CREATE PROCEDURE sgnotify.spgetnotificationcriteria(
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT c.emailnotification, c.emaildigest, c.emailhtml, c.appnotification, c.suppressmine, c.email
		FROM sgnotify.notificationcriteria c WHERE c.userid = spgetnotificationcriteria.userid;
	returnvalue := 0;
END
$$
GO
-- A user's source-control criteria: the event mask and the change-set request types (comma-separated, NULL = none).
DROP PROCEDURE IF EXISTS sgnotify.spgetsccnotificationcriteria
GO
CREATE PROCEDURE sgnotify.spgetsccnotificationcriteria(
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT sgnotify.fnmask32(c.sccevents), nullif(c.sccendtxevents, '')
		FROM sgnotify.notificationcriteria c WHERE c.userid = spgetsccnotificationcriteria.userid;
	returnvalue := 0;
END
$$
GO
-- A user's work-item event mask.
DROP PROCEDURE IF EXISTS sgnotify.spgetwitnotificationcriteria
GO
CREATE PROCEDURE sgnotify.spgetwitnotificationcriteria(
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT sgnotify.fnmask32(c.witevents)
		FROM sgnotify.notificationcriteria c WHERE c.userid = spgetwitnotificationcriteria.userid;
	returnvalue := 0;
END
$$
GO
-- Saves a user's criteria; each group (e-mail, application, source control, work items, general) is written only
-- when its flag (emailcriteria, appcriteria, scccriteria, witcriteria, generalcriteria) says it changed.
DROP PROCEDURE IF EXISTS sgnotify.spsavenotificationcriteria
GO
CREATE PROCEDURE sgnotify.spsavenotificationcriteria(
	userid integer DEFAULT NULL,
	repid integer DEFAULT 0,
	emailcriteria boolean DEFAULT false,
	emailnotification boolean DEFAULT false,
	emaildigest boolean DEFAULT false,
	emailhtml boolean DEFAULT false,
	email text DEFAULT NULL,
	appcriteria boolean DEFAULT false,
	appnotification boolean DEFAULT false,
	scccriteria boolean DEFAULT false,
	sccevents bigint DEFAULT 0,
	sccendtxevents text DEFAULT '',
	witcriteria boolean DEFAULT false,
	witevents bigint DEFAULT 0,
	generalcriteria boolean DEFAULT false,
	suppressmine boolean DEFAULT false,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	INSERT INTO sgnotify.notificationcriteria (userid) VALUES (spsavenotificationcriteria.userid)
		ON CONFLICT ON CONSTRAINT notificationcriteria_pkey DO NOTHING;
	UPDATE sgnotify.notificationcriteria AS c SET
		repid = coalesce(spsavenotificationcriteria.repid, c.repid),
		emailnotification = CASE WHEN emailcriteria THEN coalesce(spsavenotificationcriteria.emailnotification, false) ELSE c.emailnotification END,
		emaildigest = CASE WHEN emailcriteria THEN coalesce(spsavenotificationcriteria.emaildigest, false) ELSE c.emaildigest END,
		emailhtml = CASE WHEN emailcriteria THEN coalesce(spsavenotificationcriteria.emailhtml, false) ELSE c.emailhtml END,
		email = CASE WHEN emailcriteria THEN coalesce(spsavenotificationcriteria.email, '') ELSE c.email END,
		appnotification = CASE WHEN appcriteria THEN coalesce(spsavenotificationcriteria.appnotification, false) ELSE c.appnotification END,
		sccevents = CASE WHEN scccriteria THEN coalesce(spsavenotificationcriteria.sccevents, 0) ELSE c.sccevents END,
		sccendtxevents = CASE WHEN scccriteria THEN coalesce(spsavenotificationcriteria.sccendtxevents, '') ELSE c.sccendtxevents END,
		witevents = CASE WHEN witcriteria THEN coalesce(spsavenotificationcriteria.witevents, 0) ELSE c.witevents END,
		suppressmine = CASE WHEN generalcriteria THEN coalesce(spsavenotificationcriteria.suppressmine, false) ELSE c.suppressmine END,
		modifieddate = timezone('utc', now())
		WHERE c.userid = spsavenotificationcriteria.userid;
	returnvalue := 0;
END
$$
GO
-- Records an event and returns its id; listids (comma-separated checkout-list ids) go with checkout-list changes.
-- The event user (read by spgetnotificationeventdetails) is the native id of a login or logout, the user of a
-- transaction, or the user of the event's first checkout list.
DROP PROCEDURE IF EXISTS sgnotify.spaddnotificationevent
GO
CREATE PROCEDURE sgnotify.spaddnotificationevent(
	eventtype integer DEFAULT NULL,
	nativeid bigint DEFAULT 0,
	eventdate timestamp DEFAULT NULL,
	chgcommentexists boolean DEFAULT false,
	msgid integer DEFAULT 0,
	INOUT notificationeventid integer DEFAULT NULL,
	listids text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	INSERT INTO sgnotify.notificationevents (eventtype, nativeid, eventdate, chgcommentexists, msgid, eventuserid)
		VALUES (spaddnotificationevent.eventtype, coalesce(spaddnotificationevent.nativeid, 0), coalesce(spaddnotificationevent.eventdate, timezone('utc', now())),
			coalesce(spaddnotificationevent.chgcommentexists, false), coalesce(spaddnotificationevent.msgid, 0),
			CASE WHEN spaddnotificationevent.eventtype IN (1, 2) THEN spaddnotificationevent.nativeid::integer
				WHEN spaddnotificationevent.eventtype = 8 THEN (SELECT t.userid FROM sgvault.tbltransactions t WHERE t.txid = spaddnotificationevent.nativeid) END)
		RETURNING notificationevents.notificationeventid INTO notificationeventid;
	INSERT INTO sgnotify.notificationeventcolists (notificationeventid, seq, colistid)
		SELECT spaddnotificationevent.notificationeventid, l.seq::integer, trim(l.id)::bigint
		FROM unnest(string_to_array(coalesce(listids, ''), ',')) WITH ORDINALITY AS l(id, seq)
		WHERE trim(l.id) <> '';
	UPDATE sgnotify.notificationevents AS e SET eventuserid = (SELECT c.userid FROM sgnotify.notificationeventcolists l
			JOIN (SELECT ch.colistid, ch.userid FROM sgvault.tblcheckoutchanges ch UNION ALL SELECT i.colistid, i.userid FROM sgvault.tblcheckoutitems i) c
			ON c.colistid = l.colistid WHERE l.notificationeventid = e.notificationeventid ORDER BY l.seq LIMIT 1)
		WHERE e.notificationeventid = spaddnotificationevent.notificationeventid AND e.eventuserid IS NULL;
	returnvalue := 0;
END
$$
GO
-- The checkout-list ids of an event, in the order they were given.
DROP PROCEDURE IF EXISTS sgnotify.spgetcolistids
GO
CREATE PROCEDURE sgnotify.spgetcolistids(
	notificationeventid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT l.colistid FROM sgnotify.notificationeventcolists l
		WHERE l.notificationeventid = spgetcolistids.notificationeventid ORDER BY l.seq;
	returnvalue := 0;
END
$$
GO
-- Keeps the field values of a deleted item: xml holds <a c="order" n="field name" i="id" v="value"/> elements. The
-- values come unescaped, so the elements are read by pattern rather than as XML.
DROP PROCEDURE IF EXISTS sgnotify.spsavedeletedeventvalues
GO
CREATE PROCEDURE sgnotify.spsavedeletedeventvalues(
	eventid integer DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	INSERT INTO sgnotify.deletedeventvalues (notificationeventid, fieldorder, fieldname, fieldid, fieldvalue)
		SELECT eventid, m[1]::integer, m[2], m[3]::integer, m[4]
		FROM regexp_matches(coalesce(spsavedeletedeventvalues.xml, ''), '<a c="([-0-9]+)" n="([^"]*)" i="([-0-9]+)" v="((?:[^"]|"(?!/>))*)"/>', 'g') AS m
		ON CONFLICT ON CONSTRAINT deletedeventvalues_pkey DO UPDATE SET fieldname = excluded.fieldname, fieldid = excluded.fieldid, fieldvalue = excluded.fieldvalue;
	returnvalue := 0;
END
$$
GO
-- The kept field values of a deleted item: field name, id, value.
DROP PROCEDURE IF EXISTS sgnotify.spgetdeletedeventvalues
GO
CREATE PROCEDURE sgnotify.spgetdeletedeventvalues(
	eventid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT d.fieldname, d.fieldid, d.fieldvalue FROM sgnotify.deletedeventvalues d
		WHERE d.notificationeventid = spgetdeletedeventvalues.eventid ORDER BY d.fieldorder;
	returnvalue := 0;
END
$$
GO
-- Subject and text of the change comment an event kept (its Subject and Comment values); no row when it kept none.
DROP PROCEDURE IF EXISTS sgnotify.spgetworkitemchangecomment
GO
CREATE PROCEDURE sgnotify.spgetworkitemchangecomment(
	eventid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT s.fieldvalue, c.fieldvalue
		FROM sgnotify.deletedeventvalues s
		JOIN sgnotify.deletedeventvalues c ON c.notificationeventid = s.notificationeventid AND c.fieldname = 'Comment'
		WHERE s.notificationeventid = spgetworkitemchangecomment.eventid AND s.fieldname = 'Subject';
	returnvalue := 0;
END
$$
GO
-- Stores in-application notifications of an event: xml holds <a uid="user" token="client session" objid=".."/> or
-- <a ... txitem=".."/> elements; one notification per user and session with the items listed for it. The event user is
-- kept for spgetnotificationeventdetails.
DROP PROCEDURE IF EXISTS sgnotify.spgenerateapplicationnotifications
GO
CREATE PROCEDURE sgnotify.spgenerateapplicationnotifications(
	notificationeventid integer DEFAULT NULL,
	notificationeventtype integer DEFAULT NULL,
	notificationeventdatetime timestamp DEFAULT NULL,
	eventuserid integer DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	CALL sgnotify.spgenerateapplicationnotificationsfor(notificationeventid, eventuserid, xml, NULL);
	returnvalue := 0;
END
$$
GO
-- The same for checkout-list (lock) events, which the service sends once per checkout list of the event, in the
-- order spgetcolistids gave them: each notification remembers its list (and lists only objects the user may read,
-- as the service filtered them).
DROP PROCEDURE IF EXISTS sgnotify.spgenerateapplicationnotificationswithsecurity
GO
CREATE PROCEDURE sgnotify.spgenerateapplicationnotificationswithsecurity(
	notificationeventid integer DEFAULT NULL,
	notificationeventtype integer DEFAULT NULL,
	notificationeventdatetime timestamp DEFAULT NULL,
	eventuserid integer DEFAULT NULL,
	xml text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	v_seq integer;
	v_colistid bigint;
BEGIN
	UPDATE sgnotify.notificationevents AS e SET generatecount = e.generatecount + 1
		WHERE e.notificationeventid = spgenerateapplicationnotificationswithsecurity.notificationeventid
		RETURNING e.generatecount INTO v_seq;
	SELECT l.colistid INTO v_colistid FROM sgnotify.notificationeventcolists l
		WHERE l.notificationeventid = spgenerateapplicationnotificationswithsecurity.notificationeventid AND l.seq = v_seq;
	CALL sgnotify.spgenerateapplicationnotificationsfor(notificationeventid, eventuserid, xml, v_colistid);
	returnvalue := 0;
END
$$
GO
DROP PROCEDURE IF EXISTS sgnotify.spgenerateapplicationnotificationsfor
GO
CREATE PROCEDURE sgnotify.spgenerateapplicationnotificationsfor(p_eventid integer, p_eventuserid integer, p_xml text, p_colistid bigint)
LANGUAGE plpgsql AS $$
DECLARE
	r record;
	v_id integer;
BEGIN
	UPDATE sgnotify.notificationevents AS e SET eventuserid = coalesce(p_eventuserid, e.eventuserid) WHERE e.notificationeventid = p_eventid;
	FOR r IN SELECT x.uid, x.token, array_agg(DISTINCT coalesce(x.objid, x.txitem)) FILTER (WHERE coalesce(x.objid, x.txitem) IS NOT NULL) AS ids
		FROM XMLTABLE('//a' PASSING XMLPARSE(DOCUMENT coalesce(nullif(p_xml, ''), '<ROOT/>'))
			COLUMNS uid integer PATH '@uid', token text PATH '@token', objid bigint PATH '@objid', txitem bigint PATH '@txitem') AS x
		WHERE x.uid IS NOT NULL
		GROUP BY x.uid, x.token
	LOOP
		INSERT INTO sgnotify.appnotifications (notificationeventid, userid, sessionid, colistid)
			VALUES (p_eventid, r.uid, coalesce(r.token, ''), p_colistid) RETURNING notificationid INTO v_id;
		INSERT INTO sgnotify.appnotificationdetails (notificationid, detailid) SELECT v_id, d FROM unnest(r.ids) AS d WHERE d IS NOT NULL;
	END LOOP;
END
$$
GO
-- Whether sessionid is a live server session of the user (one bit column).
DROP PROCEDURE IF EXISTS sgnotify.spvalidatevaultloginsession
GO
CREATE PROCEDURE sgnotify.spvalidatevaultloginsession(
	userid integer DEFAULT NULL,
	sessionid text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT EXISTS (SELECT 1 FROM sgvault.tblsessions s
		WHERE s.userid = spvalidatevaultloginsession.userid AND s.sessionid = spvalidatevaultloginsession.sessionid);
	returnvalue := 0;
END
$$
GO
-- The in-application notifications a client session has not fetched yet, oldest first; each is handed out once:
-- notificationid, event type, event date, native id, event id (for lock events: the checkout list), notificationid.
DROP PROCEDURE IF EXISTS sgnotify.spgetnotificationitems
GO
CREATE PROCEDURE sgnotify.spgetnotificationitems(
	userid integer DEFAULT NULL,
	sessionid text DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
	v_ids integer[];
BEGIN
	SELECT array_agg(a.notificationid) INTO v_ids FROM sgnotify.appnotifications a
		WHERE a.userid = spgetnotificationitems.userid AND a.sessionid = coalesce(spgetnotificationitems.sessionid, '') AND NOT a.delivered;
	UPDATE sgnotify.appnotifications AS a SET delivered = true WHERE a.notificationid = ANY (v_ids);
	OPEN rs1 FOR SELECT a.notificationid, e.eventtype, e.eventdate, e.nativeid, coalesce(a.colistid, e.notificationeventid::bigint), a.notificationid
		FROM sgnotify.appnotifications a JOIN sgnotify.notificationevents e ON e.notificationeventid = a.notificationeventid
		WHERE a.notificationid = ANY (v_ids)
		ORDER BY e.eventdate, a.notificationid;
	returnvalue := 0;
END
$$
GO
-- The items (change-set item ids or object ids) one notification covers.
DROP PROCEDURE IF EXISTS sgnotify.spgetnotificationdetails
GO
CREATE PROCEDURE sgnotify.spgetnotificationdetails(
	notificationid integer DEFAULT NULL,
	threshold integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT d.detailid FROM sgnotify.appnotificationdetails d
		WHERE d.notificationid = spgetnotificationdetails.notificationid ORDER BY d.detailid;
	returnvalue := 0;
END
$$
GO
-- The lock changes of a checkout list (run on the source-control connection): object id, path, change type (1 checked
-- out, 0 released), user id, login, repository id and name, change date; with a notification id, only the objects that
-- notification lists. The rows are gathered in a temporary table so that the change type stays a column of the tinyint domain.
DROP PROCEDURE IF EXISTS sgnotify.spgetscclockchangedetails
GO
CREATE PROCEDURE sgnotify.spgetscclockchangedetails(
	colistid bigint DEFAULT NULL,
	notificationid integer DEFAULT 0,
	fordisplay boolean DEFAULT false,
	threshold integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	CREATE TEMP TABLE IF NOT EXISTS tmplockchanges (objid bigint, changetype public.tinyint, userid integer, repid integer,
		changedate timestamp) ON COMMIT DROP;
	DELETE FROM tmplockchanges;
	INSERT INTO tmplockchanges SELECT ch.objid, ch.changetype, ch.userid, ch.repid, ch.changedate FROM sgvault.tblcheckoutchanges ch
		WHERE ch.colistid = spgetscclockchangedetails.colistid
		UNION ALL SELECT i.objid, 1, i.userid, i.repid, i.checkoutdate FROM sgvault.tblcheckoutitems i
		WHERE i.colistid = spgetscclockchangedetails.colistid;
	OPEN rs1 FOR SELECT c.objid, coalesce(sgvault.fnobjpath(c.objid), ''), c.changetype, c.userid,
			coalesce(u.login, ''), c.repid, r.name, c.changedate
		FROM tmplockchanges c
		JOIN sgvault.tblrepositories r ON r.repid = c.repid
		LEFT JOIN sgmaster.users u ON u.userid = c.userid
		WHERE (coalesce(spgetscclockchangedetails.notificationid, 0) <= 0 OR c.objid IN (SELECT d.detailid FROM sgnotify.appnotificationdetails d
			WHERE d.notificationid = spgetscclockchangedetails.notificationid))
		ORDER BY c.changedate, c.objid;
	returnvalue := 0;
END
$$
GO
-- Name of the user who caused an event (NULL when unknown) and the event's date.
DROP PROCEDURE IF EXISTS sgnotify.spgetnotificationeventdetails
GO
CREATE PROCEDURE sgnotify.spgetnotificationeventdetails(
	eventid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT u.name, e.eventdate FROM sgnotify.notificationevents e
		LEFT JOIN sgmaster.users u ON u.userid = e.eventuserid
		WHERE e.notificationeventid = spgetnotificationeventdetails.eventid;
	returnvalue := 0;
END
$$
GO
-- Users subscribed to a work item, or watching an item of a checkout-list change event (the subscribers of the item's
-- project are spgetprojectsubscribers', with their choices).
DROP PROCEDURE IF EXISTS sgnotify.spgetnotificationeventsubscribers
GO
CREATE PROCEDURE sgnotify.spgetnotificationeventsubscribers(
	eventid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	itemid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT s.userid FROM sgnotify.itemsubscriptions s WHERE s.itemid = spgetnotificationeventsubscribers.itemid
		UNION
		-- for a checkout-list change: the users whose e-mail watch (type 2) is on a changed item or a folder above it
		SELECT w.userid FROM sgnotify.notificationeventcolists l
		JOIN (SELECT i.objid, i.colistid FROM sgvault.tblcheckoutitems i UNION SELECT ch.objid, ch.colistid FROM sgvault.tblcheckoutchanges ch) x
			ON x.colistid = l.colistid
		JOIN sgvault.tblfsobjects xo ON xo.objid = x.objid
		JOIN sgvault.tblwatchers w ON w.watchertype = 2
		JOIN sgvault.tblfsobjects wo ON wo.objid = w.objid AND wo.repid = xo.repid
		WHERE l.notificationeventid = spgetnotificationeventsubscribers.eventid
		AND left(sgvault.fnobjpath(x.objid) || '/', length(sgvault.fnobjpath(w.objid)) + 1) = sgvault.fnobjpath(w.objid) || '/'
		UNION
		-- for a login (1), logout (2) or checkout-list change (16): the users whose source-control criteria select that event's bit
		SELECT c.userid FROM sgnotify.notificationcriteria c JOIN sgnotify.notificationevents e ON e.notificationeventid = spgetnotificationeventsubscribers.eventid
		WHERE e.eventtype IN (1, 2, 16) AND (c.sccevents & e.eventtype) <> 0;
	returnvalue := 0;
END
$$
GO
-- A project's subscriptions for an item type (0 = any): the project id, then projsubscriptionid, userid, name, login,
-- e-mail, notifyonattachment, notifytriggeroption, notifyaction, attachedfiles. Without a project (-1) the project is
-- the one of the event's work item (an item event's item, a comment event's message, an attachment event's attachment).
-- Only users whose work-item criteria choose the event (none stored: every event).
DROP PROCEDURE IF EXISTS sgnotify.spgetprojectsubscribers
GO
CREATE PROCEDURE sgnotify.spgetprojectsubscribers(
	eventid integer DEFAULT NULL,
	projectid integer DEFAULT NULL,
	itemtypeid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
	rs2 refcursor := 'rs2';
	v_eventtype integer;
	v_projectid integer := projectid;
BEGIN
	SELECT e.eventtype INTO v_eventtype FROM sgnotify.notificationevents e WHERE e.notificationeventid = spgetprojectsubscribers.eventid;
	IF coalesce(v_projectid, -1) < 1 THEN
		SELECT i.projectid INTO v_projectid FROM sgnotify.notificationevents e
			LEFT JOIN sgdragnet.tblattachments a ON e.eventtype IN (2048, 4096, 8192) AND a.attid = e.nativeid
			LEFT JOIN sgdragnet.tblmessages m ON (e.eventtype IN (256, 512, 1024) AND m.msgid = e.nativeid) OR m.msgid = a.msgid
			JOIN sgdragnet.tblitems i ON i.itemid = (CASE WHEN e.eventtype IN (32, 64, 128) THEN e.nativeid ELSE m.itemid END)
			WHERE e.notificationeventid = spgetprojectsubscribers.eventid;
	END IF;
	OPEN rs1 FOR SELECT coalesce(v_projectid, -1);
	OPEN rs2 FOR SELECT p.projsubscriptionid, p.userid, u.name, u.login, coalesce(nullif(c.email, ''), nullif(u.email, '')),
			p.notifyonattachment, p.notifytriggeroption, p.notifyaction, p.attachedfiles
		FROM sgnotify.projectsubscriptions p
		JOIN sgmaster.users u ON u.userid = p.userid
		LEFT JOIN sgnotify.notificationcriteria c ON c.userid = p.userid
		WHERE p.projectid = v_projectid
		AND (p.itemtypeid = 0 OR coalesce(spgetprojectsubscribers.itemtypeid, 0) = 0 OR p.itemtypeid = spgetprojectsubscribers.itemtypeid)
		AND (coalesce(c.witevents, -1) & coalesce(v_eventtype, -1)) <> 0
		AND u.active
		ORDER BY p.projsubscriptionid;
	returnvalue := 0;
END
$$
GO
-- Subscriptions to the work items a change set is linked to: trigger option, subscriber.
DROP PROCEDURE IF EXISTS sgnotify.spgetsubscriptions
GO
CREATE PROCEDURE sgnotify.spgetsubscriptions(
	txid bigint DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT s.notifytriggeroption, s.userid FROM sgnotify.txworkitems t
		JOIN sgnotify.itemsubscriptions s ON s.itemid = t.itemid
		WHERE t.txid = spgetsubscriptions.txid;
	returnvalue := 0;
END
$$
GO
-- E-mail settings of the active users who want e-mail: userid, name, address, digest, html, suppress own events, and the
-- commit request types chosen in the criteria (comma-separated; NULL for a user without criteria: every commit).
-- Besides the notification criteria, a user without criteria who gave an address for e-mail watches in the client
-- (SetUserEmailOptions) wants e-mail, immediate and in text.
DROP PROCEDURE IF EXISTS sgnotify.spgetuseremailsettings
GO
CREATE PROCEDURE sgnotify.spgetuseremailsettings(
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT u.userid, u.name, coalesce(nullif(c.email, ''), nullif(e.email, ''), nullif(u.email, '')),
			coalesce(c.emaildigest, false), coalesce(c.emailhtml, false), coalesce(c.suppressmine, false), c.sccendtxevents
		FROM sgmaster.users u LEFT JOIN sgnotify.notificationcriteria c ON c.userid = u.userid
		LEFT JOIN sgvault.tbluseremailoptions e ON e.userid = u.userid
		WHERE u.active AND (c.emailnotification OR (c.userid IS NULL AND nullif(e.email, '') IS NOT NULL))
		ORDER BY u.userid;
	returnvalue := 0;
END
$$
GO
-- Marks an event handled.
DROP PROCEDURE IF EXISTS sgnotify.spmarkeventprocessed
GO
CREATE PROCEDURE sgnotify.spmarkeventprocessed(
	eventid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	UPDATE sgnotify.notificationevents AS e SET processed = true WHERE e.notificationeventid = spmarkeventprocessed.eventid;
	returnvalue := 0;
END
$$
GO
-- Removes fetched in-application notifications, unfetched ones older than a day, and handled events older than a
-- week that no notification refers to.
DROP PROCEDURE IF EXISTS sgnotify.sppurgenotificationdata
GO
CREATE PROCEDURE sgnotify.sppurgenotificationdata(
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	DELETE FROM sgnotify.appnotifications AS a WHERE a.delivered OR a.createdate < timezone('utc', now()) - interval '1 day';
	DELETE FROM sgnotify.notificationevents AS e WHERE e.processed AND e.createdate < timezone('utc', now()) - interval '7 days'
		AND NOT EXISTS (SELECT 1 FROM sgnotify.appnotifications a WHERE a.notificationeventid = e.notificationeventid);
	returnvalue := 0;
END
$$
GO
-- Keeps an e-mail for the user's next digest.
DROP PROCEDURE IF EXISTS sgnotify.spsaveemailfordigest
GO
CREATE PROCEDURE sgnotify.spsaveemailfordigest(
	userid integer DEFAULT NULL,
	subject text DEFAULT '',
	body text DEFAULT '',
	bodyhtml text DEFAULT '',
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	INSERT INTO sgnotify.digestemails (userid, subject, body, bodyhtml)
		VALUES (spsaveemailfordigest.userid, coalesce(spsaveemailfordigest.subject, ''), coalesce(spsaveemailfordigest.body, ''), coalesce(spsaveemailfordigest.bodyhtml, ''));
	returnvalue := 0;
END
$$
GO
-- One row per user with kept e-mails: userid (also the digest id), number of e-mails, first and last kept.
DROP PROCEDURE IF EXISTS sgnotify.spgetdigestheaders
GO
CREATE PROCEDURE sgnotify.spgetdigestheaders(
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT d.userid, count(*)::integer, min(d.createdate), max(d.createdate)
		FROM sgnotify.digestemails d GROUP BY d.userid ORDER BY d.userid;
	returnvalue := 0;
END
$$
GO
-- The e-mails kept for a user's digest, oldest first: subject, body, HTML body, the user's login, date kept.
DROP PROCEDURE IF EXISTS sgnotify.spgetdigestdetails
GO
CREATE PROCEDURE sgnotify.spgetdigestdetails(
	userid integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
DECLARE
	rs1 refcursor := 'rs1';
BEGIN
	OPEN rs1 FOR SELECT d.subject, d.body, d.bodyhtml, coalesce(u.login, ''), d.createdate
		FROM sgnotify.digestemails d LEFT JOIN sgmaster.users u ON u.userid = d.userid
		WHERE d.userid = spgetdigestdetails.userid ORDER BY d.createdate, d.digestemailid;
	returnvalue := 0;
END
$$
GO
-- Empties a sent digest (the digest id is the user id spgetdigestheaders returned) of the numitems e-mails sent,
-- the oldest as spgetdigestdetails lists them; an e-mail kept while the digest was being sent stays for the next one.
DROP PROCEDURE IF EXISTS sgnotify.spcleardigest
GO
CREATE PROCEDURE sgnotify.spcleardigest(
	digestid integer DEFAULT NULL,
	numitems integer DEFAULT NULL,
	INOUT returnvalue integer DEFAULT 0
)
LANGUAGE plpgsql AS $$
BEGIN
	DELETE FROM sgnotify.digestemails AS d WHERE d.digestemailid IN (SELECT e.digestemailid FROM sgnotify.digestemails e
		WHERE e.userid = spcleardigest.digestid ORDER BY e.createdate, e.digestemailid LIMIT spcleardigest.numitems);
	returnvalue := 0;
END
$$
GO
