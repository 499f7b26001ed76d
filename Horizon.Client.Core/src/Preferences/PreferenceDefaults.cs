/*
 * Provides range-checked defaults for a few numeric preferences and a file-backed store of key =
 * 'value' preferences. PreferenceFile owns the I/O: reads pass the file stream to the derived
 * ReadFromStream, and writes serialize through the derived WriteToStream into memory before the
 * bytes go to the file system. A shared counter skips re-reading the file while another load or
 * save is counted, and locker serializes the load-update-save sequences of Save(Action) and
 * SaveAsync. PreferenceKeyValueListFile loads on first access to Preferences, and its setters
 * change only that in-memory list until a save writes it out.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Horizon.Client.Extensions;
using System.Linq;

namespace Horizon.Client.Preferences
{
    /// <summary>
    /// Each getter maps an optional configured number to a usable one: null, or a value outside its
    /// inclusive min..max range, becomes the default rather than the nearest bound.
    /// </summary>
    class PreferenceDefaults
    {
        private const uint BENIT_DEFAULT_TCP_CONNECT_COUNT = 1;
        private const uint BENIT_DEFAULT_UDP_SEND_COUNT = 0;
        private const uint BENIT_MIN_TCP_CONNECTCOUNT = 1;
        private const uint BENIT_MAX_TCP_CONNECTCOUNT = 20;
        private const uint BENIT_MIN_UDP_SENDCOUNT = 0;
        private const uint BENIT_MAX_UDP_SENDCOUNT = 20;
        private const uint DEFAULT_MOUSE_MOVE_LATENCY_MSEC = 0;
        private const uint MIN_MOUSE_MOVE_LATENCY_MSEC = 0;
        private const uint MAX_MOUSE_MOVE_LATENCY_MSEC = 50;
        private const uint MIN_BLAST_CLOSE_TIMEOUT_MSEC = 0;
        private const uint MAX_BLAST_CLOSE_TIMEOUT_MSEC = 60000;
        private const uint DEFAULT_BLAST_CLOSE_TIMEOUT_MSEC = 2000;
        public const uint DecoderImageCacheSize = 256000;

        public static uint GetTcpCount(uint? count)
        {
            return GetRangedValue(count, BENIT_DEFAULT_TCP_CONNECT_COUNT, BENIT_MIN_TCP_CONNECTCOUNT, BENIT_MAX_TCP_CONNECTCOUNT);
        }

        public static uint GetUdpCount(uint? count)
        {
            return GetRangedValue(count, BENIT_DEFAULT_UDP_SEND_COUNT, BENIT_MIN_UDP_SENDCOUNT, BENIT_MAX_UDP_SENDCOUNT);
        }

        public static uint GetBlastCloseTimeout(uint? timeout)
        {
            return GetRangedValue(timeout, DEFAULT_BLAST_CLOSE_TIMEOUT_MSEC, MIN_BLAST_CLOSE_TIMEOUT_MSEC, MAX_BLAST_CLOSE_TIMEOUT_MSEC);
        }

        public static uint GetMouseMoveMaxLatency(uint? latency)
        {
            return GetRangedValue(latency, DEFAULT_MOUSE_MOVE_LATENCY_MSEC, MIN_MOUSE_MOVE_LATENCY_MSEC, MAX_MOUSE_MOVE_LATENCY_MSEC);
        }

        /// <summary>
        /// Through GetTcpCount: null gives 1, 5 gives 5, 25 gives 1 because it exceeds 20, and 0
        /// gives 1 because it is below 1. GetBlastCloseTimeout(70000) likewise gives 2000, not
        /// 60000.
        /// </summary>
        private static uint GetRangedValue(uint? value, uint defValue, uint minValue, uint maxValue)
        {
            value ??= defValue;
            value = value > maxValue || value < minValue ? defValue : value;

            return value.Value;
        }
    }

    /// <summary>
    /// An abstract class that represents a preference file, providing methods for loading and saving data to a file.
    /// </summary>
    public abstract class PreferenceFile : IDisposable
    {
        private const int TimeoutMs = 1000; // Timeout for file access operations
        private readonly string filePath; // The path of the preference file
        private readonly ILogger logger;  // Logger for logging file operations and exceptions
        /// <summary>
        /// Initial count 1, so only one read or write of the file runs at a time on this instance.
        /// It isn't reentrant, so code holding it must not start another load or save.
        /// </summary>
        private readonly SemaphoreSlim accessLock = new(1);

        /// <summary>
        /// Number of Load/Save operations currently counted on this instance. Reaching 1 on
        /// increment means no other is in progress, and only then is the file re-read before use.
        /// </summary>
        private int concurrency = 0;
        /// <summary>
        /// Held around the load-update-save sequence of Save(Action) and both halves of
        /// SaveAsyncCore so their updates and writes don't interleave; it is protected so derived
        /// types can take it too.
        /// </summary>
        protected object locker = new();

        // Abstract methods to be implemented by derived classes for reading and writing data to a stream
        protected abstract Task ReadFromStream(Stream stream);
        protected abstract Task WriteToStream(Stream stream);

        // Constructor that accepts the file path and logger factory
        public PreferenceFile(string filePath, ILoggerFactory loggerFactory)
        {
            this.filePath = filePath;
            this.logger = loggerFactory.GetLogger<PreferenceFile>();
        }

        // Gets the file path
        public string FilePath => filePath;

        /// <summary>
        /// Loads the preference file from disk.
        /// </summary>
        public virtual void Load()
        {
            // Only the call that raises the counter from 0 to 1 reads the file. A Load that
            // overlaps a counted operation, such as a Preferences access inside a Save(Action)
            // update, keeps the in-memory data instead.
            if (Interlocked.Increment(ref concurrency) == 1)
            {
                LoadFromFile();
            }
            Interlocked.Decrement(ref concurrency);
        }

        /// <summary>
        /// Saves the preference file to disk.
        /// </summary>
        public virtual void Save()
        {
            // Writes unconditionally; the counter is raised only so that a Load overlapping this
            // save skips its read.
            Interlocked.Increment(ref concurrency);
            SaveToFile();
            Interlocked.Decrement(ref concurrency);
        }

        /// <summary>
        /// Checks the argument on the caller's thread, then starts SaveAsyncCore without awaiting
        /// it. The locked load and update run before this returns, the file write runs later on a
        /// pool thread, and the caller gets no task to wait on.
        /// </summary>
        public void SaveAsync(Action updating)
        {
            ArgumentNullException.ThrowIfNull(updating);
            SaveAsyncCore(updating);
        }

        /// <summary>
        /// If the update throws, the counter is released, a warning is logged and nothing is
        /// written. When calls overlap, a write task that finds the counter above 1 skips saving;
        /// the last one sees 1 and writes the list with all updates applied.
        /// </summary>
        private async void SaveAsyncCore(Action updating)
        {
            lock (locker)
            {
                if (Interlocked.Increment(ref concurrency) == 1)
                {
                    LoadFromFile();
                }
                try
                {
                    updating.Invoke();
                }
                catch (Exception exception)
                {
                    Interlocked.Decrement(ref concurrency);
                    logger.For().Warn("Unable to update {file}: {error}.", filePath, exception.Message);
                    return;
                }
            }

            await Task.Run(() =>
            {
                lock (locker)
                {
                    if (concurrency == 1)
                    {
                        SaveToFile();
                    }
                    Interlocked.Decrement(ref concurrency);
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Load, update and write happen in one locked sequence, and the file is re-read only if no
        /// other operation is counted. If updating throws, nothing is written, finally still
        /// releases the counter, and the exception reaches the caller.
        /// </summary>
        public void Save(Action updating)
        {
            lock (locker)
            {
                if (Interlocked.Increment(ref concurrency) == 1)
                {
                    LoadFromFile();
                }
                try
                {
                    updating.Invoke();
                    SaveToFile();
                }
                finally
                {
                    Interlocked.Decrement(ref concurrency);
                }
            }
        }

        /// <summary>
        /// Blocks on the derived async reader while holding accessLock. Any exception from opening
        /// or parsing is logged and swallowed, so the in-memory state stays as it was.
        /// </summary>
        protected void LoadFromFile()
        {
            try
            {
                accessLock.Wait();
                using Stream stream = Essentials.FileSystem.Current.LoadFromFile(filePath, TimeoutMs);
                ReadFromStream(stream).GetAwaiter().GetResult();
            }
            catch (Exception exception)
            {
                logger.For().Warn("Unable to load {file}: {error}.", filePath, exception.Message);
                // Ignore
            }
            finally
            {
                accessLock.Release();
            }
        }

        protected async Task LoadFromFileAsync()
        {
            try
            {
                await accessLock.WaitAsync().ConfigureAwait(false);
                await using var stream = await Essentials.FileSystem.Current.LoadFromFileAsync(filePath, TimeoutMs).ConfigureAwait(false);
                await ReadFromStream(stream).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.For().Warn("Unable to load {file}: {error}.", filePath, exception.Message);
                // Ignore
            }
            finally
            {
                accessLock.Release();
            }
        }

        /// <summary>
        /// Serializes into a MemoryStream before taking accessLock, so the lock is held only around
        /// the file write and a serialization failure leaves the file untouched.
        /// </summary>
        protected void SaveToFile()
        {
            bool acquired = false;
            try
            {
                using var memory = new MemoryStream();

                WriteToStream(memory).GetAwaiter().GetResult();

                // Release runs only once Wait has succeeded.
                accessLock.Wait();
                acquired = true;
                Essentials.FileSystem.Current.SaveToFile(filePath, memory, TimeoutMs);
            }
            catch (Exception exception)
            {
                // A failed save is only logged: the caller isn't told, and the in-memory data
                // keeps the unsaved changes.
                logger.For().Warn("Unable to save to {file}: {error}, your new data will be lost.", filePath, exception.Message);
                // Ignore
            }
            finally
            {
                if (acquired) accessLock.Release();
            }
        }

        protected async Task SaveToFileAsync()
        {
            bool acquired = false;
            try
            {
                using var stream = new MemoryStream();

                await WriteToStream(stream).ConfigureAwait(false);

                await accessLock.WaitAsync().ConfigureAwait(false);
                acquired = true;
                await Essentials.FileSystem.Current.SaveToFileAsync(filePath, stream, TimeoutMs).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.For().Warn("Unable to save to {file}: {error}, your new data will be lost.", filePath, exception.Message);
                // Ignore
            }
            finally
            {
                if (acquired) accessLock.Release();
            }
        }

        public void Dispose()
        {
            accessLock.Dispose();
        }
    }

    /// <summary>
    /// A class that represents a preference file containing key-value pairs, providing methods for reading and writing data.
    /// </summary>
    public class PreferenceKeyValueListFile : PreferenceFile
    {
        public readonly ILogger logger; // Logger for logging file operations and exceptions
        /// <summary>
        /// Kept in file order and may hold several entries with one key. It is null until a read
        /// succeeds or the Preferences getter creates an empty list.
        /// </summary>
        private List<KeyValuePair<string, string>> preferences; // List of key-value pairs representing preferences

        // Gets the list of preferences, loading from file if necessary
        public List<KeyValuePair<string, string>> Preferences
        {
            get
            {
                // A null list triggers Load. If the read fails, or is skipped because another
                // operation is counted, preferences stays null and an empty list is created, after
                // which this getter no longer tries the file.
                if (preferences == null)
                {
                    Load();
                }
                return preferences ??= new List<KeyValuePair<string, string>>();
            }
        }

        // Constructor that accepts the file path and logger factory
        public PreferenceKeyValueListFile(string filePath, ILoggerFactory loggerFactory) : base(filePath, loggerFactory)
        {
            logger = loggerFactory.GetLogger<PreferenceKeyValueListFile>();
        }

        // Reads data from the stream and parses key-value pairs
        protected override async Task ReadFromStream(Stream stream)
        {
            StreamReader reader = null;
            var list = new List<KeyValuePair<string, string>>();

            try
            {
                // Matches key = 'value' or key = "value". The key is a run of characters other
                // than whitespace and '=', and the value is one or more characters up to the next
                // copy of the opening quote, so it may contain the other quote kind. The pattern
                // isn't anchored: the first such pair on a line is taken, trailing text is
                // ignored, and lines without one, including key = '', are skipped.
                var pattern = new System.Text.RegularExpressions.Regex(
                    @"\s*(?<key>[^\s=]+)\s*=\s*(?<quote>['""])(?<value>(?:(?!\k<quote>).)+)\k<quote>\s*");

                reader = new StreamReader(stream);
                for (; ; )
                {
                    var line = await reader.ReadLineAsync().ConfigureAwait(false);
                    if (line == null) break;
                    var match = pattern.Match(line);
                    if (match.Success)
                    {
                        var key = match.Groups["key"].Value;
                        var value = match.Groups["value"].Value;
                        list.Add(new KeyValuePair<string, string>(key, value));
                    }
                }
                // Assigned only after the whole stream is read, so an exception part-way leaves
                // the previous list in place.
                preferences = list;
            }
            catch (Exception exception)
            {
                logger.For().Warn("Failed to read: {error}, keep it as not changed.", exception.Message);
            }
            finally
            {
                reader?.Close();
            }
        }

        // Writes data to the stream by serializing key-value pairs
        protected override async Task WriteToStream(Stream stream)
        {
            // leaveOpen keeps the caller's MemoryStream open after the writer is disposed, so
            // SaveToFile can still pass it on.
            var writer = new StreamWriter(stream, leaveOpen: true);

            await using (writer.ConfigureAwait(false))
            {
                foreach (var (key, value) in Preferences)
                {
                    await writer.WriteLineAsync($"{key} = '{value}'").ConfigureAwait(false);
                }

                await writer.FlushAsync().ConfigureAwait(false);
            }
        }

        // Gets the value of the specified key, or a default value if the key is not found
        public virtual string GetString(string key, string defValue = null)
        {
            // Returns the first entry for the key. With none, FirstOrDefault yields a default pair
            // whose Value is null, so defValue is returned. Keys compare case-sensitively.
            return Preferences.FirstOrDefault(kvp => kvp.Key == key).Value ?? defValue;
        }

        // Gets the value of the specified key, or a default value if the key is not found
        public virtual T GetValue<T>(string key, T defValue = default)
        {
            // A missing key, a failed TryCastValue, or a conversion that yields null all give
            // defValue; only the first entry for the key is considered.
            return Preferences.FirstOrDefault(x => x.Key == key).Value is string value && value.TryCastValue(out T result)
                ? result ?? defValue : defValue;
        }

        // Gets the nullable value of the specified key, or a default value if the key is not found or the value is null
        public virtual T? GetNullableValue<T>(string key, T? defValue) where T : struct
        {
            return Preferences.FirstOrDefault(x => x.Key == key).Value is string value && value.TryCastValue(out T result)
                ? result : defValue;
        }

        // Sets the value of the specified key
        public void SetString(string key, string value)
        {
            // A null value is ignored, so SetValue(key, null) leaves an existing entry in place.
            // Otherwise all entries with the key are replaced by one appended at the end, which
            // moves the key to the end of the written file.
            if (value != null)
            {
                Preferences.RemoveAll(item => item.Key.Equals(key));
                Preferences.Add(new KeyValuePair<string, string>(key, value));
                logger.For().Trace("Preference {key} has been set to {value}", key, value);
            }
        }

        // Sets the value of the specified key
        public void SetValue(string key, object value)
        {
            SetString(key, value?.ToString());
        }

        // Gets the list of values associated with the specified key
        public virtual IEnumerable<string> GetValues(string key)
        {
            // Copies matching values in file order into a new list, so changing the result doesn't
            // touch Preferences; an absent key gives an empty list.
            var preferences = Preferences.Where(item => item.Key == key);
            var list = new List<string>();

            foreach (var item in preferences)
            {
                list.Add(item.Value);
            }

            return list;
        }

        // Sets the list of values associated with the specified key
        public void SetValues(string key, IEnumerable<string> values)
        {
            // Replaces all entries for the key with one per value, in the given order, so an empty
            // sequence removes the key; unlike SetString, null values aren't filtered out.
            Preferences.RemoveAll(item => item.Key.Equals(key));

            foreach (var value in values)
            {
                Preferences.Add(new KeyValuePair<string, string>(key, value));
                logger.For().Trace("Preference {key} has been set to {value}", key, value);
            }
        }
    }
}
