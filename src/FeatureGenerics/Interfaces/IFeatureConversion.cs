/*
 * Checks whether FeatureData can convert to a target version and converts it, adding warnings to a
 * caller-supplied list.
 */
using FeatureGenerics.DataHandler;
using System.Collections.Generic;

namespace FeatureGenerics.Interfaces
{
	public interface IFeatureConversion
	{
		bool ConversionPossible(FeatureData data, int targetVersion);
		void ConvertData(FeatureData data, int targetVersion, List<string> warnings);
	}
}
