/*
 * Two static read-only dictionaries map fixed integer keys, one to resource names and one to
 * integer values. Callers pass a key and get back the entry stored under it. Both lookups use the
 * dictionary indexer, so a key that is not in a table throws KeyNotFoundException instead of
 * returning a default.
 */
using System.Collections.Generic;

/// <summary>
/// The assembly's table of names, looked up by the number the code passes.
/// </summary>
internal static class ResourceKeys
{
	/// <summary>
	/// Built once, when the class is first used. The keys must stay distinct, because a duplicate
	/// key in a collection initializer makes Add throw and the type initializer fail.
	/// </summary>
	private static readonly Dictionary<int, string> names = new Dictionary<int, string>
	{
		{ 15883, "FeatureGenerics.Strings" },
		{ 15907, "DataHandler_ErrorTitle" },
		{ 16222, "ViewModel_Enabled" },
		{ 16079, "Parameter_AboveMaximum" },
		{ 16107, "Parameter_BelowMinimum" },
		{ 16007, "Parameter_LongerThanMaximumLength" },
		{ 16041, "Parameter_ShorterThanMinimumLength" },
		{ 14667, "Parameter_MaximumBelowMinimum" },
		{ 14696, "ViewModel_UnnamedFeature" },
		{ 15643, "FeatureGenerics.FeatureGenericStrings" },
		{ 15809, "DataHandler_Error_CommunicationFailure" },
		{ 15846, "DataHandler_Error_FeatureDataIsInvalid" },
		{ 15759, "DataHandler_Error_LoadedDataIsNotValid" },
		{ 15796, "DataHandler_Error_UnsupportedDataVersion" },
		{ 15455, "DataHandler_Error_WhileLoadingFeatureValues" },
		{ 15371, "DataHandler_Ok" },
		{ 15384, "Script_FeatureValueNotWithinRange" },
		{ 15418, "Validator_IncorrectModelProvided" },
		{ 15581, "Validator_InvalidInputCharacter" },
		{ 15613, "Validator_ViewModelIsNull" },
		{ 15511, "Validator_ViewModelTypeIncorrect" },
		{ 15542, "ViewModel_Degrees" },
		{ 16200, "ViewModel_Degrees_sec" },
		{ 16240, "ViewModel_HalfMinutes" },
		{ 16134, "ViewModel_Hertz" },
		{ 16150, "ViewModel_Hours" },
		{ 16166, "ViewModel_Kelvin" },
		{ 16185, "ViewModel_Lumens" },
		{ 16328, "ViewModel_Lux" },
		{ 16342, "ViewModel_MilliAmpere" },
		{ 16364, "ViewModel_MilliSeconds" },
		{ 16261, "ViewModel_Minutes" },
		{ 16279, "ViewModel_Ohm" },
		{ 16293, "ViewModel_Percentage" },
		{ 16312, "ViewModel_Seconds" },
		{ 15946, "ViewModel_Steps" },
		{ 15962, "ViewModel_Volts" },
		{ 15978, "ViewModel_Watts" },
		{ 15994, "ViewModel_YYWW" },
	};

	/// <summary>
	/// Returns the name stored under number. An unknown number throws KeyNotFoundException, so
	/// every key a caller passes needs an entry in the table above.
	/// </summary>
	public static string GetName(int number)
	{
		return names[number];
	}
}

/// <summary>
/// The assembly's table of numbers, looked up by the number the code passes.
/// </summary>
internal static class TableAccess
{
	/// <summary>
	/// Holds a single entry, so 11 is the only key ReadInt can resolve.
	/// </summary>
	private static readonly Dictionary<int, int> numbers = new Dictionary<int, int>
	{
		{ 11, 1 },
	};

	/// <summary>
	/// Uses the same indexer lookup as GetName, so any key other than 11 throws
	/// KeyNotFoundException.
	/// </summary>
	public static int ReadInt(int number)
	{
		return numbers[number];
	}
}
