-- Component database (ComponentDatabase.db) of the database server.
-- M_ tables: my database; F_ tables: factory database; O_ tables: project database (.mcf).
-- The build runs this file through sqlite3 to make ComponentDatabase.db.

CREATE TABLE PSys_Attributes (ObjName TEXT PRIMARY KEY, ObjValue TEXT);
CREATE TABLE PSys_MetaDataObjects (ObjId INTEGER PRIMARY KEY, ObjName TEXT, ObjType TEXT, LoadObj TEXT, LoadOrder INTEGER);
CREATE TABLE PSys_MetaDataMembers (RowId INTEGER PRIMARY KEY, ObjId INTEGER, ObjColumn TEXT, LoadColumn TEXT,
    ObjBucket1 TEXT DEFAULT '', ObjBucket2 TEXT DEFAULT '', BuckTblIndex1 TEXT DEFAULT '', BuckTblIndex2 TEXT DEFAULT '');

CREATE TABLE M_Brands (BrandId INTEGER PRIMARY KEY, BrandName TEXT);
CREATE TABLE M_DeviceTypes (TypeId INTEGER PRIMARY KEY, TypeName TEXT);
CREATE TABLE M_SetOfCodes (SetOfCodesId INTEGER PRIMARY KEY, BrandId INTEGER, TypeId INTEGER, ModelName TEXT, IsModel TEXT DEFAULT '1',
    GenericDelay TEXT, SpecificDelay TEXT, StartBits TEXT, StopBits TEXT, Parity TEXT, Port TEXT, BaudRate TEXT,
    Author TEXT, CodeDate TEXT, Approved TEXT, Version TEXT, IsDelete TEXT DEFAULT '0', Comments TEXT DEFAULT '', ControlType VARCHAR(2) DEFAULT 'IR');
CREATE TABLE M_CodeLink (CodeLinkId INTEGER PRIMARY KEY, SetOfCodesId INTEGER, CodeId INTEGER, UniversalNameId TEXT,
    FunctionName TEXT, Duration TEXT, Ratings TEXT, RepeatFlag CHAR(1) DEFAULT '0');
CREATE TABLE M_Codes (CodeId INTEGER PRIMARY KEY, Source TEXT, IrCode TEXT, SerialCode TEXT, EthernetCode TEXT,
    IsRCSCode TEXT DEFAULT '0', SerialCodeType CHAR(1) DEFAULT '0');

CREATE TABLE F_Brands (BrandId INTEGER PRIMARY KEY, BrandName TEXT);
CREATE TABLE F_DeviceTypes (TypeId INTEGER PRIMARY KEY, TypeName TEXT);
CREATE TABLE F_SetOfCodes (SetOfCodesId INTEGER PRIMARY KEY, BrandId INTEGER, TypeId INTEGER, ModelName TEXT, IsModel TEXT DEFAULT '1',
    ControlType VARCHAR(2) DEFAULT 'IR', GenericDelay TEXT, SpecificDelay TEXT, StartBits TEXT, StopBits TEXT, Parity TEXT, Port TEXT, BaudRate TEXT,
    Author TEXT, CodeDate TEXT, Approved TEXT, Version TEXT, Comments TEXT DEFAULT '');
CREATE TABLE F_CodeLink (CodeLinkId INTEGER PRIMARY KEY, SetOfCodesId INTEGER, CodeId INTEGER, UniversalNameId TEXT,
    FunctionName TEXT, Duration TEXT, Ratings TEXT, RepeatFlag CHAR(1) DEFAULT '0');
CREATE TABLE F_Codes (CodeId INTEGER PRIMARY KEY, Source TEXT, IrCode TEXT, SerialCode TEXT, EthernetCode TEXT,
    IsRCSCode TEXT DEFAULT '0', SerialCodeType CHAR(1) DEFAULT '0');

CREATE TABLE AKACodeNames (AKACodeNameId INTEGER PRIMARY KEY, UniversalNameId TEXT, AKACodeName TEXT);

