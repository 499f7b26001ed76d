/*
 * Support text exposed read-only, with its source file set write-only.
 */
namespace EvteTo.Horizon.Client.Contracts;

public interface ISupportInformation
{
  string SupportTextFile { set; }
  string SupportText { get; }
}
