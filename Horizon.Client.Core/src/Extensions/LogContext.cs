/*
 * Pairs a logger with the calling member's name and line number. The compiler supplies both
 * through the caller-info attributes when a caller leaves them out.
 */
using Microsoft.Extensions.Logging;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Horizon.Client.Extensions;

public class LogContext
{
    public ILogger Logger { get; private set; }
    public string MemberName { get; private set; }
    public int LineNumber { get; private set; }

    public LogContext(ILogger logger, [CallerMemberName] string? memberName = null, [CallerLineNumber] int lineNumber = 0)
    {
        this.Logger = logger;
        // memberName can only be null if a caller passes null on purpose. The null-forgiving
        // operator keeps the property non-nullable without a check.
        this.MemberName = memberName!;
        this.LineNumber = lineNumber;
    }
}