CREATE TABLE O_ProjectInfo (ObjName TEXT PRIMARY KEY, ObjValue TEXT);
CREATE TABLE O_Brands (BrandId INTEGER PRIMARY KEY, BrandName TEXT);
CREATE TABLE O_DeviceTypes (TypeId INTEGER PRIMARY KEY, TypeName TEXT);
CREATE TABLE O_SetOfCodes (SetOfCodesId INTEGER PRIMARY KEY, BrandId INTEGER, TypeId INTEGER, ModelName TEXT, IsModel TEXT DEFAULT '1',
    GenericDelay TEXT, SpecificDelay TEXT, StartBits TEXT, StopBits TEXT, Parity TEXT, Port TEXT, BaudRate TEXT,
    Author TEXT, CodeDate TEXT, Approved TEXT, Version TEXT, IsDelete TEXT DEFAULT '0', Comments TEXT DEFAULT '', ControlType VARCHAR(2) DEFAULT 'IR');
CREATE TABLE O_CodeLink (CodeLinkId INTEGER PRIMARY KEY, SetOfCodesId INTEGER, CodeId INTEGER, UniversalNameId TEXT,
    FunctionName TEXT, Duration TEXT, Ratings TEXT, RepeatFlag CHAR(1) DEFAULT '0');
CREATE TABLE O_Codes (CodeId INTEGER PRIMARY KEY, Source TEXT, IrCode TEXT, SerialCode TEXT, EthernetCode TEXT,
    IsRCSCode TEXT DEFAULT '0', SerialCodeType CHAR(1) DEFAULT '0');
CREATE TABLE O_Macro (MacroId INTEGER PRIMARY KEY, Action TEXT, ActionType TEXT);

INSERT INTO PSys_Attributes VALUES ('DB_Version', '2.1');

-- Tables the server loads, in load order; ObjId is the position in that order.
INSERT INTO PSys_MetaDataObjects VALUES
    (1, 'M_Brands', 'Table', '1', 1), (2, 'M_DeviceTypes', 'Table', '1', 2), (3, 'M_SetOfCodes', 'Table', '1', 3),
    (4, 'M_CodeLink', 'Table', '1', 4), (5, 'M_Codes', 'Table', '1', 5), (6, 'F_Brands', 'Table', '1', 6),
    (7, 'F_DeviceTypes', 'Table', '1', 7), (8, 'F_SetOfCodes', 'Table', '1', 8), (9, 'F_CodeLink', 'Table', '1', 9),
    (10, 'F_Codes', 'Table', '1', 10), (11, 'AKACodeNames', 'Table', '1', 11);
-- Every column of those tables is loaded, in table order.
INSERT INTO PSys_MetaDataMembers (ObjId, ObjColumn, LoadColumn)
    SELECT o.ObjId, c.name, '1' FROM PSys_MetaDataObjects o, pragma_table_info(o.ObjName) c ORDER BY o.ObjId, c.cid;
-- The component views (V_M_SetOfCodes, V_F_SetOfCodes) add BrandName and TypeName by BrandId and TypeId.
UPDATE PSys_MetaDataMembers SET ObjBucket1 = 'BrandId', ObjBucket2 = 'TypeId', BuckTblIndex1 = '1', BuckTblIndex2 = '2'
    WHERE ObjId = 3 AND ObjColumn = 'BrandId';
UPDATE PSys_MetaDataMembers SET ObjBucket1 = 'BrandId', ObjBucket2 = 'TypeId', BuckTblIndex1 = '6', BuckTblIndex2 = '7'
    WHERE ObjId = 8 AND ObjColumn = 'BrandId';

