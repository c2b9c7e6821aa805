namespace MelmeRix.Threading
{
    using System;

    /// <summary>
    ///     A pending delayed execution; disposing it cancels the execution if it has not run yet.
    /// </summary>
    public interface IDelayedExecution : IDisposable
    {
    }
}
