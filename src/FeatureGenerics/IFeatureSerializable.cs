/*
 * Lets an implementer turn its state into a list of serialized feature items.
 */
using System.Collections.Generic;
using FeatureGenerics.ViewModel;

internal interface IFeatureSerializable
{
	List<SerializedFeatureItemData> Serialize();
}
