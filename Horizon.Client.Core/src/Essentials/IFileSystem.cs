/*
 * Puts file and directory access behind an interface: existence checks, directory creation, text
 * reads, copy and delete, and stream load and save with a timeout in both sync and Task forms.
 */
using System.IO;
using System.Threading.Tasks;

namespace Horizon.Client.Essentials
{
    public interface IFileSystem
    {
        bool DirectoryExists(string path);
        bool IsDirectoryDrive(string path);
        void CreateDirectory(string path);
        /// <summary>
        /// Returns bool, unlike CreateDirectory, which returns nothing.
        /// </summary>
        bool CreateWritableDirectory(string path);
        bool FileExists(string path);
        string ReadAllText(string path);
        void CopyFile(string sourceFileName, string destFileName, bool overwrite);
        void DeleteFile(string path);

        /// <summary>
        /// Each stream method takes an int timeout.
        /// </summary>
        Stream LoadFromFile(string path, int timeout);
        Task<Stream> LoadFromFileAsync(string path, int timeout);
        void SaveToFile(string path, Stream content, int timeout);
        Task SaveToFileAsync(string path, Stream content, int timeout);
    }
}
