/*
 * Checks Parameter and ContainerParameter on their own: validation messages, clipping, equality,
 * cloning and change events. It also checks how ViewModelUtility combines several statuses. Level
 * builds an int parameter bounded from 10 to 100, and each test starts from new instances.
 */
namespace FeatureGenerics.Tests
{
    using System.Collections.Generic;

    using FeatureGenerics.ViewModel;

    using Xunit;

    public class ParameterTests
    {
        private static Parameter<int> Level(int value)
        {
            return new Parameter<int>("Level") { Max = 100, Min = 10, Value = value };
        }

        [Fact]
        public void ValidateNamesTheLimitThatIsBrokenAndClipBringsTheValueBack()
        {
            var parameter = Level(120);
            // Validate alone marks the parameter Invalid and names the broken limit. Clip then
            // moves the value back to that limit and makes the parameter valid again.
            parameter.Validate();
            Assert.False(parameter.IsValid);
            Assert.Equal(ParameterStatus.Invalid, parameter.Status);
            Assert.Equal("Level is above its maximum of 100.", parameter.StatusMessage);

            parameter.Clip();
            Assert.Equal(100, parameter.Value);
            Assert.True(parameter.IsValid);

            parameter.Value = 5;
            parameter.Validate();
            Assert.Equal("Level is below its minimum of 10.", parameter.StatusMessage);
            parameter.Clip();
            Assert.Equal(10, parameter.Value);
        }

        [Fact]
        public void StringLimitsAreLengths()
        {
            // For a string, Max and Min are lengths written as text, so Clip cuts "Luminaire" to
            // its first five characters, "Lumin".
            var name = new Parameter<string>("Name") { Max = "5", Min = "3", Value = "Luminaire" };
            name.Validate();
            Assert.Equal("Name is longer than its maximum length of 5.", name.StatusMessage);
            name.Clip();
            Assert.Equal("Lumin", name.Value);
            Assert.True(name.IsValid);

            name.Value = "L";
            // Clip cannot lengthen a string, so the one-character value stays too short and
            // invalid.
            name.Clip();
            Assert.False(name.IsValid);
            Assert.Equal("Name is shorter than its minimum length of 3.", name.StatusMessage);

            // With no value set, neither Validate nor Clip marks anything invalid, and the
            // serialized value stays null.
            var unset = new Parameter<string>("Unset") { Max = "5" };
            unset.Validate();
            unset.Clip();
            Assert.True(unset.IsValid);
            Assert.Null(unset.Serialize().ItemValue);
        }

        [Fact]
        public void EqualsComparesValueAndLimitsAndCopiesAreEqual()
        {
            var parameter = Level(50);
            Assert.True(parameter.Equals(Level(50)));
            Assert.False(parameter.Equals(Level(60)));
            // Equal values with different limits are not equal, and neither are the same numbers
            // held in a Parameter<long>.
            Assert.False(parameter.Equals(new Parameter<int>("Level") { Max = 90, Min = 10, Value = 50 }));
            Assert.False(parameter.Equals(new Parameter<long>("Level") { Max = 100, Min = 10, Value = 50 }));

            var clone = (Parameter<int>)parameter.Clone();
            Assert.True(clone.Equals(parameter));
            var copy = Level(0);
            // Copy takes over the source's value and limits, so the target becomes equal to the
            // source.
            copy.Copy(parameter);
            Assert.True(copy.Equals(parameter));
        }

        [Fact]
        public void ChangesAreAnnouncedAndUpdateBoundariesRunsOnEverySet()
        {
            var parameter = Level(50);
            var changes = new List<ParameterChangedEventArgs.PropertyName>();
            parameter.ParameterChanged += (sender, e) => changes.Add(e.PropertyThatChanged);
            var boundaryUpdates = 0;
            parameter.UpdateBoundaries = () => boundaryUpdates++;

            // Setting 60 a second time raises no second Value event. UpdateBoundaries still runs
            // on both Value sets and not on Min or Max, giving the count of 2.
            parameter.Value = 60;
            parameter.Value = 60;
            parameter.Min = 20;
            parameter.Max = 90;

            Assert.Equal(
                new[] { ParameterChangedEventArgs.PropertyName.Value, ParameterChangedEventArgs.PropertyName.Minimum, ParameterChangedEventArgs.PropertyName.Maximum },
                changes);
            Assert.Equal(2, boundaryUpdates);
        }

        [Fact]
        public void ContainerActsOnItsChildrenAsOne()
        {
            var container = new ContainerParameter<Parameter<int>>("Channels");
            var collectionChanges = 0;
            container.Parameters.CollectionChanged += (sender, e) => collectionChanges++;
            // Each Add raises CollectionChanged once.
            container.Parameters.Add(Level(50));
            container.Parameters.Add(Level(200));
            Assert.Equal(2, collectionChanges);

            container.Validate();
            Assert.False(container.IsValid);
            // The container's message includes the failing child's message, here from the second
            // child at 200.
            Assert.Contains("Level is above its maximum of 100.", container.StatusMessage);

            var clone = (ContainerParameter<Parameter<int>>)container.Clone();
            Assert.True(clone.Equals(container));
            container.Clip();
            Assert.True(container.IsValid);
            Assert.Equal(100, container.Parameters[1].Value);
            // The clone was taken before Clip, so it keeps 200 and no longer equals the container.
            Assert.False(clone.Equals(container));

            clone.Copy(container);
            Assert.True(clone.Equals(container));
            // Copy brings over the clipped values, and with them the valid status.
            Assert.True(clone.IsValid);
            var serialized = container.Serialize();
            Assert.Equal("Channels", serialized.ItemName);
            // Serializing gives one item per child, with each value as text.
            Assert.Equal(new[] { "50", "100" }, serialized.ItemValues.ConvertAll(item => item.ItemValue));
        }

        [Fact]
        public void CombinedStatusGivesTheWorstStatusAndEachMessageOnce()
        {
            var first = Level(200);
            var second = Level(300);
            first.Validate();
            second.Validate();
            var valid = Level(50);
            valid.Validate();

            // Each failing child reports Invalid on its own, yet the combined status is Error, and
            // their shared message appears only once.
            var status = ViewModelUtility.GetCombinedUniqueStatus(new List<Parameter> { valid, first, second }, out var message);
            Assert.Equal(ParameterStatus.Error, status);
            Assert.Equal("Level is above its maximum of 100.", message);

            ViewModelUtility.GetCombinedStatus(new List<Parameter> { first, second }, out message);
            // GetCombinedStatus keeps duplicates, so the two equal messages come back as two lines
            // split by a newline.
            Assert.Equal(2, message.Split('\n').Length);

            // A list of valid parameters gives Ok and an empty message.
            Assert.Equal(ParameterStatus.Ok, ViewModelUtility.GetCombinedStatus(new List<Parameter> { valid }, out message));
            Assert.Equal(string.Empty, message);
        }
    }
}
