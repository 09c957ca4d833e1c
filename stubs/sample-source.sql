-- A sample source database for the migrator: make it with
--   sqlite3 D/sample.sdf < stubs/sample-source.sql
-- Column types are the source engine's own (INT, BIT, DATETIME, NVARCHAR, NTEXT, IMAGE); the
-- stand-in in stubs/System.Data.SqlServerCe reads them with those types.

CREATE TABLE CoreSettings ([Key] NVARCHAR(100), Value NTEXT);
INSERT INTO CoreSettings VALUES ('DatabaseSettings', '{"DatabaseId":"PLANNER-1","InstanceName":"Default","IsDefaultInstanceName":true}');

-- Timelines: the plug-in timelines (CalendarTimeline, ServerTimeline) get their key, address and
-- properties from their helpers.
CREATE TABLE MTG_Timeline (TimelineId INT, TypeName NVARCHAR(100), DisplayName NVARCHAR(100), DisplayOrder INT, GenericTypeName NVARCHAR(100),
    SourceTypeName NVARCHAR(100), SourceAddress NVARCHAR(200), UpdateInterval INT, TextData NTEXT, [Key] NVARCHAR(100));
INSERT INTO MTG_Timeline VALUES (1, 'ComputerUsageTimeline', 'Computer usage', 1, 'ComputerUsage', 'Local', NULL, 0, NULL, 'ComputerUsage');
INSERT INTO MTG_Timeline VALUES (2, 'ApplicationTimeline', 'Applications', 2, 'Applications', 'Local', NULL, 0, NULL, 'Applications');
INSERT INTO MTG_Timeline VALUES (3, 'DocumentTimeline', 'Documents', 3, 'Documents', 'Local', NULL, 0, NULL, 'Documents');
INSERT INTO MTG_Timeline VALUES (4, 'TagTimeline', 'Tags', 4, 'tags', 'Local', NULL, 0, NULL, 'Tags/4');
INSERT INTO MTG_Timeline VALUES (5, 'CalendarTimeline', 'Work calendar', 5, 'Calendar', 'Calendar', 'calendar', 15,
    '{"CalendarId":"work-calendar","CalendarEvent":"Standup","Attendees":["ann","bob"]}', 'Calendar/5');
INSERT INTO MTG_Timeline VALUES (6, 'ServerTimeline', 'Team timeline', 6, 'Generic', 'Server', '1:team-key:x', 5, NULL, 'Server/6');

CREATE TABLE MTG_Folder (ID INT, Path NVARCHAR(200), ParentFolderID INT, TimelineDetailLevel NVARCHAR(100));
INSERT INTO MTG_Folder VALUES (1, 'Web sites', 0, 'WebSite');
INSERT INTO MTG_Folder VALUES (2, 'Files', 0, 'File');
INSERT INTO MTG_Folder VALUES (3, 'Projects', 0, 'projects');

CREATE TABLE TimeLineGroup (Id INT, Name NVARCHAR(200), ColorValue INT, Icon16 IMAGE, Icon32 IMAGE, FolderId INT, TextData NTEXT,
    [Key] NVARCHAR(100), DeleteWhenNotUsed BIT, SkipColor BIT);
INSERT INTO TimeLineGroup VALUES (1, 'Active', 65280, NULL, NULL, NULL, NULL, 'Active', 0, 0);
INSERT INTO TimeLineGroup VALUES (2, 'Away', 16711680, NULL, NULL, NULL, NULL, 'Away', 0, 0);
INSERT INTO TimeLineGroup VALUES (3, 'Session locked', 255, NULL, NULL, NULL, NULL, 'SessionLocked', 0, 0);
INSERT INTO TimeLineGroup VALUES (4, 'Power off', 0, NULL, NULL, NULL, NULL, 'PowerOff', 0, 1);
INSERT INTO TimeLineGroup VALUES (5, 'chrome.exe', 4210752, X'0102', NULL, NULL, NULL, 'chrome', 1, 0);
INSERT INTO TimeLineGroup VALUES (6, 'notepad.exe', 8421504, NULL, NULL, NULL, NULL, 'notepad', 1, 0);
INSERT INTO TimeLineGroup VALUES (7, 'example.com', 12632256, NULL, NULL, 1, NULL, 'example.com', 1, 0);
INSERT INTO TimeLineGroup VALUES (8, 'report.docx', 10526880, NULL, NULL, 2, NULL, 'report.docx', 1, 0);
INSERT INTO TimeLineGroup VALUES (9, 'Project A', 3355443, NULL, NULL, 3, NULL, 'project a', 0, 0);
INSERT INTO TimeLineGroup VALUES (10, 'Meeting', 6710886, NULL, NULL, 3, NULL, 'meeting', 0, 0);

