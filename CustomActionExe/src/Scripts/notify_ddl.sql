-- sgnotify: the notification service's database (020): users' notification criteria, the events the service
-- records, in-application notifications waiting for a client session, deleted-item values and e-mail digests.
-- PostgreSQL: a schema of the one database (see the SQL Server stand-in). The installer splits this file on GO lines.
-- Its collation marker is kept inside this comment, so the COLLATE clause it writes stays a comment. --INSTALL_USE CCCCCCCC
CREATE SCHEMA IF NOT EXISTS sgnotify
GO
CREATE TABLE sgnotify.schemaversion (
	schemaversion text NOT NULL
)
GO
-- Each user's notification options (Tools-Options, Notifications); sccevents / witevents are event bit masks,
-- sccendtxevents the change-set request types (comma-separated) that trigger a notification.
CREATE TABLE sgnotify.notificationcriteria (
	userid integer PRIMARY KEY,
	repid integer NOT NULL DEFAULT 0,
	emailnotification boolean NOT NULL DEFAULT false,
	emaildigest boolean NOT NULL DEFAULT false,
	emailhtml boolean NOT NULL DEFAULT false,
	email text NOT NULL DEFAULT '',
	appnotification boolean NOT NULL DEFAULT false,
	sccevents bigint NOT NULL DEFAULT 0,
	sccendtxevents text NOT NULL DEFAULT '',
	witevents bigint NOT NULL DEFAULT 0,
	suppressmine boolean NOT NULL DEFAULT false,
	modifieddate timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
-- Events the service was told about: nativeid is the transaction, user, work item, comment or attachment id the
-- event type refers to (for checkout-list changes: the number of lists, which are in notificationeventcolists).
CREATE TABLE sgnotify.notificationevents (
	notificationeventid serial PRIMARY KEY,
	eventtype integer NOT NULL,
	nativeid bigint NOT NULL DEFAULT 0,
	eventdate timestamp NOT NULL,
	chgcommentexists boolean NOT NULL DEFAULT false,
	msgid integer NOT NULL DEFAULT 0,
	eventuserid integer NULL,
	generatecount integer NOT NULL DEFAULT 0,
	processed boolean NOT NULL DEFAULT false,
	createdate timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE TABLE sgnotify.notificationeventcolists (
	notificationeventid integer NOT NULL REFERENCES sgnotify.notificationevents (notificationeventid) ON DELETE CASCADE,
	seq integer NOT NULL,
	colistid bigint NOT NULL,
	PRIMARY KEY (notificationeventid, seq)
)
GO
-- Field values of a deleted work item (or comment, attachment), kept for the notifications about it.
CREATE TABLE sgnotify.deletedeventvalues (
	notificationeventid integer NOT NULL REFERENCES sgnotify.notificationevents (notificationeventid) ON DELETE CASCADE,
	fieldorder integer NOT NULL,
	fieldname text NOT NULL,
	fieldid integer NOT NULL DEFAULT 0,
	fieldvalue text NOT NULL DEFAULT '',
	PRIMARY KEY (notificationeventid, fieldorder)
)
GO
-- In-application notifications: one per event, user and client session, with the items (object ids, change-set
-- item ids) it covers; a client fetches each once (delivered).
CREATE TABLE sgnotify.appnotifications (
	notificationid serial PRIMARY KEY,
	notificationeventid integer NOT NULL REFERENCES sgnotify.notificationevents (notificationeventid) ON DELETE CASCADE,
	userid integer NOT NULL,
	sessionid text NOT NULL,
	colistid bigint NULL,
	delivered boolean NOT NULL DEFAULT false,
	createdate timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE INDEX ixappnotifications_user ON sgnotify.appnotifications (userid, sessionid) WHERE NOT delivered
GO
CREATE TABLE sgnotify.appnotificationdetails (
	notificationid integer NOT NULL REFERENCES sgnotify.appnotifications (notificationid) ON DELETE CASCADE,
	detailid bigint NOT NULL,
	PRIMARY KEY (notificationid, detailid)
)
GO
-- Work-item subscriptions: to every item of a project (and item type, 0 = all), and to single items; and the
-- work items a change set is linked to (for notifying an item's subscribers about the change set).
CREATE TABLE sgnotify.projectsubscriptions (
	projsubscriptionid serial PRIMARY KEY,
	projectid integer NOT NULL,
	userid integer NOT NULL,
	itemtypeid integer NOT NULL DEFAULT 0,
	notifyonattachment integer NOT NULL DEFAULT 0,
	notifytriggeroption integer NOT NULL DEFAULT 0,
	notifyaction integer NOT NULL DEFAULT 0,
	attachedfiles integer NOT NULL DEFAULT 0
)
GO
CREATE TABLE sgnotify.itemsubscriptions (
	itemid integer NOT NULL,
	userid integer NOT NULL,
	projectid integer NOT NULL DEFAULT 0,
	notifytriggeroption public.tinyint NOT NULL DEFAULT 0,
	PRIMARY KEY (itemid, userid)
)
GO
CREATE TABLE sgnotify.txworkitems (
	txid bigint NOT NULL,
	itemid integer NOT NULL,
	PRIMARY KEY (txid, itemid)
)
GO
-- E-mails kept for a user's digest until it is sent.
CREATE TABLE sgnotify.digestemails (
	digestemailid serial PRIMARY KEY,
	userid integer NOT NULL,
	subject text NOT NULL DEFAULT '',
	body text NOT NULL DEFAULT '',
	bodyhtml text NOT NULL DEFAULT '',
	createdate timestamp NOT NULL DEFAULT timezone('utc', now())
)
GO
CREATE INDEX ixdigestemails_user ON sgnotify.digestemails (userid)
GO
