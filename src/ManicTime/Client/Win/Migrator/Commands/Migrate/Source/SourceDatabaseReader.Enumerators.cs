/*
 * Three lazy, single-pass enumerators stream rows from the source SQL CE database: server
 * documents, timeline shares and FreshBooks daily entries. Each one is its own enumerable and
 * enumerator and is driven by an integer state. The first MoveNext opens an activity scope, then a
 * connection, then a query reader, and moves the state to -3, -4 and -5 as each resource is
 * acquired. Each later call maps one row into a result object and parks in state 1. When the rows
 * run out, or an error occurs, the three resources are released in reverse order of acquisition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Threading;
using ManicTime.Client.Win.Migrator.Infrastructure;
using Autofac;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
	public partial class SourceDatabaseReader
	{
		internal sealed partial class ServerDocumentEnumerator : IEnumerable<SourceServerDocument>, IEnumerable, IEnumerator<SourceServerDocument>, IDisposable, IEnumerator
		{
			bool IEnumerator.MoveNext()
			{
				try
				{
					switch (state)
					{
						case 0:
							// Setting -1 before the cancellation check means a cancellation thrown
							// here finds no resources, so Dispose in the catch does nothing.
							state = -1;
							cancelSignal.ThrowIfCancellationRequested();
							disposable = ActivityScope.Start(StringTable.Get(21091), null);
							// Each resource is stored before the state advances, so Dispose in the
							// catch frees exactly what has been acquired so far.
							state = -3;
							connection = Owner.OpenConnection(cancelSignal);
							state = -4;
							string sql = StringTable.Get(20995);
							rowEnumerator = connection.ExecuteQuery(sql).GetEnumerator();
							state = -5;
							break;
						case 1:
							state = -5;
							break;
						default:
							return false;
					}

					// Returning from state 1 to -5 resumes reading the same row enumerator, so
					// each MoveNext reads one row.
					if (rowEnumerator.MoveNext())
					{
						object[] row = rowEnumerator.Current;
						// Column 0 holds the JSON body and column 1 the integer id, which is
						// assigned after deserialization.
						SourceServerDocument document = JsonConvert.DeserializeObject<SourceServerDocument>(JsonStringReader.Read(row[0]), JsonSettingsFactory.Create());
						document.DocumentId = Convert.ToInt32(row[1]);
						current = document;
						state = 1;
						return true;
					}

					// Each helper lowers the state before it disposes its resource. If, for
					// example, connection.Dispose throws while the state is -3, the catch's
					// Dispose skips the reader and connection and releases only the activity
					// scope.
					DisposeRowReader();
					rowEnumerator = null;
					CloseConnection();
					connection = null;
					ReleasePendingDisposable();
					disposable = null;
					return false;
				}
				catch
				{
					((IDisposable)this).Dispose();
					// The original exception is rethrown after cleanup, and the state ends at -1
					// so any further MoveNext returns false.
					throw;
				}
			}

			private void ReleasePendingDisposable()
			{
				state = -1;
				if (disposable != null)
					disposable.Dispose();
			}

			private void CloseConnection()
			{
				state = -3;
				if (connection != null)
					connection.Dispose();
			}

			private void DisposeRowReader()
			{
				state = -4;
				if (rowEnumerator != null)
					rowEnumerator.Dispose();
			}

			SourceServerDocument IEnumerator<SourceServerDocument>.Current
			{
				get { return current; }
			}

			/// <summary>
			/// Reset is not supported; call GetEnumerator again to read a fresh pass.
			/// </summary>
			void IEnumerator.Reset()
			{
				throw new NotSupportedException();
			}

			object IEnumerator.Current
			{
				get { return current; }
			}

			IEnumerator<SourceServerDocument> IEnumerable<SourceServerDocument>.GetEnumerator()
			{
				ServerDocumentEnumerator enumerator;
				// The instance reuses itself only if it has never been enumerated (state -2) and
				// is on the creating thread. Otherwise a fresh copy starting at state 0 is
				// returned, so concurrent or repeated foreach loops each get their own connection.
				if (state == -2 && threadId == Environment.CurrentManagedThreadId)
				{
					state = 0;
					enumerator = this;
				}
				else
				{
					enumerator = new ServerDocumentEnumerator(0);
					enumerator.Owner = Owner;
				}
				// The public token set by the creator is copied into the enumerator's private
				// field, which is the token MoveNext checks.
				enumerator.cancelSignal = CancelSignal;
				return enumerator;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<SourceServerDocument>)this).GetEnumerator();
			}
		}

		internal sealed class TimelineShareEnumerator : IEnumerable<SourceTimelineShare>, IEnumerable, IEnumerator<SourceTimelineShare>, IDisposable, IEnumerator
		{
			/// <summary>
			/// State values: -2 is an unstarted enumerable, 0 is ready to start, -1 is running or
			/// finished, -3 holds the scope, -4 holds the connection, -5 holds the reader, and 1 is
			/// parked after yielding.
			/// </summary>
			private int state;
			private SourceTimelineShare currentShare;
			/// <summary>
			/// Records the creating thread so GetEnumerator can tell whether this instance may be
			/// handed out directly.
			/// </summary>
			private int threadId;
			public SourceDatabaseReader reader;
			private CancellationToken cancelToken;
			/// <summary>
			/// Set by the creator; GetEnumerator copies it into cancelToken.
			/// </summary>
			public CancellationToken CancelToken;
			private IDisposable pendingDisposable;
			private SqlCeConnection connection;
			private IEnumerator<object[]> rowReader;

			public TimelineShareEnumerator(int state)
			{
				this.state = state;
				threadId = Environment.CurrentManagedThreadId;
			}

			void IDisposable.Dispose()
			{
				int currentState = state;
				// Only states that hold resources need cleanup. For example, breaking out of a
				// foreach in state 1 disposes the reader, then the connection, then the scope, and
				// the nested finally blocks keep going even if an inner dispose throws.
				if (currentState != -3 && currentState != -4 && currentState != -5 && currentState != 1)
					return;

				try
				{
					if (currentState == -4 || currentState == -5 || currentState == 1)
					{
						try
						{
							if (currentState == -5 || currentState == 1)
								DisposeRowReader();
						}
						finally
						{
							CloseConnection();
						}
					}
				}
				finally
				{
					ReleasePendingDisposable();
				}
			}

			bool IEnumerator.MoveNext()
			{
				try
				{
					switch (state)
					{
						case 0:
							state = -1;
							cancelToken.ThrowIfCancellationRequested();
							pendingDisposable = ActivityScope.Start(StringTable.Get(20982), null);
							state = -3;
							connection = reader.OpenConnection(cancelToken);
							state = -4;
							string sql = StringTable.Get(20895);
							rowReader = connection.ExecuteQuery(sql).GetEnumerator();
							state = -5;
							break;
						case 1:
							state = -5;
							break;
						default:
							return false;
					}

					// Reads from the same row enumerator that was opened on the first call.
					if (rowReader.MoveNext())
					{
						object[] row = rowReader.Current;
						SourceTimelineShare share = new SourceTimelineShare();
						share.TimelineShareId = Convert.ToInt32(row[0]);
						// Columns 0 to 2 are converted to int, so a null or non-numeric value in
						// them throws and triggers the catch cleanup.
						share.CreatedStamp = Convert.ToInt32(row[1]);
						share.SyncedStamp = Convert.ToInt32(row[2]);
						// Columns 3 and 4 are optional and pass through NullableValueConverter
						// with null as the fallback.
						share.ServerGuid = NullableValueConverter.Convert(row[3], null);
						share.TimelineName = NullableValueConverter.Convert(row[4], null);
						currentShare = share;
						state = 1;
						return true;
					}

					// Released in reverse order of acquisition; the fields are cleared so a later
					// Dispose sees nothing left to free.
					DisposeRowReader();
					rowReader = null;
					CloseConnection();
					connection = null;
					ReleasePendingDisposable();
					pendingDisposable = null;
					return false;
				}
				catch
				{
					((IDisposable)this).Dispose();
					throw;
				}
			}

			/// <summary>
			/// Drops the state to -1 first, so a throw from the scope's Dispose leaves nothing else
			/// to unwind.
			/// </summary>
			private void ReleasePendingDisposable()
			{
				state = -1;
				if (pendingDisposable != null)
					pendingDisposable.Dispose();
			}

			private void CloseConnection()
			{
				state = -3;
				if (connection != null)
					connection.Dispose();
			}

			private void DisposeRowReader()
			{
				state = -4;
				if (rowReader != null)
					rowReader.Dispose();
			}

			SourceTimelineShare IEnumerator<SourceTimelineShare>.Current
			{
				get { return currentShare; }
			}

			void IEnumerator.Reset()
			{
				throw new NotSupportedException();
			}

			object IEnumerator.Current
			{
				get { return currentShare; }
			}

			/// <summary>
			/// Follows the same reuse rule as the server document enumerator: reuse only when
			/// unstarted and on the creating thread, otherwise clone with state 0 and the same
			/// reader.
			/// </summary>
			IEnumerator<SourceTimelineShare> IEnumerable<SourceTimelineShare>.GetEnumerator()
			{
				TimelineShareEnumerator enumerator;
				if (state == -2 && threadId == Environment.CurrentManagedThreadId)
				{
					state = 0;
					enumerator = this;
				}
				else
				{
					enumerator = new TimelineShareEnumerator(0);
					enumerator.reader = reader;
				}
				enumerator.cancelToken = CancelToken;
				return enumerator;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<SourceTimelineShare>)this).GetEnumerator();
			}
		}

		internal sealed partial class FreshBooksEntryEnumerator : IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument>, IEnumerable, IEnumerator<SourceFreshBooksDailyTimeEntryPerProjectDocument>, IDisposable, IEnumerator
		{
			private int state;
			private SourceFreshBooksDailyTimeEntryPerProjectDocument currentEntry;
			private int threadId;
			public SourceDatabaseReader reader;
			private CancellationToken cancelToken;
			public CancellationToken CancelToken;
			private IDisposable pendingDisposable;
			private SqlCeConnection connection;
			private IEnumerator<object[]> rowReader;

			public FreshBooksEntryEnumerator(int state)
			{
				this.state = state;
				threadId = Environment.CurrentManagedThreadId;
			}

			/// <summary>
			/// Uses the same state-based unwinding as the timeline share enumerator, releasing the
			/// reader, connection and scope in that order.
			/// </summary>
			void IDisposable.Dispose()
			{
				int currentState = state;
				if (currentState != -3 && currentState != -4 && currentState != -5 && currentState != 1)
					return;

				try
				{
					if (currentState == -4 || currentState == -5 || currentState == 1)
					{
						try
						{
							if (currentState == -5 || currentState == 1)
								DisposeRowReader();
						}
						finally
						{
							CloseConnection();
						}
					}
				}
				finally
				{
					ReleasePendingDisposable();
				}
			}

			bool IEnumerator.MoveNext()
			{
				try
				{
					switch (state)
					{
						case 0:
							state = -1;
							cancelToken.ThrowIfCancellationRequested();
							pendingDisposable = ActivityScope.Start(StringTable.Get(20861), null);
							state = -3;
							connection = reader.OpenConnection(cancelToken);
							state = -4;
							string sql = StringTable.Get(20743);
							rowReader = connection.ExecuteQuery(sql).GetEnumerator();
							state = -5;
							break;
						case 1:
							state = -5;
							break;
						default:
							return false;
					}

					if (rowReader.MoveNext())
					{
						object[] row = rowReader.Current;
						// Unlike server documents, the JSON column may be null here; a null one
						// reads as an empty document.
						SourceFreshBooksDailyTimeEntryPerProjectDocument entry = JsonConvert.DeserializeObject<SourceFreshBooksDailyTimeEntryPerProjectDocument>(NullableValueConverter.Convert(row[0], "{}"), JsonSettingsFactory.Create());
						// Columns 1 and 2 are optional strings that default to null.
						entry.ClassId = NullableValueConverter.Convert(row[1], null);
						entry.Document = NullableValueConverter.Convert(row[2], null);
						currentEntry = entry;
						state = 1;
						return true;
					}

					DisposeRowReader();
					rowReader = null;
					CloseConnection();
					connection = null;
					ReleasePendingDisposable();
					pendingDisposable = null;
					return false;
				}
				catch
				{
					((IDisposable)this).Dispose();
					throw;
				}
			}

			/// <summary>
			/// Lowers the state before disposing, so the enumerator cannot release the scope twice.
			/// </summary>
			private void ReleasePendingDisposable()
			{
				state = -1;
				if (pendingDisposable != null)
					pendingDisposable.Dispose();
			}

			private void CloseConnection()
			{
				state = -3;
				if (connection != null)
					connection.Dispose();
			}
		}
	}
}
