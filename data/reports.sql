-- Report tables of the sample database geosconnect (data/databases.json), run by data/setup-db.sh after geosconnect.sql.
-- Their model export is data/geosconnect.xml: topic GPID 20 "Register" (report flaechenverzeichnis) and topic GPID 30
-- "Siedlungsentwaesserung" (reports schachtprotokollNS and schachtprotokollSBW; the model name gives VEI, whose owners
-- and operators are one table per kind of organisation).
-- The report sources name the tables {TablePrefix}_{topic prefix}_{name}, lower case on PostgreSQL; databases.json has
-- the TablePrefix "", hence _reg_... and _sie_.... The report reads each column under {last part of the table name}{column}
-- (gs_zu_plan as plan...): the linking tables gs_zu_plan, gs_zu_flurname and gs_zu_lfp keep no column that the report
-- reads from plan, flurname and lfp (a row keeps only the first of two same-named columns).
-- Dates are text (YYYYMMDD). An ePoint attribute x keeps its point in x_spa (3D in LV95), as in geosconnect.sql.

-- Flaechenverzeichnis: the parcel (Grundstueck) with its plan, field name, owners' shares, ground covers (Kulturarten)
-- with their names, building numbers and addresses, single objects, fixed points (LFP), notes and remarks.
-- The converter groups Kulturarten, Einzelobjekt, Anmerkung and Bemerkungen by their column id.
CREATE TABLE _reg_mutation (
	gid varchar(40) PRIMARY KEY,
	mutationsnummer varchar(20)
);

CREATE TABLE _reg_grundstueck (
	gid varchar(40) PRIMARY KEY,
	nummer varchar(12),
	art integer,
	gueltigkeit integer,
	flaechenmass integer,
	technflaeche double precision,
	datumletzteaenderung varchar(14),
	mutref varchar(40) REFERENCES _reg_mutation (gid)
);

CREATE TABLE _reg_plan (
	gid varchar(40) PRIMARY KEY,
	nummer varchar(12)
);

CREATE TABLE _reg_gs_zu_plan (
	gid varchar(40) PRIMARY KEY,
	grundstueckref varchar(40) REFERENCES _reg_grundstueck (gid),
	planref varchar(40) REFERENCES _reg_plan (gid)
);

CREATE TABLE _reg_flurname (
	gid varchar(40) PRIMARY KEY,
	name varchar(40)
);

CREATE TABLE _reg_gs_zu_flurname (
	gid varchar(40) PRIMARY KEY,
	grundstueckref varchar(40) REFERENCES _reg_grundstueck (gid),
	flurnameref varchar(40) REFERENCES _reg_flurname (gid)
);

CREATE TABLE _reg_eigentuemer (
	gid varchar(40) PRIMARY KEY,
	nummer varchar(12),
	name varchar(60),
	vorname varchar(60),
	strasse varchar(60),
	hausnummer varchar(12),
	plz varchar(6),
	ortschaft varchar(40)
);

-- A share belongs to an owner (eigentuemerref) or to the owners of another parcel (berechtigtgsref).
CREATE TABLE _reg_anteile (
	gid varchar(40) PRIMARY KEY,
	grundstueckref varchar(40) REFERENCES _reg_grundstueck (gid),
	eigentuemerref varchar(40) REFERENCES _reg_eigentuemer (gid),
	berechtigtgsref varchar(40) REFERENCES _reg_grundstueck (gid),
	art integer,
	zaehler integer,
	nenner integer,
	datumhandaenderung varchar(14)
);

CREATE TABLE _reg_kulturarten (
	gid varchar(40) PRIMARY KEY,
	id integer,
	grundstueckref varchar(40) REFERENCES _reg_grundstueck (gid),
	art integer,
	flaechenmass integer
);

CREATE TABLE _reg_objektname (
	gid varchar(40) PRIMARY KEY,
	objekt varchar(40) REFERENCES _reg_kulturarten (gid),
	name varchar(40)
);

