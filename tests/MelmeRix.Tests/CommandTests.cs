/*
 * Tests the standalone command classes. Synchronous delegate commands are guarded by their
 * CanExecute delegates, and async delegate commands track IsExecuting, progress, cancellation,
 * concurrency, parameters and the last failure. The async tests run their bodies inside
 * UiThread.Run and use TaskCompletionSource gates to hold a run open while they inspect the
 * command.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MelmeRix.ComponentModel;
using Xunit;

namespace MelmeRix.Tests
{
    public class CommandTests
    {
        [Fact]
        public void DelegateCommandsRunOnlyWhenTheyCanExecute()
        {
            var log = new List<object>();
            var enabled = false;
            ICommand plain = new DelegateCommand(() => log.Add("plain"), () => enabled);
            ICommand typed = new DelegateCommand<int>(x => log.Add(x), x => enabled && x > 0);
            ICommand untyped = new UntypedDelegateCommand(x => log.Add(x), x => enabled && x != null);

            plain.Execute(null);
            typed.Execute(1);
            untyped.Execute("u");
            Assert.Empty(log);

            enabled = true;
            // The int command refuses 0 and null alike, so neither Execute of those values below
            // adds to the log.
            Assert.False(typed.CanExecute(0));
            Assert.False(typed.CanExecute(null));
            plain.Execute(null);
            typed.Execute(0);
            typed.Execute(null);
            typed.Execute(2);
            untyped.Execute(null);
            untyped.Execute("u");
            // Only calls that passed CanExecute were logged, in call order.
            Assert.Equal(new object[] { "plain", 2, "u" }, log);

            Assert.Throws<ArgumentNullException>(() => new DelegateCommand(null));
            // Clearing the delegate through its setter is rejected like a null constructor
            // argument.
            Assert.Throws<ArgumentNullException>(() => new UntypedDelegateCommand(x => { }) { ExecuteDelegate = null });
        }

        [Fact]
        public void AsyncDelegateCommandReportsExecutionProgressAndCancels()
        {
            UiThread.Run(async () =>
            {
                var gate = new TaskCompletionSource<bool>();
                var runs = 0;
                var command = new AsyncDelegateCommand(async (CancellationToken token, IProgress<double> progress) =>
                {
                    runs++;
                    progress.Report(0.5);
                    await gate.Task;
                    token.ThrowIfCancellationRequested();
                });
                Assert.True(command.SupportsCancellation && command.SupportsProgress);

                // Not awaited: IsExecuting is already true when ExecuteAsync returns its task.
                var running = command.ExecuteAsync();
                Assert.True(command.IsExecuting);
                Assert.False(command.CanExecute);
                // A second call while the first run is going returns without running the body, so
                // runs stays 1.
                await command.ExecuteAsync();
                await Task.Yield();
                Assert.Equal(0.5, command.Progress);

                command.Cancel();
                gate.SetResult(true);
                // Through ExecuteAsync the cancellation surfaces as OperationCanceledException
                // from the awaited task.
                await Assert.ThrowsAsync<OperationCanceledException>(() => running);
                Assert.False(command.IsExecuting);
                Assert.True(command.CanExecute);
                Assert.Equal(1, runs);

                // The gate is already open, so this run finishing without throwing shows it got a
                // token that was not cancelled.
                await command.ExecuteAsync();
                Assert.Equal(2, runs);
            });
        }

        [Fact]
        public void ConcurrentAsyncCommandsStayExecutingUntilTheLastRunEnds()
        {
            UiThread.Run(async () =>
            {
                var gates = new List<TaskCompletionSource<bool>>();
                Func<CancellationToken, Task> run = async token =>
                {
                    // Each run adds its gate before its first await, so both gates exist right
                    // after the two execute calls.
                    var gate = new TaskCompletionSource<bool>();
                    gates.Add(gate);
                    await gate.Task;
                    token.ThrowIfCancellationRequested();
                };
                var plain = new AsyncDelegateCommand(run) { IsConcurrent = true };
                var typed = new AsyncDelegateCommand<int>((x, token) => run(token)) { IsConcurrent = true };

                async Task Overlap(Func<Task> execute, Func<bool> isExecuting, Action cancel)
                {
                    gates.Clear();
                    var first = execute();
                    var second = execute();
                    gates[0].SetResult(true);
                    await first;
                    // The second run keeps the command executing after the first ends, and Cancel
                    // then reaches that run.
                    Assert.True(isExecuting());
                    cancel();
                    gates[1].SetResult(true);
                    await Assert.ThrowsAsync<OperationCanceledException>(() => second);
                    Assert.False(isExecuting());
                }

                await Overlap(plain.ExecuteAsync, () => plain.IsExecuting, plain.Cancel);
                await Overlap(() => typed.ExecuteAsync(0), () => typed.IsExecuting, typed.Cancel);
            });
        }

        [Fact]
        public void AsyncCommandsTakeParametersAndKeepTheLastFailure()
        {
            UiThread.Run(async () =>
            {
                var received = new List<string>();
                var typed = new AsyncDelegateCommand<string>(x => { received.Add(x); return Task.FromResult(0); });
                await typed.ExecuteAsync("a");
                ((ICommand)typed).Execute("b");
                ((ICommand)typed).Execute(5);
                await ((IAsyncCommand)typed).ExecuteAsync();
                Assert.Equal(new[] { "a", "b", null, null }, received);
                // For an int command a null parameter arrives as 0.
                await ((IParameteredAsyncCommand)new AsyncDelegateCommand<int>(x => { received.Add("n" + x); return Task.FromResult(0); })).ExecuteAsync(null);
                Assert.Contains("n0", received);

                var failing = new AsyncDelegateCommand(() => throw new InvalidOperationException("boom"));
                ((ICommand)failing).Execute(null);
                Assert.Equal("boom", failing.LastException.Message);
                Assert.False(failing.IsExecuting);

                var concurrent = new AsyncDelegateCommand(() => Task.Delay(50)) { IsConcurrent = true };
                var first = concurrent.ExecuteAsync();
                // A concurrent command still answers true while a run is going.
                Assert.True(concurrent.CanExecute);
                await Task.WhenAll(first, concurrent.ExecuteAsync());

                var refused = new AsyncDelegateCommand(() => { received.Add("refused"); return Task.FromResult(0); }, () => false);
                // With CanExecute false, ExecuteAsync completes without calling the body.
                await refused.ExecuteAsync();
                Assert.DoesNotContain("refused", received);
            });
        }
    }
}
