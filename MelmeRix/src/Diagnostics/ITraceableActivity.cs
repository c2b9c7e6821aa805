/*
 * Disposable activity with a Name and a Guid Id, which can be suspended and resumed with an
 * optional message and event id.
 */
namespace MelmeRix.Diagnostics
{
    using System;

    public interface ITraceableActivity : IDisposable
    {
        string Name { get; }
        Guid Id { get; }

        void Suspend(string message = null, int eventid = 0);
        void Resume(string message = null, int eventid = 0);
    }
}
