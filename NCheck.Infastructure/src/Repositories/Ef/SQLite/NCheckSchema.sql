-- SQLite schema of the NCheck database: one table per entity of the EF model (NCheckModel.ssdl),
-- column for column. The template database that DataBaseManager.CreateNewDatabase copies is made from it.

CREATE TABLE [Customer] (
    [CustomerId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [SystemId] nvarchar,
    [Name] nvarchar,
    [Description] nvarchar,
    [Logo] blob
);

CREATE TABLE [CustomerToDeviceCustom] (
    [FieldName] nvarchar(128) NOT NULL,
    [CustomerId] integer,
    [ValueType] nvarchar,
    [DisplayText] nvarchar,
    -- Read by the device delete (DeviceRepository.RemoveDevice); the EF model doesn't map it.
    [DeviceId] integer,
    PRIMARY KEY ([FieldName]),
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [CustomerToDeviceGroupCustom] (
    [FieldName] nvarchar(128) NOT NULL,
    [CustomerId] integer,
    [ValueType] nvarchar,
    [DisplayText] nvarchar,
    PRIMARY KEY ([FieldName]),
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [CustomerToEventCustom] (
    [FieldName] nvarchar(128) NOT NULL,
    [CustomerId] integer,
    [ValueType] nvarchar,
    [DisplayText] nvarchar,
    PRIMARY KEY ([FieldName]),
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [CustomerToEvent] (
    [CustomerToEventId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [CustomerId] integer,
    [EventId] integer,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId]),
    FOREIGN KEY ([EventId]) REFERENCES [Event] ([EventId])
);

CREATE TABLE [Event] (
    [EventId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [SystemId] nvarchar,
    [Description] nvarchar,
    [Start] datetime NOT NULL,
    [End] datetime,
    [Occurrence] integer,
    [Editable] integer NOT NULL,
    [CreatedDate] datetime NOT NULL,
    [ModifiedDate] datetime,
    [StringField1] nvarchar,
    [StringField2] nvarchar,
    [StringField3] nvarchar,
    [StringField4] nvarchar,
    [StringField5] nvarchar,
    [LongField1] integer,
    [LongField2] integer,
    [LongField3] integer,
    [LongField4] integer,
    [LongField5] integer,
    [CustomerId] integer,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [EventLog] (
    [EventLogId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [SystemId] nvarchar,
    [AttendantId] integer NOT NULL,
    [UserId] integer NOT NULL,
    [EventId] integer NOT NULL,
    [DeviceId] integer NOT NULL,
    [Description] nvarchar,
    [CustomerId] integer NOT NULL,
    [CreatedDate] datetime NOT NULL,
    [ModifiedDate] datetime,
    [TaskId] integer NOT NULL,
    [TimeStamp] datetime NOT NULL,
    [LogType] integer NOT NULL,
    [IsDeleted] bit NOT NULL,
    [ChangedFrom] integer,
    [Status] int,
    [PreviousEventLogId] integer NOT NULL,
    [WorkTimeInSeconds] integer,
    [TaskStart] datetime NOT NULL,
    [TaskEndInSeconds] integer,
    [OTStartInSeconds] integer,
    [OTEndInSeconds] integer,
    [Lat] nvarchar,
    [Lon] nvarchar,
    [Alt] nvarchar,
    [NextEventLogId] integer NOT NULL,
    [Address] nvarchar,
    -- Read by the raw error-event queries (Util/CheckInCheckOutQry); the EF model doesn't map it.
    [TaskStatus] nvarchar,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId]),
    FOREIGN KEY ([EventId]) REFERENCES [Event] ([EventId]),
    FOREIGN KEY ([UserId]) REFERENCES [User] ([UserId]),
    FOREIGN KEY ([TaskId]) REFERENCES [Task] ([TaskId])
);

CREATE TABLE [EventLogData] (
    [EventLogDataId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [EventLogId] integer,
    [Image] blob,
    [TimeStamp] datetime NOT NULL,
    FOREIGN KEY ([EventLogId]) REFERENCES [EventLog] ([EventLogId])
);

CREATE TABLE [EventLogToPeripheral] (
    [EventLogToPeripheralId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [EventLogId] integer NOT NULL,
    [PeripheralId] integer NOT NULL,
    FOREIGN KEY ([EventLogId]) REFERENCES [EventLog] ([EventLogId]),
    FOREIGN KEY ([PeripheralId]) REFERENCES [Peripheral] ([PeripheralId])
);

CREATE TABLE [Peripheral] (
    [PeripheralId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [HardwareId] nvarchar,
    [SystemId] nvarchar,
    [Name] nvarchar,
    [Code] nvarchar,
    [Capability] integer NOT NULL,
    [Disabled] bit NOT NULL,
    [ConnectedDate] datetime NOT NULL,
    [RegisteredDate] datetime,
    [Status] integer NOT NULL,
    [CurrentMediaFormatId] integer,
    [ModifiedDate] datetime,
    [IsMirrored] bit NOT NULL,
    [CommInterface] integer NOT NULL,
    [BaudRate] integer NOT NULL,
    [Parity] integer NOT NULL,
    [DataBits] integer NOT NULL,
    [StopBits] integer NOT NULL,
    FOREIGN KEY ([CurrentMediaFormatId]) REFERENCES [MediaFormat] ([MediaFormatId])
);

CREATE TABLE [DeviceToPeripheral] (
    [DeviceToPeripheralId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [DeviceId] integer NOT NULL,
    [PeripheralId] integer NOT NULL,
    FOREIGN KEY ([DeviceId]) REFERENCES [Device] ([DeviceId]),
    FOREIGN KEY ([PeripheralId]) REFERENCES [Peripheral] ([PeripheralId])
);

CREATE TABLE [Device] (
    [DeviceId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [CustomerId] integer NOT NULL,
    [SystemId] nvarchar,
    [DeviceCode] nvarchar,
    [Description] nvarchar,
    [DepartmentId] integer,
    [CreatedDate] datetime NOT NULL,
    [ModifiedDate] datetime,
    [Status] integer NOT NULL,
    [StringField1] nvarchar,
    [StringField2] nvarchar,
    [StringField3] nvarchar,
    [StringField5] nvarchar,
    [StringField4] nvarchar,
    [LongField1] integer,
    [LongField2] integer,
    [LongField3] integer,
    [LongField4] integer,
    [LongField5] integer,
    [IsConnected] bit NOT NULL,
    [DeviceType] integer NOT NULL,
    [Lat] nvarchar,
    [Lon] nvarchar,
    [Alt] nvarchar,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [DeviceLog] (
    [DeviceLogId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [SystemId] nvarchar,
    [TimeStamp] datetime,
    [DeviceId] integer NOT NULL,
    [Description] nvarchar,
    [CustomerId] integer NOT NULL,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId]),
    FOREIGN KEY ([DeviceId]) REFERENCES [Device] ([DeviceId])
);

CREATE TABLE [DeviceToIdPolicy] (
    [DeviceToIdPolicyId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [DeviceId] integer NOT NULL,
    [IdPolicyName] nvarchar,
    FOREIGN KEY ([DeviceId]) REFERENCES [Device] ([DeviceId])
);

CREATE TABLE [DeviceToUserGroup] (
    [DeviceToUserGroupId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [DeviceId] integer NOT NULL,
    [UserGroupId] integer NOT NULL,
    FOREIGN KEY ([DeviceId]) REFERENCES [Device] ([DeviceId]),
    FOREIGN KEY ([UserGroupId]) REFERENCES [UserGroup] ([UserGroupId])
);

CREATE TABLE [UserGroup] (
    [UserGroupId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [CustomerId] integer NOT NULL,
    [SystemId] nvarchar,
    [Name] nvarchar,
    [Description] nvarchar,
    [Tag] integer,
    [CreatedDate] datetime NOT NULL,
    [ModifiedDate] datetime,
    [UserGroupRole] integer NOT NULL,
    [StringField1] nvarchar,
    [StringField2] nvarchar,
    [StringField3] nvarchar,
    [StringField4] nvarchar,
    [StringField5] nvarchar,
    [LongField1] integer,
    [LongField2] integer,
    [LongField3] integer,
    [LongField4] integer,
    [LongField5] integer,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [EventToAttendantGroup] (
    [EventToAttendantId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [EventId] integer NOT NULL,
    [UserGroupId] integer NOT NULL,
    FOREIGN KEY ([EventId]) REFERENCES [Event] ([EventId]),
    FOREIGN KEY ([UserGroupId]) REFERENCES [UserGroup] ([UserGroupId])
);

CREATE TABLE [EventToUserGroup] (
    [EventToUserId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [EventId] integer NOT NULL,
    [UserGroupId] integer NOT NULL,
    FOREIGN KEY ([EventId]) REFERENCES [Event] ([EventId]),
    FOREIGN KEY ([UserGroupId]) REFERENCES [UserGroup] ([UserGroupId])
);

CREATE TABLE [GeoLocationToUserGroup] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [UserGroupId] integer NOT NULL,
    [GeoLocId] integer NOT NULL,
    FOREIGN KEY ([GeoLocId]) REFERENCES [GeoLocation] ([LocationId]),
    FOREIGN KEY ([UserGroupId]) REFERENCES [UserGroup] ([UserGroupId])
);

CREATE TABLE [GeoLocation] (
    [LocationId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [Address] nvarchar,
    [Lat] float NOT NULL,
    [Lon] float NOT NULL,
    [Alt] float NOT NULL,
    [Description] nvarchar,
    [Radius] int NOT NULL,
    [AllowByPass] bit NOT NULL
);

CREATE TABLE [GeoLocationToDevice] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [DeviceId] integer NOT NULL,
    [GeoLocId] integer NOT NULL,
    FOREIGN KEY ([DeviceId]) REFERENCES [Device] ([DeviceId]),
    FOREIGN KEY ([GeoLocId]) REFERENCES [GeoLocation] ([LocationId])
);

CREATE TABLE [GeoLocationToUser] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [UserId] integer NOT NULL,
    [GeoLocId] integer NOT NULL,
    FOREIGN KEY ([GeoLocId]) REFERENCES [GeoLocation] ([LocationId]),
    FOREIGN KEY ([UserId]) REFERENCES [User] ([UserId])
);

CREATE TABLE [User] (
    [UserId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [CustomerId] integer NOT NULL,
    [SystemId] nvarchar,
    [LoginName] nvarchar,
    [FirstName] nvarchar,
    [LastName] nvarchar,
    [EmailAddress] nvarchar,
    [Photo] blob,
    [Status] integer,
    [CreatedDate] datetime NOT NULL,
    [ModifiedDate] datetime,
    [StringField1] nvarchar,
    [StringField2] nvarchar,
    [StringField3] nvarchar,
    [StringField4] nvarchar,
    [StringField5] nvarchar,
    [LongField1] integer,
    [LongField2] integer,
    [LongField3] integer,
    [LongField4] integer,
    [LongField5] integer,
    [DisablePassword] bit,
    -- Read by the raw user list queries (Util/CheckInCheckOutQry); the EF model doesn't map it.
    [Platform] integer,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [IdentificationRecord] (
    [IdentificationRecordId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [UserId] integer NOT NULL,
    [IdentificationType] integer NOT NULL,
    [IdentificationValue] blob,
    [Image] blob,
    FOREIGN KEY ([UserId]) REFERENCES [User] ([UserId])
);

CREATE TABLE [ReportShedule] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [ReportType] nvarchar,
    [UserLoginName] nvarchar,
    [UserGroupName] nvarchar,
    [ShiftName] nvarchar,
    [CalcBy] int,
    [FromDate] datetime,
    [ToDate] datetime,
    [GroupBy] int,
    [Schedule] int NOT NULL,
    [SendTime] datetime NOT NULL,
    [ReportFormat] int NOT NULL,
    [UserId] integer,
    [UserGroupId] integer,
    [ShiftId] integer,
    [EmailList] nvarchar,
    [IsWorkOnly] bit,
    [maxOut] int,
    [maxIn] int,
    [flexibleWorkHours] bit,
    [SendType] integer NOT NULL,
    [ReportExportType] int,
    [ExportPath] nvarchar,
    [FtpUserName] nvarchar,
    [FtpPassword] nvarchar,
    FOREIGN KEY ([ShiftId]) REFERENCES [Task] ([TaskId]),
    FOREIGN KEY ([UserId]) REFERENCES [User] ([UserId]),
    FOREIGN KEY ([UserGroupId]) REFERENCES [UserGroup] ([UserGroupId])
);

CREATE TABLE [Task] (
    [TaskId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [SystemId] nvarchar,
    [Description] nvarchar,
    [Occurrence] integer NOT NULL,
    [StartSeconds] integer NOT NULL,
    [SpanSeconds] integer,
    [EventExecutionPolicy] integer NOT NULL,
    [Editable] integer NOT NULL,
    [CreatedDate] datetime NOT NULL,
    [ModifiedDate] datetime,
    [DefaultUserGroupId] integer NOT NULL,
    [AttendantEnabled] bit NOT NULL,
    [WorkTimeSeconds] integer,
    [EnableOT] bit NOT NULL,
    [OTStartSeconds] integer,
    [OTEndSeconds] integer,
    [RestrictIn] bit NOT NULL,
    [RestrictedInStartSeconds] integer,
    [RestrictedInEndSeconds] integer,
    [RestrictOut] bit NOT NULL,
    [RestrictedOutStartSeconds] integer,
    [RestrictedOutEndSeconds] integer,
    [StringField1] nvarchar,
    [StringField2] nvarchar,
    [StringField3] nvarchar,
    [StringField4] nvarchar,
    [StringField5] nvarchar,
    [LongField1] integer,
    [LongField2] integer,
    [LongField3] integer,
    [LongField4] integer,
    [LongField5] integer,
    FOREIGN KEY ([DefaultUserGroupId]) REFERENCES [UserGroup] ([UserGroupId])
);

CREATE TABLE [CustomerToTask] (
    [CustomerToTaskId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [CustomerId] integer NOT NULL,
    [TaskId] integer NOT NULL,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId]),
    FOREIGN KEY ([TaskId]) REFERENCES [Task] ([TaskId])
);

CREATE TABLE [ExternalExecutable] (
    [ExternalExecutableId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [Description] nvarchar,
    [ExecutablePath] nvarchar,
    [CustomerId] integer,
    [ClientCode] nvarchar,
    [TaskId] integer,
    [EventId] integer NOT NULL,
    [EventDescription] nvarchar,
    [PeripheralId] integer,
    [PeripheralDesc] nvarchar,
    [LastUpdatedTime] datetime,
    [Args] bit,
    [EventIds] nvarchar,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId]),
    FOREIGN KEY ([EventId]) REFERENCES [Event] ([EventId]),
    FOREIGN KEY ([PeripheralId]) REFERENCES [Peripheral] ([PeripheralId]),
    FOREIGN KEY ([TaskId]) REFERENCES [Task] ([TaskId])
);

CREATE TABLE [ScheduleItem] (
    [ScheduleItemId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [ScheduleId] integer NOT NULL,
    [Shift] integer,
    [UserGroupId] integer,
    [UserId] integer,
    [CycleNumber] int NOT NULL,
    [DayNumber] int NOT NULL,
    [CustomerId] integer NOT NULL,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId]),
    FOREIGN KEY ([ScheduleId]) REFERENCES [Schedule] ([ScheduleId]),
    FOREIGN KEY ([Shift]) REFERENCES [Task] ([TaskId]),
    FOREIGN KEY ([UserId]) REFERENCES [User] ([UserId]),
    FOREIGN KEY ([UserGroupId]) REFERENCES [UserGroup] ([UserGroupId])
);

-- A roster. DataBaseManager (part 003) adds one as Schedule(Name, StartDate, EndDate): a weekly roster of the
-- default customer that repeats every week, hence the defaults. The entity's ScheduleName is the Name column.
CREATE TABLE [Schedule] (
    [ScheduleId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [Name] nvarchar,
    [StartDate] datetime NOT NULL,
    [EndDate] datetime,
    [ScheduleType] int NOT NULL DEFAULT 1,
    [Repetition] int NOT NULL DEFAULT 1,
    [CustomerId] integer NOT NULL DEFAULT 1,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [TaskToDevice] (
    [TaskToDeviceId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [TaskId] integer NOT NULL,
    [DeviceId] integer NOT NULL,
    FOREIGN KEY ([DeviceId]) REFERENCES [Device] ([DeviceId]),
    FOREIGN KEY ([TaskId]) REFERENCES [Task] ([TaskId])
);

CREATE TABLE [TaskToEvent] (
    [TaskToEventId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [TaskId] integer NOT NULL,
    [EventId] integer NOT NULL,
    FOREIGN KEY ([EventId]) REFERENCES [Event] ([EventId]),
    FOREIGN KEY ([TaskId]) REFERENCES [Task] ([TaskId])
);

CREATE TABLE [TaskToIdPolicy] (
    [TaskToIdPolicyId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [TaskId] integer NOT NULL,
    [IdPolicyName] nvarchar,
    FOREIGN KEY ([TaskId]) REFERENCES [Task] ([TaskId])
);

CREATE TABLE [TaskToUserGroup] (
    [TaskToUserId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [TaskId] integer NOT NULL,
    [UserGroupId] integer NOT NULL,
    [SheduleFlag] integer,
    [SheduleString] nvarchar,
    [timeRestricted] bit NOT NULL,
    [startTime] datetime,
    [endTime] datetime,
    FOREIGN KEY ([TaskId]) REFERENCES [Task] ([TaskId]),
    FOREIGN KEY ([UserGroupId]) REFERENCES [UserGroup] ([UserGroupId])
);

CREATE TABLE [UserToDevice] (
    [UserToDeviceId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [UserId] integer NOT NULL,
    [DeviceId] integer NOT NULL,
    FOREIGN KEY ([DeviceId]) REFERENCES [Device] ([DeviceId]),
    FOREIGN KEY ([UserId]) REFERENCES [User] ([UserId])
);

CREATE TABLE [UserToUserGroup] (
    [UserToUserGroupId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [UserId] integer NOT NULL,
    [UserGroupId] integer NOT NULL,
    FOREIGN KEY ([UserId]) REFERENCES [User] ([UserId]),
    FOREIGN KEY ([UserGroupId]) REFERENCES [UserGroup] ([UserGroupId])
);

CREATE TABLE [TaskToAttendantGroup] (
    [taskToAttendantId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [TaskId] integer NOT NULL,
    [UserGroupId] integer NOT NULL,
    FOREIGN KEY ([UserGroupId]) REFERENCES [UserGroup] ([UserGroupId])
);

CREATE TABLE [UserGroupToIdPolicy] (
    [UserGroupToIdPolicyId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [UserGroupId] integer NOT NULL,
    [IdPolicyName] nvarchar,
    FOREIGN KEY ([UserGroupId]) REFERENCES [UserGroup] ([UserGroupId])
);

CREATE TABLE [EventToDevice] (
    [EventToDeviceId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [EventId] integer NOT NULL,
    [DeviceId] integer NOT NULL,
    FOREIGN KEY ([DeviceId]) REFERENCES [Device] ([DeviceId]),
    FOREIGN KEY ([EventId]) REFERENCES [Event] ([EventId])
);

CREATE TABLE [OfflineDataTable] (
    [OfflineDataTableId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [ClientId] integer NOT NULL,
    [DbGuid] nvarchar,
    [OfflineId] integer NOT NULL,
    [EntityType] int NOT NULL,
    [LastUpdatedTime] datetime NOT NULL,
    FOREIGN KEY ([ClientId]) REFERENCES [Device] ([DeviceId])
);

CREATE TABLE [PeripheralMapping] (
    [MappingId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [DeviceId] integer,
    [CreatedDate] datetime NOT NULL,
    [ModifiedDate] datetime,
    [FromId] integer NOT NULL,
    [ToId] integer NOT NULL,
    [Direction] int NOT NULL,
    [Peripheral_PeripheralId] integer,
    [Peripheral1_PeripheralId] integer,
    [Peripheral_PeripheralId1] integer,
    [Peripheral_PeripheralId2] integer,
    FOREIGN KEY ([DeviceId]) REFERENCES [Device] ([DeviceId]),
    FOREIGN KEY ([Peripheral_PeripheralId]) REFERENCES [Peripheral] ([PeripheralId]),
    FOREIGN KEY ([Peripheral1_PeripheralId]) REFERENCES [Peripheral] ([PeripheralId]),
    FOREIGN KEY ([Peripheral_PeripheralId1]) REFERENCES [Peripheral] ([PeripheralId]),
    FOREIGN KEY ([Peripheral_PeripheralId2]) REFERENCES [Peripheral] ([PeripheralId])
);

CREATE TABLE [Session] (
    [SessionId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [CustomerId] integer NOT NULL,
    [DeviceId] integer NOT NULL,
    [StartTime] datetime NOT NULL,
    [TimeStamp] datetime NOT NULL,
    [IsActive] bit NOT NULL,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId]),
    FOREIGN KEY ([DeviceId]) REFERENCES [Device] ([DeviceId])
);

CREATE TABLE [Setting] (
    [SettingsId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [SettingsKey] nvarchar,
    [SettingsValue] nvarchar,
    [CustomerId] integer NOT NULL,
    [ClientId] integer,
    [DeviceCode] nvarchar,
    [TaskId] integer,
    [PeripheralId] integer,
    [LastUpdatedTime] datetime,
    [Device_DeviceId] integer,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId]),
    FOREIGN KEY ([Device_DeviceId]) REFERENCES [Device] ([DeviceId])
);

CREATE TABLE [EventToPeripheral] (
    [EventToPeripheralId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [EventId] integer NOT NULL,
    [PeripheralId] integer NOT NULL,
    FOREIGN KEY ([EventId]) REFERENCES [Event] ([EventId]),
    FOREIGN KEY ([PeripheralId]) REFERENCES [Peripheral] ([PeripheralId])
);

CREATE TABLE [MediaFormat] (
    [MediaFormatId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [PeripheralId] integer NOT NULL,
    [MediaFormatIndex] integer NOT NULL,
    [Description] nvarchar,
    FOREIGN KEY ([PeripheralId]) REFERENCES [Peripheral] ([PeripheralId])
);

CREATE TABLE [EventToDependantEvent] (
    [EventToDependantEventId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [DependantEventId] integer NOT NULL,
    [DependOnEventId] integer NOT NULL,
    FOREIGN KEY ([DependantEventId]) REFERENCES [Event] ([EventId]),
    FOREIGN KEY ([DependOnEventId]) REFERENCES [Event] ([EventId])
);

CREATE TABLE [EventToIdPolicy] (
    [EventToIdPolicyId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [EventId] integer NOT NULL,
    [IdPolicyName] nvarchar,
    FOREIGN KEY ([EventId]) REFERENCES [Event] ([EventId])
);

CREATE TABLE [CustomerToLocationCustom] (
    [FieldName] nvarchar(128) NOT NULL,
    [CustomerId] integer,
    [ValueType] nvarchar,
    [DisplayText] nvarchar,
    PRIMARY KEY ([FieldName]),
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [CustomerToTaskCustom] (
    [FieldName] nvarchar(128) NOT NULL,
    [CustomerId] integer,
    [ValueType] nvarchar,
    [DisplayText] nvarchar,
    PRIMARY KEY ([FieldName]),
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [CustomerToUserCustom] (
    [FieldName] nvarchar(128) NOT NULL,
    [CustomerId] integer,
    [ValueType] nvarchar,
    [DisplayText] nvarchar,
    PRIMARY KEY ([FieldName]),
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [CustomerToUserGroupCustom] (
    [FieldName] nvarchar(128) NOT NULL,
    [CustomerId] integer,
    [ValueType] nvarchar,
    [DisplayText] nvarchar,
    PRIMARY KEY ([FieldName]),
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [ErrorModality] (
    [ErrorModalityId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [TimeStamp] datetime NOT NULL,
    [Type] integer NOT NULL,
    [Data] blob,
    [CustomerId] integer NOT NULL,
    [ImageData] blob,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [ErrorTaskLog] (
    [ErrorTaskLogId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [SystemId] nvarchar,
    [TaskId] integer NOT NULL,
    [Description] nvarchar,
    [CustomerId] integer NOT NULL,
    [CreatedDate] datetime NOT NULL,
    [ModifiedDate] datetime,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [RoutineJob] (
    [RoutineJobId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [CustomerId] integer NOT NULL,
    [TaskId] integer,
    [RoutineWork] integer NOT NULL,
    [Occurrence] integer NOT NULL,
    [CustomTime] datetime,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [UiSetting] (
    [UiSettingsId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [UserRole] integer NOT NULL,
    [ConfigString] nvarchar,
    [CustomerId] integer NOT NULL,
    FOREIGN KEY ([CustomerId]) REFERENCES [Customer] ([CustomerId])
);

CREATE TABLE [DeleteLog] (
    [DeleteLogId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [EntityId] integer NOT NULL,
    [DeletedDate] datetime NOT NULL,
    [Description] nvarchar,
    [EntityType] int NOT NULL,
    [CustomerId] integer NOT NULL
);

CREATE TABLE [DeviceGroupToIdPolicy] (
    [DeviceGroupToIdPolicyId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [DeviceGroupId] integer NOT NULL,
    [IdPolicyName] nvarchar
);

CREATE TABLE [GeoLocationHistory] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [Address] nvarchar,
    [Lat] float NOT NULL,
    [Lon] float NOT NULL,
    [Alt] float NOT NULL
);

CREATE TABLE [IdPolicy] (
    [IdPolicyId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [SystemId] nvarchar,
    [IdentificationType] integer NOT NULL,
    [Name] nvarchar
);
-- The group membership under the name the raw attendance queries (Util/CheckInCheckOutQry) read it.
CREATE VIEW [UserGroupMapper] AS SELECT [UserId], [UserGroupId] FROM [UserToUserGroup];

-- The schema version that DataBaseManager (part 003) reads when it opens a database and writes when it upgrades one.
CREATE TABLE [tblSchemaVersion] (
    [version] nvarchar NOT NULL
);
INSERT INTO [tblSchemaVersion] ([version]) VALUES ('1.0.0.0');

-- The users of each shift (task), through the user groups attached to it, under the name the raw attendance
-- queries (Util/CheckInCheckOutQry) read it.
CREATE VIEW [TaskUserMapper] AS SELECT DISTINCT UUG.[UserId], TUG.[TaskId] FROM [UserToUserGroup] AS UUG
    INNER JOIN [TaskToUserGroup] AS TUG ON TUG.[UserGroupId] = UUG.[UserGroupId];

-- Each shift (task) with today's start time, as the raw attendance queries read it.
CREATE VIEW [TaskRequirement] AS SELECT [TaskId], datetime('now', 'localtime', 'start of day', '+' || [StartSeconds] || ' seconds') AS [TodayTaskStart]
    FROM [Task];

-- A roster day as DataBaseManager (part 003) writes it, INSERT INTO ScheduleMember VALUES (id, schedule, task,
-- group, weekday): the item of the weekly roster's first cycle on that day (0 = the roster's first day).
CREATE VIEW [ScheduleMember] AS SELECT [ScheduleItemId] AS [ScheduleMemberId], [ScheduleId], [Shift] AS [TaskId], [UserGroupId],
    [DayNumber] AS [Weekday] FROM [ScheduleItem] WHERE [CycleNumber] = 0;
CREATE TRIGGER [ScheduleMember_Insert] INSTEAD OF INSERT ON [ScheduleMember]
BEGIN
    INSERT INTO [ScheduleItem] ([ScheduleId], [Shift], [UserGroupId], [CycleNumber], [DayNumber], [CustomerId])
    VALUES (NEW.[ScheduleId], NEW.[TaskId], NEW.[UserGroupId], 0, NEW.[Weekday], (SELECT [CustomerId] FROM [Schedule] WHERE [ScheduleId] = NEW.[ScheduleId]));
END;

-- The default rows DataBaseManager (part 003) names when it seeds a new database: shift 1 (the default shift, the
-- whole day), shifts 2 and 3 (check-in, check-out) and user group 2 (the default group).
INSERT INTO [UserGroup] ([UserGroupId], [CustomerId], [Name], [CreatedDate], [UserGroupRole]) VALUES (2, 1, 'Default', '2000-01-01 00:00:00', 0);
INSERT INTO [Task] ([TaskId], [Description], [Occurrence], [StartSeconds], [SpanSeconds], [EventExecutionPolicy], [Editable], [CreatedDate],
    [DefaultUserGroupId], [AttendantEnabled], [EnableOT], [RestrictIn], [RestrictOut])
    VALUES (1, 'Default', 0, 0, 86399, 0, 0, '2000-01-01 00:00:00', 2, 0, 0, 0, 0),
           (2, 'Check in', 0, 0, 86399, 0, 0, '2000-01-01 00:00:00', 2, 0, 0, 0, 0),
           (3, 'Check out', 0, 0, 86399, 0, 0, '2000-01-01 00:00:00', 2, 0, 0, 0, 0);

-- The other rows the code expects on a new database: customer 1 (the clients' customer); the default events,
-- check-in (1) and check-out (2), attached to it (the terminal and peripheral forms list the customer's events);
-- shift 1 as the customer's shift with both events and an id policy (a new terminal takes the events of the first
-- shift when that shift has a policy) and its default group 2 (PutUser and the web's new user join the group of the
-- customer's first shift); group 4, a plain group that 003's default roster names; the client-admin group 1 holding
-- the super user 1, 'admin' (the admin login and the tray's password wizard look for it there).
INSERT INTO [Customer] ([CustomerId], [Name]) VALUES (1, 'Default');
INSERT INTO [Event] ([EventId], [Description], [Start], [Occurrence], [Editable], [CreatedDate], [CustomerId])
    VALUES (1, 'Check in', '2000-01-01 00:00:00', 0, 0, '2000-01-01 00:00:00', 1),
           (2, 'Check out', '2000-01-01 00:00:00', 0, 0, '2000-01-01 00:00:00', 1);
INSERT INTO [CustomerToEvent] ([CustomerId], [EventId]) VALUES (1, 1), (1, 2);
INSERT INTO [CustomerToTask] ([CustomerId], [TaskId]) VALUES (1, 1);
INSERT INTO [TaskToEvent] ([TaskId], [EventId]) VALUES (1, 1), (1, 2);
INSERT INTO [IdPolicy] ([IdentificationType], [Name]) VALUES (0, 'Default');
INSERT INTO [TaskToIdPolicy] ([TaskId], [IdPolicyName]) VALUES (1, 'Default');
INSERT INTO [TaskToUserGroup] ([TaskId], [UserGroupId], [timeRestricted]) VALUES (1, 2, 0);
INSERT INTO [UserGroup] ([UserGroupId], [CustomerId], [Name], [CreatedDate], [UserGroupRole])
    VALUES (1, 1, 'Administrators', '2000-01-01 00:00:00', 1),
           (4, 1, 'Roster', '2000-01-01 00:00:00', 0);
INSERT INTO [User] ([UserId], [CustomerId], [LoginName], [FirstName], [LastName], [Status], [CreatedDate], [DisablePassword])
    VALUES (1, 1, 'admin', 'Administrator', 'Admin', 2, '2000-01-01 00:00:00', 0);
INSERT INTO [UserToUserGroup] ([UserId], [UserGroupId]) VALUES (1, 1);

-- The all-users group 5: the client's dashboard, its offline user list and its user-group panel, and the stats'
-- fallback read it by that id; PutUser joins every new user to it by its role, the restricted attach keeps it, and the
-- attendance reports and the automatic check-out read it. A user whose first group link is to another group (the
-- web's new user) is put in it too.
INSERT INTO [UserGroup] ([UserGroupId], [CustomerId], [Name], [CreatedDate], [UserGroupRole]) VALUES (5, 1, 'All users', '2000-01-01 00:00:00', 4);
CREATE TRIGGER [UserToUserGroup_Insert] AFTER INSERT ON [UserToUserGroup]
    WHEN NEW.[UserGroupId] != 5 AND NOT EXISTS (SELECT 1 FROM [UserToUserGroup] WHERE [UserId] = NEW.[UserId] AND [UserToUserGroupId] != NEW.[UserToUserGroupId])
BEGIN
    INSERT INTO [UserToUserGroup] ([UserId], [UserGroupId]) VALUES (NEW.[UserId], 5);
END;
