/*
 * Controls the tech preview tooltip through a visibility flag and a close call.
 */
namespace Horizon.Client.Contracts
{
    public interface ITechPreviewBannerInteraction
    {
        bool IsPreviewToolTipVisible { get; set; }

        void ClosePreviewToolTip();
    }
}
