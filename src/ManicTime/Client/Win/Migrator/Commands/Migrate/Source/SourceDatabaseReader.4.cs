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
            using (ActivityScope.dum(StringTable.dat(22903), null))
            {
                using (var connection = ConnectionFactory.gnf(this, cancellationToken))
                {
                    CancellationGuard.dpw(ref cancellationToken);
                    var query = QueryBuilder.dre(StringTable.dat(22884), string.Join(StringTable.dat(20205), versions), StringTable.dat(22915));
                    foreach (var row in CommandCreator.gpj(connection, query, Array.Empty<KeyValuePair<string, object>>()))
                    {
                        CancellationGuard.dpw(ref cancellationToken);
                        yield return SourceGroupBuilder.gsd
                        (
                            ValueConverter.gpp(row[0]),
                            NullableValueConverter.gpr(row[1], null),
                            ValueConverter.gpp(row[2]),
                            azm.grx(row[StateCodeProvider.daw(6)]),
                            azm.grx(row[StateCodeProvider.daw(15)]),
                            DbValueReader.grz(row[StateCodeProvider.daw(14)]),
                            NullableValueConverter.gpr(row[StateCodeProvider.daw(16)], null),
                            NullableValueConverter.gpr(row[StateCodeProvider.daw(12)], null),
                            DateValueReader.gsb(row[StateCodeProvider.daw(34)]),
                            DateValueReader.gsb(row[StateCodeProvider.daw(35)])
                        );
                    }
                }
            }
        }

        public IEnumerable<SourceFolder> ReadFolders(CancellationToken cancellationToken, params string[] folderNames)
        {
            using (ActivityScope.dum(StringTable.dat(23006), null))
            {
                using (var connection = ConnectionFactory.gnf(this, cancellationToken))
                {
                    CancellationGuard.dpw(ref cancellationToken);
                    var query = QueryBuilder.dre(StringTable.dat(22975), StringJoiner.ewb(StringTable.dat(20205), folderNames.Select(DelegateCache.Instance.NormalizeName)), StringTable.dat(22915));
                    foreach (var row in CommandCreator.gpj(connection, query, Array.Empty<KeyValuePair<string, object>>()))
                    {
                        CancellationGuard.dpw(ref cancellationToken);
                        yield return ayq.gqf
                        (
                            ValueConverter.gpp(row[0]),
                            NullableValueConverter.gpr(row[1], null),
                            ValueConverter.gpp(row[2]),
                            NullableValueConverter.gpr(row[StateCodeProvider.daw(6)], null)
                        );
                    }
                }
            }
        }

        public IEnumerable<SourceGroup> ReadObsoleteGroups(CancellationToken cancellationToken, params string[] names)
        {
            using (ActivityScope.dum(StringTable.dat(22903), null))
            {
                using (var connection = ConnectionFactory.gnf(this, cancellationToken))
                {
                    CancellationGuard.dpw(ref cancellationToken);
                    var query = QueryBuilder.dre(StringTable.dat(22681), StringJoiner.ewb(StringTable.dat(20205), names.Select(DelegateCache.Instance.NormalizePath)), StringTable.dat(22915));
                    foreach (var row in CommandCreator.gpj(connection, query, Array.Empty<KeyValuePair<string, object>>()))
                    {
                        CancellationGuard.dpw(ref cancellationToken);
                        yield return SourceGroupBuilder.gsd
                        (
                            ValueConverter.gpp(row[0]),
                            NullableValueConverter.gpr(row[1], null),
                            ValueConverter.gpp(row[2]),
                            azm.grx(row[StateCodeProvider.daw(6)]),
                            azm.grx(row[StateCodeProvider.daw(15)]),
                            DbValueReader.grz(row[StateCodeProvider.daw(14)]),
                            NullableValueConverter.gpr(row[StateCodeProvider.daw(16)], null),
                            NullableValueConverter.gpr(row[StateCodeProvider.daw(12)], null),
                            DateValueReader.gsb(row[StateCodeProvider.daw(34)]),
                            DateValueReader.gsb(row[StateCodeProvider.daw(35)])
                        );
                    }
                }
            }
        }
    }
}
