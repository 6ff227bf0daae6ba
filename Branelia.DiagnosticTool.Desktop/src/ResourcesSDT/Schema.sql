-- Base schema of the program's database, one table per [Table] entity of DataAccess/Entities, and the
-- rows a first start reads. Run by SDTContext's initializer before Migrate; it changes nothing in a
-- database that already has them. Later changes go into Scripts/DBV_<n>.sql, each ending with
-- UPDATE GlobalSettings SET DatabaseVersion = '<n>'.
-- Enums are stored by ordinal, dates as text. A child row goes with its parent (ON DELETE CASCADE).

CREATE TABLE IF NOT EXISTS "GlobalSettings" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "LastLoggedInUserId" int NOT NULL,
    "FirstTimeStartUp" bit NOT NULL,
    "DatabaseVersion" nvarchar NULL
);

CREATE TABLE IF NOT EXISTS "Settings" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "Language" nvarchar NULL,
    "UnitType" int NOT NULL
);

CREATE TABLE IF NOT EXISTS "Users" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "Username" nvarchar NULL,
    "Name" nvarchar NULL,
    "Token" nvarchar NULL,
    "CompanyName" nvarchar NULL,
    "CompanyAddress" nvarchar NULL,
    "CompanyZipcode" nvarchar NULL,
    "CompanyCity" nvarchar NULL,
    "CompanyLogoPath" nvarchar NULL,
    "SignaturePath" nvarchar NULL,
    "SettingsId" int NOT NULL REFERENCES "Settings" ("Id") ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS "Logs" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "Timestamp" nvarchar NULL,
    "Level" nvarchar NULL,
    "Exception" nvarchar NULL,
    "RenderedMessage" nvarchar NULL,
    "Properties" nvarchar NULL,
    "SentDate" datetime NULL
);

CREATE TABLE IF NOT EXISTS "HIPs" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "SentDate" datetime NULL,
    "Version" nvarchar NULL,
    "Model" nvarchar NULL,
    "ArticleType" nvarchar NULL,
    "ArticleNumber" nvarchar NULL,
    "SerialNumber" nvarchar NULL,
    "SavedDate" datetime NOT NULL,
    "ValidateDate" datetime NOT NULL,
    "ExpirationDate" datetime NOT NULL,
    "Json" nvarchar NULL,
    "UserId" int NOT NULL REFERENCES "Users" ("Id") ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS "LogDefinitions" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "Status" int NOT NULL,
    "StatusType" int NOT NULL,
    "ToolHighlightBorderWidth" int NOT NULL,
    "ToolHighlightBorderHeight" int NOT NULL,
    "ToolHighlightBorderMargin" nvarchar NULL
);

CREATE TABLE IF NOT EXISTS "DashboardDefinitions" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "GaugeType" int NOT NULL,
    "Angle" int NOT NULL,
    "Vector" nvarchar NULL,
    "ToolHighlightBorderWidth" int NOT NULL,
    "ToolHighlightBorderHeight" int NOT NULL,
    "ToolHighlightBorderMargin" nvarchar NULL
);

CREATE TABLE IF NOT EXISTS "DiagnosticToolDatas" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "ArticleNumber" nvarchar NULL,
    "SerialNumber" nvarchar NULL,
    "HasPressureSensor" bit NOT NULL,
    "SwitchToHighSpeedCount" bigint NOT NULL,
    "TimeSpeedLow" bigint NOT NULL,
    "TimeSpeedHigh" bigint NOT NULL,
    "TemperatureMotorDerateCount" int NOT NULL,
    "TemperatureBridgeDerateCount" int NOT NULL,
    "TemperatureOilDerateCount" int NOT NULL,
    "TemperatureMotorShutdownCount" int NOT NULL,
    "PressureTop_kbar" bigint NOT NULL,
    "VoltageBatteryTop_kV" bigint NOT NULL,
    "TemperatureMotorTop_kC" bigint NOT NULL,
    "TemperatureBridgeTop_kC" bigint NOT NULL,
    "TemperatureOilTop_kC" bigint NOT NULL,
    "TimeSpeedIdle" bigint NOT NULL,
    "TimeStage1" bigint NOT NULL,
    "TimeStage2" bigint NOT NULL,
    "TimeStage3" bigint NOT NULL,
    "TimeStage4" bigint NOT NULL,
    "TimeStage5" bigint NOT NULL,
    "TimeHighPressureStageSector1" bigint NOT NULL,
    "TimeHighPressureStageSector2" bigint NOT NULL,
    "TimeHighPressureStageSector3" bigint NOT NULL,
    "SwitchOnCount" int NOT NULL,
    "SavedDate" datetime NOT NULL,
    "Spare" int NOT NULL,
    "SentDate" datetime NULL
);

