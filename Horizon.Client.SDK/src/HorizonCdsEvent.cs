using System;

namespace Horizon.Client.SDK
{
	/// <summary>
	/// These are the events which may be reported by the client CDS module via its updataEventCallback.
	/// </summary>
	public enum HorizonCdsEvent
	{
		///<summary>Connected</summary>
		Connected = 1,
		///<summary>New client version found</summary>
		NewVersionFound,
		///<summary>Already latest version</summary>
		AlreadyLatestVersion,
		///<summary>Progress start</summary>
		ProgressStart,
		///<summary>Downloading</summary>
		Downloading,
		///<summary>Verifying</summary>
		Verifying,
		///<summary>Extracting</summary>
		Extracting,
		///<summary>Installing</summary>
		Installing,
		///<summary>Downloaded</summary>
		Downloaded,
		///<summary>Download failed</summary>
		DownloadFailed,
		///<summary>Installed</summary>
		Installed,
		///<summary>Install failed</summary>
		InstallFailed,
		///<summary>Aborted</summary>
		Aborted,
	}

	/// <summary>Type of the hz cds event delegate.</summary>
	internal delegate void HorizonCdsEventDelegate(
		HorizonCdsEvent cdsEvent,
		IntPtr args,
		IntPtr userData);
}