CREATE TABLE _reg_gebaeudenummer (
	gid varchar(40) PRIMARY KEY,
	objekt varchar(40) REFERENCES _reg_kulturarten (gid),
	nummer varchar(12),
	gwr_egid integer
);

CREATE TABLE _reg_lokalisation (
	gid varchar(40) PRIMARY KEY,
	text varchar(60)
);

CREATE TABLE _reg_gebaeudeadresse (
	gid varchar(40) PRIMARY KEY,
	objekt varchar(40) REFERENCES _reg_kulturarten (gid),
	lokalisation varchar(40) REFERENCES _reg_lokalisation (gid),
	hausnummer varchar(12)
);

CREATE TABLE _reg_einzelobjekt (
	gid varchar(40) PRIMARY KEY,
	id integer,
	grundstueckref varchar(40) REFERENCES _reg_grundstueck (gid),
	art integer
);

CREATE TABLE _reg_eoobjektname (
	gid varchar(40) PRIMARY KEY,
	objekt varchar(40) REFERENCES _reg_einzelobjekt (gid),
	name varchar(40)
);

CREATE TABLE _reg_objektnummer (
	gid varchar(40) PRIMARY KEY,
	objekt varchar(40) REFERENCES _reg_einzelobjekt (gid),
	nummer varchar(12)
);

CREATE TABLE _reg_lfp (
	gid varchar(40) PRIMARY KEY,
	nummer varchar(12)
);

CREATE TABLE _reg_gs_zu_lfp (
	gid varchar(40) PRIMARY KEY,
	grundstueckref varchar(40) REFERENCES _reg_grundstueck (gid),
	lfpref varchar(40) REFERENCES _reg_lfp (gid)
);

CREATE TABLE _reg_anmerkung (
	gid varchar(40) PRIMARY KEY,
	id integer,
	grundstueckref varchar(40) REFERENCES _reg_grundstueck (gid),
	art integer,
	bemerkung text
);

CREATE TABLE _reg_bemerkungen (
	gid varchar(40) PRIMARY KEY,
	id integer,
	grundstueckref varchar(40) REFERENCES _reg_grundstueck (gid),
	beschrieb text
);

-- Parcel 1234: two owners, and a quarter that belongs to parcel 1235 (Anteile.berechtigtgsref), whose owner the report names.
-- Parcel 1236 has no ground cover.
INSERT INTO _reg_mutation (gid, mutationsnummer) VALUES
	('a1000000-0000-4000-8000-000000000001', '2023-017');

INSERT INTO _reg_grundstueck (gid, nummer, art, gueltigkeit, flaechenmass, technflaeche, datumletzteaenderung, mutref) VALUES
	('a2000000-0000-4000-8000-000000000001', '1234', 0, 1, 812, 811.6, '20230915', 'a1000000-0000-4000-8000-000000000001'),
	('a2000000-0000-4000-8000-000000000002', '1235', 0, 1, 240, 239.8, '20190301', NULL),
	('a2000000-0000-4000-8000-000000000003', '1236', 0, 1, 95, 95.2, '20210504', NULL);

INSERT INTO _reg_plan (gid, nummer) VALUES
	('a3000000-0000-4000-8000-000000000001', '12');

INSERT INTO _reg_gs_zu_plan (gid, grundstueckref, planref) VALUES
	('a4000000-0000-4000-8000-000000000001', 'a2000000-0000-4000-8000-000000000001', 'a3000000-0000-4000-8000-000000000001'),
	('a4000000-0000-4000-8000-000000000002', 'a2000000-0000-4000-8000-000000000002', 'a3000000-0000-4000-8000-000000000001');

INSERT INTO _reg_flurname (gid, name) VALUES
	('a5000000-0000-4000-8000-000000000001', 'Mattenhof');

INSERT INTO _reg_gs_zu_flurname (gid, grundstueckref, flurnameref) VALUES
	('a6000000-0000-4000-8000-000000000001', 'a2000000-0000-4000-8000-000000000001', 'a5000000-0000-4000-8000-000000000001');

