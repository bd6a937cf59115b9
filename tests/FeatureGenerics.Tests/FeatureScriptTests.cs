/*
 * Drives a FeatureScript subclass against an in-memory CommunicationManager whose bank 7 holds the
 * bytes 0 to 15. Every feature event the script raises is pushed as a line of text into a blocking
 * collection. NextEvent takes these lines one at a time with a timeout, because the manager
 * answers on its own thread. The tests check event order, failure on out-of-range reads or unknown
 * nodes, the checksum of a command entry, and that a data handler passes the script's events on.
 */
namespace FeatureGenerics.Tests
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    using CommLayer;

    using CommLayerInterface;

    using Example;

    using FeatureGenerics.Scripts;

    using NetworkLayout;

    using Xunit;

    public class FeatureScriptTests
    {
        private const ushort Bank = 7;

        private readonly CommunicationManager _device = new CommunicationManager();

        private readonly NetworkNode _node = new NetworkNode();

        private readonly BlockingCollection<string> _events = new BlockingCollection<string>();

        private readonly DeviceScript _script;

        public FeatureScriptTests()
        {
            // Byte i holds the value i, so a two-byte read at address a comes back as {a, a+1}.
            this._device.MemoryBanks[(this._node, Bank)] = Enumerable.Range(0, 16).Select(i => (byte)i).ToArray();
            this._script = new DeviceScript(this._device);
            this._script.FeatureReceived += (sender, e) => this._events.Add($"{e.FeatureName} received {e.Result}");
            this._script.FeatureWritten += (sender, e) => this._events.Add($"{e.FeatureName} written {e.Result}");
        }

        /// <summary>
        /// Exposes the protected queueing calls of FeatureScript, so a test can queue reads and
        /// writes under a feature name and collect each read's data in Received.
        /// </summary>
        private class DeviceScript : FeatureScript
        {
            public DeviceScript(ICommunicationManager commMan)
                : base(commMan)
            {
            }

            public List<byte[]> Received { get; } = new List<byte[]>();

            public override List<ushort> UsedMemoryBanks() => new List<ushort> { Bank };

            public void Read(string featureName, NetworkNode node, params byte[] addresses)
            {
                // All the reads from one call go in as one group under the feature name. The tests
                // expect one received event for the whole group, not one per read.
                QueueActions(
                    addresses.Select(address => (Action)(() => ReadMemoryBank(Bank, address, 2, message => Received.Add(message.Data), node))).ToList(),
                    featureName,
                    ReadWriteStatus.Read,
                    node);
            }

            public void WriteEntry(string featureName, NetworkNode node, byte command, byte[] data)
            {
                QueueAction(() => WriteCommandEntry(Bank, command, data, node), featureName, ReadWriteStatus.Write, node);
            }

            public void WriteAndReadCommand(string featureName, NetworkNode node, int command, byte[] data)
            {
                QueueActions(
                    new List<Action> { () => WriteCommand(command, data, node), () => ReadCommand(command, message => Received.Add(message.Data), node) },
                    featureName,
                    ReadWriteStatus.Read,
                    node);
            }
        }

        /// <summary>
        /// Waits up to ten seconds for the next event and fails with a message instead of hanging
        /// when none comes.
        /// </summary>
        private string NextEvent()
        {
            Assert.True(this._events.TryTake(out var next, TimeSpan.FromSeconds(10)), "no feature event came");
            return next;
        }

        [Fact]
        public void QueuedReadsComeBackInOrderThenTheFeatureIsReceived()
        {
            this._script.Read("Dimming", this._node, 4, 10);

            Assert.Equal("Dimming received True", this.NextEvent());
            Assert.Equal(new[] { new byte[] { 4, 5 }, new byte[] { 10, 11 } }, this._script.Received);
            // Nothing else may be waiting in the collection, so the two reads produced exactly one
            // received event.
            Assert.Empty(this._events);
        }

        [Fact]
        public void AReadPastTheBankFailsTheFeature()
        {
            // Address 15 plus two bytes needs 17 bytes of a 16-byte bank, so the manager answers
            // Failed. The whole feature is then reported False, even though the read at 4
            // succeeded.
            this._script.Read("Dimming", this._node, 4, 15);

            Assert.Equal("Dimming received False", this.NextEvent());

            // With the failing read queued first, the feature is still reported False.
            this._script.Read("Fade", this._node, 15, 4);
            Assert.Equal("Fade received False", this.NextEvent());
        }

        [Fact]
        public void ACommandEntryIsWrittenWithItsChecksumAndTheBankLockedAgain()
        {
            this._script.WriteEntry("Dimming", this._node, 0x05, new byte[] { 0x11, 0x22 });

            Assert.Equal("Dimming written True", this.NextEvent());
            var bank = this._device.MemoryBanks[(this._node, Bank)];
            // The entry lands at 0x0a as data, then command, then checksum. The checksum is the
            // 8-bit sum of the three: 0x11 + 0x22 + 0x05 = 0x38.
            Assert.Equal(new byte[] { 0x11, 0x22, 0x05, 0x38 }, bank.Skip(0x0a).Take(4));
            // The test expects byte 0x02 to hold 0xff after the write, which its name treats as
            // the bank being locked again.
            Assert.Equal(0xff, bank[0x02]);
        }

        [Fact]
        public void FeaturesQueuedTogetherEachGetTheirOwnEvent()
        {
            this._script.Read("Dimming", this._node, 0);
            this._script.WriteEntry("Fade", this._node, 0x05, new byte[] { 1 });
            // A new NetworkNode has no bank in the manager, so its read answers Failed. The three
            // features still get their events in the order they were queued.
            this._script.Read("Missing", new NetworkNode(), 0);

            Assert.Equal("Dimming received True", this.NextEvent());
            Assert.Equal("Fade written True", this.NextEvent());
            Assert.Equal("Missing received False", this.NextEvent());
        }

        [Fact]
        public void AWrittenCommandReadsBack()
        {
            // The write and the read-back share one group queued as Read, so a single received
            // event covers both. Received holds only the read's bytes, because the write action
            // stores nothing there.
            this._script.WriteAndReadCommand("Dimming", this._node, 0x31, new byte[] { 9, 8 });

            Assert.Equal("Dimming received True", this.NextEvent());
            Assert.Equal(new byte[] { 9, 8 }, Assert.Single(this._script.Received));
        }

        [Fact]
        public void TheDataHandlerHandsOnTheScriptsEventsAndErrors()
        {
            var plugin = new DimmingPlugin();
            var handler = plugin.GetDataHandler(plugin.GetViewModel(1));
            handler.FeatureDataReceived += (sender, e) => this._events.Add($"handler {e.FeatureName} received {e.Result}");
            var errors = new List<ResultEventArgs>();
            handler.ErrorMessage += (sender, e) => errors.Add(e);
            // Script is set after one subscriber and before another, so the asserts below also
            // check that subscribers added later still get the forwarded event.
            handler.Script = this._script;
            handler.FeatureDataReceived += (sender, e) => this._events.Add("late subscriber");

            // The handler's memory banks are expected to come from the script's UsedMemoryBanks
            // override.
            Assert.Equal(new List<ushort> { Bank }, handler.FeatureMemoryBanks);
            this._script.Read("Dimming", this._node, 0);
            Assert.Equal("Dimming received True", this.NextEvent());
            Assert.Equal("handler Dimming received True", this.NextEvent());
            Assert.Equal("late subscriber", this.NextEvent());

            handler.InvokeErrorMessage("The device did not answer.");
            handler.InvokeErrorMessage("The device did not answer.", "Reading");
            Assert.All(errors, error => Assert.Equal(Success.Failure, error.Success));
            // Without a title the error is expected to carry "Error"; given a title, it carries
            // that title.
            Assert.Equal(new[] { "Error", "Reading" }, errors.Select(error => error.Title));
        }
    }
}
