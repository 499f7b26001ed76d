/*
 * A USB device whose int Vid and Pid match ISession's auto-connect pairs.
 */
namespace EvteTo.Horizon.Client.Contracts;

public interface IUsbDevice
{
  long Id { get; }
  string Name { get; }
  int Vid { get; }
  int Pid { get; }
  UsbDeviceState State { get; }
  bool Connect();
  bool Disconnect();

  public event EventHandler Connected;
  public event EventHandler Disconnected;
  }