INSERT INTO _reg_eigentuemer (gid, nummer, name, vorname, strasse, hausnummer, plz, ortschaft) VALUES
	('a7000000-0000-4000-8000-000000000001', 'E-101', 'Muster', 'Hans', 'Schwarztorstrasse', '12', '3007', 'Bern'),
	('a7000000-0000-4000-8000-000000000002', 'E-102', 'Muster', 'Anna', 'Schwarztorstrasse', '12', '3007', 'Bern'),
	('a7000000-0000-4000-8000-000000000003', 'E-103', 'Baugenossenschaft Sonnhalde', NULL, 'Effingerstrasse', '40', '3008', 'Bern');

INSERT INTO _reg_anteile (gid, grundstueckref, eigentuemerref, berechtigtgsref, art, zaehler, nenner, datumhandaenderung) VALUES
	('a8000000-0000-4000-8000-000000000001', 'a2000000-0000-4000-8000-000000000001', 'a7000000-0000-4000-8000-000000000001', NULL, 1, 1, 2, '20190301'),
	('a8000000-0000-4000-8000-000000000002', 'a2000000-0000-4000-8000-000000000001', 'a7000000-0000-4000-8000-000000000002', NULL, 1, 1, 4, '20190301'),
	('a8000000-0000-4000-8000-000000000003', 'a2000000-0000-4000-8000-000000000001', NULL, 'a2000000-0000-4000-8000-000000000002', 1, 1, 4, '20190301'),
	('a8000000-0000-4000-8000-000000000004', 'a2000000-0000-4000-8000-000000000002', 'a7000000-0000-4000-8000-000000000003', NULL, 0, 1, 1, '20150610');

-- Ground covers of 1234: the building (number, EGID, address), a garden with its name, and the path.
INSERT INTO _reg_kulturarten (gid, id, grundstueckref, art, flaechenmass) VALUES
	('a9000000-0000-4000-8000-000000000001', 1, 'a2000000-0000-4000-8000-000000000001', 0, 180),
	('a9000000-0000-4000-8000-000000000002', 2, 'a2000000-0000-4000-8000-000000000001', 4, 520),
	('a9000000-0000-4000-8000-000000000003', 3, 'a2000000-0000-4000-8000-000000000001', 1, 112),
	('a9000000-0000-4000-8000-000000000004', 4, 'a2000000-0000-4000-8000-000000000002', 1, 240);

INSERT INTO _reg_objektname (gid, objekt, name) VALUES
	('aa000000-0000-4000-8000-000000000001', 'a9000000-0000-4000-8000-000000000002', 'Hausgarten');

INSERT INTO _reg_gebaeudenummer (gid, objekt, nummer, gwr_egid) VALUES
	('ab000000-0000-4000-8000-000000000001', 'a9000000-0000-4000-8000-000000000001', 'G-501', 190123456);

INSERT INTO _reg_lokalisation (gid, text) VALUES
	('ac000000-0000-4000-8000-000000000001', 'Schwarztorstrasse');

INSERT INTO _reg_gebaeudeadresse (gid, objekt, lokalisation, hausnummer) VALUES
	('ad000000-0000-4000-8000-000000000001', 'a9000000-0000-4000-8000-000000000001', 'ac000000-0000-4000-8000-000000000001', '12');

INSERT INTO _reg_einzelobjekt (gid, id, grundstueckref, art) VALUES
	('ae000000-0000-4000-8000-000000000001', 1, 'a2000000-0000-4000-8000-000000000001', 0);

INSERT INTO _reg_eoobjektname (gid, objekt, name) VALUES
	('af000000-0000-4000-8000-000000000001', 'ae000000-0000-4000-8000-000000000001', 'Stuetzmauer');

INSERT INTO _reg_objektnummer (gid, objekt, nummer) VALUES
	('b0000000-0000-4000-8000-000000000001', 'ae000000-0000-4000-8000-000000000001', 'EO-7');

INSERT INTO _reg_lfp (gid, nummer) VALUES
	('b1000000-0000-4000-8000-000000000001', '3101');

