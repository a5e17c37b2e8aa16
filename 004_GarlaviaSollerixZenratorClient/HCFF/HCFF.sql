-- HCFF.db, the sonde configuration database that ConfigSQLiteParser (001) reads: the plainest working form.
-- Build: sqlite3 HCFF.db < HCFF.sql   (or python3: sqlite3.connect('HCFF.db').executescript(open('HCFF.sql').read()))
-- The client finds it at "<appSettings SondeConfig>\HCFF.db".
--
-- Rules the code sets:
-- * Integer columns are INTEGER and real columns REAL: the parser unboxes them as long and double.
-- * deviceString/SystemString: id first, then one text column per language (the language column index counts from
--   the column after id). The enum named by deviceString 376 lists the languages (enum_value = column index),
--   the one named by 795 their ISO 639-1 codes.
-- * [enum] rows are grouped by enum_deviceString_id, the deviceString id of the enum's name; GetEnum(id) takes that id.
--   The texts 'HEPIRespStatus', 'HEPI Warning' (135, one row per status bit) and 'HEPI Diagnostic Code' (45)
--   are looked up by their english text.
-- * Data-type rows: enum_value = the client's DataType (Float 0 .. Char 10) and id = enum_value + 1 (results read
--   dataType_enum_id - 1, inputs read enum_value). Access and render rows have the ids of eConfigValues (12..17).
-- * Component, setup and step numbers are row positions: insert rows in number order.
-- * header.database_rev: 8 hex digits of the version from character 5 on.

PRAGMA page_size = 1024;

CREATE TABLE deviceString (id INTEGER PRIMARY KEY, english TEXT);
CREATE TABLE SystemString (id INTEGER PRIMARY KEY, english TEXT);
CREATE TABLE [enum] (id INTEGER PRIMARY KEY, enum_deviceString_id INTEGER NOT NULL, key_deviceString_id INTEGER NOT NULL,
  enum_value INTEGER NOT NULL);
CREATE TABLE deviceFamily (id INTEGER PRIMARY KEY, name_deviceString_id INTEGER);
CREATE TABLE deviceModel (id INTEGER PRIMARY KEY, deviceFamily_id INTEGER NOT NULL, model_number INTEGER NOT NULL,
  deviceUIRev INTEGER NOT NULL, name_deviceString_id INTEGER NOT NULL, abbr_deviceString_id INTEGER NOT NULL);
CREATE TABLE component (id INTEGER PRIMARY KEY, deviceModel_id INTEGER NOT NULL, component_number INTEGER NOT NULL,
  name_deviceString_id INTEGER NOT NULL, abbr_deviceString_id INTEGER NOT NULL);
CREATE TABLE parameter (id INTEGER PRIMARY KEY, hepi_parameter_id INTEGER NOT NULL, accessConfig_enum_id INTEGER NOT NULL,
  renderType_enum_id INTEGER NOT NULL, name_deviceString_id INTEGER NOT NULL, abbr_deviceString_id INTEGER NOT NULL,
  units_deviceString_id INTEGER NOT NULL);
CREATE TABLE componentParameter (id INTEGER PRIMARY KEY, component_id INTEGER NOT NULL, parameter_id INTEGER NOT NULL);
CREATE TABLE range (id INTEGER PRIMARY KEY, componentParameter_id INTEGER NOT NULL, [min] REAL NOT NULL, [max] REAL NOT NULL,
  precision INTEGER NOT NULL);
-- For an enum input, enum_deviceString_id names the enum that lists its choices.
CREATE TABLE input (id INTEGER PRIMARY KEY, desc_deviceString_id INTEGER NOT NULL, units_deviceString_id INTEGER NOT NULL,
  [min] REAL, [max] REAL, dataType_enum_id INTEGER NOT NULL, enum_deviceString_id INTEGER);
CREATE TABLE calibration (id INTEGER PRIMARY KEY, componentParameter_id INTEGER NOT NULL, accessConfig_enum_id INTEGER NOT NULL,
  renderType_enum_id INTEGER NOT NULL, name_deviceString_id INTEGER NOT NULL, desc_deviceString_id INTEGER NOT NULL);
CREATE TABLE calibrationStep (id INTEGER PRIMARY KEY, calibration_id INTEGER NOT NULL, desc_deviceString_id INTEGER NOT NULL,
  instruction_deviceString_id INTEGER NOT NULL, input_id INTEGER NOT NULL);
CREATE TABLE result (id INTEGER PRIMARY KEY, calibration_id INTEGER NOT NULL, desc_deviceString_id INTEGER NOT NULL,
  units_deviceString_id INTEGER NOT NULL, dataType_enum_id INTEGER NOT NULL, precision INTEGER NOT NULL);
CREATE TABLE componentSetup (id INTEGER PRIMARY KEY, component_id INTEGER NOT NULL, setup_number INTEGER NOT NULL,
  accessConfig_enum_id INTEGER NOT NULL, renderType_enum_id INTEGER NOT NULL, name_deviceString_id INTEGER NOT NULL,
  desc_deviceString_id INTEGER NOT NULL);
CREATE TABLE componentSetupInput (id INTEGER PRIMARY KEY, componentSetup_id INTEGER NOT NULL, input_id INTEGER NOT NULL);
CREATE TABLE componentSetupPredefined (id INTEGER PRIMARY KEY, componentSetup_id INTEGER NOT NULL,
  name_deviceString_id INTEGER NOT NULL, accessConfig_enum_id INTEGER NOT NULL);
-- input_number counts the setup's inputs from 1.
CREATE TABLE componentSetupPredefinedInput (id INTEGER PRIMARY KEY, componentSetupPredefined_id INTEGER NOT NULL,
  input_number INTEGER NOT NULL, input_value REAL NOT NULL);
