/*
 * Carries a device's name and version strings.
 */
namespace FeatureGenerics.DataHandler
{
    public class DeviceInfo
    {
        public DeviceInfo()
        {
        }

        /// <summary>
        /// Copies both strings; a null argument throws NullReferenceException.
        /// </summary>
        public DeviceInfo(DeviceInfo deviceInfo)
        {
            this.DeviceName = deviceInfo.DeviceName;
            this.DeviceVersion = deviceInfo.DeviceVersion;
        }

        public string DeviceName { get; set; }

        public string DeviceVersion { get; set; }
    }
}
