/*
 * Supplies assemblies stored as ".dll" manifest resources to an application domain when the
 * runtime cannot find them elsewhere. The constructor scans the resource assembly and writes each
 * matching resource to a temporary file, so that its assembly name can be read without loading it.
 * Entries with a readable name are kept in a collection keyed by full name. The domain's
 * AssemblyResolve handler looks up the requested name there and loads that assembly on first
 * request, either from the temp file's bytes or again from the resource stream. Disposal, whether
 * called directly, run by the finalizer or triggered by process exit, unhooks both domain events
 * and deletes any temp files still on disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace MelmeRix.Reflection
{
    /* To use simply embede the DLLs you want to add, add them as embedded resources to your project, and create a new 
     * instance of this class
     */
    [Obsolete("This will not work if you embed MelmeRix.dll")]
    public sealed class EmbeddedReferenceManager : IDisposable
    {
        #region Fields

        /// <summary>
        /// Kept so that Dispose unsubscribes from the same domain whose events the constructor
        /// hooked.
        /// </summary>
        private readonly AppDomain _TargetAppDomain;
        /// <summary>
        /// Holds only resources whose assembly name could be read, keyed by full name through the
        /// comparer defined below.
        /// </summary>
        private readonly EmbeddedAssemblyCollection _ResourceEmbeddedLibraries = new EmbeddedAssemblyCollection();

        #endregion


        #region .Ctor and Factories

        /// <summary>
        /// Resources are taken from the assembly whose code calls this constructor, and resolution
        /// serves the current domain.
        /// </summary>
        public EmbeddedReferenceManager() : this(AppDomain.CurrentDomain, Assembly.GetCallingAssembly())
        {
        }
        public EmbeddedReferenceManager(AppDomain targetAppDomain) : this(targetAppDomain, Assembly.GetCallingAssembly())
        {
        } 
        public EmbeddedReferenceManager(Assembly resourceAssembly) : this(AppDomain.CurrentDomain, resourceAssembly)
        {
        }
        public EmbeddedReferenceManager(AppDomain targetAppDomain, Assembly resourceAssembly)
        {
            _TargetAppDomain = targetAppDomain;
            // The ".dll" match is case-sensitive, so a resource ending in ".DLL" is skipped.
            // Resources for which Create returns null, because they have no stream or are not a
            // valid assembly image, are dropped.
            foreach (var ea in 
                from resourceKey in resourceAssembly.GetManifestResourceNames().Where(x => x.EndsWith(".dll"))
                let ea = EmbeddedAssembly.Create(resourceAssembly, resourceKey)
                where ea != null
                select ea)
            {
                // KeyedCollection.Add throws ArgumentException when two resources carry the same
                // full assembly name.
                _ResourceEmbeddedLibraries.Add(ea);
            }

            // Hooked only after the collection is complete, so the handler never sees a partial
            // list.
            _TargetAppDomain.AssemblyResolve += OnTargetAppDomainAssemblyResolve;
            _TargetAppDomain.ProcessExit += OnTargetAppDomainProcessExit;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs the full disposal at process end, so that temp files not yet consumed by a load are
        /// removed.
        /// </summary>
        private void OnTargetAppDomainProcessExit(object sender, EventArgs e)
        {
            Dispose();
        }
        private Assembly OnTargetAppDomainAssemblyResolve(object sender, ResolveEventArgs e)
        {
            try
            {
                var asmName = new AssemblyName(e.Name);
                // The indexer throws KeyNotFoundException for an unknown name. Returning null
                // tells the runtime this handler could not supply the assembly.
                return _ResourceEmbeddedLibraries[asmName].Assembly;
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }
        #endregion

        #region Internal Collection
        /// <summary>
        /// AssemblyName does not override equality, so the key comparison goes through a comparer
        /// on FullName instead of references.
        /// </summary>
        private sealed class EmbeddedAssemblyCollection : KeyedCollection<AssemblyName, EmbeddedAssembly>
        {
            #region .Ctor
            public EmbeddedAssemblyCollection()
                : base(MyComparer)
            {
            }
            #endregion

            protected override AssemblyName GetKeyForItem(EmbeddedAssembly item)
            {
                return item.AssemblyName;
            }

            private static readonly IEqualityComparer<AssemblyName> MyComparer = new AssemblyNameEqualityComparer();
            #region Internal Comparer
            private class AssemblyNameEqualityComparer : IEqualityComparer<AssemblyName>
            {
                #region Implementation of IEqualityComparer<in AssemblyName>

                /// <summary>
                /// A null on either side never matches, even when both are null.
                /// </summary>
                public bool Equals(AssemblyName x, AssemblyName y)
                {
                    if (x == null || y == null)
                    {
                        return false;
                    }
                    return x.FullName == y.FullName;
                }

                public int GetHashCode(AssemblyName obj)
                {
                    // Uses the same FullName that Equals compares, so equal names always hash
                    // alike.
                    return obj.FullName.GetHashCode();
                }

                #endregion
            }
            #endregion
        }
        #endregion


        #region Internal Embedded Assembly
        /// <summary>
        /// Wraps one embedded resource. Its temp file exists from Create until the first successful
        /// load from that file, or until disposal.
        /// </summary>
        private sealed class EmbeddedAssembly : IDisposable
        {
            private Assembly _ManifestResourceAssembly;
            private string _ManifestResourceKey;

            private string _TempPath;
            private AssemblyName _AssemblyName; 
            private Assembly _Assembly;


            /// <summary>
            /// Returns null when the resource has no stream, or when the written file is not an
            /// assembly image that GetAssemblyName can read.
            /// </summary>
            public static EmbeddedAssembly Create(Assembly manifestResourceAssembly, string manifestResourceKey)
            {
                var ea = new EmbeddedAssembly
                         {
                             _ManifestResourceAssembly = manifestResourceAssembly,
                             _ManifestResourceKey = manifestResourceKey
                         };
                if (ea.LoadResourceAndWriteToTempFile() == false)
                {
                    return null;
                }
                try
                {
                    // Reads the name from the file's metadata without loading the assembly into
                    // the domain.
                    ea._AssemblyName = AssemblyName.GetAssemblyName(ea._TempPath);
                }
                catch (ArgumentException)
                {
                    return null;
                }
                catch (BadImageFormatException)
                {
                    return null;
                }
                return ea;
            }

            public AssemblyName AssemblyName
            {
                get { return _AssemblyName; }
            }
            public Assembly Assembly
            {
                get
                {
                    // The first access loads the assembly and caches it. If LoadAssembly returns
                    // null, a later access tries again.
                    return _Assembly ?? (_Assembly = LoadAssembly());
                }
            }

            private Assembly LoadAssembly()
            {
                // This path loads from bytes read out of the temp file, then deletes the file. Any
                // exception falls through to rereading the resource stream below.
                if (!String.IsNullOrWhiteSpace(_TempPath) && File.Exists(_TempPath))
                {
                    try
                    {
                        var bytes = File.ReadAllBytes(_TempPath);
                        File.Delete(_TempPath);
                        return Assembly.Load(bytes);
                    }
                    catch
                    {
                    }
                }
                using (var stream = _ManifestResourceAssembly.GetManifestResourceStream(_ManifestResourceKey))
                {
                    if (stream != null)
                    {
                        // The buffer is presized to the resource length, so copying needs no
                        // growth.
                        using (var rawmemory = new MemoryStream((int)stream.Length))
                        {
                            stream.CopyTo(rawmemory);
                            // An assembly loaded from a byte array has an empty Location.
                            return Assembly.Load(rawmemory.ToArray());
                        }
                    }
                }
                return null;
            }

            private bool LoadResourceAndWriteToTempFile()
            {
                using (var stream = _ManifestResourceAssembly.GetManifestResourceStream(_ManifestResourceKey))
                {
                    if (stream == null)
                    {
                        return false;
                    }

                    // GetTempFileName creates an empty file with a unique name, and OpenWrite then
                    // fills it with the resource bytes.
                    _TempPath = Path.GetTempFileName();

                    using (var fs = File.OpenWrite(_TempPath))
                    {
                        stream.CopyTo(fs);
                    }
                }

                return true;
            }

            private void DeleteTempFileIfExists()
            {
                if (!String.IsNullOrWhiteSpace(_TempPath) && File.Exists(_TempPath))
                {
                    File.Delete(_TempPath);
                }
            }

            #region IDisposable

            /// <summary>
            /// Ensures the temp file is deleted even when Dispose was never called.
            /// </summary>
            ~EmbeddedAssembly()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            private void Dispose(bool isDisposing)
            {
               DeleteTempFileIfExists();
            }
            #endregion
        }
        #endregion

        #region Implementation of IDisposable

        ~EmbeddedReferenceManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Unhooking both events drops the domain's references to this manager. Each entry then
        /// deletes its own temp file.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            _TargetAppDomain.AssemblyResolve -= OnTargetAppDomainAssemblyResolve;
            _TargetAppDomain.ProcessExit -= OnTargetAppDomainProcessExit;
            foreach (var ea in _ResourceEmbeddedLibraries)
            {
                ea.Dispose();
            }
        }

        #endregion
    }
}
