/*
 * Enumerates the kinds of communication step: reads, writes with verification, verifies, resets
 * and error messages.
 */
namespace FeatureGenerics
{
	public enum CommunicationAction
	{
		Unknown = 0,
		Read = 1,
		Write = 2,
		WriteAndVerifyWrite = 3,
		WriteAndVerifyRead = 4,
		ErrorMessage = 5,
		Verify = 6,
		VerifyAndVerifyRead = 7,
		Reset = 8,
	}
}
