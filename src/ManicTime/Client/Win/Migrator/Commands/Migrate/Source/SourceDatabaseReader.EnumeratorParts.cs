/*
 * Gives two of the reader's enumerators their plumbing, each driven by an integer state. The
 * server document enumerator's Dispose reads the state to decide which of its row reader,
 * connection and pending disposable to release. The FreshBooks entry enumerator serves as its own
 * enumerator once, on the creating thread, and otherwise hands out a new instance; it cannot be
 * reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
	public partial class SourceDatabaseReader
	{
		internal sealed partial class ServerDocumentEnumerator
		{
			private int state;
			private SourceServerDocument current;
			private int threadId;
			public SourceDatabaseReader Owner;
			private CancellationToken cancelSignal;
			public CancellationToken CancelSignal;
			private IDisposable disposable;
			private SqlCeConnection connection;
			private IEnumerator<object[]> rowEnumerator;

			public ServerDocumentEnumerator(int state)
			{
				this.state = state;
				threadId = Environment.CurrentManagedThreadId;
			}

			void IDisposable.Dispose()
			{
				int currentState = state;
				// States other than -3, -4, -5 and 1 hold nothing to release, so Dispose returns
				// at once.
				if (currentState != -3 && currentState != -4 && currentState != -5 && currentState != 1)
					return;

				try
				{
					// The nested finally blocks close the connection even if disposing the row
					// reader throws, and release the pending disposable last.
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
		}

		internal sealed partial class FreshBooksEntryEnumerator
		{
			private void DisposeRowReader()
			{
				// The state changes before the reader is disposed, so it no longer records an open
				// row reader even if that Dispose throws.
				state = -4;
				if (rowReader != null)
					rowReader.Dispose();
			}

			SourceFreshBooksDailyTimeEntryPerProjectDocument IEnumerator<SourceFreshBooksDailyTimeEntryPerProjectDocument>.Current
			{
				get { return currentEntry; }
			}

			void IEnumerator.Reset()
			{
				throw new NotSupportedException();
			}

			object IEnumerator.Current
			{
				get { return currentEntry; }
			}

			IEnumerator<SourceFreshBooksDailyTimeEntryPerProjectDocument> IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument>.GetEnumerator()
			{
				FreshBooksEntryEnumerator enumerator;
				// Reuses this instance only while the state is still -2 and the call comes from
				// the creating thread; any other call gets a new instance starting at state 0.
				if (state == -2 && threadId == Environment.CurrentManagedThreadId)
				{
					state = 0;
					enumerator = this;
				}
				else
				{
					enumerator = new FreshBooksEntryEnumerator(0);
					enumerator.reader = reader;
				}
				enumerator.cancelToken = CancelToken;
				return enumerator;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument>)this).GetEnumerator();
			}
		}
	}
}
