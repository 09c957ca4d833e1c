using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        public IEnumerable<SourceGroup> ReadGroups(CancellationToken cancellationToken, params int[] versions)
        {
            using (ActivityScope.Start(StringTable.dat(22903), null))
            {
                using (var connection = ConnectionFactory.Open(this, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var query = QueryBuilder.Build(StringTable.dat(22884), string.Join(StringTable.dat(20205), versions), StringTable.dat(22915));
                    foreach (var row in CommandCreator.Create(connection, query, Array.Empty<KeyValuePair<string, object>>()))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        yield return new SourceGroup
                        (
                            ValueConverter.Convert(row[0]),
                            NullableValueConverter.Convert(row[1], null),
                            ValueConverter.Convert(row[2]),
                            azm.grx(row[StateCodeProvider.daw(6)]),
                            azm.grx(row[StateCodeProvider.daw(15)]),
                            DbValueReader.Read(row[StateCodeProvider.daw(14)]),
                            NullableValueConverter.Convert(row[StateCodeProvider.daw(16)], null),
                            NullableValueConverter.Convert(row[StateCodeProvider.daw(12)], null),
                            DateValueReader.gsb(row[StateCodeProvider.daw(34)]),
                            DateValueReader.gsb(row[StateCodeProvider.daw(35)])
                        );
                    }
                }
            }
        }

        public IEnumerable<SourceFolder> ReadFolders(CancellationToken cancellationToken, params string[] folderNames)
        {
            using (ActivityScope.Start(StringTable.dat(23006), null))
            {
                using (var connection = ConnectionFactory.Open(this, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var query = QueryBuilder.Build(StringTable.dat(22975), string.Join(StringTable.dat(20205), folderNames.Select(DelegateCache.Instance.NormalizeName)), StringTable.dat(22915));
                    foreach (var row in CommandCreator.Create(connection, query, Array.Empty<KeyValuePair<string, object>>()))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        yield return new SourceFolder
                        (
                            ValueConverter.Convert(row[0]),
                            NullableValueConverter.Convert(row[1], null),
                            ValueConverter.Convert(row[2]),
                            NullableValueConverter.Convert(row[StateCodeProvider.daw(6)], null)
                        );
                    }
                }
            }
        }

        public IEnumerable<SourceGroup> ReadObsoleteGroups(CancellationToken cancellationToken, params string[] names)
        {
            using (ActivityScope.Start(StringTable.dat(22903), null))
            {
                using (var connection = ConnectionFactory.Open(this, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var query = QueryBuilder.Build(StringTable.dat(22681), string.Join(StringTable.dat(20205), names.Select(DelegateCache.Instance.NormalizePath)), StringTable.dat(22915));
                    foreach (var row in CommandCreator.Create(connection, query, Array.Empty<KeyValuePair<string, object>>()))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        yield return new SourceGroup
                        (
                            ValueConverter.Convert(row[0]),
                            NullableValueConverter.Convert(row[1], null),
                            ValueConverter.Convert(row[2]),
                            azm.grx(row[StateCodeProvider.daw(6)]),
                            azm.grx(row[StateCodeProvider.daw(15)]),
                            DbValueReader.Read(row[StateCodeProvider.daw(14)]),
                            NullableValueConverter.Convert(row[StateCodeProvider.daw(16)], null),
                            NullableValueConverter.Convert(row[StateCodeProvider.daw(12)], null),
                            DateValueReader.gsb(row[StateCodeProvider.daw(34)]),
                            DateValueReader.gsb(row[StateCodeProvider.daw(35)])
                        );
                    }
                }
            }
        }
    }
}
