/*
 * Keeps a preference file as a list of text lines, one entry per line, loaded lazily the first
 * time Preferences is read. ReadFromStream turns the stream into trimmed lines and WriteToStream
 * writes them back one per line. Add and Remove pass their edit to the base class's SaveAsync as a
 * callback, while InsertBrokerHistoryAtFirst reorders the list in memory only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Preferences;

public class PreferenceListFile : PreferenceFile
{
    private readonly ILogger? logger;

    /// <summary>
    /// Stays null until a read succeeds or the getter falls back to an empty list; a failed read
    /// leaves it unchanged.
    /// </summary>
    private List<string>? preferences;

    public List<string> Preferences
    {
        get
        {
            if (preferences is null)
            {
                Load();
            }

            // If Load did not fill the field, an empty list is created and kept, so later reads do
            // not call Load again.
            return preferences ?? (preferences = new List<string>());
        }
    }

    public PreferenceListFile(string filePath, ILoggerFactory loggerFactory) : base(filePath, loggerFactory)
    {
        logger = loggerFactory.GetLogger<PreferenceListFile>();
    }

    protected override async Task ReadFromStream(Stream stream)
    {
        StreamReader? reader = null;
        try
        {
            reader = new StreamReader(stream);
            var listFromFile = new List<string>();
            while (true)
            {
                var line = await reader.ReadLineAsync().ConfigureAwait(false);
                if (line is null)
                {
                    break;
                }
            
                // Each line is trimmed, so leading and trailing spaces never survive a round trip,
                // and blank lines are kept as empty strings.
                listFromFile.Add(line.Trim());
            }

            // Assigned only after the whole stream has been read, so a failure part-way through
            // keeps the previous list intact.
            preferences = listFromFile;
        }
        catch (Exception ex)
        {
            logger?.For().Warn("Failed to read: {error}, keep it as not changed.", ex.Message);
        }
        finally
        {
            // Closing the reader also closes the stream it wraps.
            reader?.Close();
        }
    }

    protected override async Task WriteToStream(Stream stream)
    {
        // leaveOpen keeps the stream open after the writer is disposed, so the caller that
        // supplied it still owns it.
        var writer = new StreamWriter(stream, leaveOpen: true);
        try
        {
            foreach (var line in Preferences)
            {
                await writer.WriteLineAsync(line).ConfigureAwait(false);
            }

            await writer.FlushAsync().ConfigureAwait(false);
        }
        finally
        {
            if(writer is not null)
                await writer.DisposeAsync();
        }
    }

    public void Add(string value)
    {
        if (value is null)
        {
            return;
        }

        // Duplicates are detected with List.Contains, which is an exact, case-sensitive match, and
        // no save is requested for them.
        if (!Preferences.Contains(value))
        {
            SaveAsync(() => Preferences.Add(value));
            logger?.For().Trace("Preference {value} has been added to file.", value);
        }
    }

    public void Remove(string value)
    {
        if (value is not null)
        {
            SaveAsync(() => Preferences.Remove(value));
            logger?.For().Trace("Preference {value} has been removed from the file.", value);
        }
    }

    public void InsertBrokerHistoryAtFirst(string server)
    {
        if (server is not null)
        {
            // Removes only the first match and then inserts at index 0, so [a, b, c] with b
            // becomes [b, a, c]; SaveAsync is not called here.
            Preferences.Remove(server);
            Preferences.Insert(0, server);
            logger?.For().Trace("Recent {server} has been inserted as the first entry of view-recent-broker.", server);
        }
    }
}