INSERT INTO _reg_gs_zu_lfp (gid, grundstueckref, lfpref) VALUES
	('b2000000-0000-4000-8000-000000000001', 'a2000000-0000-4000-8000-000000000001', 'b1000000-0000-4000-8000-000000000001');

INSERT INTO _reg_anmerkung (gid, id, grundstueckref, art, bemerkung) VALUES
	('b3000000-0000-4000-8000-000000000001', 1, 'a2000000-0000-4000-8000-000000000001', 0, 'Baulinie Schwarztorstrasse');

INSERT INTO _reg_bemerkungen (gid, id, grundstueckref, beschrieb) VALUES
	('b4000000-0000-4000-8000-000000000001', 1, 'a2000000-0000-4000-8000-000000000001', 'Fusswegrecht zugunsten Nr. 1235'),
	('b4000000-0000-4000-8000-000000000002', 2, 'a2000000-0000-4000-8000-000000000001', 'Grenzbereinigung mit Nr. 1235 pendent');

-- The publisher of the Flaechenverzeichnis (ReportSettingsProvider: TableName FlVerzeichnis, lower case on PostgreSQL).
INSERT INTO g5_settings (tablename, "Key_0", valuex, sbenutzer) VALUES
	('flverzeichnis', 'Gemeinde', 'Bern', 'geosadmin'),
	('flverzeichnis', 'Buero1', 'Geometer AG', 'geosadmin'),
	('flverzeichnis', 'Buero2', 'Bahnhofplatz 1', 'geosadmin'),
	('flverzeichnis', 'Buero3', '3011 Bern', 'geosadmin'),
	('flverzeichnis', 'Buero4', '031 123 45 67', 'geosadmin');

-- Schachtprotokoll: a structure (Normschacht or Spezialbauwerk) with its owner and operator (VEI: one of the
-- organisation tables, references without a foreign key), its knots, covers and entry aids, and the pipes (Haltung)
-- that start (von) or end (nach) at its knots, with their profiles.
CREATE TABLE _sie_gemeinde (gid varchar(40) PRIMARY KEY, bezeichnung varchar(80));
CREATE TABLE _sie_kanton (gid varchar(40) PRIMARY KEY, bezeichnung varchar(80));
CREATE TABLE _sie_amt (gid varchar(40) PRIMARY KEY, bezeichnung varchar(80));
CREATE TABLE _sie_privat (gid varchar(40) PRIMARY KEY, bezeichnung varchar(80));
CREATE TABLE _sie_abwasserverband (gid varchar(40) PRIMARY KEY, bezeichnung varchar(80));
CREATE TABLE _sie_abwasserreinigungsanlage (gid varchar(40) PRIMARY KEY, bezeichnung varchar(80));
CREATE TABLE _sie_genossenschaft_korporation (gid varchar(40) PRIMARY KEY, bezeichnung varchar(80));

CREATE TABLE _sie_normschacht (
	gid varchar(40) PRIMARY KEY,
	bezeichnung varchar(40),
	standortname varchar(50),
	bemerkung text,
	baujahr integer,
	status integer,
	baulicherzustand integer,
	sanierungsbedarf integer,
	datenherr varchar(80),
	datenlieferant varchar(80),
	letzte_aenderung varchar(14),
	eigentuemerref varchar(40),
	betreiberref varchar(40),
	dimension1 integer,
	dimension2 integer,
	funktion integer,
	material integer
);

CREATE TABLE _sie_spezialbauwerk (
	gid varchar(40) PRIMARY KEY,
	bezeichnung varchar(40),
	standortname varchar(50),
	bemerkung text,
	baujahr integer,
	status integer,
	baulicherzustand integer,
	sanierungsbedarf integer,
	datenherr varchar(80),
	datenlieferant varchar(80),
	letzte_aenderung varchar(14),
	eigentuemerref varchar(40),
	betreiberref varchar(40),
	funktion integer
);

