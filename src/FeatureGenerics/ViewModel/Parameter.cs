/*
 * Holds a named, validated setting: the abstract base keeps the name, readable name, unit, status
 * and status message and raises ParameterChanged when status or message change, while the generic
 * subclass adds a value with lower and upper bounds. Setting Value, Min or Max resets the stored
 * status to Unknown, and Status reports anything but Valid as Invalid, so a parameter reads as
 * invalid until Validate or Clip sets it Valid again. When T is string, Min and Max hold integer
 * text and act as length limits, while bool values skip bound checks.
 */
using System;

namespace FeatureGenerics.ViewModel
{
    /// <summary>
    /// Modified parameter class that uses generics
    /// </summary>
    public abstract class Parameter : ICloneable, IEquatable<Parameter>
    {
        /// <summary>
        /// Starts as Valid; the generic setters lower it to Unknown on each change.
        /// </summary>
        protected ParameterStatus _status = ParameterStatus.Valid;
        protected string _message = string.Empty;

        protected Parameter(string name, string readableName = "")
        {
            Name = name;
            ReadableName = string.IsNullOrEmpty(readableName) ? name : readableName;
        }

        public ParameterStatus Status
        {
            // A stored Unknown is reported as Invalid here, since IsValid in the generic subclass
            // is true only for a stored Valid.
            get => _status == ParameterStatus.Valid && IsValid ? _status : ParameterStatus.Invalid;
            set
            {
                if (_status == value)
                    return;

                _status = value;
                InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.Status);
            }
        }

