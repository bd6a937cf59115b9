// Stand-in for the tool's communication manager and the devices on its bus; a device is not rebuilt.
// It answers from the memory banks and commands it holds for each node, later and on its own thread, as a
// device's answer comes: a bank the node lacks, or a read or write past its end, is answered with Failed.
namespace CommLayer
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using CommLayerInterface;

    using DeviceLayerInterface.Enums;

    using NetworkLayout;

    public class CommunicationManager : ICommunicationManager
    {
        private readonly BlockingCollection<Action> _answers = new BlockingCollection<Action>();

        private int _lastTransactionId;

        public CommunicationManager()
        {
            new Thread(() =>
            {
                foreach (Action answer in this._answers.GetConsumingEnumerable())
                {
                    answer();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        ///     Each node's memory banks, filled by the program that creates the stand-in.
        /// </summary>
        public Dictionary<(NetworkNode Node, ushort MemoryBank), byte[]> MemoryBanks { get; } = new Dictionary<(NetworkNode Node, ushort MemoryBank), byte[]>();

        /// <summary>
        ///     The last bytes written to each node's commands.
        /// </summary>
        public Dictionary<(NetworkNode Node, int Command), byte[]> Commands { get; } = new Dictionary<(NetworkNode Node, int Command), byte[]>();

        public void DataContainerRead(NetworkNode node, ushort memoryBank, byte address, byte numberOfBytes, DataCollector.DataChangedHandler handler, Action<int> transactionIdGenerated)
        {
            this.Answer(handler, transactionIdGenerated, () => this.Bank(node, memoryBank, address, numberOfBytes)?.Skip(address).Take(numberOfBytes).ToArray());
        }

        public void DataContainerWrite(NetworkNode node, ushort memoryBank, byte address, byte[] data, DataCollector.DataChangedHandler handler, Action<int> transactionIdGenerated)
        {
            this.Answer(handler, transactionIdGenerated, () =>
            {
                byte[] bank = this.Bank(node, memoryBank, address, data.Length);
                if (bank == null)
                {
                    return null;
                }

                data.CopyTo(bank, address);
                return new byte[0];
            });
        }

        public void CmdRead(NetworkNode node, int[] commands, DataCollector.DataChangedHandler handler, Action<int> transactionIdGenerated)
        {
            this.Answer(handler, transactionIdGenerated, () => commands.All(command => this.Commands.ContainsKey((node, command)))
                ? commands.SelectMany(command => this.Commands[(node, command)]).ToArray()
                : null);
        }

        public void CmdWrite(NetworkNode node, int[] commands, byte[] data, DataCollector.DataChangedHandler handler, Action<int> transactionIdGenerated)
        {
            this.Answer(handler, transactionIdGenerated, () =>
            {
                foreach (int command in commands)
                {
                    this.Commands[(node, command)] = data.ToArray();
                }

                return new byte[0];
            });
        }

        private byte[] Bank(NetworkNode node, ushort memoryBank, byte address, int numberOfBytes)
        {
            return this.MemoryBanks.TryGetValue((node, memoryBank), out byte[] bank) && address + numberOfBytes <= bank.Length ? bank : null;
        }

        /// <summary>
        ///     Hands the request's new transaction id to the caller, then, on the stand-in's thread, does the
        ///     device's work and answers with its bytes, or with Failed where the work gives none.
        /// </summary>
        private void Answer(DataCollector.DataChangedHandler handler, Action<int> transactionIdGenerated, Func<byte[]> work)
        {
            int transactionId = Interlocked.Increment(ref this._lastTransactionId);
            transactionIdGenerated(transactionId);
            this._answers.Add(() =>
            {
                byte[] data = work();
                handler(new CommunicationMessage(transactionId, data == null ? CommandResults.Failed : CommandResults.Ok, data ?? new byte[0]));
            });
        }
    }
}
