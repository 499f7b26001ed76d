/*
 * Loads the optional error-footer text from a file. It returns an empty string when the path is
 * null or empty, the file doesn't exist, the file is empty, or reading throws, so callers can
 * treat empty as no footer. Text longer than MaxLength is cut to its first MaxLength characters.
 * Each outcome is logged, but only when a logger is passed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Preferences;

public static class ErrorFooterFileReader
{
    public const string PolicyKeyName = "ErrorFooterTextFile";
    public const int MaxLength = 2048;

    public static string Read(string filePath, ILogger logger = null)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            logger?.For().Debug("Error footer: no file path configured, footer disabled.");
            return string.Empty;
        }

        if (!FileSystem.Current.FileExists(filePath))
        {
            logger?.For().Warn("Error footer: configured file not found at {FilePath}, footer disabled.", filePath);
            return string.Empty;
        }

        try
        {
            string content = FileSystem.Current.ReadAllText(filePath);
            if (string.IsNullOrEmpty(content))
            {
                logger?.For().Debug("Error footer: file is empty at {FilePath}, footer disabled.", filePath);
                return string.Empty;
            }
            // A 3000-character file returns its first 2048 characters with a warning, while a file
            // of exactly 2048 takes the else branch unchanged.
            if (content.Length > MaxLength)
            {
                logger?.For().Warn("Error footer: text at {FilePath} is {Length} chars, truncating to {MaxLength}.", filePath, content.Length, MaxLength);
                content = content.Substring(0, MaxLength);
            }
            else
            {
                logger?.For().Debug("Error footer: loaded {CharCount} chars from {FilePath}.", content.Length, filePath);
            }

            return content;
        }
        catch (Exception error)
        {
            logger?.For().Exception(error, "Error footer: failed to read file at {FilePath}, footer disabled.", filePath);
            return string.Empty;
        }
    }
}
