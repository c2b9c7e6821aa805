/*
 * Extends the standard errors-changed arguments with the property's current messages, so a handler
 * can read them without calling GetErrors on the sender.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace MelmeRix.ComponentModel
{
    public class ExtendedDataErrorsChangedEventArgs : DataErrorsChangedEventArgs
    {
        public ExtendedDataErrorsChangedEventArgs(string propertyName, IEnumerable<string> errors)
            : base(propertyName)
        {
            Errors = errors;
        }

        public IEnumerable<string> Errors { get; }
    }
}
