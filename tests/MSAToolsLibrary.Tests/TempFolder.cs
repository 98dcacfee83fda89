using System;
using System.IO;

namespace MSAToolsLibrary.Tests
{
    /// <summary>
    /// A folder of its own for one test's files, removed afterwards.
    /// </summary>
    sealed class TempFolder : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "msatools-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Root);
        }

        /// <summary>
        /// The path of a file in the folder, written first when text is given.
        /// </summary>
        public string File(string name, string text = null)
        {
            string path = Path.Combine(Root, name);
            if (text != null)
            {
                System.IO.File.WriteAllText(path, text);
            }

            return path;
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