CREATE TABLE IF NOT EXISTS "RangeTypeLogs" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "Type" int NOT NULL,
    "RunningTime" bigint NOT NULL,
    "Count" bigint NOT NULL,
    "DiagnosticToolDataId" int NOT NULL REFERENCES "DiagnosticToolDatas" ("Id") ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS "DiagnosticToolLogs" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "ArticleNumber" nvarchar NULL,
    "SerialNumber" nvarchar NULL,
    "Status" int NOT NULL,
    "Stage" int NOT NULL,
    "TemperatureMotor_kC" int NOT NULL,
    "TemperatureBridge_kC" int NOT NULL,
    "TemperatureOil_kC" int NOT NULL,
    "PressureOil_kC" bigint NOT NULL,
    "VoltageBattery_kV" bigint NOT NULL,
    "Speed_krpm" bigint NOT NULL,
    "FilteredTorque_Nm" bigint NOT NULL,
    "BatteryCurrent_A" bigint NOT NULL,
    "SavedDate" datetime NOT NULL,
    "TimeStamp" bigint NOT NULL,
    "MotorCurrent_kA" bigint NOT NULL,
    "TemperatureBattery_kC" int NOT NULL,
    "Index" bigint NOT NULL,
    "SentDate" datetime NULL
);

CREATE TABLE IF NOT EXISTS "DiagnosticBatteryDatas" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "StateOfHealth" int NOT NULL,
    "CycleCount" int NOT NULL,
    "SerialNumber" nvarchar NULL,
    "Model" nvarchar NULL,
    "SentDate" datetime NULL,
    "SavedDate" datetime NOT NULL,
    "HWVersion" int NULL,
    "SWVersion" int NULL,
    "UnderVoltage" int NULL,
    "LoadOvercur" int NULL,
    "ChargeOvercur" int NULL,
    "ShortCircuit" int NULL,
    "OverVoltage" int NULL,
    "FETOvertemp" int NULL,
    "PackOvertemp" int NULL,
    "PackUndertemp" int NULL,
    "PreChargeShort" int NULL
);

CREATE TABLE IF NOT EXISTS "Firmware" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "ArticleNumber" nvarchar NULL,
    "HWVersion" nvarchar NULL,
    "SWVersion" nvarchar NULL,
    "Hash" nvarchar NULL
);

CREATE TABLE IF NOT EXISTS "ToolChecks" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "SentDate" datetime NULL,
    "SavedDate" datetime NOT NULL,
    "Version" nvarchar NULL,
    "Model" nvarchar NULL,
    "ArticleType" nvarchar NULL,
    "ArticleNumber" nvarchar NULL,
    "SerialNumber" nvarchar NULL,
    "HasPressureSensor" bit NOT NULL,
    "ValidateDate" datetime NOT NULL,
    "Status" int NOT NULL
);

CREATE TABLE IF NOT EXISTS "ToolCheckSnapShotDatas" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "SectionReference" nvarchar NULL,
    "InspectionReference" nvarchar NULL,
    "Stage" int NOT NULL,
    "Sector" int NOT NULL,
    "Current" float NOT NULL,
    "Voltage" float NOT NULL,
    "OilTemperature" float NOT NULL,
    "MotorTemperature" float NOT NULL,
    "BridgeTemperature" float NOT NULL,
    "BatteryTemperature" float NOT NULL,
    "Pressure" float NOT NULL,
    "RPM" int NOT NULL,
    "Torque" int NOT NULL,
    "Power" int NOT NULL,
    "PerformanceLevel" int NOT NULL,
    "ToolState" int NOT NULL,
    "ToolCheckId" int NOT NULL REFERENCES "ToolChecks" ("Id") ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS "OpenAndCloseTimes" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "ArticleNumber" nvarchar NULL,
    "RevisionNumber" nvarchar NULL,
    "SerialNumber" nvarchar NULL,
    "HasPressureSensor" bit NOT NULL,
    "OpenTime" bigint NOT NULL,
    "OpenTimeXml" bigint NOT NULL,
    "OpenOilTemperature" float NOT NULL,
    "CloseTime" bigint NOT NULL,
    "CloseTimeXml" bigint NOT NULL,
    "CloseOilTemperature" float NOT NULL,
    "SentDate" datetime NULL,
    "SavedDate" datetime NOT NULL
);

-- First start: the settings page opens, the default user (Id 1, SessionData.DefaultUserId) is logged
-- in. Its language stays empty so the start picks the system's language.
INSERT OR IGNORE INTO "Settings" ("Id", "Language", "UnitType") VALUES (1, NULL, 0);
INSERT OR IGNORE INTO "Users" ("Id", "Username", "Name", "SettingsId") VALUES (1, 'default', 'Default user', 1);
INSERT OR IGNORE INTO "GlobalSettings" ("Id", "LastLoggedInUserId", "FirstTimeStartUp", "DatabaseVersion") VALUES (1, 1, 1, '0');

