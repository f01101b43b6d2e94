-- Sample database geosconnect (data/databases.json) for the dialog endpoints, on PostgreSQL with PostGIS.
-- Run by data/setup-db.sh as the owner geos. Its model export is data/geosconnect.xml (topic GPID 10 "Dialog").
-- Names are lower case (TableNameUtilsPostGIS); only the G5 settings key column keeps "Key_0" (G5SettingsConstants).
-- Geometries are 3D in LV95 (SRID 2056): the dialog writes ST_Force3D(ST_GeometryFromText(wkt), 0), which the
-- columns take into their SRID.

-- G5 settings of the users (SBenutzer), read by the dialog, permission and subtable settings providers.
CREATE TABLE g5_settings (
	id serial PRIMARY KEY,
	tablename varchar(255) NOT NULL,
	"Key_0" varchar(255) NOT NULL,
	valuex text,
	sbenutzer varchar(50)
);

-- Parent table of dlg_einzugsgebiet: shown as a parent group of its dialog (fields name_1, bfsnr_1).
CREATE TABLE dlg_gemeinde (
	gid varchar(40) PRIMARY KEY,
	name varchar(100) NOT NULL,
	bfsnr integer
);

-- Lookup table of dlg_einzugsgebiet.nutzungsartref (LookupMode / LookupAttribut).
CREATE TABLE dlg_nutzungsart (
	gid varchar(40) PRIMARY KEY,
	code varchar(10) NOT NULL,
	bezeichnung varchar(100) NOT NULL
);

-- The main table.
CREATE TABLE dlg_einzugsgebiet (
	gid varchar(40) PRIMARY KEY,
	bezeichnung varchar(100) NOT NULL,
	bemerkung text,
	einwohner integer,
	status integer,
	perimeter geometry(PolygonZ, 2056),
	lage varchar(100), -- the ePoint attribute: the dialog selects this column but reads and writes the point in lage_spa
	lage_spa geometry(PointZ, 2056),
	gemeinderef varchar(40) REFERENCES dlg_gemeinde (gid),
	nutzungsartref varchar(40) REFERENCES dlg_nutzungsart (gid)
);

-- Boundary segments of dlg_einzugsgebiet.perimeter (eTopoSurface), rewritten by the dialog when it stores a perimeter
-- (on an insert before the row itself: no foreign key).
CREATE TABLE dlg_einzugsgebiet_perimeter (
	g5_gid_ varchar(40) NOT NULL,
	g5_lnum integer NOT NULL,
	geometrie geometry(LineStringZ, 2056)
);

-- Subtable of dlg_einzugsgebiet. The key is checked at commit: an insert links its subtable rows before it inserts the new row.
CREATE TABLE dlg_kontrolle (
	gid varchar(40) PRIMARY KEY,
	einzugsgebietref varchar(40) REFERENCES dlg_einzugsgebiet (gid) DEFERRABLE INITIALLY DEFERRED,
	datum varchar(14),
	befund varchar(255)
);

INSERT INTO dlg_gemeinde (gid, name, bfsnr) VALUES
	('11111111-0000-4000-8000-000000000001', 'Bern', 351),
	('11111111-0000-4000-8000-000000000002', 'Köniz', 355);

INSERT INTO dlg_nutzungsart (gid, code, bezeichnung) VALUES
	('22222222-0000-4000-8000-000000000001', 'W', 'Wohnzone'),
	('22222222-0000-4000-8000-000000000002', 'G', 'Gewerbezone'),
	('22222222-0000-4000-8000-000000000003', 'L', 'Landwirtschaftszone');

