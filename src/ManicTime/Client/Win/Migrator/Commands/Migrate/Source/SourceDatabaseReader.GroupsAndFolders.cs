/*
 * Reads group and folder rows from the source database and turns each row into a SourceGroup or
 * SourceFolder. Each method is a lazy iterator: nothing runs until the caller starts enumerating.
 * Enumeration opens an activity scope and a connection, builds one query from a stored template
 * and the caller's values, and yields one object per row. The scope and connection are disposed
 * when enumeration ends or the enumerator is disposed. ReadGroups and ReadObsoleteGroups map rows
 * the same way and differ only in their query template and how their values are written into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Infrastructure;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Because this is an iterator, the connection stays open for as long as the caller keeps
        /// enumerating. Ending enumeration early releases the connection and the scope.
        /// </summary>
        public IEnumerable<SourceGroup> ReadGroups(CancellationToken cancellationToken, params int[] versions)
        {
            using (ActivityScope.Start(StringTable.Get(22903), null))
            {
                using (var connection = OpenConnection(cancellationToken))
                {
                    // Checked after the connection opens so that a cancellation during the open
                    // stops the method before the query runs.
                    cancellationToken.ThrowIfCancellationRequested();
                    // Integer versions are joined as they are, with no quoting. Folder and group
                    // names below go through a quoting helper first.
                    var query = QueryBuilder.Build(StringTable.Get(22884), string.Join(StringTable.Get(20205), versions), StringTable.Get(22915));
                    foreach (var row in connection.ExecuteQuery(query))
                    {
                        // Checked before each row, so cancelling stops the sequence between rows
                        // and throws to the consumer.
                        cancellationToken.ThrowIfCancellationRequested();
                        // The first three columns are read by position and the rest by looked-up
                        // keys. The two byte-array columns must hold binary values, or the casts
                        // throw.
                        yield return new SourceGroup
                        (
                            Convert.ToInt32(row[0]),
                            NullableValueConverter.Convert(row[1], null),
                            Convert.ToInt32(row[2]),
                            (byte[])row[StateCodeProvider.Get(6)],
                            (byte[])row[StateCodeProvider.Get(15)],
                            DbValueReader.Read(row[StateCodeProvider.Get(14)]),
                            NullableValueConverter.Convert(row[StateCodeProvider.Get(16)], null),
                            NullableValueConverter.Convert(row[StateCodeProvider.Get(12)], null),
                            Convert.ToBoolean(row[StateCodeProvider.Get(34)]),
                            Convert.ToBoolean(row[StateCodeProvider.Get(35)])
                        );
                    }
                }
            }
        }

        public IEnumerable<SourceFolder> ReadFolders(CancellationToken cancellationToken, params string[] folderNames)
        {
            using (ActivityScope.Start(StringTable.Get(23006), null))
            {
                using (var connection = OpenConnection(cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Each folder name is passed through SqlTextLiteral.Quote before being joined
                    // into the template.
                    var query = QueryBuilder.Build(StringTable.Get(22975), string.Join(StringTable.Get(20205), folderNames.Select(SqlTextLiteral.Quote)), StringTable.Get(22915));
                    foreach (var row in connection.ExecuteQuery(query))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        yield return new SourceFolder
                        (
                            Convert.ToInt32(row[0]),
                            NullableValueConverter.Convert(row[1], null),
                            Convert.ToInt32(row[2]),
                            NullableValueConverter.Convert(row[StateCodeProvider.Get(6)], null)
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same activity label and the same row mapping as ReadGroups. Only the query
        /// template and the way names are quoted differ.
        /// </summary>
        public IEnumerable<SourceGroup> ReadObsoleteGroups(CancellationToken cancellationToken, params string[] names)
        {
            using (ActivityScope.Start(StringTable.Get(22903), null))
            {
                using (var connection = OpenConnection(cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Names are quoted with QuotePath rather than Quote, unlike ReadFolders.
                    var query = QueryBuilder.Build(StringTable.Get(22681), string.Join(StringTable.Get(20205), names.Select(SqlTextLiteral.QuotePath)), StringTable.Get(22915));
                    foreach (var row in connection.ExecuteQuery(query))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        yield return new SourceGroup
                        (
                            Convert.ToInt32(row[0]),
                            NullableValueConverter.Convert(row[1], null),
                            Convert.ToInt32(row[2]),
                            (byte[])row[StateCodeProvider.Get(6)],
                            (byte[])row[StateCodeProvider.Get(15)],
                            DbValueReader.Read(row[StateCodeProvider.Get(14)]),
                            NullableValueConverter.Convert(row[StateCodeProvider.Get(16)], null),
                            NullableValueConverter.Convert(row[StateCodeProvider.Get(12)], null),
                            Convert.ToBoolean(row[StateCodeProvider.Get(34)]),
                            Convert.ToBoolean(row[StateCodeProvider.Get(35)])
                        );
                    }
                }
            }
        }
    }
}
