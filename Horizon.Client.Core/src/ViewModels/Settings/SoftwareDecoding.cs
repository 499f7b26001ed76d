/*
 * Settings enum with three software decoding choices: Blast and H264, Blast only, or H264 only.
 */
namespace Horizon.Client.ViewModels.Settings;

public enum SoftwareDecoding {
    BlastAndH264, BlastOnly, H264Only
}
