/*
 * Turns a settings string into an AllSessionsDisconnectedBehavior value, or null when the string
 * is blank or unrecognized.
 */
using Horizon.Client.Contracts;

namespace Horizon.Client.Extensions;

public static class AllSessionsDisconnectedBehaviorExtensions
{
    /// <summary>
    /// 从字符串中解析 AllSessionsDisconnectedBehavior 枚举
    /// </summary>
    /// <param name="this">要解析的字符串，为枚举名称（不区分大小写）</param>
    /// <returns>对应的 AllSessionsDisconnectedBehavior 值，如果解析失败则返回 null</returns>
    public static AllSessionsDisconnectedBehavior? ParseAllSessionsDisconnectedBehavior(this string? @this)
    {
        if (string.IsNullOrWhiteSpace(@this))
            return null;

        // Matching ignores case, and Enum.TryParse also accepts numeric text, including numbers
        // the enum does not define.
        if (Enum.TryParse<AllSessionsDisconnectedBehavior>(@this, true, out var result))
            return result;

        return null;
    }
}