-- Factory database (IsRCSCode '0' marks a protected code, as the editor reads it)
INSERT INTO F_Brands VALUES (1, 'Sony'), (2, 'Marantz'), (3, 'Denon');
INSERT INTO F_DeviceTypes VALUES (1, 'TV'), (2, 'DVD Player'), (3, 'Amplifier');
INSERT INTO F_SetOfCodes VALUES
    (1, 1, 1, 'KV-28', '1', 'IR', '0.01', '0.5', '', '', '', '', '', 'Factory', '2008-01-15', '1', '1.0', ''),
    (2, 2, 2, 'DVP-3000', '1', 'IR', '0.01', '0.5', '', '', '', '', '', 'Factory', '2008-02-20', '1', '1.0', ''),
    (3, 3, 3, 'AVR-1000', '1', 'RS', '0.01', '0.5', '1', '1', 'None', '1', '9600', 'Factory', '2008-03-10', '1', '1.0', '');
INSERT INTO F_Codes VALUES
    (1, 'Factory', '0000 0067 0000 000D 0060 0018 0030 0018 0030 0018 0030 0018 0018 0018 0030 0018 0018 0018 0018 0018 0030 0018 0018 0018 0018 0018 0018 0018 0018 03F6', '', '', '1', '0'),
    (2, 'Factory', '0000 0067 0000 000D 0060 0018 0018 0018 0030 0018 0018 0018 0018 0018 0030 0018 0018 0018 0018 0018 0030 0018 0018 0018 0018 0018 0018 0018 0018 03F6', '', '', '1', '0'),
    (3, 'Factory', '0000 0067 0000 000D 0060 0018 0018 0018 0018 0018 0018 0018 0018 0018 0030 0018 0018 0018 0018 0018 0030 0018 0018 0018 0018 0018 0018 0018 0018 03F6', '', '', '1', '0'),
    (4, 'Factory', '0000 0073 0000 0012 0020 0020 0040 0020 0020 0020 0020 0020 0020 0020 0020 0020 0020 0020 0020 0040 0020 0020 0040 0040 0020 0020 0040 0020 0020 0020 0020 0020 0020 0020 0020 0020 0020 0CC8', '', '', '0', '0'),
    (5, 'Factory', '0000 0073 0000 0012 0020 0020 0040 0020 0020 0020 0020 0020 0020 0020 0020 0020 0020 0020 0020 0040 0020 0020 0040 0040 0040 0020 0020 0020 0020 0020 0020 0020 0020 0020 0020 0CC8', '', '', '0', '0'),
    (6, 'Factory', '', 'PWON\r', '', '1', '1'),
    (7, 'Factory', '', 'MVUP\r', '', '1', '1');
INSERT INTO F_CodeLink VALUES
    (1, 1, 1, '1', 'Power', '0', '', '0'), (2, 1, 2, '2', 'Volume Up', '0', '', '1'), (3, 1, 3, '3', 'Channel Up', '0', '', '1'),
    (4, 2, 4, '1', 'Power', '0', '', '0'), (5, 2, 5, '4', 'Play', '0', '', '0'),
    (6, 3, 6, '1', 'Power', '0', '', '0'), (7, 3, 7, '2', 'Volume Up', '0', '', '1');

INSERT INTO AKACodeNames VALUES
    (1, '1', 'Power'), (2, '1', 'Power Toggle'), (3, '2', 'Volume Up'), (4, '2', 'Vol +'),
    (5, '3', 'Channel Up'), (6, '3', 'CH +'), (7, '4', 'Play');

-- My database
INSERT INTO M_Brands VALUES (1, 'Sony');
INSERT INTO M_DeviceTypes VALUES (1, 'TV');
INSERT INTO M_SetOfCodes VALUES
    (1, 1, 1, 'Living Room TV', '1', '0.01', '0.5', '', '', '', '', '', 'User', '2009-05-04', '0', '1.0', '0', '', 'IR');
INSERT INTO M_Codes VALUES
    (1, 'User', '0000 0067 0000 000D 0060 0018 0030 0018 0030 0018 0030 0018 0018 0018 0030 0018 0018 0018 0018 0018 0030 0018 0018 0018 0018 0018 0018 0018 0018 03F6', '', '', '1', '0');
INSERT INTO M_CodeLink VALUES (1, 1, 1, '1', 'Power', '0', '', '0');
