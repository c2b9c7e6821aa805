/*
 * Wraps one named WinSCard reader for the library's other smart-card classes. It keeps only a weak
 * reference to the resource-manager context, so the Context property throws
 * ObjectDisposedException once that handle has been collected. Card calls ConnectToCard and
 * ReconnectToCard. Each of these goes through SmartCardException.Verify, which throws on a failing
 * WinSCard code, and hands back the negotiated protocol as a uint for Card's IO request. The
 * internal On methods raise the public events, and firing with no subscribers does nothing.
 */
using System;

using MelmeRix.Native;
using MelmeRix.Native.Handles;
using MelmeRix.Native.NativeMethods;
using MelmeRix.Validation;

namespace MelmeRix.SmartCards {
	public sealed class Reader {
		/// <summary>
		/// The reader never holds the context alive, so each access to Context has to check whether
		/// the target still exists.
		/// </summary>
		private readonly WeakReference<SmartCardContextSafeHandle> _Context;

		internal Reader(string name, SmartCardContextSafeHandle context) {
			Name = name;
			_Context = new WeakReference<SmartCardContextSafeHandle>(context);
		}
		public string Name { get; }
		public Card Card { get; internal set; }
		internal SCARD_READERSTATE Readerstate { get; set; }
		internal SmartCardContextSafeHandle Context {
			get {
				SmartCardContextSafeHandle oContext;
				if (_Context.TryGetTarget(out oContext)) {
					return oContext;
				}
				throw (new ObjectDisposedException("Smart Card Manager"));
			}
		}
		public event EventHandler<EventArgs<Card>> CardInserted;
		internal void OnCardInserted(EventArgs<Card> e) {
			CardInserted?.Invoke(this, e);
		}
		public event EventHandler<EventArgs<Card>> CardEjected;
		internal void OnCardEjected(EventArgs<Card> e) {
			CardEjected?.Invoke(this, e);
		}
		public event EventHandler<EventArgs> Disconnected;
		internal void OnDisconnected() {
			Disconnected?.Invoke(this, EventArgs.Empty);
		}
		internal SmartCardSafeHandle ConnectToCard(bool sharedMode, WinSCard.Protocol protocol, out uint activeProtocol) {
			// sharedMode true asks for Shared and false for Exclusive. The protocol passed in is
			// only the one requested, and the one WinSCard picks comes back through
			// activeProtocol.
			SmartCardException.Verify(WinSCard.Connect(Context, Name, sharedMode ? WinSCard.CardShare.Shared : WinSCard.CardShare.Exclusive, protocol, out SmartCardSafeHandle cardHandle, out WinSCard.Protocol iActiveProtocol));
			activeProtocol = (uint)iActiveProtocol;
			return cardHandle;
		}
		internal SmartCardSafeHandle ReconnectToCard(SmartCardSafeHandle cardHandle, bool sharedMode, WinSCard.Protocol protocol, out uint activeProtocol) {
			// CardPosition.Leave asks WinSCard to leave the card as it is on reconnect. The method
			// returns the same handle object it was given, and Card stores that object back in its
			// field.
			SmartCardException.Verify(WinSCard.Reconnect(cardHandle, sharedMode ? WinSCard.CardShare.Shared : WinSCard.CardShare.Exclusive, protocol, WinSCard.CardPosition.Leave, out WinSCard.Protocol iActiveProtocol));
			activeProtocol = (uint)iActiveProtocol;
			return cardHandle;
		}
	} // end public sealed class Reader
} // end namespace MelmeRix.SmartCards
