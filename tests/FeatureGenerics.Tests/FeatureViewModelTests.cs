namespace FeatureGenerics.Tests
{
    using System.Collections.Generic;
    using System.Linq;

    using FeatureGenerics.ViewModel;

    using Xunit;

    public class FeatureViewModelTests
    {
        internal class DimmingViewModel : FeatureViewModel
        {
            public DimmingViewModel(string readableName = "Dimming {0}", int? featureIdExtension = 2)
                : base("Dimming", 3, readableName, featureIdExtension)
            {
                // The model's own rule: the level never stays below the minimum level.
                CorrectModelDelegate = model =>
                {
                    var dimming = (DimmingViewModel)model;
                    if (dimming.Level.Value < dimming.MinLevel.Value)
                        dimming.Level.Value = dimming.MinLevel.Value;
                };
            }

            public Parameter<int> Level => (Parameter<int>)Parameters["Level"];

            public Parameter<int> MinLevel => (Parameter<int>)Parameters["MinLevel"];

            public override object Clone()
            {
                var clone = new DimmingViewModel(ReadableName, FeatureIdExtension);
                clone.Copy(this);
                return clone;
            }

            public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
            {
                return EqualsWithParams(other, compareEnable, compareConfiguration);
            }

            public override void InitializeParameterDictionary()
            {
                Parameters = new Dictionary<string, Parameter>
                {
                    { "Level", new Parameter<int>("Level") { Max = 100, Value = 50, Unit = "%" } },
                    { "MinLevel", new Parameter<int>("MinLevel") { Max = 100, Value = 10, Unit = "%" } },
                };
            }
        }

        [Fact]
        public void ValidateAndCorrectClipsAndAppliesTheModelsRule()
        {
            var model = new DimmingViewModel();
            model.Level.Value = -5;
            model.MinLevel.Value = 130;

            model.ValidateAndCorrect();

            Assert.Equal(100, model.MinLevel.Value);
            Assert.Equal(100, model.Level.Value);
        }

        [Fact]
        public void ValidateMarksButLeavesTheValue()
        {
            var model = new DimmingViewModel();
            model.Level.Value = 130;

            model.Validate();

            Assert.Equal(130, model.Level.Value);
            Assert.False(model.IsValid);
            Assert.Equal("Level is above its maximum of 100.", model.Level.StatusMessage);
            Assert.True(model.MinLevel.IsValid);
        }

        [Fact]
        public void EqualsSeesParametersAndEnabledUnlessToldNotTo()
        {
            var model = new DimmingViewModel { HasEnabled = true };
            var other = new DimmingViewModel { HasEnabled = true };
            Assert.True(model.Equals(other));

            other.Level.Value = 60;
            Assert.False(model.Equals(other));
            Assert.True(model.ParametersAreEqualExcept(new List<string> { "Level" }, other));
            Assert.False(model.ParametersAreEqualExcept(new List<string> { "MinLevel" }, other));

            other.FeatureEnabled = true;
            Assert.True(model.EqualsWithParams(other, false, false));
            Assert.False(model.EqualsWithParams(other, true, false));
            Assert.False(model.Equals(other));

            other.Level.Value = 50;
            Assert.False(model.Equals(other));
            other.FeatureEnabled = false;
            Assert.True(model.Equals(other));
        }

        [Fact]
        public void SerializeGivesTheNameEnabledAndEachParameter()
        {
            var model = new DimmingViewModel { HasEnabled = true };

            var root = Assert.Single(model.Serialize());

            Assert.Equal("Dimming 2", root.ItemName);
            Assert.Equal(
                new[] { "Enabled False ", "Level 50 %", "MinLevel 10 %" },
                root.ItemValues.Select(item => $"{item.ItemName} {item.ItemValue} {item.ItemUnit}"));
            Assert.Equal("Dimming", new DimmingViewModel("Dimming", null).Serialize()[0].ItemName);
            Assert.Equal("Unnamed feature", Assert.Single(new DimmingViewModel(string.Empty).Serialize()).ItemName);
        }

        [Fact]
        public void ALimitChangeCorrectsTheModelAndAnnouncesTheParameter()
        {
            var model = new DimmingViewModel();
            var changed = new List<string>();
            model.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            model.SubscribeEvents();

            model.Level.Max = 40;

            Assert.Equal(40, model.Level.Value);
            Assert.Equal(new[] { "Level" }, changed);
        }

        [Fact]
        public void EventsFollowSuspendAndResume()
        {
            var model = new DimmingViewModel { HasEnabled = true };
            var replaced = 0;
            var enabledChanged = 0;
            model.ViewModelReplaced += (sender, e) => replaced++;
            model.FeatureEnabledChanged += (sender, e) => enabledChanged++;

            model.InvokeViewModelChanged();
            model.SuspendEvents();
            model.InvokeViewModelChanged();
            Assert.Equal(1, replaced);
            model.InvokeViewModelChanged(true);
            Assert.Equal(2, replaced);
            model.ResumeEvents();
            model.InvokeViewModelChanged();
            Assert.Equal(3, replaced);

            model.FeatureEnabled = true;
            model.FeatureEnabled = true;
            Assert.Equal(1, enabledChanged);
        }
    }
}
