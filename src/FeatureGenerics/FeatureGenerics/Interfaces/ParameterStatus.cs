namespace FeatureGenerics.ViewModel
{
    public enum ParameterStatus { Unknown, Valid, Invalid };
}
