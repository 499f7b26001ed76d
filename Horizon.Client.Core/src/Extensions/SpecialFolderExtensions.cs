/*
 * Builds a path under a system special folder from the given sub-directory names, creates any
 * missing directories along it, and returns the path.
 */
#region


#endregion

namespace Horizon.Client.Extensions;

public static class SpecialFolderExtensions
{
    #region Public Methods

    public static string Create(this Environment.SpecialFolder specialFolder, params string[] subDirs)
    {
        var parts = new List<string> { Environment.GetFolderPath(specialFolder) };
        parts.AddRange(subDirs);

        var path = Path.Combine(parts.ToArray());
        if (!Directory.Exists(path))
        {
            // CreateDirectory creates every missing level of the path in one call.
            Directory.CreateDirectory(path);
        }

        return path;
    }

    #endregion Public Methods
}
