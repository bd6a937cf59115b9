/*
 * Checks that the save-data types survive an XML serialize and deserialize round trip, and that
 * their copy constructors keep every value. This includes a typed DataTable inside a feature's
 * item data. One builder makes a feature with a two-row table, and one shared assertion checks all
 * of its fields, so the round-trip test and the copy test compare against the same expected
 * values.
 */
namespace FeatureGenerics.Tests
{
    using System;
    using System.Data;
    using System.IO;
    using System.Xml.Serialization;

    using FeatureGenerics.DataHandler;
    using FeatureGenerics.FileHandler;

    using Xunit;

    public class SaveDataTests
    {
        /// <summary>
        /// Writes the value to an in-memory string and reads it back with the same XmlSerializer,
        /// so a test sees only what survives XML, with no file involved.
        /// </summary>
        private static T RoundTrip<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            var writer = new StringWriter();
            serializer.Serialize(writer, value);
            return (T)serializer.Deserialize(new StringReader(writer.ToString()));
        }

        private static FeatureData Feature()
        {
            // The int, string and bool columns check that each column's type survives loading, not
            // just the text of its cells.
            var table = new DataTable("Dimming");
            table.Columns.Add("Level", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Enabled", typeof(bool));
            table.Rows.Add(80, "Hall", true);
            table.Rows.Add(20, "Stairs", false);

            // Extension 2 and version 3 are distinct values, so a mix-up between the two fields
            // fails the assertions below.
            var feature = new FeatureData("Dimming", 2, 3);
            feature.ItemData.Add("Dimming", new FeatureItemData { ItemName = "Dimming", FeatureData = table });
            return feature;
        }

        private static void AssertSameFeature(FeatureData feature)
        {
            Assert.Equal("Dimming", feature.FeatureId);
            Assert.Equal(2, feature.FeatureIdExtension);
            Assert.Equal(3, feature.FeatureVersion);
            var table = feature.ItemData["Dimming"].FeatureData;
            // Comparing each column's DataType catches a table that comes back with every column
            // typed as string.
            Assert.Equal(new[] { typeof(int), typeof(string), typeof(bool) }, new[] { table.Columns[0].DataType, table.Columns[1].DataType, table.Columns[2].DataType });
            Assert.Equal(new object[] { 80, "Hall", true }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { 20, "Stairs", false }, table.Rows[1].ItemArray);
        }

        [Fact]
        public void SaveDataLoadsBackWhatWasSaved()
        {
            var saveData = new SaveData { DeviceInfo = { DeviceName = "Driver", DeviceVersion = "1.2" }, OemWriteProtection = { Password = "secret" } };
            saveData.Features.Add(Feature());

            var loaded = RoundTrip(saveData);

            // Version is not set in the initializer above, so the expected 1 has to come from the
            // type itself and survive loading.
            Assert.Equal(1, loaded.Version);
            Assert.Equal("Driver", loaded.DeviceInfo.DeviceName);
            Assert.Equal("1.2", loaded.DeviceInfo.DeviceVersion);
            Assert.Equal("secret", loaded.OemWriteProtection.Password);
            AssertSameFeature(Assert.Single(loaded.Features));
        }

        [Fact]
        public void CopiesKeepTheData()
        {
            AssertSameFeature(new FeatureData(Feature()));
            // A null extension and an item with no table check that copying handles absent parts.
            // The copy's table must stay null rather than becoming an empty one.
            var withoutTable = new FeatureData("Fade", null, 1);
            withoutTable.ItemData.Add("Fade", new FeatureItemData { ItemName = "Fade" });
            Assert.Null(new FeatureData(withoutTable).ItemData["Fade"].FeatureData);
            Assert.Equal("Driver", new DeviceInfo(new DeviceInfo { DeviceName = "Driver" }).DeviceName);
            Assert.Equal("secret", new OemWriteProtection(new OemWriteProtection { Password = "secret" }).Password);
        }

        [Fact]
        public void DaliSettingsLoadBackWhatWasSaved()
        {
            // Group is filled by a collection initializer, which adds to the list the settings
            // object already holds instead of assigning a new one.
            var settings = new DaliSettings { ShortAddress = "12", Groups = { Status = "set", Group = { "1", "4" } } };

            var loaded = RoundTrip(settings);

            Assert.Equal(1, loaded.Version);
            Assert.Equal("12", loaded.ShortAddress);
            Assert.Equal("set", loaded.Groups.Status);
            // The array comparison also checks that the group order is kept.
            Assert.Equal(new[] { "1", "4" }, loaded.Groups.Group);
        }
    }
}