CREATE TABLE TimeLineGroupList (Id INT, Name NVARCHAR(200), ShowTimer BIT, GroupListType INT, SummaryGranularity INT);
INSERT INTO TimeLineGroupList VALUES (1, 'Project A, Meeting', 1, 0, 1);
INSERT INTO TimeLineGroupList VALUES (2, 'Project A', 0, 0, 1);
-- 3 shows no group.
INSERT INTO TimeLineGroupList VALUES (3, 'Nothing shown', 0, 0, 1);
CREATE TABLE TimeLineGroupShown (TimeLineGroupListId INT, TimeLineGroupId INT, OrderIndex INT);
INSERT INTO TimeLineGroupShown VALUES (1, 9, 0);
INSERT INTO TimeLineGroupShown VALUES (1, 10, 1);
INSERT INTO TimeLineGroupShown VALUES (2, 9, 0);

-- Activities; the offsets are minutes. Details is the activity's XML text data.
CREATE TABLE TimeLinePeriod (Id INT, TimelineId INT, Caption NVARCHAR(200), TimeLineGroupId INT, TimeLineGroupListId INT,
    StartTime DATETIME, StartTimeOffset INT, EndTime DATETIME, EndTimeOffset INT, Details NTEXT);
INSERT INTO TimeLinePeriod VALUES (1, 1, NULL, 1, NULL, '2024-03-05 09:00:00', 60, '2024-03-05 10:00:00', 60, NULL);
INSERT INTO TimeLinePeriod VALUES (2, 1, NULL, 2, NULL, '2024-03-05 10:00:00', 60, '2024-03-05 10:15:00', 60, NULL);
INSERT INTO TimeLinePeriod VALUES (3, 1, NULL, 1, NULL, '2024-03-05 10:15:00', 60, '2024-03-05 12:00:00', 60, NULL);
INSERT INTO TimeLinePeriod VALUES (4, 2, 'Search - chrome', 5, NULL, '2024-03-05 09:00:00', 60, '2024-03-05 09:30:00', 60, NULL);
INSERT INTO TimeLinePeriod VALUES (5, 2, NULL, 6, NULL, '2024-03-05 09:30:00', 60, '2024-03-05 10:00:00', 60, NULL);
INSERT INTO TimeLinePeriod VALUES (6, 3, 'Example page', 7, NULL, '2024-03-05 09:00:00', 60, '2024-03-05 09:20:00', 60,
    '<Data><RelatedActivityId>4</RelatedActivityId><Url>https://example.com/</Url></Data>');
INSERT INTO TimeLinePeriod VALUES (7, 3, 'Report', 8, NULL, '2024-03-05 09:30:00', 60, '2024-03-05 09:50:00', 60,
    '<Data><RelatedActivityId>5</RelatedActivityId><TimeSpanValue>00:20:00</TimeSpanValue></Data>');
INSERT INTO TimeLinePeriod VALUES (8, 4, 'Planning', NULL, 1, '2024-03-05 09:00:00', 60, '2024-03-05 11:00:00', 60, NULL);
INSERT INTO TimeLinePeriod VALUES (9, 4, 'Writing', NULL, 2, '2024-03-05 13:00:00', 60, '2024-03-05 14:00:00', 60, NULL);
INSERT INTO TimeLinePeriod VALUES (12, 4, 'Reading', NULL, 3, '2024-03-05 16:00:00', 60, '2024-03-05 17:00:00', 60, NULL);
INSERT INTO TimeLinePeriod VALUES (10, 5, 'Standup', NULL, NULL, '2024-03-05 09:00:00', 60, '2024-03-05 09:15:00', 60, NULL);
INSERT INTO TimeLinePeriod VALUES (11, 6, 'Shared work', NULL, NULL, '2024-03-05 15:00:00', 60, '2024-03-05 16:00:00', 60, NULL);

