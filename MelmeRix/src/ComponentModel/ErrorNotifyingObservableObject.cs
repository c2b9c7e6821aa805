/*
 * Keeps per-property validation messages for a view model and exposes them through both
 * IDataErrorInfo and INotifyDataErrorInfo. Derived classes call SetError and ClearErrors, usually
 * from a property setter so the caller's member name becomes the key. Each call that changes a
 * list raises ErrorsChanged with the property's current messages, then a change notice for
 * HasErrors. Readers get read-only views of the lists, flattened or grouped pairs, or one joined
 * string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using MelmeRix.Linq;

namespace MelmeRix.ComponentModel
{
    public abstract class ErrorNotifyingObservableObject : ObservableObject, IDataErrorInfo, INotifyDataErrorInfo
    {
        /// <summary>
        /// Maps a property name to its messages. The entry under the empty name holds object-level
        /// errors read by IDataErrorInfo.Error. A cleared property keeps its now-empty list instead
        /// of being removed.
        /// </summary>
        private readonly Dictionary<string, List<string>> _Errors = new Dictionary<string, List<string>>();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected void OnErrorsChanged(IEnumerable<string> errors, [CallerMemberName] string propertyName = "")
        {
            OnErrorsChanged(new ExtendedDataErrorsChangedEventArgs(propertyName, errors));
        }

        protected void OnErrorsChanged(ExtendedDataErrorsChangedEventArgs args)
        {
            ErrorsChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Flattens the lists into (property, message) pairs, so a property with two messages
        /// yields two pairs and a cleared property yields none.
        /// </summary>
        public IEnumerable<Tuple<string, string>> GetAllErrors()
            => _Errors.SelectMany(kvp => kvp.Value, (kvp, error) => new Tuple<string, string>(kvp.Key, error));

        public IEnumerable<Tuple<string, IEnumerable<string>>> GetAllErrorsGrouped()
            => _Errors.Select(x => new Tuple<string, IEnumerable<string>>(x.Key, x.Value.AsReadOnly()));

        [NotNull, ContractAnnotation("=> notnull")]
        public IEnumerable<string> GetErrors(string propertyName)
        {
            // The read-only wrapper is a view over the live list, so later SetError calls show
            // through it. An unknown name gives an empty sequence instead of null.
            ReadOnlyCollection<string> result = _Errors.GetValueOrDefault(propertyName)?.AsReadOnly();
            return result ?? Enumerable.Empty<string>();
        }

        [NotNull, ContractAnnotation("=> notnull")]
        public string GetErrorsConcatenated(string propertyName, string delimiter = null)
            => GetErrors(propertyName).ConcatString(delimiter);

        [NotifyPropertyChangedInvocator(nameof(propertyName))]
        protected void SetError(string errorMessage, [CallerMemberName] string propertyName = "")
        {
            List<string> errorList = EnsureErrorListReady(propertyName);

            errorList.Add(errorMessage);
            // The event carries every message now held for the property, not only the new one:
            // after two SetError calls for Name, Errors holds both.
            OnErrorsChanged(errorList.AsReadOnly(), propertyName);
            OnPropertyChanged(nameof(HasErrors));
        }

        [NotifyPropertyChangedInvocator(nameof(propertyName))]
        protected void ClearErrors([CallerMemberName] string propertyName = "")
        {
            List<string> errorList = _Errors.GetValueOrDefault(propertyName);
            if (errorList == null)
                return;

            // Nothing is raised when the property never had a list. Otherwise an empty error set
            // is reported, even if the list was already empty.
            errorList.Clear();
            OnErrorsChanged(Enumerable.Empty<string>(), propertyName);
            OnPropertyChanged(nameof(HasErrors));
        }

        /// <summary>
        /// Blank messages are ignored here, so a property whose only entry is an empty string does
        /// not count as having errors.
        /// </summary>
        public bool HasErrors => GetAllErrors().Any(x => !string.IsNullOrEmpty(x.Item2));

        [NotNull, ContractAnnotation("=> notnull")]
        private List<string> EnsureErrorListReady(string propertyName)
        {
            return _Errors.GetValueOrCreate(propertyName, () => new List<string>());
        }

        // Explicit implementations
        string IDataErrorInfo.this[string columnName] => GetErrorsConcatenated(columnName);
        /// <summary>
        /// Reads the entry stored under the empty property name, which SetError fills when it is
        /// called with that name.
        /// </summary>
        string IDataErrorInfo.Error => GetErrorsConcatenated("");

        IEnumerable INotifyDataErrorInfo.GetErrors(string propertyName) => GetErrors(propertyName);

        event EventHandler<DataErrorsChangedEventArgs> INotifyDataErrorInfo.ErrorsChanged
        {
            add => ErrorsChanged += value;
            remove => ErrorsChanged -= value;
        }
    }
}
