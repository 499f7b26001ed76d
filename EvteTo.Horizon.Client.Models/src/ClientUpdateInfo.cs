/*
 * Copies update details from an SDK update record into a settable object and translates the SDK
 * checksum type into the contracts enum. Each property is a plain get and set over its backing
 * field, so values can be changed after construction.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models
{
    internal class ClientUpdateInfo : IClientUpdateInfo
    {
        private string updateURL;
        private bool updateProvided;
        private string packageChecksum;
        private EvteTo.Horizon.Client.Contracts.ChecksumType checksumType;

        public string UpdateURL
{
            get {
                return this.updateURL;
            }
            set {
                this.updateURL = value;
            }
        }

        public bool UpdateProvided
        {
            get
            {
                return this.updateProvided;
            }
            set
            {
                this.updateProvided = value;
            }
        }

        public string PackageChecksum
        {
            get
            {
                return this.packageChecksum;
            }
            set
            {
                this.packageChecksum = value;
            }
        }

        public ChecksumType ChecksumType
        {
            get
            {
                return this.checksumType;
            }
            set
            {
                this.checksumType = value;
            }
        }

        /// <summary>
        /// A null record returns early, leaving the URL and checksum null, UpdateProvided false and
        /// checksumType at the enum's zero value.
        /// </summary>
        public ClientUpdateInfo(SDK.IHorizonClientUpdateInfo updateInfo)
{
            if (updateInfo == null)
            {
                return;
            }

            updateURL = updateInfo.UpdateURL;
            updateProvided = updateInfo.UpdateProvided;
            packageChecksum = updateInfo.PackageChecksum;
            // MD5 and SHA256 map to their namesakes, while NONE and any unlisted SDK value become
            // ChecksumType.NONE, so an unrecognised algorithm is reported as having no checksum.
            switch (updateInfo.ChecksumType)
            {
                case SDK.HorizonChecksumType.HorizonChecksumTypeNONE:
                    this.checksumType = ChecksumType.NONE;
                    break;

                case SDK.HorizonChecksumType.HorizonChecksumTypeMD5:
                    this.checksumType = ChecksumType.MD5;
                    break;

                case SDK.HorizonChecksumType.HorizonChecksumTypeSHA256:
                    this.checksumType = ChecksumType.SHA256;
                    break;
                default:
                    this.checksumType = ChecksumType.NONE;
                    break;
            }
        }
    }
}