-- User settings.
CREATE TABLE [Settings] (SettingName NVARCHAR(100), StoredValue NTEXT);
INSERT INTO [Settings] VALUES ('LastTimerDurations', '{"LastWorkTags":["Project A"],"LastWorkNotes":"focus","LastBreakTags":["Break"],"LastBreakNotes":"tea"}');
INSERT INTO [Settings] VALUES ('LastViewedTagSourceId', '2');
INSERT INTO [Settings] VALUES ('TagShortcuts', '{"TagGroups":["Project A"],"Notes":"Work","Key":"a"}');
INSERT INTO [Settings] VALUES ('TagShortcuts', '{"TagGroups":["Meeting","Project A"],"Notes":"Sync","Key":"m"}');
INSERT INTO [Settings] VALUES ('TimelineRecentSearches', '{"Searches":["report","meeting"]}');
INSERT INTO [Settings] VALUES ('QuickBooksExportSettings', '{"CompanyFile":"company.qbw","EmployeeName":"Ann"}');

CREATE TABLE ExtraData ([Key] NVARCHAR(100), Value NTEXT);
INSERT INTO ExtraData VALUES ('PinnedTags', '{"PinnedTags":[{"Tags":["Project A"],"Notes":"pinned"}]}');
INSERT INTO ExtraData VALUES ('LastActiveTagController', '{"ControllerName":"Stopwatch"}');
INSERT INTO ExtraData VALUES ('LastStopwatchTagData', '{"LastTags":["Meeting"],"LastNotes":"weekly"}');
INSERT INTO ExtraData VALUES ('LastTimerDurations', '{"LastTimerDurationList":[{"Key":"Project A","Value":"00:25:00"}]}');

CREATE TABLE [Servers] ([ServerId] INT, [ServerGUID] NVARCHAR(100), [ServerName] NVARCHAR(100), [ComputerName] NVARCHAR(100), [IpAddress] NVARCHAR(100),
    [LastPingStamp] BIGINT, [TimelineCount] BIGINT, [IsTaggingEnabled] BIGINT, [RequestMessage] NVARCHAR(200), [RequestMessageSentStamp] BIGINT,
    [ServerStatus] NVARCHAR(50), [AuthenticationToken] NVARCHAR(200), [TaggingGUID] NVARCHAR(100), [ServerInfoGUID] NVARCHAR(100), [ServerInfo] NTEXT,
    [CreatedStamp] BIGINT, [ModifiedStamp] BIGINT);
INSERT INTO [Servers] VALUES (1, 'server-1', 'Team server', 'team-host', 'team.example.test', 1709629200, 3, 1, NULL, NULL, 'Active', 'token-1', NULL, NULL, NULL, 1709629200, 1709629200);
INSERT INTO [Servers] VALUES (2, 'server-2', 'Old server', 'old-host', NULL, 1609459200, 1, 0, NULL, NULL, 'Inactive', NULL, NULL, NULL, NULL, 1609459200, 1609459200);

-- Statistics: each group with its statistics.
CREATE TABLE StatisticsGroup (Name NVARCHAR(100), Title NVARCHAR(100), [Index] INT);
INSERT INTO StatisticsGroup VALUES ('work', 'Work', 0);
INSERT INTO StatisticsGroup VALUES ('personal', 'Personal', 1);
CREATE TABLE [Statistics] ([Key] NVARCHAR(100), Title NVARCHAR(100), [Group] NVARCHAR(100), [Index] INT);
INSERT INTO [Statistics] VALUES ('productive', 'Productive time', 'work', 0);
INSERT INTO [Statistics] VALUES ('meetings', 'Meetings', 'work', 1);
INSERT INTO [Statistics] VALUES ('breaks', 'Breaks', 'personal', 0);