-- abwasserbauwerkref: a Normschacht or a Spezialbauwerk.
CREATE TABLE _sie_abwasserknoten (
	gid varchar(40) PRIMARY KEY,
	bezeichnung varchar(40),
	lage varchar(100),
	lage_spa geometry(PointZ, 2056),
	sohlenkote numeric(7, 3),
	abwasserbauwerkref varchar(40)
);

CREATE TABLE _sie_deckel (
	gid varchar(40) PRIMARY KEY,
	bezeichnung varchar(40),
	deckelform integer,
	durchmesser integer,
	material integer,
	kote numeric(7, 3),
	abwasserbauwerkref varchar(40)
);

CREATE TABLE _sie_einstiegshilfe (
	gid varchar(40) PRIMARY KEY,
	bezeichnung varchar(40),
	art integer,
	abwasserbauwerkref varchar(40)
);

CREATE TABLE _sie_rohrprofil (
	gid varchar(40) PRIMARY KEY,
	bezeichnung varchar(40),
	hoehenbreitenverhaeltnis numeric(5, 2),
	profiltyp integer
);

CREATE TABLE _sie_haltungspunkt (
	gid varchar(40) PRIMARY KEY,
	bezeichnung varchar(40),
	kote numeric(7, 3),
	abwassernetzelementref varchar(40) REFERENCES _sie_abwasserknoten (gid)
);

CREATE TABLE _sie_haltung (
	gid varchar(40) PRIMARY KEY,
	bezeichnung varchar(40),
	lichte_hoehe integer,
	material integer,
	vonhaltungspunktref varchar(40) REFERENCES _sie_haltungspunkt (gid),
	nachhaltungspunktref varchar(40) REFERENCES _sie_haltungspunkt (gid),
	rohrprofilref varchar(40) REFERENCES _sie_rohrprofil (gid)
);

INSERT INTO _sie_gemeinde (gid, bezeichnung) VALUES ('c1000000-0000-4000-8000-000000000001', 'Einwohnergemeinde Bern');
INSERT INTO _sie_abwasserverband (gid, bezeichnung) VALUES ('c2000000-0000-4000-8000-000000000001', 'Abwasserverband Region Bern');
INSERT INTO _sie_privat (gid, bezeichnung) VALUES ('c3000000-0000-4000-8000-000000000001', 'Muster Immobilien AG');

-- Manhole KS 101 and the stormwater overflow RUe 7 downstream of it:
-- K 100 -(H 100)-> K 101 (KS 101) -(H 101)-> K 102 (RUe 7) -(H 102)-> K 103.
INSERT INTO _sie_normschacht (gid, bezeichnung, standortname, bemerkung, baujahr, status, baulicherzustand, sanierungsbedarf,
	datenherr, datenlieferant, letzte_aenderung, eigentuemerref, betreiberref, dimension1, dimension2, funktion, material) VALUES
	('c4000000-0000-4000-8000-000000000001', 'KS 101', 'Schwarztorstrasse 12', 'Tauchbogen 2021 ersetzt', 1968, 0, 3, 2,
		'Tiefbauamt Bern', 'Geometer AG', '20240205', 'c1000000-0000-4000-8000-000000000001', 'c2000000-0000-4000-8000-000000000001',
		1000, 1000, 2, 0);

INSERT INTO _sie_spezialbauwerk (gid, bezeichnung, standortname, bemerkung, baujahr, status, baulicherzustand, sanierungsbedarf,
	datenherr, datenlieferant, letzte_aenderung, eigentuemerref, betreiberref, funktion) VALUES
	('c5000000-0000-4000-8000-000000000001', 'RUe 7', 'Eigerplatz', NULL, 1985, 0, 2, 4,
		'Abwasserverband Region Bern', 'Geometer AG', '20231120', 'c2000000-0000-4000-8000-000000000001', 'c3000000-0000-4000-8000-000000000001',
		0);

