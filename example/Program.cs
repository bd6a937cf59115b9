/*
 * Runs the Dimming feature end to end against an in-memory device. It seeds a 32-byte bank, reads
 * it into a model, pushes a value out of range, then validates and corrects it. It then writes the
 * model back, saves it to an XML file, loads it from that file, and finally reads from a node that
 * has no bank. Each read or write goes through Run, which waits on the shared Done event that the
 * handler's received and written events set.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using CommLayer;
using FeatureGenerics.DataHandler;
using FeatureGenerics.FileHandler;
using FeatureGenerics.ViewModel;
using NetworkLayout;

namespace Example
{
    /// <summary>
    ///     Plays the configuration tool's part: one device on the stand-in bus and the Dimming plug-in.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Auto-reset, so each successful wait uses up one signal and the next Run waits for its
        /// own.
        /// </summary>
        private static readonly AutoResetEvent Done = new AutoResetEvent(false);

        public static void Main()
        {
            var device = new CommunicationManager();
            var node = new NetworkNode();
            var bank = new byte[32];
            // This byte lies before Address 0x10, outside the twelve bytes the script reads and
            // writes.
            bank[0x02] = 0xff;
            // Seeds enabled 1, minimum level 10, level 80, fade time 5 and the name "Hall", padded
            // by the bank's zero bytes, so the first read yields those values.
            new byte[] { 1, 10, 80, 5 }.Concat(Encoding.ASCII.GetBytes("Hall")).ToArray().CopyTo(bank, DimmingScript.Address);
            device.MemoryBanks[(node, DimmingScript.MemoryBank)] = bank;

            var plugin = new DimmingPlugin();
            var model = (DimmingViewModel)plugin.GetViewModel(1, plugin.FeatureId, "Dimming");
            // DimmingPlugin only sets HasEnabled here, so null device properties are accepted.
            plugin.InitializeViewModel(null, model, node);
            FeatureDataHandlerBase handler = plugin.GetDataHandler(model);
            handler.FeatureDataReceived += (sender, e) =>
            {
                // ReadWriteResult must be set before HandleFeatureDataReceived, which checks it to
                // decide between loading the row and raising an error.
                handler.ReadWriteResult = e.Result;
                handler.HandleFeatureDataReceived(e.FeatureName);
                Done.Set();
            };
            handler.FeatureDataWritten += (sender, e) => Done.Set();
            handler.ErrorMessage += (sender, e) => Console.WriteLine($"error message: {e.Title}: {e.Message}");
            // The script must be attached before any read or write, since both handler methods go
            // through it.
            handler.Script = plugin.GetScript(plugin.FeatureId, device);
            handler.ReadNode = handler.WriteNode = node;

            Run(handler.ReadConfiguration);
            Console.WriteLine($"read:      {Describe(model)}");

            // 150 is above Level's Max of 100, so Validate has something to report.
            model.Level.Value = 150;
            model.Validate();
            Console.WriteLine($"validate:  {model.Level.StatusMessage}");
            model.ValidateAndCorrect();
            Console.WriteLine($"corrected: level {model.Level.Value}");

            model.Name.Value = "Stairs";
            // WriteConfiguration builds its row from the model at this point, so both the
            // corrected level and the new name go to the device.
            Run(handler.WriteConfiguration);
            Console.WriteLine($"written:   bank {DimmingScript.MemoryBank} = {BitConverter.ToString(bank)}");

            string path = Path.Combine(Path.GetTempPath(), "FeatureGenerics-example.xml");
            var saveData = new SaveData { DeviceInfo = { DeviceName = "Example driver" } };
            // Passing true includes the row in the saved data; with false, only the feature id and
            // version would be saved.
            saveData.Features.Add(((IFileDataHandler)handler).GetFeatureData(true));
            var serializer = new XmlSerializer(typeof(SaveData));
            using (var file = File.Create(path))
                serializer.Serialize(file, saveData);
            SaveData loaded;
            using (var file = File.OpenRead(path))
                loaded = (SaveData)serializer.Deserialize(file);
            var loadedModel = plugin.GetViewModel(1, plugin.FeatureId, "Dimming");
            plugin.InitializeViewModel(null, loadedModel);
            ((IFileDataHandler)plugin.GetDataHandler(loadedModel)).SetFeatureData(loaded.Features[0], true, true);
            Console.WriteLine($"loaded:    {Describe(loadedModel)} (from {path}, version {loaded.Version})");

            // This new node has no bank in device.MemoryBanks.
            handler.ReadNode = new NetworkNode();
            Run(handler.ReadConfiguration);
        }

        private static void Run(Action readOrWrite)
        {
            readOrWrite();
            // Throws if neither a received nor a written event arrives within 10 seconds.
            if (!Done.WaitOne(TimeSpan.FromSeconds(10)))
                throw new TimeoutException("The device did not answer.");
        }

        private static string Describe(FeatureViewModel model)
        {
            return string.Join(", ", model.Serialize()[0].ItemValues.Select(item => $"{item.ItemName} {item.ItemValue}{item.ItemUnit}"));
        }
    }
}
