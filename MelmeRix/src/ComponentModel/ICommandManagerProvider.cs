/*
 * Contract for raising CanExecuteRequerySuggested; InheritedExport makes MEF export every
 * implementing type under it.
 */
namespace MelmeRix.ComponentModel
{
    using System;
    using System.ComponentModel.Composition;

    [InheritedExport]
    public interface ICommandManagerProvider
    {
        event EventHandler CanExecuteRequerySuggested;
    }
}
