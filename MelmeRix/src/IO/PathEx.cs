#region

using System.IO;
using System.Reflection;

#endregion

namespace MelmeRix.IO
{
    /// <summary>
    ///     Utility methods for manipulating paths.
    /// </summary>
    public static class PathEx
    {
        /// <summary>
        ///     Gets the path to the directory containing the entry assembly.
        /// </summary>
        public static string EntryAssemblyDirectory => Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

        /// <summary>
        ///     Gets the path to a file next to the entry assembly.
        /// </summary>
        /// <param name="filename"> The name of the file. </param>
        /// <returns> The combined path. </returns>
        public static string GetPathToFileNextToEntryAssembly(string filename) => EntryAssemblyDirectory +
                                                                                  Path.DirectorySeparatorChar + filename;

        /// <summary>
        ///     Gets the path to a temp folder with a specified name, ending with a backslash.
        /// </summary>
        /// <param name="folderName"> The name of the folder. </param>
        /// <returns>
        ///     The path.
        /// </returns>
        public static string GetTempPath(string folderName)
        {
            var tempDirectory = Path.Combine(Path.GetTempPath(), folderName);

            return tempDirectory.EndsWith(@"\") ? tempDirectory : tempDirectory + "\\";
        }
    }
}
