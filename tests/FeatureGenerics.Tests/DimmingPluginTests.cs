/*
 * Runs one dimming feature end to end against an in-memory CommunicationManager. A read fills the
 * view model from a memory bank, a write puts a changed value back into that bank, and the saved
 * feature data restores an equal model. Both handler events signal one AutoResetEvent, so each
 * step waits for its own answer before the next one starts.
 */
namespace FeatureGenerics.Tests
{
    using System;
    using System.Threading;

    using CommLayer;

    using Example;

    using FeatureGenerics.DataHandler;

    using NetworkLayout;

    using Xunit;

    public class DimmingPluginTests
    {
        [Fact]
        public void APluginsFeatureIsReadWrittenAndCarriedThroughItsSavedData()
        {
            var device = new CommunicationManager();
            var node = new NetworkNode();
            var bank = new byte[32];
            // Lays out the feature's bytes at the script's address: enabled flag, minimum level,
            // level, fade time, then the name's characters. The assert after the read expects them
            // back as (true, 10, 80, 5, "Hall").
            new byte[] { 1, 10, 80, 5, (byte)'H', (byte)'a', (byte)'l', (byte)'l' }.CopyTo(bank, DimmingScript.Address);
            device.MemoryBanks[(node, DimmingScript.MemoryBank)] = bank;
            var plugin = new DimmingPlugin();
            var model = (DimmingViewModel)plugin.GetViewModel(1);
            plugin.InitializeViewModel(null, model);
            var handler = plugin.GetDataHandler(model);
            var done = new AutoResetEvent(false);
            // The test acts as the host here. It copies the result onto the handler and calls
            // HandleFeatureDataReceived itself before releasing the wait, so the model is already
            // filled when WaitOne returns.
            handler.FeatureDataReceived += (sender, e) =>
            {
                handler.ReadWriteResult = e.Result;
                handler.HandleFeatureDataReceived(e.FeatureName);
                done.Set();
            };
            handler.FeatureDataWritten += (sender, e) => done.Set();
            handler.Script = plugin.GetScript(plugin.FeatureId, device);
            handler.ReadNode = handler.WriteNode = node;

            handler.ReadConfiguration();
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(10)));
            Assert.True(handler.ActionResult);
            Assert.Equal((true, 10, 80, 5, "Hall"), (model.FeatureEnabled, model.MinLevel.Value, model.Level.Value, model.FadeTime.Value, model.Name.Value));
            Assert.Equal(new[] { DimmingPlugin.Id }, handler.FeaturesPending);

            model.FadeTime.Value = 9;
            handler.WriteConfiguration();
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(10)));
            // Offset 3 from the script's address is the fade time byte in the layout above, so a 9
            // there shows the write reached the bank.
            Assert.Equal(9, bank[DimmingScript.Address + 3]);

            var loaded = plugin.GetViewModel(1);
            plugin.InitializeViewModel(null, loaded);
            ((IFileDataHandler)plugin.GetDataHandler(loaded)).SetFeatureData(((IFileDataHandler)handler).GetFeatureData(true), true, true);
            // A second model, restored only from the first handler's saved data, must equal the
            // model that was read and then edited.
            Assert.True(loaded.Equals(model));
        }
    }
}
