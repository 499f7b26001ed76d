namespace Horizon.Client.Contracts
{
    /// <summary>
    /// POCO object to control write data for the test tool.
    /// </summary>
    public interface ISupportInformation
    {
        /// <summary>
        /// Write-only: set the file path, then read the produced text through SupportText.
        /// </summary>
        string SupportTextFile { set; }

        string SupportText { get; }
    }
}
