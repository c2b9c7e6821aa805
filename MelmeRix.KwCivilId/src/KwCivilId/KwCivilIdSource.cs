/*
 * Watches smart card readers and turns inserted Kuwaiti civil ID cards into events and awaitable
 * results. Construction opens a SmartCardManager connection and subscribes to its static insert
 * and eject events. Each insert builds a KwCivilIdCardImpl and reports either its data and photo
 * or an invalid card. A successful read also completes every task handed out by GetDataAsync, and
 * Dispose cancels the pending tasks and unsubscribes.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.SmartCards;

namespace MelmeRix.KwCivilId
{
    public sealed class KwCivilIdSource : DisposableBase
    {
        public KwCivilIdSource()
        {
            _Connection = SmartCardManager.Connect();

            SmartCardManager.CardInserted += OnCardInserted;
            SmartCardManager.CardEjected += OnCardEjected;
        }

        /// <summary>
        /// Reads one card without events or a connection. It returns null when the card does not
        /// initialize as a civil ID, and any exception from initialization reaches the caller.
        /// </summary>
        public static async Task<KwCivilIdEventArgs> TryRead(Card card)
        {
            var adapter = new KwCivilIdCardImpl(card);

            if (await adapter.InitializeAsync())
            {
                return new KwCivilIdEventArgs(adapter.Data, adapter.Photo);
            }

            return null;
        }

        private async void OnCardInserted(object sender, EventArgs<Card> e)
        {
            var adapter = new KwCivilIdCardImpl(e.Value);

            try
            {
                if (await adapter.InitializeAsync())
                {
                    OnDataAvailable(new KwCivilIdEventArgs(adapter.Data,
                                                                adapter.Photo));
                }
                else
                {
                    OnInvalidCardDetected();
                }
            }
            catch (SmartCardException)
            {
                OnInvalidCardDetected();
            }
        }

        private void OnCardEjected(object sender, EventArgs<Card> e)
        {
            // Unavailability is reported only if the ejected card carries a KwCivilIdCardImpl
            // adapter; other cards raise nothing.
            var adapter = e.Value.Adapters.OfType<KwCivilIdCardImpl>().FirstOrDefault();

            if (adapter != null)
            {
                OnDataUnavailable(new KwCivilIdEventArgs(adapter.Data, adapter.Photo));
            }
        }

        public event EventHandler<KwCivilIdEventArgs> DataAvailable;

        private void OnDataAvailable(KwCivilIdEventArgs e)
        {
            DataAvailable?.Invoke(this, e);

            // Event handlers run before queued awaiters complete, and every waiting caller
            // receives this same event args instance.
            NotifyAwaiters(e);
        }

        public event EventHandler<KwCivilIdEventArgs> DataUnavailable;

        private void OnDataUnavailable(KwCivilIdEventArgs e)
        {
            DataUnavailable?.Invoke(this, e);
        }

        public event EventHandler<EventArgs> InvalidCardDetected;

        private void OnInvalidCardDetected()
        {
            InvalidCardDetected?.Invoke(this, EventArgs.Empty);
        }

        private IDisposable _Connection;

        private readonly ConcurrentQueue<TaskCompletionSource<KwCivilIdEventArgs>> _Awaiters =
            new ConcurrentQueue<TaskCompletionSource<KwCivilIdEventArgs>>();

        public Task<KwCivilIdEventArgs> GetDataAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var tcs = new TaskCompletionSource<KwCivilIdEventArgs>();

            // After Dispose the connection is null, so the call returns an already faulted task
            // instead of waiting forever.
            if (_Connection == null)
            {
                tcs.SetException(new InvalidOperationException("Source has not been started. Make sure this call is preceeded by a call to Start()."));

                return tcs.Task;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                tcs.SetCanceled();
            }
            else
            {
                if (cancellationToken.CanBeCanceled)
                {
                    // Cancellation completes the task but leaves its source in the queue, where
                    // the later TrySetResult on it does nothing.
                    cancellationToken.Register(() => tcs.TrySetCanceled());
                }

                _Awaiters.Enqueue(tcs);
            }

            return tcs.Task;
        }

        private void NotifyAwaiters(KwCivilIdEventArgs data)
        {
            TaskCompletionSource<KwCivilIdEventArgs> tcs;

            while (_Awaiters.TryDequeue(out tcs))
            {
                // Continuations of awaiting callers may run inline here, on the thread that raised
                // the insert event.
                tcs.TrySetResult(data);
            }
        }

        private void CancelAwaiters()
        {
            TaskCompletionSource<KwCivilIdEventArgs> tcs;

            while (_Awaiters.TryDequeue(out tcs))
            {
                tcs.TrySetCanceled();
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            // Pending awaiters are cancelled first, so no caller keeps waiting on a source that
            // will see no more cards.
            CancelAwaiters();

            if (_Connection != null)
            {
                // The handlers must be removed from the static events; otherwise the manager keeps
                // this instance alive and keeps calling its handlers.
                SmartCardManager.CardInserted -= OnCardInserted;
                SmartCardManager.CardEjected -= OnCardEjected;

                _Connection.Dispose();

                // The null connection makes a second Dispose skip this block and makes
                // GetDataAsync fail.
                _Connection = null;
            }
        }
    }
}
