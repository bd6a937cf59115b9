/*
 * Represents one feature's identity, version and named items. The ItemData dictionary is skipped
 * by XML serialization and exposed instead as parallel key and value arrays, built fresh on each
 * read. The dictionary is rebuilt when the value array is assigned after the key array.
 */
namespace FeatureGenerics.DataHandler
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    public class FeatureData
    {
        private string[] _itemKeys;

        private FeatureItemData[] _itemValues;

        public FeatureData()
        {
            this.ItemData = new Dictionary<string, FeatureItemData>();
        }

        /// <summary>
        /// this copy constructor will only retain copies of FeatureId, FeatureIdExtension, FeatureVersion and ItemData
        /// </summary>
        public FeatureData(FeatureData featureData)
            : this(featureData.FeatureId, featureData.FeatureIdExtension, featureData.FeatureVersion)
        {
            foreach (var item in featureData.ItemData)
            {
                // Each item goes through the FeatureItemData copy constructor, so the copy's
                // tables are separate from the source's.
                this.ItemData.Add(string.Copy(item.Key), new FeatureItemData(item.Value));
            }
        }

        public FeatureData(string featureId, int? featureIdExtension, int featureVersion)
            : this()
        {
            this.FeatureId = featureId;
            this.FeatureIdExtension = featureIdExtension;
            this.FeatureVersion = featureVersion;
        }

        [XmlElement(ElementName = "FeatureName")]
        public string FeatureId { get; set; }

        public int FeatureVersion { get; set; }

        public int? FeatureIdExtension { get; set; }

        public string[] ItemKeys
        {
            get => this.ItemData.Keys.ToArray();
            // The keys are only stored here; the dictionary is rebuilt later, when ItemValues is
            // set.
            set => this._itemKeys = value;
        }

        public FeatureItemData[] ItemValues
        {
            get => this.ItemData.Values.ToArray();
            set
            {
                this._itemValues = value;
                // ItemKeys must already be assigned, since BuildDictionary pairs the stored key
                // array with this one.
                this.BuildDictionary();
            }
        }

        [XmlIgnore]
        public Dictionary<string, FeatureItemData> ItemData { get; set; }

        public void BuildDictionary()
        {
            this.ItemData.Clear();

            // Pairs by index: keys {"a","b"} with values {x,y} give a→x and b→y. More keys than
            // values throws IndexOutOfRangeException, extra values are ignored, and a repeated key
            // throws ArgumentException.
            for (var index = 0; index < this._itemKeys.Length; index++)
            {
                this.ItemData.Add(this._itemKeys[index], this._itemValues[index]);
            }
        }
    }
}
