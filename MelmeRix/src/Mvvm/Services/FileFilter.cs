/*
 * A file type choice for file dialogs: a description and the extensions it matches.
 */
namespace MelmeRix.Mvvm.Services
{
    using System.Collections.Generic;

    public class FileFilter
    {
        public FileFilter(string description, params string[] extensions)
        {
            Description = description;
            Extensions = extensions;
        }

        public string Description { get; }

        public IEnumerable<string> Extensions { get; }
    }
}
