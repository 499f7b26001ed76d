/*
 * Creates or opens a file, writes an XML root into it and keeps the handle open until disposed.
 * DeleteOnClose means closing the handle removes the file, and ReadWrite sharing lets other
 * processes read and rewrite it while it is held.
 */
namespace Horizon.Client.InterProcess;

using System;
using System.IO;
using System.Xml.Linq;

public class PidFile : IPidFile, IDisposable
{
    public string FilePath { get; private init; }

    readonly FileStream? file;

    private bool disposed = false;

    public PidFile(string filePath, XElement root)
    {
        this.FilePath = filePath;

        this.file = new FileStream(
            filePath,
            FileMode.OpenOrCreate,
            FileAccess.ReadWrite,
            FileShare.ReadWrite,
            bufferSize: 4096,
            FileOptions.WriteThrough | FileOptions.SequentialScan | FileOptions.DeleteOnClose);

        root.Save(this.file);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (this.disposed)
        {
            return;
        }

        if (disposing)
        {
            this.file?.Close();
        }

        this.disposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
    }
}
