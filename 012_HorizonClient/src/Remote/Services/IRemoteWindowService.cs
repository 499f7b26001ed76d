namespace Horizon.Client.Remote.Services;

public interface IRemoteWindowService
{
}
