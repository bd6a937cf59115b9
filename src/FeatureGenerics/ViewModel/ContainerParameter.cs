/*
 * Groups child parameters of one type under a single parameter, so the group's status, validity,
 * equality and serialization come from its children. The container subscribes to its list's
 * CollectionChanged event and re-raises it as its own change with PropertyName.Any. The list
 * raises that event on add, remove, clear and replace, and when any child changes. Copy and Clone
 * give the container its own clones of the other's children.
 */
namespace FeatureGenerics.ViewModel
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public class ContainerParameter<T> : Parameter
    where T : Parameter
  {
    // Member variables

    private ParameterList<T> _parameters = new ParameterList<T>();

    // Constructors/Deconstructors

    public ContainerParameter(string name, string readableName = "")
      : base(name, readableName)
    {
      this._parameters.CollectionChanged += this.InvokeParameterChanged;
    }

    /// <summary>
    /// Copy constructor used by Clone: children are cloned before the handler is attached, so
    /// building the copy raises no change events. The _status and _message fields are not set here.
    /// </summary>
    private ContainerParameter(ContainerParameter<T> containerParameter)
      : base(containerParameter.Name, containerParameter.ReadableName)
    {
      foreach (T parameter in containerParameter.Parameters)
      {
        this._parameters.Add((T)parameter.Clone());
      }

      this._parameters.CollectionChanged += this.InvokeParameterChanged;
      this.Unit = containerParameter.Unit;
    }

    // Properties

    public override string StatusMessage => this._parameters.Aggregate(
      string.Empty, (current, parameter) => current + parameter.StatusMessage) + this._message;

    /// <summary>
    /// Gets or sets Parameters.
    /// </summary>
    public ParameterList<T> Parameters
    {
      get
      {
        return this._parameters;
      }

      set
      {
        // An equal list, meaning SequenceEqual finds the same elements in the same order, is
        // ignored. Otherwise the handler moves from the old list to the new one. A null value
        // throws from SequenceEqual.
        if (!this._parameters.SequenceEqual(value))
        {
          this._parameters.CollectionChanged -= this.InvokeParameterChanged;
          this._parameters = value;
          this._parameters.CollectionChanged += this.InvokeParameterChanged;
          this.InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.Parameters);
        }
      }
    }

    public override bool IsValid
    {
      get
      {
        var isValid = true;

        // An Error set on the container itself decides the result. Otherwise every child must be
        // valid, so an empty container counts as valid.
        if (this._status == ParameterStatus.Error)
        {
          return false;
        }

        foreach (var p in this.Parameters)
        {
          isValid &= p.IsValid;
        }

        return isValid;
      }
    }

    // Functions

    /// <summary>
    /// Sets the parameter properties to match the other specified Parameter.
    /// </summary>
    /// <param name="other">
    /// The other parameter.
    /// </param>
    public override void Copy(Parameter other)
    {
      // Throws InvalidCastException unless other is a ContainerParameter of the same T. The
      // handler is detached while rebuilding, so Clear and each Add raise nothing, and one Any
      // change is raised at the end.
      var otherContainerParameterCast = (ContainerParameter<T>)other;
      this._parameters.CollectionChanged -= this.InvokeParameterChanged;
      this._parameters.Clear();
      foreach (var parameter in otherContainerParameterCast.Parameters)
      {
        this._parameters.Add((T)parameter.Clone());
      }

      this._status = otherContainerParameterCast.Status;
      this._message = otherContainerParameterCast.StatusMessage;
      this.Unit = other.Unit;
      this.Name = other.Name;
      this.ReadableName = other.ReadableName;
      this._parameters.CollectionChanged += this.InvokeParameterChanged;
      this.InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.Any);
    }

    public override object Clone()
    {
      return new ContainerParameter<T>(this);
    }

    public override string ToString()
    {
      var message = string.Empty;
      foreach (var parameter in this.Parameters)
      {
        message += string.Format($"{parameter.Name}: {parameter}{Environment.NewLine}");
      }

      return message;
    }

    /// <summary>
    /// Implements "IEquatable{T}"
    /// </summary>
    /// <param name="other">Comparison parameter.</param>
    /// <returns>True if equal else false.</returns>
    public override bool Equals(Parameter other)
    {
      if (!(other is ContainerParameter<T> otherConvertedParameter))
      {
        return false;
      }

      // Children are compared pairwise by position, so [a, b] and [b, a] differ. The containers'
      // own names are not compared.
      if (this._parameters.Count != otherConvertedParameter._parameters.Count)
      {
        return false;
      }
      else
      {
        var returnValue = true;
        for (int i = 0; i < this._parameters.Count; i++)
        {
          returnValue &= this._parameters[i].Equals(otherConvertedParameter._parameters[i]);
        }

        return returnValue;
      }
    }

    /// <summary>
    /// Clips the parameter values to match the parameters limits.
    /// </summary>
    public override void Clip()
    {
      foreach (var parameter in this.Parameters)
      {
        parameter.Clip();
      }

      // Children are clipped first, then only the container's own status and message are reset.
      this._status = ParameterStatus.Ok;
      this._message = string.Empty;
    }

    /// <summary>
    /// Validates the parameter values and parameter limits.
    /// </summary>
    public override void Validate()
    {
      // They both can be changed without invoking the assigned event.
      // WARNING: Changes made to the viewModel without invoking the ParameterChanged event will be lost!
      this._message = string.Empty;
      this._status = ParameterStatus.Ok;

      // With no children the container stays Ok. Otherwise each child is validated before its
      // IsValid is read, and an invalid child with an empty message sets Error but adds no text.
      if (!this.Parameters.Any())
      {
        return;
      }

      var validationMessages = new List<string>();
      foreach (var parameter in this.Parameters)
      {
        parameter.Validate();
        if (!parameter.IsValid)
        {
          this._status = ParameterStatus.Error;
          if (!string.IsNullOrEmpty(parameter.StatusMessage))
          {
            validationMessages.Add(parameter.StatusMessage);
          }
        }
      }

      this._message = string.Join(Environment.NewLine, validationMessages.ToArray());
    }

    public override SerializedFeatureItemData Serialize()
    {
      // The item name is ReadableName, value and unit stay empty, and each child's data is nested
      // in list order.
      var parameterData = new SerializedFeatureItemData(this.ReadableName);

      foreach (var parameter in this.Parameters)
      {
        parameterData.ItemValues.Add(parameter.Serialize());
      }

      return parameterData;
    }

    private void InvokeParameterChanged(object sender, EventArgs eventArgs)
    {
      this.InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.Any);
    }
  }
}
