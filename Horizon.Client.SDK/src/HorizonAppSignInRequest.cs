/*
 * Contract for an app sign-in request: a settable Show flag plus a width and a height.
 */
namespace Horizon.Client.SDK
{
    public interface HorizonAppSignInRequest
    {
        bool Show { get; set; }

        double Width { get; set; }

        double Height { get; set; }
    }
}
