/*
 * Tracks smart card readers and cards through WinSCard, behind a static facade that shares one
 * monitoring instance among every caller of Connect. Each Connect returns a token, and the first
 * one creates the instance: it opens a context, lists the readers and starts a background thread.
 * That thread adds and removes readers in the shared collection and raises card insert and eject
 * events after status-change waits. It posts events to the synchronization context captured at
 * start when there is one. Disposing the last token stops the instance and clears the reader list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using MelmeRix.Linq;
using MelmeRix.Native;
using MelmeRix.Native.Handles;
using MelmeRix.Native.NativeMethods;

namespace MelmeRix.SmartCards {
	public static class SmartCardManager {
		private sealed class Actual : IDisposable {
			/// <summary>
			/// Built lazily by the factory below. It is reset when the service stops, so the next
			/// read establishes a fresh context.
			/// </summary>
			private readonly ResettableLockedValue<SmartCardContextSafeHandle> _Context;
			private readonly System.Threading.SynchronizationContext _MainSynchronizationContext;
			private SCARD_READERSTATE[] _Readerstates;
			private readonly System.Threading.Thread _ReaderMonitorThread;
			private readonly System.Threading.AutoResetEvent _ReaderMonitorThreadExitRequestedEvent;
			/// <summary>
			/// Resets and re-reads until the handle is usable. If establishing a context fails,
			/// SmartCardException.Verify throws out of this getter.
			/// </summary>
			private SmartCardContextSafeHandle Context {
				get {
					SmartCardContextSafeHandle context = _Context.Value;
					while (context == null || context.IsInvalid) {
						_Context.Reset();
						context = _Context.Value;
					}
					return context;
				}
			}
			public Actual() {
				// Captured on the thread that first calls Connect. When it is null, events are
				// raised on the monitor thread instead.
				_MainSynchronizationContext = System.Threading.SynchronizationContext.Current;
				_Context = new ResettableLockedValue<SmartCardContextSafeHandle>(() => {
					SmartCardException.Verify(WinSCard.EstablishContext(WinSCard.Scopes.User, IntPtr.Zero, IntPtr.Zero, out SmartCardContextSafeHandle context));
					return context;
				});
				string[] oReaderNames = ListReaderNames().ToArray();
				// Reader states start with a zero current state, so a card already present is
				// reported as inserted on the first status change.
				_Readerstates = oReaderNames.Select(n => new SCARD_READERSTATE {
					szReader = n
				}).ToArray();
				// Fills the shared static collection, which Start clears just before creating this
				// instance.
				_Readers.AddRange(oReaderNames.Select(n => new Reader(n, Context)));
				_ReaderMonitorThreadExitRequestedEvent = new System.Threading.AutoResetEvent(false);
				_ReaderMonitorThread = new System.Threading.Thread(MonitorReadersLoop) {
					IsBackground = true
				};
				_ReaderMonitorThread.Start();
			}
			public event EventHandler<EventArgs<Reader>> ReaderConnected;
			public event EventHandler<EventArgs<Reader>> ReaderDisconnected;
			public event EventHandler<EventArgs<Card>> CardInserted;
			public event EventHandler<EventArgs<Card>> CardEjected;
			/// <summary>
			/// Two calls: the first passes no buffer and gets only the length, and the second fills
			/// a string of names, each ended by a null character. As an iterator, nothing runs
			/// until enumeration, so callers use ToArray to force the calls and any exceptions.
			/// </summary>
			private IEnumerable<string> ListReaderNames() {
				Verify();
				int length = 0;
				SmartCardErrorCode returnValue = WinSCard.ListReaders(Context, null, null, ref length);
				if (returnValue != SmartCardErrorCode.Success && returnValue != SmartCardErrorCode.InsufficientBuffer) {
					// Having no readers gives an empty result, not an error.
					if (returnValue == SmartCardErrorCode.NoReadersAvailable) {
						yield break;
					}
					throw (SmartCardException.FromCode(returnValue));
				}
				if (length == 0) {
					yield break;
				}

				string allReaderNames = new string('\0', length);
				SmartCardException.Verify(WinSCard.ListReaders(Context, null, allReaderNames, ref length));

				StringBuilder sb = new StringBuilder();
				foreach (char c in allReaderNames) {
					// Splits on nulls and skips empty pieces, so the closing extra null adds no
					// name.
					if (c == '\0') {
						if (sb.Length > 0) {
							yield return sb.ToString();
							sb.Clear();
						}
					} else {
						sb.Append(c);
					}
				}
			}
			/// <summary>
			/// Each pass lists the readers, adds new ones, removes gone ones, then waits up to 500
			/// ms for card changes. The 1 ms wait only checks the exit signal, and the status wait
			/// sets the pace. Errors other than a stopped or missing service are rethrown and end
			/// the thread.
			/// </summary>
			private void MonitorReadersLoop() {
				TimeSpan shortPause = TimeSpan.FromMilliseconds(1);
				TimeSpan longPause = TimeSpan.FromMilliseconds(500);
				while (!_ReaderMonitorThreadExitRequestedEvent.WaitOne(shortPause)) {
					string[] oReaderNames;
					try {
						oReaderNames = ListReaderNames().ToArray();
					} catch (SmartCardException ex) {
						if (ex.SmartCardErrorCode == SmartCardErrorCode.ServiceStopped || ex.SmartCardErrorCode == SmartCardErrorCode.NoService) {
							// the readers went with the service; they come back, on a new context, once it runs again
							_Context.Reset();
							// The empty list makes this pass remove every known reader.
							oReaderNames = new string[0];
						} else {
							throw;
						}
					}

					// check for new readers first
					foreach (string readerName in oReaderNames) {
						// A new reader gets a fresh state with zero current state, just like the
						// readers found at start.
						if (_Readers.All(x => x.Name != readerName)) {
							Reader oNewReader = new Reader(readerName, Context) {
								Readerstate = new SCARD_READERSTATE {
									szReader = readerName
								}
							};
							_Readers.Add(oNewReader);
							RaiseReaderConnected(oNewReader);
						}
					}

					// then check for removed readers
					for (int i = 0; i < _Readers.Count; i++) {
						Reader reader = _Readers[i];
						if (!oReaderNames.Contains(reader.Name)) {
							_Readers.RemoveAt(i);
							// Steps back so the element that moved into slot i is not skipped.
							i--;
							if (reader.Card != null) {
								// its card went with it unseen (as when the service stopped with the last reader)
								Card card = reader.Card;
								card.Reader = null;
								reader.Card = null;
								RaiseCardEjected(reader, card);
							}
							RaiseReaderDisconnected(reader);
						}
					}

					// regenerate if number of readers changed
					if (_Readers.Count != _Readerstates.Length) {
						// Rebuilds from each reader's saved state in _Readers order, because the
						// loop below pairs _Readerstates[i] with _Readers[i].
						_Readerstates = _Readers.Select(x => x.Readerstate).ToArray();
					}

					// wait for card changes (while there is a context)
					if (_Context.IsValueCreated && UpdateReaderStatesAndTryDetectChanges(ref _Readerstates, longPause)) {
						for (int i = 0; i < _Readerstates.Length; i++) {
							Reader reader = _Readers[i];
							SCARD_READERSTATE readerstate = _Readerstates[i];
							// Compares the presence bit in the state known before the wait with
							// the state reported after it.
							bool wasPresent = ((readerstate.dwCurrentState & 0x20u) != 0);
							bool isPresent = ((readerstate.dwEventState & 0x20u) != 0);
							if (!wasPresent && isPresent) {
								// card inserted
								Card card = new Card(reader);
								reader.Card = card;
								RaiseCardInserted(reader, card);
							} else if (wasPresent && !isPresent) {
								// card removed
								Card card = reader.Card;
								card.Reader = null;
								reader.Card = null;
								RaiseCardEjected(reader, card);
							}
							// Once the reported state becomes the known one, the next wait returns
							// only on a further change.
							_Readerstates[i].dwCurrentState = _Readerstates[i].dwEventState;
							// kept with the reader, for the states rebuilt when the number of readers changes
							reader.Readerstate = _Readerstates[i];
						}
					}
				}
			}
			/// <summary>
			/// Builds the arguments inside the callback. Manager subscribers run before the
			/// reader's own handler, and the reader is the sender.
			/// </summary>
			private void RaiseCardInserted(Reader reader, Card card) {
				if (_MainSynchronizationContext != null) {
					_MainSynchronizationContext.Post(x => {
						EventArgs<Card> oEA = new EventArgs<Card>(card);
						CardInserted?.Invoke(reader, oEA);
						reader.OnCardInserted(oEA);
					}, null);
				} else {
					EventArgs<Card> oEA = new EventArgs<Card>(card);
					CardInserted?.Invoke(reader, oEA);
					reader.OnCardInserted(oEA);
				}
			}
			private void RaiseCardEjected(Reader reader, Card card) {
				if (_MainSynchronizationContext != null) {
					_MainSynchronizationContext.Post(x => {
						EventArgs<Card> oEA = new EventArgs<Card>(card);
						CardEjected?.Invoke(reader, oEA);
						reader.OnCardEjected(oEA);
					}, null);
				} else {
					EventArgs<Card> oEA = new EventArgs<Card>(card);
					CardEjected?.Invoke(reader, oEA);
					reader.OnCardEjected(oEA);
				}
			}
			private void RaiseReaderConnected(Reader reader) {
				if (_MainSynchronizationContext != null) {
					_MainSynchronizationContext.Post(x => ReaderConnected.Raise(reader, reader), null);
				} else {
					ReaderConnected.Raise(reader, reader);
				}
			}
			/// <summary>
			/// Manager subscribers run first, then the reader's own disconnect notification.
			/// </summary>
			private void RaiseReaderDisconnected(Reader reader) {
				if (_MainSynchronizationContext != null) {
					_MainSynchronizationContext.Post(x => {
						ReaderDisconnected.Raise(reader, reader);
						reader.OnDisconnected();
					}, null);
				} else {
					ReaderDisconnected.Raise(reader, reader);
					reader.OnDisconnected();
				}
			}
			/// <summary>
			/// GetStatusChange blocks until a listed reader's state differs from its current state,
			/// or until the timeout passes. It returns true on a change, false on timeout or a
			/// stopped service, and throws for other codes. A null timeout becomes -1 cast to uint,
			/// the largest value.
			/// </summary>
			private bool UpdateReaderStatesAndTryDetectChanges(ref SCARD_READERSTATE[] readerstates, TimeSpan? timeout = null) {
				lock (readerstates) {
					Verify();
					uint timeOutMs = (uint)(timeout?.Milliseconds ?? -1);
					SmartCardErrorCode returnValue = WinSCard.GetStatusChange(Context, timeOutMs, readerstates, (uint)readerstates.Length);
					if (returnValue == SmartCardErrorCode.Success) {
						return (true);
					}
					// a stopped service is met again by the listing of the readers
					if (returnValue == SmartCardErrorCode.Timeout || returnValue == SmartCardErrorCode.ServiceStopped) {
						return (false);
					}
					throw (SmartCardException.FromCode(returnValue));
				}
			}
			private void Verify() {
				if (Context.IsInvalid) {
					throw (new ObjectDisposedException("Smart Card Manager"));
				}
			}

			private void Dispose(bool isDisposing) {
				// Signals the loop and joins it, so the thread has left any status wait before the
				// context it uses is disposed.
				_ReaderMonitorThreadExitRequestedEvent.Set();
				_ReaderMonitorThread.Join();
				if (_Context.IsValueCreated) {
					_Context.Value?.Dispose();
				}
			}
			~Actual() {
				Dispose(false);
			}
			public void Dispose() {
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// The token returned by Connect. Constructing it counts one user, and disposing it removes
		/// that count.
		/// </summary>
		private class ConnectionDelegate : IDisposable {
			public ConnectionDelegate() {
				ConnectionDelegateEstablished();
			}

			public void Dispose() {
				ConnectionDelegateDisposed();
			}
		}

		#region Static Stuff (since there's only one instance of this class)
		private static readonly object _ActualLock = new object();
		private static Actual _Actual;
		/// <summary>
		/// Counts undisposed tokens, and reaching zero stops the shared instance.
		/// </summary>
		private static int _ConnectionDelegateCount;
		/// <summary>
		/// The monitor thread changes this collection directly, so its change notifications fire on
		/// that thread and not through the captured context.
		/// </summary>
		private static readonly ObservableCollection<Reader> _Readers = new ObservableCollection<Reader>();
		static SmartCardManager() {
			Readers = new ReadOnlyObservableCollection<Reader>(_Readers);
		}
		public static IDisposable Connect() {
			// Starts before the token is counted, so the instance exists by the time the caller
			// holds the token.
			Start();
			return (new ConnectionDelegate());
		}
		private static void Start() {
			lock (_ActualLock) {
				if (_Actual == null) {
					// Clears readers left from an earlier instance before the new one fills the
					// list.
					_Readers.Clear();
					_Actual = new Actual();
				}
			}
		}
		private static void Stop() {
			lock (_ActualLock) {
				if (_Actual == null) {
					return;
				}
				// Disposes first, so the monitor thread has ended before the list is cleared.
				_Actual.Dispose();
				_Readers.Clear();
				_Actual = null;
			}
		}
		private static void ConnectionDelegateEstablished() {
			System.Threading.Interlocked.Increment(ref _ConnectionDelegateCount);
		}
		private static void ConnectionDelegateDisposed() {
			System.Threading.Interlocked.Decrement(ref _ConnectionDelegateCount);
			if (_ConnectionDelegateCount == 0) {
				Stop();
			}
		}
		public static ReadOnlyObservableCollection<Reader> Readers { get; }

		/// <summary>
		/// Handlers attach to the current instance and are dropped with it when the last token is
		/// disposed. Adding or removing a handler with no started instance throws.
		/// </summary>
		public static event EventHandler<EventArgs<Reader>> ReaderConnected {
			add {
				if (_Actual == null) {
					throw (new InvalidOperationException("Smart Card Manager is not started!"));
				}
				_Actual.ReaderConnected += value;
			}
			remove {
				if (_Actual == null) {
					throw (new InvalidOperationException("Smart Card Manager is not started!"));
				}
				_Actual.ReaderConnected -= value;
			}
		}
		public static event EventHandler<EventArgs<Reader>> ReaderDisconnected {
			add {
				if (_Actual == null) {
					throw (new InvalidOperationException("Smart Card Manager is not started!"));
				}
				_Actual.ReaderDisconnected += value;
			}
			remove {
				if (_Actual == null) {
					throw (new InvalidOperationException("Smart Card Manager is not started!"));
				}
				_Actual.ReaderDisconnected -= value;
			}
		}
		public static event EventHandler<EventArgs<Card>> CardInserted {
			add {
				if (_Actual == null) {
					throw (new InvalidOperationException("Smart Card Manager is not started!"));
				}
				_Actual.CardInserted += value;
			}
			remove {
				if (_Actual == null) {
					throw (new InvalidOperationException("Smart Card Manager is not started!"));
				}
				_Actual.CardInserted -= value;
			}
		}
		public static event EventHandler<EventArgs<Card>> CardEjected {
			add {
				if (_Actual == null) {
					throw (new InvalidOperationException("Smart Card Manager is not started!"));
				}
				_Actual.CardEjected += value;
			}
			remove {
				if (_Actual == null) {
					throw (new InvalidOperationException("Smart Card Manager is not started!"));
				}
				_Actual.CardEjected -= value;
			}
		}
		#endregion Static Stuff (since there's only one instance of this class)
	} // end public static class SmartCardManager
} // end namespace MelmeRix.SmartCards