-- One definition per ToolErrorType (Status): StatusType 0 Error, 1 Warning, 2 Ok, and the part of the
-- tool picture the log page highlights (width, height, margin "left,top,right,bottom").
INSERT OR IGNORE INTO "LogDefinitions" ("Id", "Status", "StatusType", "ToolHighlightBorderWidth", "ToolHighlightBorderHeight", "ToolHighlightBorderMargin") VALUES
    (1, 0, 2, 0, 0, '0'),                 -- No_Error
    (2, 1, 1, 120, 90, '40,260,0,0'),     -- Auto_Off_Timeout: battery
    (3, 2, 1, 120, 90, '40,260,0,0'),     -- Undervoltage_Error: battery
    (4, 3, 0, 120, 90, '40,260,0,0'),     -- Overvoltage_Error: battery
    (5, 4, 0, 90, 70, '160,240,0,0'),     -- Soft_Start_Error: electronics
    (6, 5, 0, 90, 70, '160,240,0,0'),     -- TI_FOC_Error: electronics
    (7, 6, 0, 90, 70, '160,240,0,0'),     -- Driver_IC_Error: electronics
    (8, 7, 1, 80, 60, '260,60,0,0'),      -- Main_Switch_Off: control handle
    (9, 8, 0, 90, 70, '160,240,0,0'),     -- Driver_Power_fail: electronics
    (10, 9, 0, 110, 110, '190,150,0,0'),  -- Overtemperature_Error: motor
    (11, 10, 1, 150, 80, '330,120,0,0'),  -- Service_Indication: hydraulics
    (12, 11, 0, 110, 110, '190,150,0,0'), -- Hall_Sensor_Error: motor
    (13, 12, 0, 110, 110, '190,150,0,0'), -- Stall_Error: motor
    (14, 13, 0, 150, 80, '330,120,0,0'),  -- Overpressure_Error: hydraulics
    (15, 14, 0, 80, 60, '260,60,0,0'),    -- ControlHandle_Error: control handle
    (16, 15, 0, 150, 80, '330,120,0,0'),  -- Pressure_Sensor_Error: hydraulics
    (17, 16, 0, 90, 70, '160,240,0,0'),   -- Overcurrent_Error: electronics
    (18, 17, 0, 90, 70, '160,240,0,0'),   -- Config_Error: electronics
    (19, 18, 0, 90, 70, '160,240,0,0'),   -- Watchdog_Error: electronics
    (20, 19, 0, 90, 70, '160,240,0,0'),   -- HW_Watchdog_Error: electronics
    (21, 20, 0, 90, 70, '160,240,0,0'),   -- Self_Diagnostic_Error: electronics
    (22, 21, 0, 150, 80, '330,120,0,0'),  -- Pressure_Limiter_Error: hydraulics
    (23, 22, 0, 110, 110, '190,150,0,0'), -- Mot_Temp_Sensor_Error: motor
    (24, 23, 1, 110, 110, '190,150,0,0'), -- Efficiency_Error: motor
    (25, 24, 0, 110, 110, '190,150,0,0'), -- Torque_Stall_Error: motor
    (26, 25, 0, 90, 70, '160,240,0,0');   -- Driver2_IC_error: electronics

-- One definition per GaugeType: the turn of the tool picture (Angle about the axis Vector "x,y,z")
-- and the part it highlights (width, height, margin "left,top,right,bottom").
INSERT OR IGNORE INTO "DashboardDefinitions" ("Id", "GaugeType", "Angle", "Vector", "ToolHighlightBorderWidth", "ToolHighlightBorderHeight", "ToolHighlightBorderMargin") VALUES
    (1, 0, 45, '0,1,0', 150, 80, '330,120,0,0'),   -- OilTemperature: hydraulics
    (2, 1, 90, '0,1,0', 90, 70, '160,240,0,0'),    -- BridgeTemperature: electronics
    (3, 2, 180, '0,1,0', 120, 90, '40,260,0,0'),   -- BatteryTemperature: battery
    (4, 3, 90, '0,1,0', 110, 110, '190,150,0,0'),  -- MotorTemperature: motor
    (5, 4, 45, '0,1,0', 150, 80, '330,120,0,0'),   -- PressureSensor: hydraulics
    (6, 5, 90, '0,1,0', 110, 110, '190,150,0,0'),  -- RPM: motor
    (7, 6, 30, '1,0,0', 80, 60, '260,60,0,0'),     -- PerformanceLevel: control handle
    (8, 7, 90, '0,1,0', 110, 110, '190,150,0,0'),  -- Power: motor
    (9, 8, 30, '1,0,0', 80, 60, '260,60,0,0'),     -- GearPosition: control handle
    (10, 9, 180, '0,1,0', 120, 90, '40,260,0,0'),  -- Voltage: battery
    (11, 10, 90, '0,1,0', 90, 70, '160,240,0,0');  -- Current: electronics
