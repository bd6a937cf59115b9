/*
 * Ok and Error are aliases equal to Valid and Invalid, so Warning is 3.
 */
namespace FeatureGenerics.ViewModel
{
    public enum ParameterStatus { Unknown, Valid, Invalid, Ok = Valid, Error = Invalid, Warning };
}
