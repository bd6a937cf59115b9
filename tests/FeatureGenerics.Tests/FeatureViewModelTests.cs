/*
 * Checks a DimmingViewModel's validation, equality, serialization and event rules through its
 * public members. Each test builds a new model through Dimming, so no state passes between tests.
 * The limits the asserts rely on, such as a level maximum of 100, come from that model.
 */
namespace FeatureGenerics.Tests
{
    using System.Collections.Generic;
    using System.Linq;

    using Example;

    using Xunit;

    public class FeatureViewModelTests
    {
        private static DimmingViewModel Dimming(bool hasEnabled = false)
        {
            // A new model on every call keeps one test's changes out of the others.
            return new DimmingViewModel(3, "Dimming {0}", 2) { HasEnabled = hasEnabled };
        }

        [Fact]
        public void ValidateAndCorrectClipsAndAppliesTheModelsRule()
        {
            var model = Dimming();
            model.Level.Value = -5;
            model.MinLevel.Value = 130;

            // Level -5 and MinLevel 130 both end at 100. MinLevel is clipped down to its maximum,
            // and Level is brought up to MinLevel rather than only to its own minimum.
            model.ValidateAndCorrect();

            Assert.Equal(100, model.MinLevel.Value);
            Assert.Equal(100, model.Level.Value);
        }

        [Fact]
        public void ValidateMarksButLeavesTheValue()
        {
            var model = Dimming();
            model.Level.Value = 130;

            model.Validate();

            // Validate only marks the parameter; unlike ValidateAndCorrect, it leaves 130 in
            // place.
            Assert.Equal(130, model.Level.Value);
            Assert.False(model.IsValid);
            Assert.Equal("Level is above its maximum of 100.", model.Level.StatusMessage);
            Assert.True(model.MinLevel.IsValid);
        }

        [Fact]
        public void EqualsSeesParametersAndEnabledUnlessToldNotTo()
        {
            var model = Dimming(true);
            var other = Dimming(true);
            Assert.True(model.Equals(other));

            other.Level.Value = 60;
            Assert.False(model.Equals(other));
            // Leaving out the only differing parameter makes the models equal again; leaving out
            // another one does not.
            Assert.True(model.ParametersAreEqualExcept(new List<string> { "Level" }, other));
            Assert.False(model.ParametersAreEqualExcept(new List<string> { "MinLevel" }, other));

            other.FeatureEnabled = true;
            // With both flags false, the differing Level and FeatureEnabled are both ignored;
            // turning the first flag on makes a difference count.
            Assert.True(model.EqualsWithParams(other, false, false));
            Assert.False(model.EqualsWithParams(other, true, false));
            Assert.False(model.Equals(other));

            // Matching Level alone is not enough: equality only returns once FeatureEnabled
            // matches too.
            other.Level.Value = 100;
            Assert.False(model.Equals(other));
            other.FeatureEnabled = false;
            Assert.True(model.Equals(other));
        }

        [Fact]
        public void SerializeGivesTheNameEnabledAndEachParameter()
        {
            var model = Dimming(true);

            var root = Assert.Single(model.Serialize());

            // The name format "Dimming {0}" with 2 gives "Dimming 2".
            Assert.Equal("Dimming 2", root.ItemName);
            Assert.Equal(
                new[] { "Enabled False ", "Minimum level 1 %", "Light level 100 %", "Fade time 0 s", "Name Light " },
                root.ItemValues.Select(item => $"{item.ItemName} {item.ItemValue} {item.ItemUnit}"));
            Assert.Equal("Dimming", new DimmingViewModel(3, "Dimming").Serialize()[0].ItemName);
            // An empty name falls back to the "Unnamed feature" text.
            Assert.Equal("Unnamed feature", Assert.Single(new DimmingViewModel(3, string.Empty).Serialize()).ItemName);
        }

        [Fact]
        public void ALimitChangeCorrectsTheModelAndAnnouncesTheParameter()
        {
            var model = Dimming();
            var changed = new List<string>();
            model.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            model.SubscribeEvents();

            // Level starts at 100, so lowering its maximum to 40 makes the subscribed model clip
            // it to 40 and raise PropertyChanged once, for "Level".
            model.Level.Max = 40;

            Assert.Equal(40, model.Level.Value);
            Assert.Equal(new[] { "Level" }, changed);
        }

        [Fact]
        public void EventsFollowSuspendAndResume()
        {
            var model = Dimming(true);
            var replaced = 0;
            var enabledChanged = 0;
            model.ViewModelReplaced += (sender, e) => replaced++;
            model.FeatureEnabledChanged += (sender, e) => enabledChanged++;

            model.InvokeViewModelChanged();
            model.SuspendEvents();
            // While events are suspended, this ordinary call is dropped, but the forced call with
            // true below still raises ViewModelReplaced.
            model.InvokeViewModelChanged();
            Assert.Equal(1, replaced);
            model.InvokeViewModelChanged(true);
            Assert.Equal(2, replaced);
            model.ResumeEvents();
            model.InvokeViewModelChanged();
            Assert.Equal(3, replaced);

            model.FeatureEnabled = true;
            // Setting the same value twice raises FeatureEnabledChanged only once, for the change
            // from false to true.
            model.FeatureEnabled = true;
            Assert.Equal(1, enabledChanged);
        }
    }
}
