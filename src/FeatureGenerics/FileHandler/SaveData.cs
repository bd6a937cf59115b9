/*
 * Root object of a saved XML file: tool identity attributes, device info, OEM write-protection
 * password and the list of features.
 */
namespace FeatureGenerics.FileHandler
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using FeatureGenerics.DataHandler;

    public class SaveData
    {
        [XmlIgnore]
        public static readonly int SAVE_DATA_VERSION = TableAccess.ReadInt(11);

        [XmlAttribute(AttributeName = "ToolType")]
        public string ToolType { get; set; } = "FeatureUpdaterTool";

        [XmlAttribute(AttributeName = "ToolVersion")]
        public string ToolVersion { get; set; } = "FeatureUpdaterTool";

        [XmlAttribute(AttributeName = "Version")]
        public int FileVersion { get => SAVE_DATA_VERSION; set => this.Version = value; }

        [XmlIgnore]
        public int Version { get; set; }

        public DeviceInfo DeviceInfo { get; set; } = new DeviceInfo();

        public OemWriteProtection OemWriteProtection { get; set; } = new OemWriteProtection();

        public List<FeatureData> Features { get; set; } = new List<FeatureData>();
    }
}