        public virtual string StatusMessage
        {
            get => _message;
            set
            {
                if (_message == value)
                    return;

                _message = value;
                InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.StatusMessage);
            }
        }
        
        public string Unit { get; set; }
        
        public string Name { get; set; }

        public string ReadableName { get; set; }

        public abstract bool IsValid { get; }

        public event EventHandler<ParameterChangedEventArgs> ParameterChanged;
        
        /// <summary>
        /// Determines if the parameter is equal to another parameter
        /// </summary>
        public abstract bool Equals(Parameter other);

        /// <summary>
        /// Copies the values from another parameter into this parameter
        /// </summary>
        public abstract void Copy(Parameter other);

        /// <summary>
        /// Clones the parameter
        /// </summary>
        public abstract object Clone();


        /// <summary>
        /// Clips the value of the parameter and sets the status accordingly
        /// </summary>
        public abstract void Clip();

        /// <summary>
        /// Validates the value of the parameter
        /// </summary>
        public abstract void Validate();

        /// <summary>
        /// Serializes the feature item
        /// </summary>
        public abstract SerializedFeatureItemData Serialize();

        protected void InvokeParameterChanged(ParameterChangedEventArgs.PropertyName propertyName)
        {
            // Copying the handler to a local first means a listener that unsubscribes between the
            // null check and the call cannot cause a null invocation.
            var handler = ParameterChanged;

            handler?.Invoke(this, new ParameterChangedEventArgs(propertyName));
        }
    }

    public partial class Parameter<T> : Parameter where T : IComparable, IEquatable<T>
    {
        public delegate void UpdateBoundariesForOtherParameter();

        private T _value;
        private T _min;
        private T _max;

        public Parameter(string valueName, string readableValueName = "")
            : base(valueName, readableValueName)
        {
        }

        private Parameter(Parameter<T> param)
            : base(param.Name, param.ReadableName)
        {
            _min = param.Min;
            Unit = param.Unit;
            _status = param.Status;
            _message = param.StatusMessage;
            _max = param.Max;
            _value = param.Value;
        }

        /// <summary>
        /// Callback that gets invoked whenever the value of the parameter is set
        /// </summary>
        public UpdateBoundariesForOtherParameter UpdateBoundaries { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        public virtual T Value
        {
            get => _value;
            set
            {
                var valueChanged = false;

                // A null current value always takes the new one, even a null, because CompareTo
                // cannot be called on null.
                if (IsNullValue(_value) || _value.CompareTo(value) != 0)
                {
                    // The field is written directly, so no Status event fires for the reset to
                    // Unknown.
                    _value = value;
                    _status = ParameterStatus.Unknown;
                    valueChanged = true;
                }

                // Runs on every assignment, even when the value is unchanged, so dependent bounds
                // are refreshed each time.
                UpdateBoundaries?.Invoke();

                if (valueChanged)
                    InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.Value);
            }
        }

        /// <summary>
        /// Minimum value of the parameter
        /// </summary>
        public T Min
        {
            get => _min;
            set
            {
                if (!IsNullValue(_min) && _min.CompareTo(value) == 0)
                    return;

                _min = value;

                // For string parameters the bounds are compared as parsed integers, not as text,
                // so "10" counts as larger than "9".
                if (IsOfType(Min, typeof(string)))
                {
                    // With Max "5" and Min set to "8", Max is raised to "8"; a null Max simply
                    // takes Min.
                    if (IsNullValue(_max) || int.Parse(_max.ToString()) < int.Parse(_min.ToString()))
                    {
                        _max = _min;
                    }
                }
                else if (IsLessThan(Max, _min))
                    _max = Min;

                _status = ParameterStatus.Unknown;
                InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.Min);
            }
        }

        /// <summary>
        /// Maximum value of the parameter
        /// </summary>
        public T Max
        {
            get => _max;
            set
            {
                if (!IsNullValue(_max) && _max.CompareTo(value) == 0)
                {
                    return;
                }

                _max = value;

                if (IsOfType(Max, typeof(string)))
                {
                    // Mirrors the Min setter: with Min "8" and Max set to "5", Min drops to "5",
                    // so Min never exceeds Max.
                    if (!IsNullValue(_min) && int.Parse(_min.ToString()) > int.Parse(_max.ToString()))
                    {
                        _min = _max;
                    }
                }
                else if (IsLessThan(Max, Min))
                    _min = _max;

                _status = ParameterStatus.Unknown;
                InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.Max);
            }
        }


        public override bool IsValid => _status == ParameterStatus.Valid;

        public override void Copy(Parameter other)
        {
            // The cast throws InvalidCastException when the other parameter has a different T.
            var otherParameter = (Parameter<T>) other;
            // Fields are written directly, so no ParameterChanged events fire, and the source's
            // Status getter turns a stored Unknown into Invalid.
            _status = otherParameter.Status;
            _message = otherParameter.StatusMessage;
            _min = otherParameter.Min;
            _value = otherParameter.Value;
            _max = otherParameter.Max;
            Unit = other.Unit;
            Name = other.Name;
            ReadableName = other.ReadableName;
        }

        public override object Clone()
        {
            // Goes through the private copying constructor, which copies bounds, value, unit,
            // status and message but not the UpdateBoundaries callback or event subscribers.
            return new Parameter<T>(this);
        }

        public override bool Equals(Parameter other)
        {
            // Only Value, Min and Max decide equality; the two-argument Equals is the static
            // object.Equals, which accepts nulls on either side.
            return other is Parameter<T> otherParameter
                && Equals(Value, otherParameter.Value)
                && Equals(Min, otherParameter.Min)
                && Equals(Max, otherParameter.Max);
        }

        public override string ToString()
        {
            return Value?.ToString();
        }

        /// <summary>
        /// Enforces the use of min and max
        /// </summary>
        public override void Clip()
        {
            // Status starts as Valid and only a string shorter than Min changes it; no change
            // events fire here.
            _status = ParameterStatus.Valid;
            _message = string.Empty;

            if (IsOfType(Value, typeof(bool)))
                return;

            if (IsOfType(Value, typeof(string)))
            {
                if (IsLongerThan(Value, Max))
                {
                    // Cuts a string to the Max length: "abcdef" with Max "4" becomes "abcd",
                    // converted back to T through ParseValue.
                    string converted = Value.ToString().Substring(0, int.Parse(Max.ToString()));
                    _value = ParseValue(converted);
                }

                // A string that is too short cannot be padded, so it is only flagged as Invalid.
                if (IsShorterThan(Value, Min))
                {
                    _status = ParameterStatus.Invalid;
                    _message = string.Format(Strings.Parameter_ShorterThanMinimumLength, Name, Min);
                }

                return;
            }

            // Numbers are clamped into range: with Min 0 and Max 10, a value of -3 becomes 0 and
            // 12 becomes 10.
            if (IsLessThan(Value, Min))
                _value = Min;

            if (IsGreaterThan(Value, Max))
                _value = Max;
        }

        public override void Validate()
        {
            if (IsOfType(Value, typeof(bool)))
            {
                _status = ParameterStatus.Valid;
                _message = string.Empty;
                return;
            }

            // Strings are checked against the Max length before the Min length, and the first
            // failure sets the message and returns.
            if (IsOfType(Value, typeof(string)))
            {
                if (IsLongerThan(Value, Max))
                {
                    _status = ParameterStatus.Invalid;
                    _message = string.Format(Strings.Parameter_LongerThanMaximumLength, Name, Max);
                    return;
                }

                if (IsShorterThan(Value, Min))
                {
                    _status = ParameterStatus.Invalid;
                    _message = string.Format(Strings.Parameter_ShorterThanMinimumLength, Name, Min);
                    return;
                }

                _status = ParameterStatus.Valid;
                _message = string.Empty;
                return;
            }

            // Unknown acts as a marker for "no failure found" and is turned into Valid at the end.
            _status = ParameterStatus.Unknown;

            // Inverted bounds are reported before any check of the value against them.
            if (IsLessThan(Max, Min))
            {
                _status = ParameterStatus.Invalid;
                _message = string.Format(Strings.Parameter_MaximumBelowMinimum, Name, Max, Min);
            }
            else if (IsLessThan(Value, Min))
            {
                _status = ParameterStatus.Invalid;
                _message = string.Format(Strings.Parameter_BelowMinimum, Name, Min);
            }
            else if (IsGreaterThan(Value, Max))
            {
                _status = ParameterStatus.Invalid;
                _message = string.Format(Strings.Parameter_AboveMaximum, Name, Max);
            }

            if (_status != ParameterStatus.Invalid)
            {
                _status = ParameterStatus.Valid;
                _message = string.Empty;
            }
        }

        public override SerializedFeatureItemData Serialize()
        {
            // The value is written as text, or null when there is no value.
            return new SerializedFeatureItemData(ReadableName, Value?.ToString(), Unit);
        }

        private static bool IsGreaterThan<TComparable>(TComparable value, TComparable other) where TComparable : IComparable
        {
            // Calls CompareTo on the first argument, so that argument must not be null.
            return value.CompareTo(other) > 0;
        }

        private static bool IsLessThan<TComparable>(TComparable value, TComparable other) where TComparable : IComparable
        {
            return value.CompareTo(other) < 0;
        }

        private static bool IsLongerThan(T value, T other)
        {
            if (IsNullValue(value) || IsNullValue(other))
                return false;

            // The bound is parsed as an int, so its text must be a whole number or int.Parse
            // throws a FormatException.
            return value.ToString().Length > int.Parse(other.ToString());
        }

        private static bool IsShorterThan(T value, T other)
        {
            if (IsNullValue(value) || IsNullValue(other))
                return false;

            return value.ToString().Length < int.Parse(other.ToString());
        }

        private static bool IsNullValue(T value)
        {
            // For value types such as int or bool this is false for every value.
            return value == null;
        }

        private static bool IsOfType(T value, Type type)
        {
            // Uses the runtime type of the value, falling back to the declared T when the value is
            // null.
            return (IsNullValue(value) ? typeof(T) : value.GetType()) == type;
        }

        private static T ParseValue(string value)
        {
            // For a string T this returns the text as it is; other types are converted through
            // IConvertible.
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
