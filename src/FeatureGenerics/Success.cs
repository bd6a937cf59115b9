/*
 * Enumerates operation outcomes, including nothing to execute and combined-feature errors.
 */
namespace FeatureGenerics
{
	public enum Success
	{
		UnKnown = 0,
		Success = 1,
		Failure = 2,
		NothingToExecute = 3,
		CombinedFeatureError = 4,
	}
}
