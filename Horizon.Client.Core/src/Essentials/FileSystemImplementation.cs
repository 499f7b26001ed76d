/*
 * Implements IFileSystem over System.IO, mostly as thin one-call wrappers. Loading copies a whole
 * file into a rewound MemoryStream, and saving writes a rewound source stream into a newly created
 * file. Both paths open files through AcquireFileStream or its async twin, which keep retrying on
 * sharing violations, lock violations and access denial until the timeout in milliseconds has
 * passed. CreateWritableDirectory either creates a missing directory or inspects the ACL of an
 * existing one, and it turns failures into false rather than exceptions.
 */
#pragma warning disable CS0618
using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Horizon.Client.Contracts;

namespace Horizon.Client.Essentials
{
    internal sealed class FileSystemImplementation : IFileSystem
    {
        /// <summary>
        /// Win32 error codes, compared with the low 16 bits of an IOException's HResult in the
        /// retry filters below.
        /// </summary>
        private const int ERROR_SHARING_VIOLATION = 32;
        private const int ERROR_LOCK_VIOLATION = 35;

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// A directory with no parent is a root, such as a drive; a path that makes DirectoryInfo
        /// throw reports false.
        /// </summary>
        public bool IsDirectoryDrive(string path)
        {
            try
            {
                var dir = new DirectoryInfo(path);
                return dir.Parent == null;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the directory's ACL, including explicit and inherited rules resolved to SIDs, and
        /// reports writable unless a Deny rule matches the mask; a null rule set or any exception
        /// gives false.
        /// </summary>
        private bool IsDirectoryWritable(string path)
        {
            try
            {
                var dir = new DirectoryInfo(path);
                var accessRules = dir.GetAccessControl(AccessControlSections.All)?.GetAccessRules(true, true,typeof(SecurityIdentifier));
                if (accessRules == null)
                    return false;

                bool isWindowsDenied = false;
                // A rule counts only if every bit of the mask is present in its rights; a partial
                // overlap does not deny.
                foreach (FileSystemAccessRule rule in accessRules)
                {
                    // Criteria:
                    //    If user SID in rule is denied all of these operations
                    //        CreateFiles  - Critical
                    //        AppendData - Critical
                    //        WriteExtendedAttributes - Critical
                    //        WriteAttributes - Critical
                    // Assumption:
                    //    User is not running under high privilege.
                    if ((((int)rule.FileSystemRights & 0x116) == 0x116) &&
                        rule.AccessControlType == AccessControlType.Deny)
                    {
                        //  Deny Access rule found
                        isWindowsDenied = true;
                    }
                }

                return !isWindowsDenied;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// A null or empty path gives false. A missing directory is created and returned as true
        /// without any ACL check, while an existing one is judged by IsDirectoryWritable. Creation
        /// failures are caught and become false.
        /// </summary>
        public bool CreateWritableDirectory(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            try
            {
                if (!this.DirectoryExists(path))
                {
                    this.CreateDirectory(path);
                    return true;
                }
                return this.IsDirectoryWritable(path);  // check if the directory exists but is read only.
            }
            catch (Exception e)
            {
                return false;
            }
        }
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public void CopyFile(string sourceFileName, string destFileName, bool overwrite)
        {
            File.Copy(sourceFileName, destFileName, overwrite);
        }

        public void DeleteFile(string path)
        {
            File.Delete(path);
        }

        /// <summary>
        /// Copies the entire file into memory so the file handle is closed before returning; the
        /// caller owns the stream, which starts at position 0. FileShare.Read admits other readers
        /// but not writers. A missing file throws at once, because FileMode.Open fails and that
        /// error is not among the retried ones.
        /// </summary>
        public Stream LoadFromFile(string path, int timeout)
        {
            var stream = new MemoryStream();
            using (var backing = AcquireFileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, timeout))
            {
                backing.CopyTo(stream);
                stream.Seek(0, SeekOrigin.Begin);
                return stream;
            }
        }

        /// <summary>
        /// Same as LoadFromFile, but it opens the file for asynchronous I/O and copies with
        /// CopyToAsync; ConfigureAwait(false) means continuations need not resume on the caller's
        /// context.
        /// </summary>
        public async Task<Stream> LoadFromFileAsync(string path, int timeout)
        {
            var stream = new MemoryStream();
            await using (var backing = await AcquireFileStreamAsync(path, FileMode.Open, FileAccess.Read, FileShare.Read, timeout).ConfigureAwait(false))
            {
                await backing.CopyToAsync(stream).ConfigureAwait(false);
                stream.Seek(0, SeekOrigin.Begin);
                return stream;
            }
        }

        /// <summary>
        /// FileMode.Create creates the file or truncates it, and FileShare.None keeps other openers
        /// out while writing. The source is rewound first, so it must be seekable, and it is
        /// written from its start whatever its position was.
        /// </summary>
        public void SaveToFile(string path, Stream content, int timeout)
        {
            using (var backing = AcquireFileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, timeout))
            {
                content.Seek(0, SeekOrigin.Begin);
                content.CopyTo(backing);
            }
        }

        public async System.Threading.Tasks.Task SaveToFileAsync(string path, Stream content, int timeout)
        {
            await using (var backing = await AcquireFileStreamAsync(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, timeout).ConfigureAwait(false))
            {
                content.Seek(0, SeekOrigin.Begin);
                await content.CopyToAsync(backing).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Loops until the open succeeds. A matching error thrown after timeout ms have elapsed is
        /// rethrown with its original stack, and any other exception escapes immediately. The check
        /// runs after each failure: with timeout 0, a failure at 0 ms elapsed still sleeps and
        /// retries once, and the next failure, at 1 ms or later, throws. A negative timeout throws
        /// on the first failure.
        /// </summary>
        private static FileStream AcquireFileStream(string path, FileMode mode, FileAccess access, FileShare share, int timeout)
        {
            var stopwatch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    // The buffer size is 4096 and useAsync is false; the async variant differs
                    // only in useAsync true and Task.Delay in place of Thread.Sleep.
                    return new FileStream(path, mode, access, share, 4096, false);
                }
                catch (IOException e) when ((e.HResult & 0xFFFF) == ERROR_SHARING_VIOLATION || (e.HResult & 0xFFFF) == ERROR_LOCK_VIOLATION)
                {
                    if (stopwatch.ElapsedMilliseconds > timeout)
                        throw;

                    Thread.Sleep(1); // allow other thread or process to close the fileStream
                }
                catch (UnauthorizedAccessException e)
                {
                    if (stopwatch.ElapsedMilliseconds > timeout)
                        throw;

                    Thread.Sleep(1); // allow other thread or process to close the fileStream
                }
            }
        }

        /// <summary>
        /// Mirrors AcquireFileStream but waits with Task.Delay, so no thread is blocked between
        /// attempts; each open attempt itself still runs synchronously.
        /// </summary>
        private async Task<FileStream> AcquireFileStreamAsync(string path, FileMode mode, FileAccess access, FileShare share, int timeout)
        {
            var stopwatch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    return new FileStream(path, mode, access, share, 4096, true);
                }
                catch (IOException e) when ((e.HResult & 0xFFFF) == ERROR_SHARING_VIOLATION || (e.HResult & 0xFFFF) == ERROR_LOCK_VIOLATION)
                {
                    if (stopwatch.ElapsedMilliseconds > timeout)
                        throw;

                    await Task.Delay(1).ConfigureAwait(false); // allow other thread or process to close the fileStream
                }
                catch (UnauthorizedAccessException e)
                {
                    if (stopwatch.ElapsedMilliseconds > timeout)
                        throw;

                    await Task.Delay(1).ConfigureAwait(false); // allow other thread or process to close the fileStream
                }
            }
        }
    }
}
