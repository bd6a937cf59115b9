/*
 * Holds XML-serializable settings: a short address and a Groups container whose strings serialize
 * as repeated Group elements.
 */
namespace FeatureGenerics.DataHandler
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class DaliSettings
    {
        [XmlIgnore]
        public static readonly int DaliSettingsVersion = 1;

        [XmlAttribute(AttributeName = "Version")]
        public int FileVersion { get => DaliSettingsVersion; set => this.Version = value; }

        [XmlIgnore]
        public int Version { get; set; }

        public string ShortAddress { get; set; }

        public Groups Groups { get; set; } = new Groups();
    }

    public class Groups
    {
        public string Status { get; set; }

        [XmlElement("Group")]
        public List<string> Group { get; set; } = new List<string>();
    }
}
