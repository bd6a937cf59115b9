/*
 * Uses reflection to check that every string property of the two resource classes returns
 * non-empty text, and pins a few known texts so that a key cannot silently map to a different
 * entry.
 */
namespace FeatureGenerics.Tests
{
    using System.Linq;
    using System.Reflection;

    using Xunit;

    public class StringsTests
    {
        [Theory]
        [InlineData(typeof(Strings))]
        [InlineData(typeof(FeatureGenericStrings))]
        public void EveryPropertyReturnsItsText(System.Type resources)
        {
            // NonPublic is included so that internal resource properties are checked as well.
            var texts = resources.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(property => property.PropertyType == typeof(string))
                .ToList();

            Assert.NotEmpty(texts);
            // The property name is passed as the failure message, so a failing run names the empty
            // key.
            Assert.All(texts, property => Assert.False(string.IsNullOrEmpty((string)property.GetValue(null)), property.Name));
        }

        [Fact]
        public void TextsComeFromTheirOwnKeys()
        {
            Assert.Equal("Enabled", Strings.ViewModel_Enabled);
            // Both classes have a ViewModel_Enabled key, and each one is checked on its own.
            Assert.Equal("Enabled", FeatureGenericStrings.ViewModel_Enabled);
            Assert.Equal("%", FeatureGenericStrings.ViewModel_Percentage);
            Assert.Equal("Error", Strings.DataHandler_ErrorTitle);
        }
    }
}