INSERT INTO dlg_einzugsgebiet (gid, bezeichnung, bemerkung, einwohner, status, perimeter, lage, lage_spa, gemeinderef, nutzungsartref) VALUES
	('33333333-0000-4000-8000-000000000001', 'Mattenhof', 'Mischsystem', 1200, 1,
		ST_GeomFromText('POLYGON Z ((2600000 1200000 0, 2600050 1200000 0, 2600050 1200050 0, 2600000 1200050 0, 2600000 1200000 0))', 2056),
		NULL, ST_GeomFromText('POINT Z (2600025 1200025 0)', 2056),
		'11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001'),
	('33333333-0000-4000-8000-000000000002', 'Weissenbuehl', NULL, 850, 1,
		ST_GeomFromText('POLYGON Z ((2600100 1200000 0, 2600160 1200000 0, 2600160 1200040 0, 2600100 1200040 0, 2600100 1200000 0))', 2056),
		NULL, ST_GeomFromText('POINT Z (2600130 1200020 0)', 2056),
		'11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000002'),
	('33333333-0000-4000-8000-000000000003', 'Wabern', 'Trennsystem geplant', 430, 0,
		ST_GeomFromText('POLYGON Z ((2600000 1199800 0, 2600080 1199800 0, 2600080 1199870 0, 2600000 1199870 0, 2600000 1199800 0))', 2056),
		NULL, ST_GeomFromText('POINT Z (2600040 1199835 0)', 2056),
		'11111111-0000-4000-8000-000000000002', '22222222-0000-4000-8000-000000000001'),
	('33333333-0000-4000-8000-000000000004', 'Liebefeld', NULL, 0, 2,
		ST_GeomFromText('POLYGON Z ((2599800 1199900 0, 2599870 1199900 0, 2599835 1199960 0, 2599800 1199900 0))', 2056),
		NULL, NULL,
		'11111111-0000-4000-8000-000000000002', '22222222-0000-4000-8000-000000000003');

-- The segments as the dialog writes them: one line per ring vertex after the first, numbered by that vertex (these
-- perimeters have no holes: only the exterior ring).
INSERT INTO dlg_einzugsgebiet_perimeter (g5_gid_, g5_lnum, geometrie)
SELECT gid, n, ST_MakeLine(previous, geom)
FROM (
	SELECT e.gid, p.path[1] AS n, p.geom, lag(p.geom) OVER (PARTITION BY e.gid ORDER BY p.path[1]) AS previous
	FROM dlg_einzugsgebiet e, ST_DumpPoints(ST_ExteriorRing(e.perimeter)) p
) AS vertices
WHERE previous IS NOT NULL;

-- The last row belongs to no Einzugsgebiet yet: an insert can link it as a subtable row.
INSERT INTO dlg_kontrolle (gid, einzugsgebietref, datum, befund) VALUES
	('44444444-0000-4000-8000-000000000001', '33333333-0000-4000-8000-000000000001', '20230412', 'keine Maengel'),
	('44444444-0000-4000-8000-000000000002', '33333333-0000-4000-8000-000000000001', '20240118', 'Ablagerungen im Einlauf'),
	('44444444-0000-4000-8000-000000000003', '33333333-0000-4000-8000-000000000002', '20240305', 'in Ordnung'),
	('44444444-0000-4000-8000-000000000004', NULL, '20240610', 'noch keinem Einzugsgebiet zugeordnet');

