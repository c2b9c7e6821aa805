/*
 * Represents a smart card seen by a Reader. It holds the WinSCard card handle, an IO request built
 * from the protocol negotiated at connect, a cached ATR and an AsyncWorkerThread. Each public
 * async method queues its private synchronous counterpart on the worker with QueueWorkItem and
 * returns the resulting Task. Batch queues a caller's delegate on the worker and gives it a
 * CardInBatchImpl that calls those synchronous methods directly. Transmit and transactions require
 * a prior connect, checked by VerifyConnected against _CardHandle. Disposal, explicit or by the
 * finalizer, disposes the worker and every registered adapter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using JetBrains.Annotations;
using MelmeRix.Native;
using MelmeRix.Native.Handles;
using MelmeRix.Native.Constants;
using NativeMethods = MelmeRix.Native.NativeMethods;
using MelmeRix.Threading;

namespace MelmeRix.SmartCards
{
    /// <summary> Brings to life a smart card once it enters the field of a reader </summary>
    [PublicAPI]
    public class Card
    {
        /// <summary>
        /// Card operations that talk to WinSCard are queued here (except GetAnswerToResetAsync and
        /// the public Reconnect). Its QueueWorkItem returns a Task for each piece of queued work.
        /// </summary>
        [NotNull] private readonly AsyncWorkerThread _AsyncWorker;
        /// <summary>
        /// Null until Connect succeeds and replaced on every reconnect. IsConnected and
        /// VerifyConnected both test it for null and IsInvalid.
        /// </summary>
        [CanBeNull] private SmartCardSafeHandle _CardHandle;
        /// <summary>
        /// Built from the protocol the reader reports. Transmit passes it as both the send and the
        /// receive protocol info.
        /// </summary>
        private SCARD_IO_REQUEST _ScardIoRequest;
        /// <summary>
        /// Filled on the first ATR read and kept for the card's lifetime. Neither Reconnect
        /// overload clears it.
        /// </summary>
        [CanBeNull] private byte[] _AnswerToReset;
        [NotNull] private readonly HashSet<IDisposable> _Adapters = new HashSet<IDisposable>();

        internal Card([NotNull] Reader reader)
        {
            Reader = reader;
            _AsyncWorker = new AsyncWorkerThread(false);
        }

        /// <summary>Returns the reader that was used to detect this card</summary>
        [NotNull]
        public Reader Reader { get; internal set; }

        /// <summary>
        /// On return from GetAttrib, attribValue points to a buffer that WinSCard allocated and
        /// attribValueSize holds its length. The bytes are copied out first and the buffer is then
        /// freed against the reader's context. If freeing fails, Verify throws and nothing is
        /// cached.
        /// </summary>
        [DebuggerStepThrough]
        private byte[] GetAnswerToReset()
        {
            if (_AnswerToReset != null)
                return _AnswerToReset;

            var attribValue = IntPtr.Zero;
            uint attribValueSize = unchecked((uint)-1);
            SmartCardException.Verify(NativeMethods.WinSCard.GetAttrib(_CardHandle, SmartCardAttribute.AtrString, ref attribValue, ref attribValueSize));
            var answerToReset = new byte[attribValueSize];
            Marshal.Copy(attribValue, answerToReset, 0, (int)attribValueSize);
            SmartCardException.Verify(NativeMethods.WinSCard.FreeMemory(Reader.Context, attribValue));
            _AnswerToReset = answerToReset;

            return answerToReset;
        }

        /// <summary>Reads the ATR from the card</summary>
        [DebuggerStepThrough]
        public async Task<byte[]> GetAnswerToResetAsync()
        {
            // Answers from the cache without a thread switch. Otherwise the read runs on the
            // thread pool through Task.Run, not on the card's worker.
            if(_AnswerToReset != null)
                return _AnswerToReset;

            return await Task.Run(() => GetAnswerToReset());
        }

        /// <summary>See Reader.Connect </summary>
        [DebuggerStepThrough]
        private void Connect(bool sharedMode = true)
        {
            // The check is repeated on the worker. A ConnectAsync queued while an earlier connect
            // was pending returns here once that earlier connect has set the handle.
            if (IsConnected)
                return;

            uint activeProtocol;
            // Only the T0 protocol is requested. The protocol actually chosen comes back in
            // activeProtocol and shapes every later Transmit.
            _CardHandle = Reader.ConnectToCard(sharedMode, NativeMethods.WinSCard.Protocol.T0, out activeProtocol);
            _ScardIoRequest = new SCARD_IO_REQUEST(activeProtocol);
        }

        /// <summary>See Reader.Connect </summary>
        [DebuggerStepThrough]
        [NotNull]
        public Task ConnectAsync(bool sharedMode = true)
        {
            // Once connected, a completed Task<bool> is returned as a plain Task and nothing is
            // queued.
            return IsConnected
                       ? Task.FromResult(true)
                       : _AsyncWorker.QueueWorkItem(() => Connect(sharedMode));
        }

        /// <summary>
        /// Reconnects to an already connected card. Useful for modifying share mode or dealing with a card needing to answer on a different protocol.
        /// Note that this action invalidates the current card handle, and so any resources you may have used / connected to it based on that handle (for example Wrapper instances)
        /// </summary>
        /// <param name="protocol"></param>
        [DebuggerStepThrough]
        private void Reconnect(NativeMethods.WinSCard.Protocol protocol)
        {
            uint activeProtocol;
            // Always asks for shared mode. The old handle is handed to the reader and the field is
            // overwritten with the handle it returns, along with a new IO request.
            _CardHandle = Reader.ReconnectToCard(_CardHandle, true, protocol, out activeProtocol);
            _ScardIoRequest = new SCARD_IO_REQUEST(activeProtocol);
        }

        /// <summary>Reconnects to an already connected card</summary>
        /// <param name="protocol"></param>
        [DebuggerStepThrough, CLSCompliant(false)]
        public void Reconnect(CardProtocol protocol = CardProtocol.T0)
        {
            Reconnect((NativeMethods.WinSCard.Protocol)protocol);
        }

        /// <summary>Reconnects to an already connected card</summary>
        /// <param name="protocol"></param>
        [DebuggerStepThrough, NotNull, CLSCompliant(false)]
        public Task ReconnectAsync(CardProtocol protocol = CardProtocol.T0)
        {
            return _AsyncWorker.QueueWorkItem(() => Reconnect(protocol));
        }

        [DebuggerStepThrough]
        private void VerifyConnected()
        {
            // Both a never-connected card (null handle) and a handle whose IsInvalid is true count
            // as not connected.
            if (_CardHandle == null || _CardHandle.IsInvalid)
                throw new InvalidOperationException("Smart card is not connected. Call the Connect method first.");
        }

        /// <summary>BeginTransaction in wincard.dll is a function for gratting exclusive access to a card while giving the user the ability to communicate with it.</summary>
        /// <returns>A handle to a Dispose-able object which when disposed will exit the transaction (basically - call EndTransaction)</returns>
        [DebuggerStepThrough, NotNull]
        private IDisposable NewTransaction()
        {
            // If BeginTransaction fails, Verify throws before any scope exists, so there is
            // nothing to end.
            VerifyConnected();

            SmartCardException.Verify(NativeMethods.WinSCard.BeginTransaction(_CardHandle));
            var deferred = new DeferredActionScope();
            // The lambda reads _CardHandle when the scope is disposed. After a Reconnect inside
            // the transaction, EndTransaction therefore goes to the new handle.
            deferred.Queue(() => NativeMethods.WinSCard.EndTransaction(_CardHandle, 0));
            return deferred;
        }

        /// <summary>BeginTransaction in wincard.dll is a function for gratting exclusive access to a card while giving the user the ability to communicate with it.</summary>
        /// <returns>A handle to a Dispose-able object which when disposed will exit the transaction (basically - call EndTransaction)</returns>
        [DebuggerStepThrough, NotNull]
        public async Task<IDisposable> NewTransactionAsync()
        {
            // Checked on the caller's thread, so a disconnected card fails before anything is
            // queued.
            VerifyConnected();

            await _AsyncWorker.QueueWorkItem(() => SmartCardException.Verify(NativeMethods.WinSCard.BeginTransaction(_CardHandle)));

            var deferred = new DeferredActionScope();
            // EndTransaction is queued on the worker too, so it runs there rather than on the
            // thread that disposes the scope.
            deferred.Queue(async () => await _AsyncWorker.QueueWorkItem(() => NativeMethods.WinSCard.EndTransaction(_CardHandle, 0)));
            return deferred;
        }
        
        /// <summary>Translates the command object into bytes and sends them to the card</summary>
        /// <param name="command">Any command object you wish to send to the card</param>
        [DebuggerStepThrough, NotNull]
        private Response Transmit([NotNull] Command command)
        {
            // Example: a command expecting 16 response bytes gets an 18-byte receive buffer.
            return TransmitRaw(command.GenerateBytes(), command.ExpectedResponseLength + 2); //+2 for the status word
        }

        /// <summary>Translates the command object into bytes and sends them to the card</summary>
        /// <param name="command">Any command object you wish to send to the card</param>
        /// <remarks>This method simply executes Transmit on the card's worker thread and returns the result</remarks>
        [DebuggerStepThrough, NotNull]
        public Task<Response> TransmitAsync([NotNull] Command command)
        {
            // GenerateBytes runs on the caller's thread. Only the native exchange is queued on the
            // worker.
            return TransmitRawAsync(command.GenerateBytes(), command.ExpectedResponseLength + 2); //+2 for the status word
        }


        [DebuggerStepThrough, NotNull]
        private Response TransmitRaw([NotNull] byte[] fullCommand, int expectedResponseLength = 2)
        {
            VerifyConnected();

            // At least two bytes are always allocated for the status word. Example:
            // expectedResponseLength 0 gives a 2-byte buffer.
            var receivedBytes = new byte[expectedResponseLength < 2 ? 2 : expectedResponseLength];
            var recSize = receivedBytes.Length;

            // recSize goes in as the buffer length and the call updates it by reference. The
            // Response is built from the recSize bytes received.
            var readerResponse = NativeMethods.WinSCard.Transmit(_CardHandle, _ScardIoRequest, fullCommand, fullCommand.Length, _ScardIoRequest, receivedBytes, ref recSize);
            switch (readerResponse)
            {
                case SmartCardErrorCode.InsufficientBuffer:
                    // Retries once with a buffer of the recSize left by the first call (the length
                    // of the answer). Any error from this second call is thrown by Verify.
                    receivedBytes = new byte[recSize];
                    SmartCardException.Verify(NativeMethods.WinSCard.Transmit(_CardHandle, _ScardIoRequest, fullCommand, fullCommand.Length, _ScardIoRequest, receivedBytes, ref recSize));
                    break;

                case SmartCardErrorCode.Success:
                    break;

                default:
                    throw SmartCardException.FromCode(readerResponse);
            }

            // A card answering with fewer bytes (a status word alone) leaves the rest unfilled.
            Array.Resize(ref receivedBytes, recSize);
            return new Response(receivedBytes);
        }

        [DebuggerStepThrough, NotNull]
        public Task<Response> TransmitRawAsync([NotNull] byte[] fullCommand, int expectedResponseLength = 2)
        {
            // Because this method is not async, a disconnected card throws here directly instead
            // of returning a faulted task. TransmitRaw checks again on the worker.
            VerifyConnected();

            return _AsyncWorker.QueueWorkItem(() => TransmitRaw(fullCommand, expectedResponseLength));
        }

        /// <summary>A batch of commands is sent within a single transaction to cause atomicity.</summary>
        /// <param name="work">The actual work to be performed.</param>
        /// <param name="implicitTransaction">Whether or not to put the work in an implicit transaction otherwise user must create an explicit transaction within the work passed.</param>
        [DebuggerStepThrough, NotNull]
        public Task Batch([NotNull] Action<ICardInBatch> work, bool implicitTransaction = true)
        {
            // One wrapper is made per batch. Its calls go straight to the synchronous methods
            // because the work already runs on the worker.
            var cardInBatch = new CardInBatchImpl(this);

            return implicitTransaction
                ? _AsyncWorker.QueueWorkItem(() =>
                {
                    // The using block ends the transaction even when work throws. The exception
                    // then faults the returned task.
                    using (NewTransaction())
                        work(cardInBatch);
                })
                : _AsyncWorker.QueueWorkItem(() => work(cardInBatch));
        }

        /// <summary>A batch of commands is sent within a single transaction to cause atomicity.</summary>
        /// <param name="work">The actual work to be performed.</param>
        /// <param name="implicitTransaction">Whether or not to put the work in an implicit transaction otherwise user must create an explicit transaction within the work passed.</param>
        [DebuggerStepThrough, NotNull]
        public Task<TResult> Batch<TResult>([NotNull] Func<ICardInBatch, TResult> work, bool implicitTransaction = true)
        {
            var cardInBatch = new CardInBatchImpl(this);

            return implicitTransaction
                ? _AsyncWorker.QueueWorkItem(() =>
                {
                    // The result is returned from inside the using block, so the transaction is
                    // ended before the task completes with that value.
                    using (NewTransaction())
                        return work(cardInBatch);
                })
                : _AsyncWorker.QueueWorkItem(() => work(cardInBatch));
        }

        public bool IsConnected
        {
            get { return _CardHandle != null && !_CardHandle.IsInvalid; }
        }

        [NotNull]
        public ISet<IDisposable> Adapters { get { return _Adapters; } }

        /// <summary>
        /// Finalization is suppressed after the explicit dispose, so the finalizer's Dispose(false)
        /// does not run a second time for the same card.
        /// </summary>
        internal void InternalDispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~Card()
        {
            Dispose(false);
        }

        /// <summary>
        /// Both paths do the same work, because isDisposing is not consulted: the worker is
        /// disposed first, then each adapter in the set.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            _AsyncWorker.Dispose();

            foreach (IDisposable adapter in _Adapters)
                adapter.Dispose();
        }

        /// <summary>
        /// Passes batch calls straight to the card's synchronous methods. It is used only from
        /// inside a Batch work item running on the card's worker.
        /// </summary>
        private class CardInBatchImpl : ICardInBatch
        {
            [NotNull] private readonly Card _Card;

            public CardInBatchImpl([NotNull] Card card)
            {
                _Card = card;
            }

            [DebuggerStepThrough, NotNull]
            public Response Transmit([NotNull] Command command)
            {
                return _Card.Transmit(command);
            }

            [DebuggerStepThrough, NotNull]
            public Response TransmitRaw([NotNull] byte[] fullCommand, int expectedResponseLength = 2)
            {
                return _Card.TransmitRaw(fullCommand, expectedResponseLength);
            }

            [DebuggerStepThrough]
            public void Reconnect(CardProtocol protocol = CardProtocol.T0)
            {
                // Calls the card's public synchronous Reconnect. Inside a batch this replaces the
                // handle on the worker itself, which is also where an implicit transaction's
                // EndTransaction runs.
                _Card.Reconnect(protocol);
            }
        }
    }
}
