/*
 * Reads rows of the MTG_Folder table from the source database and turns each row into a
 * SourceFolder, either the direct children of one parent folder or a given set of folders by ID.
 * Both methods are lazy iterators, so the activity scope and the connection open only when
 * enumeration starts and stay open until it ends or the enumerator is disposed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Threading;
using Autofac;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target;
using ManicTime.Client.Win.Migrator.Infrastructure;
using Shared.Storage;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        public IEnumerable<SourceFolder> ReadFolders(
            int folderId,
            CancellationToken cancellationToken)
        {
            using (ActivityScope.Begin(ActivityName, null))
            using (var connection = OpenConnection(cancellationToken))
            {
                // Cancellation is checked before the query runs and again for each row, so a
                // cancel stops between rows rather than after the whole result is read.
                cancellationToken.ThrowIfCancellationRequested();
                var sql = string.Format(
                    "SELECT ID, Path, ParentFolderID, TimelineDetailLevel FROM MTG_Folder WHERE ParentFolderID={0}",
                    folderId);

                foreach (var objects in connection.ExecuteQuery(sql))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // The positions 0 to 3 follow the SELECT column order: ID, Path,
                    // ParentFolderID, TimelineDetailLevel.
                    yield return new SourceFolder(
                        Convert.ToInt32(objects[0]),
                        Convert.ToString(objects[1]),
                        Convert.ToInt32(objects[2]),
                        Convert.ToString(objects[3]));
                }
            }
        }

        public IEnumerable<SourceFolder> ReadFolders(
            int[] folderIds,
            CancellationToken cancellationToken)
        {
            using (ActivityScope.Begin(ActivityName, null))
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // For IDs {3, 7} this gives "3,7", so the query filters on ID in (3,7).
                var folderIdsConcatString = string.Join(",", folderIds);

                var sql = $"SELECT ID, Path, ParentFolderID, TimelineDetailLevel FROM MTG_Folder WHERE ID in ({folderIdsConcatString})";

                foreach (var objects in connection.ExecuteQuery(sql))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    yield return new SourceFolder(
                        Convert.ToInt32(objects[0]),
                        Convert.ToString(objects[1]),
                        Convert.ToInt32(objects[2]),
                        Convert.ToString(objects[3]));
                }
            }
        }
    }
}