-- Timesheets, one JSON definition each.
CREATE TABLE TimeSheet (Definition NTEXT);
INSERT INTO TimeSheet VALUES ('{"Name":"Weekly","DateRangeType":1,"StateDateRangeViewSave":{"DateRangeType":13,"From":1,"To":7},
"Filter":{"IgnoreEmptyDays":true,"TagMatch":1,"TagIds":["Project A","Meeting"]},"ExcludedActivities":{"Paths":["4;Lunch","4","5","99"]},
"Labels":{"ActivitySummaryTemplate":"{tags}","FormatTemplate":"{duration}","ActivitySummaryStyle":2,"UseDefaultFormatTemplate":false},
"TimeSummaryOptions":3,"AffectsTimeTrackingCoverage":true,"TimeSummaryType":1,"Availability":2}');

-- Tag sources: an instance shares its id with its timeline. 3 is a server tag source of another
-- planner, 99 belongs to no timeline.
CREATE TABLE TagSource (Id INT, ProviderType NVARCHAR(100), Definition NTEXT, Data IMAGE);
INSERT INTO TagSource VALUES (2, 'url', '{"ServiceProviderId":"url","Name":"Issue tracker","StartingTags":["issues"],"IsApprovedTagSource":true,"SerializedSettings":"{\"Url\":\"https://tracker.example.test/tags\"}"}', NULL);
INSERT INTO TagSource VALUES (3, 'ServerTags', '{"ServiceProviderId":"ServerTags","Name":"Other planner","SerializedSettings":"{\"ServerId\":2,\"PlannerId\":\"PLANNER-2\"}"}', NULL);
INSERT INTO TagSource VALUES (4, 'FreshBooks', '{"ServiceProviderId":"FreshBooks","Name":"Invoices","StartingTags":["billing"],"IsApprovedTagSource":true,"SerializedSettings":"{\"FreshBooksOAuthCredentials\":{\"AccessToken\":\"access\",\"RefreshToken\":\"refresh\"},\"ProjectModelItems\":[{\"Id\":\"42\",\"Name\":\"Project A\"}],\"EnableRounding\":true,\"RoundingPrecisionInMinutes\":15,\"RoundingOption\":1,\"GroupByOption\":2}"}', NULL);
INSERT INTO TagSource VALUES (5, 'ServerTags', '{"ServiceProviderId":"ServerTags","Name":"Team tags","IsApprovedTagSource":true,"SerializedSettings":"{\"ServerId\":1,\"PlannerId\":\"PLANNER-1\"}"}', NULL);
INSERT INTO TagSource VALUES (99, 'url', '{"ServiceProviderId":"url","Name":"Orphan"}', NULL);

CREATE TABLE TagSourceCache (TagSourceInstanceId INT, Document NTEXT);
INSERT INTO TagSourceCache VALUES (2, '{"Tags":[{"Tags":["issues","bug"],"TagCount":3},{"Tags":["issues"],"TagCount":1}],"TagCounts":{"issues":4,"bug":3}}');
INSERT INTO TagSourceCache VALUES (4, '{"Tags":[{"Tags":["billing"],"TagCount":2}],"TagCounts":{"billing":2}}');

CREATE TABLE PluginData_FreshBooks (ClassId NVARCHAR(100), [Key] NVARCHAR(200), Document NTEXT);
INSERT INTO PluginData_FreshBooks VALUES ('DailyTimeEntryPerProject', 'DailyTimeEntryPerProject/2024-03-05/42', '{"PluginOwnedTimeEntryIds":["entry-1","entry-2"],"Index":"2024-03-05/42"}');
-- An entry whose document was never written.
INSERT INTO PluginData_FreshBooks VALUES ('DailyTimeEntryPerProject', 'DailyTimeEntryPerProject/2024-03-06/42', NULL);
INSERT INTO PluginData_FreshBooks VALUES ('Settings', 'Settings', '{}');
