/*
 * Copies a change log between its stored document form and SqlChangeLog through two implicit
 * conversions, so either can be assigned to the other.
 */
using Shared.Storage.Timelines.ChangeLogs;

namespace Shared.Storage.Databases.Sql.Timelines.Dto
{
    /// <summary>
    /// The stored document of a change log; converts to and from SqlChangeLog.
    /// </summary>
    public class ChangeLogDto : ChangeLog
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public static implicit operator SqlChangeLog(ChangeLogDto dto)
        {
            // Returning null lets a missing document convert to a null change log instead of
            // throwing.
            if (dto == null)
                return null;

            // A property left out of this initializer keeps its default value in the result, so a
            // new property must be added to both conversions.
            return new SqlChangeLog
            {
                Id = dto.Id,
                Name = dto.Name,
                Key = dto.Key,
                SchemaName = dto.SchemaName,
                FirstSequence = dto.FirstSequence,
                LastSequence = dto.LastSequence,
                Version = dto.Version
            };
        }

        public static implicit operator ChangeLogDto(SqlChangeLog changeLog)
        {
            if (changeLog == null)
                return null;

            return new ChangeLogDto
            {
                Id = changeLog.Id,
                Name = changeLog.Name,
                Key = changeLog.Key,
                SchemaName = changeLog.SchemaName,
                FirstSequence = changeLog.FirstSequence,
                LastSequence = changeLog.LastSequence,
                Version = changeLog.Version
            };
        }
    }
}