INSERT INTO _sie_abwasserknoten (gid, bezeichnung, lage, lage_spa, sohlenkote, abwasserbauwerkref) VALUES
	('c6000000-0000-4000-8000-000000000100', 'K 100', NULL, ST_GeomFromText('POINT Z (2600380 1199540 0)', 2056), 540.65, NULL),
	('c6000000-0000-4000-8000-000000000101', 'K 101', NULL, ST_GeomFromText('POINT Z (2600410.25 1199520.5 0)', 2056), 540.12, 'c4000000-0000-4000-8000-000000000001'),
	('c6000000-0000-4000-8000-000000000102', 'K 102', NULL, ST_GeomFromText('POINT Z (2600455 1199490 0)', 2056), 539.6, 'c5000000-0000-4000-8000-000000000001'),
	('c6000000-0000-4000-8000-000000000103', 'K 103', NULL, ST_GeomFromText('POINT Z (2600500 1199460 0)', 2056), 539.05, NULL);

INSERT INTO _sie_deckel (gid, bezeichnung, deckelform, durchmesser, material, kote, abwasserbauwerkref) VALUES
	('c7000000-0000-4000-8000-000000000101', 'D 101', 1, 600, 1, 542.85, 'c4000000-0000-4000-8000-000000000001'),
	('c7000000-0000-4000-8000-000000000102', 'D 102', 0, 800, 0, 542.1, 'c5000000-0000-4000-8000-000000000001');

INSERT INTO _sie_einstiegshilfe (gid, bezeichnung, art, abwasserbauwerkref) VALUES
	('c8000000-0000-4000-8000-000000000001', 'Steigeisen KS 101', 2, 'c4000000-0000-4000-8000-000000000001'),
	('c8000000-0000-4000-8000-000000000002', 'Leiter KS 101', 1, 'c4000000-0000-4000-8000-000000000001'),
	('c8000000-0000-4000-8000-000000000003', 'Leiter RUe 7', 1, 'c5000000-0000-4000-8000-000000000001');

INSERT INTO _sie_rohrprofil (gid, bezeichnung, hoehenbreitenverhaeltnis, profiltyp) VALUES
	('c9000000-0000-4000-8000-000000000001', 'Kreisprofil', 1, 1),
	('c9000000-0000-4000-8000-000000000002', 'Eiprofil 2:3', 1.5, 0);

INSERT INTO _sie_haltungspunkt (gid, bezeichnung, kote, abwassernetzelementref) VALUES
	('ca000000-0000-4000-8000-000000000001', 'H 100 von', 540.65, 'c6000000-0000-4000-8000-000000000100'),
	('ca000000-0000-4000-8000-000000000002', 'H 100 nach', 540.2, 'c6000000-0000-4000-8000-000000000101'),
	('ca000000-0000-4000-8000-000000000003', 'H 101 von', 540.12, 'c6000000-0000-4000-8000-000000000101'),
	('ca000000-0000-4000-8000-000000000004', 'H 101 nach', 539.7, 'c6000000-0000-4000-8000-000000000102'),
	('ca000000-0000-4000-8000-000000000005', 'H 102 von', 539.6, 'c6000000-0000-4000-8000-000000000102'),
	('ca000000-0000-4000-8000-000000000006', 'H 102 nach', 539.05, 'c6000000-0000-4000-8000-000000000103');

INSERT INTO _sie_haltung (gid, bezeichnung, lichte_hoehe, material, vonhaltungspunktref, nachhaltungspunktref, rohrprofilref) VALUES
	('cb000000-0000-4000-8000-000000000100', 'H 100', 300, 3, 'ca000000-0000-4000-8000-000000000001', 'ca000000-0000-4000-8000-000000000002', 'c9000000-0000-4000-8000-000000000001'),
	('cb000000-0000-4000-8000-000000000101', 'H 101', 450, 0, 'ca000000-0000-4000-8000-000000000003', 'ca000000-0000-4000-8000-000000000004', 'c9000000-0000-4000-8000-000000000001'),
	('cb000000-0000-4000-8000-000000000102', 'H 102', 600, 0, 'ca000000-0000-4000-8000-000000000005', 'ca000000-0000-4000-8000-000000000006', 'c9000000-0000-4000-8000-000000000002');
