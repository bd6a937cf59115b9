/*
 * Keeps the four Dimming parameters in the base class's Parameters dictionary, keyed by their
 * property names. Each typed property looks up its entry and casts it on every access. The
 * constructor installs a correction rule, and Clone builds the copy through that constructor, so
 * the copy carries the rule too.
 */
using System.Collections.Generic;
using FeatureGenerics;
using FeatureGenerics.ViewModel;

namespace Example
{
    public class DimmingViewModel : FeatureViewModel
    {
        public DimmingViewModel(int featureVersion, string readableName, int? featureIdExtension = null)
            : base(DimmingPlugin.Id, featureVersion, readableName, featureIdExtension)
        {
            // The model's own rule: the level never stays below the minimum level.
            CorrectModelDelegate = model =>
            {
                var dimming = (DimmingViewModel)model;
                // Example: with minimum level 10 and level 5, the level becomes 10; a level at or
                // above the minimum is left alone.
                if (dimming.Level.Value < dimming.MinLevel.Value)
                    dimming.Level.Value = dimming.MinLevel.Value;
            };
        }

        /// <summary>
        /// The key must match the one used in InitializeParameterDictionary, which nameof keeps in
        /// step.
        /// </summary>
        public Parameter<int> MinLevel => (Parameter<int>)Parameters[nameof(MinLevel)];

        public Parameter<int> Level => (Parameter<int>)Parameters[nameof(Level)];

        public Parameter<int> FadeTime => (Parameter<int>)Parameters[nameof(FadeTime)];

        public Parameter<string> Name => (Parameter<string>)Parameters[nameof(Name)];

        public override object Clone()
        {
            // The clone takes the same version, readable name and id extension, which the
            // constructor needs before the values are copied.
            var clone = new DimmingViewModel(FeatureVersion, ReadableName, FeatureIdExtension);
            clone.Copy(this);
            return clone;
        }

        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            return EqualsWithParams(other, compareEnable, compareConfiguration);
        }

        public override void InitializeParameterDictionary()
        {
            // Defaults are minimum level 1, level 100, fade time 0 and name "Light"; both levels
            // range from 1 to 100, and fade time goes up to 60. The name's Max is tied to
            // DimmingScript.NameLength, the size of the name field in the bank.
            Parameters = new Dictionary<string, Parameter>
            {
                { nameof(MinLevel), new Parameter<int>(nameof(MinLevel), "Minimum level") { Max = 100, Min = 1, Value = 1, Unit = FeatureGenericStrings.ViewModel_Percentage } },
                { nameof(Level), new Parameter<int>(nameof(Level), "Light level") { Max = 100, Min = 1, Value = 100, Unit = FeatureGenericStrings.ViewModel_Percentage } },
                { nameof(FadeTime), new Parameter<int>(nameof(FadeTime), "Fade time") { Max = 60, Value = 0, Unit = FeatureGenericStrings.ViewModel_Seconds } },
                { nameof(Name), new Parameter<string>(nameof(Name)) { Max = DimmingScript.NameLength.ToString(), Min = "1", Value = "Light" } },
            };
        }
    }
}
