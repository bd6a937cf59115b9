/*
 * Abstract base for a feature's view model, holding an enabled flag and a name-keyed dictionary of
 * Parameter objects, with change events, equality, serialization and validation built on them.
 * Subclasses fill Parameters in InitializeParameterDictionary, which the constructor calls. Once
 * SubscribeEvents has hooked each parameter, a change to the selectable items, minimum or maximum
 * runs ValidateAndCorrect, and every change raises PropertyChanged with the parameter's name.
 * Validation itself is delegated to a ViewModelValidator whose delegates subclasses set.
 */
using FeatureGenerics.Validator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace FeatureGenerics.ViewModel
{
    public abstract class FeatureViewModel : INotifyPropertyChanged, IEquatable<FeatureViewModel>, ICloneable, IFeatureSerializable
    {
        protected bool _enabled;
        private readonly ViewModelValidator _validator;
        /// <summary>
        /// Read by Equals to skip the enabled flag or the parameters; both stay true except during
        /// an EqualsWithParams call.
        /// </summary>
        private bool _compareConfiguration;
        private bool _compareEnable;

        public event EventHandler FeatureEnabledChanged;
        public event EventHandler ViewModelReplaced;
        public event PropertyChangedEventHandler PropertyChanged;

        protected FeatureViewModel(string featureId, int featureVersion, string readableName, int? featureIdExtension = null)
        {
            FeatureId = featureId;
            FeatureVersion = featureVersion;
            ReadableName = readableName;
            FeatureIdExtension = featureIdExtension;
            _validator = new ViewModelValidator();
            _compareEnable = true;
            _compareConfiguration = true;
            FireEvents = true;
            // Runs from the base constructor, so an override executes before the subclass
            // constructor body has assigned anything.
            InitializeParameterDictionary();
        }

        public virtual bool FeatureEnabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                // Writes are ignored entirely when HasEnabled is false, and FeatureEnabledChanged
                // fires only when the value actually changes.
                if (HasEnabled)
                {
                    if (value != _enabled)
                    {
                        _enabled = value;
                        InvokeFeatureEnabledChanged();
                    }
                }
            }
        }
        /// <summary>
        /// In the code here this flag gates only ViewModelReplaced; PropertyChanged and
        /// FeatureEnabledChanged are raised regardless.
        /// </summary>
        public bool FireEvents { get; private set; }

        public string ReadableName { get; }
        public string FeatureId { get; private set; }
        public int FeatureVersion { get; private set; }

        public int? FeatureIdExtension { get; }
        public bool HasEnabled { get; set; }
        /// <summary>
        /// A model with an empty Parameters dictionary counts as valid, since All returns true on
        /// no elements.
        /// </summary>
        public virtual bool IsValid => Parameters.All(p => p.Value.IsValid);

        public Dictionary<string, Parameter> Parameters { get; set; }

        public abstract object Clone();

        protected ViewModelValidator.ValidateModel ValidateModelDelegate { set => _validator.ValidateModelDelegate = value; }
        protected ViewModelValidator.CorrectModel CorrectModelDelegate { set => _validator.CorrectModelDelegate = value; }
        protected ViewModelValidator Validator => _validator;

        public bool EqualsWithParams(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            // The flags are set just for the Equals call and then reset to true, not to their
            // earlier values.
            _compareEnable = compareEnable;
            _compareConfiguration = compareConfiguration;
            var equals = Equals(other);
            _compareEnable = true;
            _compareConfiguration = true;
            return equals;
        }
        public abstract bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration);

        public bool Equals(FeatureViewModel other)
        {
            if (other == null)
                return false;

            // With equal counts and _compareConfiguration false, parameter names are never
            // checked, so models with different parameter sets can compare equal.
            if (other.Parameters.Count != Parameters.Count)
                return false;

            var equals = true;
            equals &= HasEnabled == other.HasEnabled;
            // HasEnabled is compared even when _compareEnable is false; only the enabled value
            // itself is skipped.
            if (_compareEnable)
                equals &= _enabled == other._enabled;
            if (_compareConfiguration)
            {
                foreach (var item in Parameters)
                {
                    var name = item.Key;
                    var param = item.Value;
                    if (!other.Parameters.ContainsKey(name))
                        return false;

                    var otherParam = other.Parameters[name];
                    equals &= otherParam.Equals(param);
                }
            }
            equals &= FeatureVersion == other.FeatureVersion;

            if (!equals)
                return false;

            // The subclass hook is reached only when every base comparison has passed.
            return ExtendedEquals(other);
        }

        public virtual List<SerializedFeatureItemData> Serialize()
        {
            if (string.IsNullOrEmpty(ReadableName))
                return new List<SerializedFeatureItemData>() { new SerializedFeatureItemData(Strings.ViewModel_UnnamedFeature, "", "", null) };

            var data = new List<SerializedFeatureItemData>();
            // ReadableName serves as a format string, so "Output {0}" with extension 2 becomes
            // "Output 2".
            var name = FeatureIdExtension.HasValue ? string.Format(ReadableName, FeatureIdExtension.Value) : ReadableName;
            var root = new SerializedFeatureItemData(name, "", "", null);
            if (HasEnabled)
                root.ItemValues.Add(new SerializedFeatureItemData(Strings.ViewModel_Enabled, FeatureEnabled.ToString(), "", null));

            foreach (var item in Parameters)
                root.ItemValues.Add(item.Value.Serialize());

            data.Add(root);

            return data;
        }

        public void SuspendEvents()
        {
            FireEvents = false;
        }

        public void ResumeEvents()
        {
            FireEvents = true;
        }

        public void InvokeViewModelChanged(bool forceFireEvent = false)
        {
            if (ViewModelReplaced != null)
            {
                // Raised only when someone has subscribed, and then only if events are not
                // suspended or the caller forces it.
                if (FireEvents || forceFireEvent)
                {
                    ViewModelReplaced.Invoke(this, new EventArgs());
                }
            }
        }

        public virtual void Copy(FeatureViewModel model)
        {
            HasEnabled = model.HasEnabled;
            // Suspension state is copied too, so copying from a suspended model leaves this one
            // suspended.
            FireEvents = model.FireEvents;
            FeatureVersion = model.FeatureVersion;
            // Written to the field directly, bypassing the HasEnabled check and
            // FeatureEnabledChanged.
            _enabled = model.FeatureEnabled;
            foreach (var item in model.Parameters)
            {
                var name = item.Key;
                var param = item.Value;

                // Each source parameter must exist here under the same name, or the indexer throws
                // KeyNotFoundException.
                Parameters[name].Copy(param);
            }
        }
        public abstract void InitializeParameterDictionary();

        public void Validate()
        {
            _validator.Validate(this);
        }

        public void ValidateAndCorrect()
        {
            _validator.ValidateAndCorrect(this);
        }

        public bool ParametersAreEqualExcept(List<string> parameterNamesToSkip, FeatureViewModel other)
        {
            var equals = true;
            // Skipped names still count toward this size check, so both dictionaries must be the
            // same size.
            if (Parameters.Count != other.Parameters.Count)
                return false;

            foreach (var item in Parameters)
            {
                if (parameterNamesToSkip.Contains(item.Key))
                    continue;

                if (!other.Parameters.ContainsKey(item.Key))
                    return false;

                var otherParam = other.Parameters[item.Key];
                var param = item.Value;
                equals &= param.Equals(otherParam);
            }

            return equals;
        }

        /// <summary>
        /// Base implementation adds no extra conditions; Equals calls it last.
        /// </summary>
        public virtual bool ExtendedEquals(FeatureViewModel other)
        {
            return true;
        }

        public virtual void SubscribeEvents()
        {
            // Each call adds another handler, so subscribing twice makes ParameterChanged run
            // twice per change.
            foreach (var parameter in Parameters.Values)
                parameter.ParameterChanged += ParameterChanged;
        }

        public virtual void UnsubscribeEvents()
        {
            // Detaches from the parameters currently in the dictionary; ones removed since
            // subscribing keep their handler.
            foreach (var parameter in Parameters.Values)
                parameter.ParameterChanged -= ParameterChanged;
        }

        protected void InvokeFeatureEnabledChanged()
        {
            if (FeatureEnabledChanged == null)
                return;

            FeatureEnabledChanged.Invoke(this, new EventArgs());
        }

        protected void InvokePropertyChanged(string paramName)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged.Invoke(this, new PropertyChangedEventArgs(paramName));
        }

        protected virtual void ParameterChanged(object sender, ParameterChangedEventArgs eventArgs)
        {
            // Only these three properties can make current values fall outside their allowed range
            // or set, so only they trigger correction.
            switch (eventArgs.PropertyThatChanged)
            {
                case ParameterChangedEventArgs.PropertyName.PossibleSelectItems:
                case ParameterChangedEventArgs.PropertyName.Minimum:
                case ParameterChangedEventArgs.PropertyName.Maximum:
                    ValidateAndCorrect();
                    break;
            }

            // The sender must be a Parameter; its Name becomes the PropertyChanged name.
            var param = (Parameter)sender;
            InvokePropertyChanged(param.Name);
        }
    }

}
