/*
 * Maps between FeatureData and a view model, with flags choosing what loads or saves, plus a
 * pre-save validity check.
 */
using FeatureGenerics.ViewModel;

namespace FeatureGenerics.DataHandler
{
	public interface IFileDataHandler
	{
		string FeatureId { get; }

		FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration);
		FeatureData GetFeatureData(bool allowSaving);
		bool IsDataValidForSaving();
	}
}