-- G5 settings of the user geosadmin (databases.json User).
-- Dialog of Einzugsgebiet (GGTAB...:{topic GPID}:{IliName}); keys {Setting}-{field}, the fields of the parent
-- table dlg_gemeinde with the suffix _1; Sequence0, Sequence1...: the order of the GPS-ColNum values, hexadecimal.
INSERT INTO g5_settings (tablename, "Key_0", valuex, sbenutzer) VALUES
	('GGTAB:1:2:10:Einzugsgebiet', 'Visible-gid', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Label-gid', 'GID', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'GPS-ColNum-gid', '1', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Visible-bezeichnung', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Label-bezeichnung', 'Bezeichnung', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'GPS-ColNum-bezeichnung', '2', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Visible-bemerkung', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Label-bemerkung', 'Bemerkung', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'GPS-ColNum-bemerkung', '3', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Visible-einwohner', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Label-einwohner', 'Einwohner', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'GPS-ColNum-einwohner', '4', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Visible-status', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Label-status', 'Status', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'GPS-ColNum-status', '5', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Visible-perimeter', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Label-perimeter', 'Perimeter', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'GPS-ColNum-perimeter', '6', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Visible-lage', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Label-lage', 'Lage', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'GPS-ColNum-lage', '7', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Visible-gemeinderef', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Label-gemeinderef', 'Gemeinde', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'GPS-ColNum-gemeinderef', '8', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Visible-nutzungsartref', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Label-nutzungsartref', 'Nutzungsart', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'GPS-ColNum-nutzungsartref', '9', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'LookupMode-nutzungsartref', '1', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'LookupAttribut-nutzungsartref', '##code##bezeichnung', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Visible-gid_1', 'False', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Visible-name_1', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Label-name_1', 'Gemeindename', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'GPS-ColNum-name_1', '10', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Visible-bfsnr_1', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Label-bfsnr_1', 'BFS-Nummer', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'GPS-ColNum-bfsnr_1', '11', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Sequence0', '1-2-3-4-5-6', 'geosadmin'),
	('GGTAB:1:2:10:Einzugsgebiet', 'Sequence1', '7-8-9-a-b', 'geosadmin');

-- Permissions of Einzugsgebiet (GGTABTREE...:{topic GPID}:{IliName}): no deleting. Tables without rows allow everything.
INSERT INTO g5_settings (tablename, "Key_0", valuex, sbenutzer) VALUES
	('GGTABTREE:1:2:10:Einzugsgebiet', 'EnableUpdate', 'True', 'geosadmin'),
	('GGTABTREE:1:2:10:Einzugsgebiet', 'EnableInsert', 'True', 'geosadmin'),
	('GGTABTREE:1:2:10:Einzugsgebiet', 'EnableDelete', 'False', 'geosadmin');

-- Subtable Kontrolle of Einzugsgebiet: the node ({parent}->{topic name}:{IliName}), its button on the parent,
-- pressed (open), and its dialog settings as a subtable (a name with {topic name}:{IliName}<-), shown as a list.
INSERT INTO g5_settings (tablename, "Key_0", valuex, sbenutzer) VALUES
	('GGEXT:1:2:10:Einzugsgebiet->Dialog:Kontrolle', 'nodes', 'Kontrolle', 'geosadmin'),
	('GGEXT:1:2:10:Einzugsgebiet', 'Buttons0', '##Kontrolle', 'geosadmin'),
	('GGEXT:1:2:10:Einzugsgebiet->Dialog:Kontrolle', 'pressed', 'Kontrolle:true', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle:10:Einzugsgebiet->Dialog:Kontrolle<-', 'Visible-gid', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle:10:Einzugsgebiet->Dialog:Kontrolle<-', 'Label-gid', 'GID', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle:10:Einzugsgebiet->Dialog:Kontrolle<-', 'GPS-ColNum-gid', '1', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle:10:Einzugsgebiet->Dialog:Kontrolle<-', 'Visible-einzugsgebietref', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle:10:Einzugsgebiet->Dialog:Kontrolle<-', 'Label-einzugsgebietref', 'Einzugsgebiet', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle:10:Einzugsgebiet->Dialog:Kontrolle<-', 'GPS-ColNum-einzugsgebietref', '2', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle:10:Einzugsgebiet->Dialog:Kontrolle<-', 'Visible-datum', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle:10:Einzugsgebiet->Dialog:Kontrolle<-', 'Label-datum', 'Datum', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle:10:Einzugsgebiet->Dialog:Kontrolle<-', 'GPS-ColNum-datum', '3', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle:10:Einzugsgebiet->Dialog:Kontrolle<-', 'Visible-befund', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle:10:Einzugsgebiet->Dialog:Kontrolle<-', 'Label-befund', 'Befund', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle:10:Einzugsgebiet->Dialog:Kontrolle<-', 'GPS-ColNum-befund', '4', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle:10:Einzugsgebiet->Dialog:Kontrolle<-', 'Sequence0', '1-2-3-4', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle:10:Einzugsgebiet->Dialog:Kontrolle<-', 'Ansicht', 'Liste', 'geosadmin'),
	-- Dialog of Kontrolle on its own: its Befund and the Bezeichnung of its Einzugsgebiet (suffix _1)
	('GGTAB:1:2:10:Kontrolle', 'Visible-befund', 'True', 'geosadmin'),
	('GGTAB:1:2:10:Kontrolle', 'Visible-bezeichnung_1', 'True', 'geosadmin');

-- Defaults of every dialog, for all users: the STANDARDOID prefix and OID service that an insert into a table with
-- an Interlis 2 STANDARDOID key asks (this model's keys are UUIDOIDs: their inserts make GUIDs and need no service).
INSERT INTO g5_settings (tablename, "Key_0", valuex, sbenutzer) VALUES
	('DEFAULT_OID', 'StandardOidPrefix', 'ch100000', NULL),
	('DEFAULT_OID', 'StandardOidUrl', 'http://localhost:9090/oid', NULL);
