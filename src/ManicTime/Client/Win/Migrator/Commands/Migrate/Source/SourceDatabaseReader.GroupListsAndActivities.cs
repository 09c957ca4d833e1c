using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target;
using ManicTime.Client.Win.Migrator.Infrastructure;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
	public partial class SourceDatabaseReader
	{
		/// <summary>
		/// The whole TimeLineGroup table is read, and rows are filtered in memory by an exact,
		/// case-sensitive name match. A group whose name is not in names is skipped.
		/// </summary>
		public IEnumerable<SourceGroup> ReadGroups(string[] names, CancellationToken cancellationToken)
		{
			using (JobReporter.StartPhase("Reading source groups"))
			using (var connection = OpenConnection(cancellationToken))
				foreach (object[] row in connection.ExecuteQuery("SELECT Id, Name, ColorValue FROM TimeLineGroup").Where(row => names.Contains((string) row[1])))
					yield return new SourceGroup((int) row[0], (string) row[1], (int?) row[2]);
		}

		public IEnumerable<SourceGroupList> ReadGroupLists(int[] ids, CancellationToken cancellationToken)
		{
			using (JobReporter.StartPhase("Reading source group lists"))
			using (var connection = OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				// All shown-group rows are read into a dictionary before the second query starts.
				// Each list's group ids are sorted by OrderIndex, for example indexes 2,0,1 on
				// groups 7,5,9 give {5,9,7}.
				var groupTags = connection.ExecuteQuery(
						"SELECT TimeLineGroupListId, TimeLineGroupId, OrderIndex FROM TimeLineGroupShown WHERE TimeLineGroupListId IN (" +
						string.Join(",", ids) + ")")
					.Select(row => new
					{
						GroupListId = (int) row[0],
						TimeLineGroupId = (int) row[1],
						OrderIndex = (int) row[2]
					})
					.GroupBy(tag => tag.GroupListId)
					.ToDictionary(
						group => group.Key,
						group => group.OrderBy(tag => tag.OrderIndex).Select(tag => tag.TimeLineGroupId).ToArray());
				cancellationToken.ThrowIfCancellationRequested();
				foreach (object[] row in connection.ExecuteQuery(
					"SELECT Id, Name, ShowTimer, GroupListType, SummaryGranularity FROM TimeLineGroupList WHERE Id IN (" +
					string.Join(",", ids) + ")"))
				{
					cancellationToken.ThrowIfCancellationRequested();
					// A list with no TimeLineGroupShown rows still comes back, with an empty group
					// id array.
					yield return new SourceGroupList(
						(int) row[0],
						(string) row[1],
						(bool) row[2],
						(SourceGroupListType) (int) row[3],
						(SourceTimeLineGranularity) (int) row[4],
						groupTags.TryGetValue((int) row[0], out var groupIds) ? groupIds : new int[0]);
				}
			}
		}

		public IEnumerable<SourceActivity> ReadActivities(int groupId, CancellationToken cancellationToken)
		{
			using (var connection = OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				var query = $@"
SELECT Id, Details, StartTimeOffset, EndTimeOffset, IndexDateOffset, StartTime, EndTime, IndexDate, Caption
FROM TimeLinePeriod
WHERE Id IN (SELECT TimeLinePeriodId FROM TimeLineGroupValue WHERE TimeLineGroupId = {groupId})";
				// The phase starts after the connection opens and ends at the first row. It
				// therefore covers only the wait for the query's first result.
				IDisposable phase = JobReporter.StartPhase("Reading source activities");
				try
				{
					foreach (object[] row in connection.ExecuteQuery(query))
					{
						// Disposing here and nulling the variable makes sure the phase is disposed
						// only once, here or in finally.
						phase?.Dispose();
						phase = null;
						cancellationToken.ThrowIfCancellationRequested();
						yield return new SourceActivity(
							(int) row[0],
							(string) row[1],
							(int?) row[2],
							(int?) row[3],
							new IntDateTime((int) row[4], (DateTime) row[5], (DateTime) row[6], (DateTime) row[7], (string) row[8]));
					}
				}
				finally
				{
					// This covers a query that returns no rows, and enumeration that stops before
					// the first row.
					phase?.Dispose();
				}
			}
		}

		/// <summary>
		/// The token is used only to open the connection. Rows are not checked for cancellation.
		/// </summary>
		public IEnumerable<SourceDbGroupStatistics> ReadGroupStatistics(CancellationToken cancelToken)
		{
			using (JobReporter.StartPhase("Reading source groups statistics from the database"))
			using (var connection = OpenConnection(cancelToken))
				foreach (object[] representation in
					connection.ExecuteQuery(
						@"SELECT Id, (EndTime-StartTime), StartTimeOffset, EndTimeOffset FROM TimeLinePeriod", null))
				{
					// The EndTime-StartTime difference is read as a double and taken as minutes,
					// for example 90.0 gives 1h30m.
					yield return new SourceDbGroupStatistics(
							(int) representation[0],
							TimeSpan.FromMinutes((double) representation[1]),
							(int?) representation[2],
							(int?) representation[3]);
				}
		}
	}
}