CREATE TABLE service (id INTEGER PRIMARY KEY, component_id INTEGER NOT NULL, accessConfig_enum_id INTEGER NOT NULL,
  renderType_enum_id INTEGER NOT NULL, name_deviceString_id INTEGER NOT NULL, desc_deviceString_id INTEGER NOT NULL,
  corrupts_readings INTEGER NOT NULL, scheduling_allowed INTEGER NOT NULL, logging_allowed INTEGER NOT NULL,
  hepi_category INTEGER NOT NULL, hepi_number INTEGER NOT NULL);
CREATE TABLE header (database_rev TEXT);

INSERT INTO header VALUES ('HCFF_00000001');

-- UI labels (UIStrings); an id that is not here shows as "system id N not found".
INSERT INTO SystemString VALUES (2,'Overview'),(3,'Monitoring'),(4,'Logging'),(5,'Calibration'),(6,'Sensors'),
  (7,'Settings'),(8,'Status'),(9,'Sonde Normal');

INSERT INTO deviceString VALUES
  (1,'Sonde'),(2,'Multiparameter Sonde'),(3,'MPS'),
  (4,'System'),(5,'SYS'),(6,'Temperature Sensor'),(7,'TEMP'),
  (10,'Battery Level'),(11,'Bat'),(12,'%'),(13,'Temperature'),(14,'Temp'),(15,'°C'),
  (20,'Data Type'),(21,'Float'),(22,'Signed Int32'),(23,'Unsigned Int32'),(24,'Signed Int16'),(25,'Unsigned Int16'),
  (26,'Enumerated List'),(27,'Time'),(28,'Status'),(29,'Codes'),(30,'Parameter ID'),(31,'Char'),
  (32,'Access Configuration'),(33,'User'),(34,'Production'),(35,'Support'),(36,'Engineering'),
  (37,'Render Type'),(38,'Basic'),(39,'Advanced'),
  (40,'HEPIRespStatus'),(41,'OK'),(42,'Failed'),(43,'Busy'),
  (45,'HEPI Diagnostic Code'),(46,'No Error'),(47,'Unstable Reading'),(48,'Out of Range'),(49,'Calibration Failed'),
  (50,'Date/Time'),(51,'Sets the sonde clock'),(52,'Date and Time'),(53,''),
  (54,'Audio'),(55,'Turns the sonde beeper on or off'),(56,'Audio Enabled'),(57,'Off'),(58,'On'),(59,'Off/On'),
  (60,'Averaging'),(61,'Number of readings averaged into one'),(62,'Samples'),(63,'Fast'),(64,'Accurate'),
  (70,'Self Test'),(71,'Runs the sensor self test'),
  (80,'1-Point Calibration'),(81,'Corrects the temperature offset against a reference'),(82,'Reference'),
  (83,'Place the sensor in the reference bath and enter its temperature'),(84,'Reference Temperature'),(85,'Offset'),
  (135,'HEPI Warning'),(136,'Warming Up'),(137,'Calibration Due'),(138,'Low Battery'),(139,'Sensor Fault'),
  (376,'Languages'),(377,'English'),
  (795,'ISO Language Codes'),(796,'en');

-- (id, enum name string, item string, value)
INSERT INTO [enum] VALUES
  (1,20,21,0),(2,20,22,1),(3,20,23,2),(4,20,24,3),(5,20,25,4),(6,20,26,5),(7,20,27,6),(8,20,28,7),(9,20,29,8),
  (10,20,30,9),(11,20,31,10),
  (12,32,33,0),(13,32,34,1),(14,32,35,2),(15,32,36,3),
  (16,37,38,0),(17,37,39,1),
  (20,40,41,0),(21,40,42,1),(22,40,43,2),
  (25,45,46,0),(26,45,47,1),(27,45,48,2),(28,45,49,3),
  (30,135,136,0),(31,135,137,1),(32,135,138,2),(33,135,139,3),
  (35,59,57,0),(36,59,58,1),
  (40,376,377,0),
  (41,795,796,0);

INSERT INTO deviceFamily VALUES (1,1);
INSERT INTO deviceModel VALUES (1,1,1,1,2,3);
INSERT INTO component VALUES (1,1,1,4,5),(2,1,2,6,7);

INSERT INTO parameter VALUES (1,33266,12,16,10,11,12),(2,1,12,16,13,14,15);
INSERT INTO componentParameter VALUES (1,1,1),(2,2,2);
INSERT INTO range VALUES (1,1,0,100,0),(2,2,-5,50,2);

-- inputs: date/time (Time), audio (Enumerated List of 'Off/On'), samples (Unsigned Int16), reference (Float)
INSERT INTO input VALUES (1,52,53,NULL,NULL,7,NULL),(2,56,53,NULL,NULL,6,59),(3,62,53,1,60,5,NULL),(4,84,15,-5,50,1,NULL);

INSERT INTO componentSetup VALUES (1,1,1,12,16,50,51),(2,1,2,12,16,54,55),(3,2,1,12,16,60,61);
INSERT INTO componentSetupInput VALUES (1,1,1),(2,2,2),(3,3,3);
INSERT INTO componentSetupPredefined VALUES (1,3,63,12),(2,3,64,12);
INSERT INTO componentSetupPredefinedInput VALUES (1,1,1,1),(2,2,1,10);

INSERT INTO service VALUES (1,2,12,16,70,71,1,0,0,1,1);

INSERT INTO calibration VALUES (1,2,12,16,80,81);
INSERT INTO calibrationStep VALUES (1,1,82,83,4);
INSERT INTO result VALUES (1,1,85,15,1,2);
