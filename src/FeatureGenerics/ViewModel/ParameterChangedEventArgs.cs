/*
 * Names the parameter property a change event is about. Minimum and Maximum share the values of
 * Min and Max, and Any marks a general change.
 */
namespace FeatureGenerics.ViewModel
{
  using System;

  public class ParameterChangedEventArgs : EventArgs
  {
    public ParameterChangedEventArgs(PropertyName propertyThatChanged)
    {
      this.PropertyThatChanged = propertyThatChanged;
    }

    public PropertyName PropertyThatChanged { get; }

    public enum PropertyName
    {
      Value,
      Min,
      Max,
      Status,
      StatusMessage,
      Parameters,
      Any,
      PossibleSelectItems,
      Minimum = Min,
      Maximum = Max
    }
  }
}
