/*
 * Async file pickers that return paths. OpenAsync returns one path, OpenMultipleAsync a sequence
 * of paths, and SaveAsync a target path, with ensureFileExists as an extra flag. Every parameter
 * is optional, and filters is a sequence of FileFilter.
 */
namespace MelmeRix.Mvvm.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IFileDialogService : IService
    {
        Task<string> OpenAsync(string title = null, string initialPath = null, IEnumerable<FileFilter> filters = null);

        Task<IEnumerable<string>> OpenMultipleAsync(string title = null, string initialPath = null, IEnumerable<FileFilter> filters = null);

        Task<string> SaveAsync(string title = null, string initialPath = null, bool ensureFileExists = false, IEnumerable<FileFilter> filters = null);
    }
}
