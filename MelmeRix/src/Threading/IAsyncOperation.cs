/*
 * Observable wrapper around a Task, suited to binding. Status and the Is flags report its state,
 * Exception gives the aggregate exception and ActualException a single one, and the generic form
 * adds a typed Task and its Value.
 */
namespace MelmeRix.Threading
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using JetBrains.Annotations;

    public interface IAsyncOperation : INotifyPropertyChanged
    {
        [NotNull]
        Task Task { get; }

        [NotNull]
        Task Completed { get; }
        
        TaskStatus Status { get; }

        bool IsCompleted { get; }

        bool IsNotCompleted { get; }

        bool IsCompletedSuccessfully { get; }

        bool IsFaulted { get; }

        bool IsCancelled { get; }

        AggregateException Exception { get; }

        Exception ActualException { get; }
    }

    public interface IAsyncOperation<TResult> : IAsyncOperation
    {
        new Task<TResult> Task { get; }

        TResult Value { get; }
    }
}
