/*
 * Tree node for serialized feature data: a name, an optional value and unit, and child nodes. A
 * null child list becomes a new empty one, so ItemValues is never null after construction.
 */
namespace FeatureGenerics.ViewModel
{
  using System.Collections.Generic;

  public class SerializedFeatureItemData
  {
    public SerializedFeatureItemData(string name, string value = "", string unit = "", List<SerializedFeatureItemData> itemValues = null)
    {
      this.ItemName = name;
      this.ItemValue = value;
      this.ItemUnit = unit;
      this.ItemValues = itemValues ?? new List<SerializedFeatureItemData>();
    }

    public List<SerializedFeatureItemData> ItemValues { get; private set; }

    public string ItemName { get; set; }

    public string ItemValue { get; private set; }

    public string ItemUnit { get; private set; }
  }
}
