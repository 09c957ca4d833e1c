/*
 * Stores statistics groups in a document database. The constructor registers how
 * StatisticsGroupDto maps to a document collection, and SaveAsync writes a group by creating or
 * updating it depending on its id. Each group carries a list of StatisticsDto entries. Each entry
 * is built through one of two factories, which fill either the group-key fields or the top-list
 * fields and leave the others null. All these types are immutable, so a stored id and timestamp
 * come back as a new object rather than as changes to the one passed in.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.Storage.DocumentDb;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    public class StatisticsDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public StatisticsDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
            // Configuration has to be in place before any save, so it runs here in the
            // constructor. The metadata callback converts the store's id to an int and builds a
            // new group through SetMetadata, because the DTO cannot be changed in place.
            this.documentDatabase.Configure<StatisticsGroupDto>(DocumentConfiguration
                .Create<StatisticsGroupDto>()
                .Name("StatisticsGroups")
                .Key(s => s.StatisticsGroupId, false)
                .Index(s => s.Timestamp, key => key.ToLower())
                .UpdatedUtcTime(s => s.UpdatedUtcTime, false)
                .Timestamp(s => s.Timestamp)
                .Metadata((s, metadata) => s.SetMetadata(Convert.ToInt32(metadata.Id), metadata.Timestamp, metadata.UpdatedUtcTime)));
        }

        public async Task<StatisticsGroupDto> SaveAsync(StatisticsGroupDto statisticsGroup, CancellationToken cancellationToken)
        {
            // An id of 0 marks a group that has never been stored, which is what the constructor
            // without an id leaves. Callers should keep the returned group, since it is the
            // instance the database hands back.
            if (statisticsGroup.StatisticsGroupId == 0)
            {
                return await this.documentDatabase.CreateAsync(statisticsGroup, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                return await this.documentDatabase.UpdateAsync(statisticsGroup, cancellationToken).ConfigureAwait(false);
            }
        }
    }

    public class StatisticsDto
    {
        private readonly string key;
        private readonly string name;
        private readonly int color;
        private readonly string schemaName;
        private readonly string statisticsType;
        private readonly int? topCount;
        private readonly int? topType;
        private readonly IReadOnlyList<StatisticsGroupKeyDto> groupKeys;
        private readonly IReadOnlyList<string> folderKeys;
        private readonly string folderKey;
        private readonly string @operator;
        private readonly bool? isVisible;

        public string Key => this.key;

        public string Name => this.name;

        public int Color => this.color;

        public string SchemaName => this.schemaName;

        public string StatisticsType => this.statisticsType;

        public int? TopCount => this.topCount;

        public int? TopType => this.topType;

        public IReadOnlyList<StatisticsGroupKeyDto> GroupKeys => this.groupKeys;

        public IReadOnlyList<string> FolderKeys => this.folderKeys;

        public string FolderKey => this.folderKey;

        public string Operator => this.@operator;

        public bool? IsVisible => this.isVisible;

        /// <summary>
        /// Newtonsoft.Json calls this constructor when reading a document. The arrays are assigned
        /// to the read-only list fields by reference.
        /// </summary>
        [JsonConstructor]
        public StatisticsDto(string key, string name, int color, string schemaName, string statisticsType, int? topCount, int? topType, StatisticsGroupKeyDto[] groupKeys, string[] folderKeys, string folderKey, string @operator, bool? isVisible)
        {
            this.key = key;
            this.name = name;
            this.color = color;
            this.schemaName = schemaName;
            this.statisticsType = statisticsType;
            this.topCount = topCount;
            this.topType = topType;
            this.groupKeys = groupKeys;
            this.folderKeys = folderKeys;
            this.folderKey = folderKey;
            this.@operator = @operator;
            this.isVisible = isVisible;
        }

        /// <summary>
        /// Fills the group-key fields and leaves TopCount, TopType and FolderKey null.
        /// </summary>
        public static StatisticsDto CreateGroupStatisticsDto(string key, string name, int color, string schemaName, string statisticsType, StatisticsGroupKeyDto[] groupKeys, string[] folderKeys, string @operator, bool isVisible)
        {
            return new StatisticsDto(key, name, color, schemaName, statisticsType, null, null, groupKeys, folderKeys, null, @operator, isVisible);
        }

        /// <summary>
        /// Fills the top-list fields and leaves Key, GroupKeys, FolderKeys, Operator and IsVisible
        /// null. For example, a top count of 10 gives TopCount 10 and Key null.
        /// </summary>
        public static StatisticsDto CreateTopStatisticsDto(string name, int color, string schemaName, string statisticsType, int topCount, int topType, string folderKey)
        {
            return new StatisticsDto(null, name, color, schemaName, statisticsType, topCount, topType, null, null, folderKey, null, null);
        }
    }
}
