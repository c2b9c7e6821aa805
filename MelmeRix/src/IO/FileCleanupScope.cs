#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

#endregion

namespace MelmeRix.IO
{
    /// <summary>
    ///     A scope that deletes files created as temporary files in the same scope.
    ///     Each disposed scope has no effect on files created from other scopes.
    /// </summary>
    public class FileCleanupScope : DisposableBase, IEnumerable<string>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="FileCleanupScope" /> class.
        /// </summary>
        public FileCleanupScope() => _Paths = new HashSet<string>();

        /// <summary>
        ///     Frees resources owned exclusively by the current instance.
        /// </summary>
        /// <param name="isDisposing">
        ///     If <c>true</c> then both
        ///     managed and unmanaged resources are disposed; otherwise only unmanaged resources are
        ///     disposed.
        /// </param>
        protected override void Dispose(bool isDisposing)
        {
            var existingPaths = _Paths.Where(File.Exists);
            foreach (var existingPath in existingPaths)
                File.Delete(existingPath);
            _Paths.Clear();
        }

        /// <summary>
        ///     Includes an existing path in the cleanup scope.
        /// </summary>
        /// <param name="path"> The path to include. </param>
        public void Include(string path)
        {
            VerifyNotDisposed();

            if (!_Paths.Contains(path)) _Paths.Add(path);
        }

        /// <summary>
        ///     Excludes an existing path from the cleanup scope. The path will not be deleted if it exists.
        /// </summary>
        /// <param name="path"> The path to exclude. </param>
        public void Exclude(string path)
        {
            VerifyNotDisposed();

            _Paths.Remove(path);
        }

        /// <summary>
        ///     Creates a temporary file within the cleanup scope.
        /// </summary>
        /// <returns>A new scoped temporary file.</returns>
        public string CreateTempFile()
        {
            VerifyNotDisposed();

            var temporaryFilePath = Path.GetTempFileName();
            Include(temporaryFilePath);
            return temporaryFilePath;
        }

        // Private methods

        private void VerifyNotDisposed()
        {
            if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
        }

        // IEnumerable<string> implementation

        public IEnumerator<string> GetEnumerator() => _Paths.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // Private fields

        private readonly HashSet<string> _Paths;
    }
}
