/*
 * Drives one paging step per Load call. It passes the stored token to the loader function, keeps
 * the token that comes back, and calls the completion action once that token counts as blank by
 * IsNullOrWhiteSpace. IsLoading blocks overlapping loads and is cleared even when the function
 * throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelmeRix.Collections
{
    public class ContinuationLoader : Basis, IEnumerable<ContinuationLoader>
    {
        private readonly Func<string, Task<String>> _LoaderFunc;
        private readonly Action _OnComplete;
        private string _Token;
        private Boolean _IsLoading;

        internal ContinuationLoader(Func<String, Task<String>> loaderFunc, Action onComplete, string initialToken)
        {
            _LoaderFunc = loaderFunc;
            _OnComplete = onComplete;
            _Token = initialToken;
        }

        public Boolean IsContinuationLoader => true;

        public Boolean IsLoading
        {
            get { return _IsLoading; }
            private set { Set(ref _IsLoading, value); }
        }

        public Boolean IsNotLoading => !IsLoading;

        [Command]
        public async void Load()
        {
            // IsLoading is set before the first await, so a second call made while a page is still
            // loading returns here without fetching.
            if (IsLoading) return;

            try
            {
                IsLoading = true;
                _Token = await _LoaderFunc(_Token);
                if (_Token.IsNullOrWhiteSpace()) _OnComplete();
            }
            finally
            {
                IsLoading = false;
            }
        }

        IEnumerator<ContinuationLoader> IEnumerable<ContinuationLoader>.GetEnumerator() { return GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        /// <summary>
        /// Enumerating a loader yields a one-element sequence holding the loader itself.
        /// </summary>
        private IEnumerator<ContinuationLoader> GetEnumerator()
        {
            yield return this;
        }
    }
}
