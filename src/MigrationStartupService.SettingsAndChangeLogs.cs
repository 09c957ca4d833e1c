/*
 * Migrates settings and change-log rows from a source database into the target format, reading
 * everything through sourceDatabaseReader. Two methods update a DynamicSettings value in place
 * through a ref parameter. The first stores the last timer durations under the active-tag key, and
 * the second stores the active and remaining servers after recording the last viewed tag source.
 * ReadChangeLogs and ReadFolderChanges build Change arrays by handing each folder or group to
 * TryAddFolder or TryAddGroup, which share a RandomSequence and a running index by ref.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Planner;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Server;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

partial class MigrationStartupService : IStartupService
{
  void ApplyDynamicSettings(ref DynamicSettings settingsData, CancellationToken cancellationToken)
  {
    using (TimeLogger.Create("Addi " + SettingKeys.ActiveTag + " setting."))
    {
      // The source value under the last-timer-durations key becomes the target's active-tag
      // setting, so a missing or zero value leaves settingsData untouched.
      var lastTimerDurations = sourceDatabaseReader.GetSourceSetting(CommonSettingKeys.LastTimerDurations.Key, cancellationToken);

      if (!lastTimerDurations.HasValue)
        return;

      if (lastTimerDurations == 0)
        return;

      // Add's result is assigned back, so the caller only sees the new entry through the ref
      // parameter.
      settingsData = settingsData.Add(SettingKeys.ActiveTag, lastTimerDurations.Value);
    }
  }

  void ApplyMigrationInfo(MigrationInfo migrationInfo, ref DynamicSettings settingsData, CancellationToken cancellationToken)
  {
    using (TimeLogger.Create("Adding " + SettingKeys.ActiveServer + " setting."))
    {
      // The reader returns a pair: Item1 is the last viewed tag source id and Item2 the server
      // list.
      var activeServer = sourceDatabaseReader.GetActiveServer(protector, migrationInfo, cancellationToken);
      var lastViewedTagSourceId = activeServer.Item1;
      var settingsServers = activeServer.Item2;
      // With no servers, returning here skips SetLastViewedTagSource as well as both server
      // settings.
      if (!settingsServers.Any())
        return;
      SetLastViewedTagSource(migrationInfo, lastViewedTagSourceId);

      // With no entry that has IsActive set, no active server is recorded and every server is
      // among the other servers.
      var serverDto = settingsServers.FirstOrDefault(s => s.IsActive);

      // Except compares by equality and also drops duplicates, so if two entries equal serverDto
      // both leave the array, and any other IsActive entries stay in it.
      var allOtherServers = settingsServers.Except(new[] {serverDto}).ToArray();

      if (serverDto != null)
        settingsData = settingsData.Add(SettingKeys.ActiveServer, serverDto);
      // AllOtherServers is written even when serverDto is null, so the target always gets this key
      // once servers exist.
      settingsData = settingsData.Add(SettingKeys.AllOtherServers, allOtherServers);
    }
  }

  Change[] ReadChangeLogs(string sourceLogId, ChangeLogSchema sourceSchema, Dictionary<int, int> targetLogIndexes, Dictionary<int, int> targetSettingIndexes, Dictionary<int, string> targetMetadataIndexes, Dictionary<string, int> targetSchemaIndexes, CancellationToken cancellationToken)
  {
    using (TimeLogger.Create("Getting change log changes."))
    {
      // Only document and computer-usage timelines produce rows; any other log id falls through to
      // the empty array at the end.
      if (string.Equals(sourceLogId, ChangeLogSchemas.Document.TimelineType.Key))
      {
        var supportedKeys = new[] {DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.WebSites), DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.Files)};
        // ToDictionary throws if the reader returns two folders with the same FolderId.
        var foldersById = sourceDatabaseReader.GetSourceFolders(supportedKeys, cancellationToken).ToDictionary(f => f.FolderId);

        // A key is unsupported when no returned folder carries it, and the whole call fails before
        // any row is built.
        var unsupportedKeys = supportedKeys.Where(key => foldersById.Values.All(f => f.Key != key)).Select(DocumentFolderKeys.GetDisplayKeyFromKeyHash).ToArray();
        if (unsupportedKeys.Any())
          throw new PlannerMigrationException("Unsupported documents! Keys: " + string.Join(", ", unsupportedKeys) + ". No change log rows are added!");

        var targetChanges = new List<Change>();
        RandomSequence randomSequence = null;
        var documentIndex = 0;
        // Folders are visited in supportedKeys order, so web sites come before files. First cannot
        // fail here because the check above proved each key has a folder.
        foreach (var folder in supportedKeys.Select(key => foldersById.Values.First(f => f.Key == key)))
        {
          // randomSequence starts null and documentIndex at 0, and both are passed by ref so later
          // folders continue from what earlier calls left.
          TryAddFolder(sourceLogId, folder.FolderId, targetLogIndexes, foldersById, targetChanges, ref randomSequence, ref documentIndex);
        }

        return targetChanges.ToArray();
      }

      if (string.Equals(sourceLogId, ChangeLogSchemas.ComputerUsage.TimelineType.Key))
      {
        var supportedKeys = new[]
        {
          ComputerUsageKeys.GetKeyHashFromKey(ComputerUsageKeys.Active),
          ComputerUsageKeys.GetKeyHashFromKey(ComputerUsageKeys.Away),
          ComputerUsageKeys.GetKeyHashFromKey(ComputerUsageKeys.SessionLocked),
          ComputerUsageKeys.GetKeyHashFromKey(ComputerUsageKeys.PowerOff)
        };
        var groupsById = sourceDatabaseReader.GetSourceGroups(supportedKeys, cancellationToken).ToDictionary(g => g.GroupId);

        // As with documents, any of the four computer-usage keys lacking a group aborts with no
        // rows.
        var unsupportedKeys = supportedKeys.Where(key => groupsById.Values.All(g => g.Key != key)).Select(ComputerUsageKeys.GetDisplayKeyFromKeyHash).ToArray();
        if (unsupportedKeys.Any())
          throw new PlannerMigrationException("Unsupported groups! Keys: " + string.Join(", ", unsupportedKeys) + ". No change log rows are added!");

        var targetChanges = new List<Change>();
        RandomSequence randomSequence = null;
        var randomSequenceGroupIndex = 0;

        // Only group folder ids that already have a target log index are looked up, so groups
        // pointing at unmapped logs get no folder.
        var folderIds = groupsById.Values
          .Where(g => g.FolderId.HasValue)
          .Select(g => g.FolderId.Value)
          .Distinct()
          .Where(id => targetLogIndexes.ContainsKey(id))
          .ToArray();

        var allFolders = new Dictionary<int, SourceFolder>();
        if (folderIds.Any())
        {
          // allFolders stays empty when no group's folder id is mapped, and TryAddGroup receives
          // it either way.
          allFolders.AddRange(sourceDatabaseReader.ReadFolders(folderIds, cancellationToken)
            .ToDictionary(f => f.FolderId));
        }

        // Groups are processed in key order: active, away, session locked, power off.
        foreach (var group in supportedKeys.Select(key => groupsById.Values.First(g => g.Key == key)))
        {
          TryAddGroup(sourceLogId, sourceSchema, group.GroupId, targetLogIndexes, targetSettingIndexes, targetMetadataIndexes, groupsById, allFolders, targetChanges, targetSchemaIndexes, ref randomSequence, ref randomSequenceGroupIndex);
        }

        return targetChanges.ToArray();
      }

      return new Change[0];
    }
  }

  /// <summary>
  /// randomSequence and randomSequenceGroupIndex are value parameters, so the ref updates made by
  /// TryAddFolder stay inside this call.
  /// </summary>
  Change[] ReadFolderChanges(string sourceLogId, int sourceTagId, Dictionary<int, int> mapping, RandomSequence randomSequence, int randomSequenceGroupIndex, CancellationToken cancellationToken)
  {
    using (TimeLogger.Create("Getting all source tags."))
    {
      var allSourceFolders = sourceDatabaseReader.ReadFolders(sourceTagId, cancellationToken).ToArray();
      // Folder Color values, not FolderIds, are checked against mapping. For example, colors 3 and
      // 3 with only 3 mapped give folderIds = [3].
      var folderIds = allSourceFolders
        .Select(f => f.Color)
        .Distinct()
        .Where(id => mapping.ContainsKey(id))
        .ToArray();

      // If no color is mapped, no folder is attempted at all.
      if (!folderIds.Any())
        return new Change[0];

      var result = new List<Change>();
      foreach (var sourceFolder in allSourceFolders)
      {
        // Only folders whose Color is mapped are offered as lookup entries, although every
        // source folder is attempted.
        TryAddFolder(sourceLogId, sourceFolder.FolderId, mapping, allSourceFolders.Where(f => folderIds.Contains(f.Color)).ToDictionary(f => f.FolderId), result, ref randomSequence, ref randomSequenceGroupIndex);
      }

      return result.ToArray();
    }
  }
}
