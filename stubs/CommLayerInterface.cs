// Stand-in for the tool's CommLayerInterface library, which cannot be had: the communication manager's
// contract, the message a device answers with, and what a feature's queued actions do.
namespace CommLayerInterface
{
    using System;

    using CommLayer;

    using DeviceLayerInterface.Enums;

    using NetworkLayout;

    public interface ICommunicationManager
    {
        void DataContainerRead(NetworkNode node, ushort memoryBank, byte address, byte numberOfBytes, DataCollector.DataChangedHandler handler, Action<int> transactionIdGenerated);

        void DataContainerWrite(NetworkNode node, ushort memoryBank, byte address, byte[] data, DataCollector.DataChangedHandler handler, Action<int> transactionIdGenerated);

        void CmdRead(NetworkNode node, int[] commands, DataCollector.DataChangedHandler handler, Action<int> transactionIdGenerated);

        void CmdWrite(NetworkNode node, int[] commands, byte[] data, DataCollector.DataChangedHandler handler, Action<int> transactionIdGenerated);
    }

    public class CommunicationMessage
    {
        public CommunicationMessage(int transactionId, CommandResults result, byte[] data)
        {
            this.TransactionId = transactionId;
            this.Result = result;
            this.Data = data;
        }

        public int TransactionId { get; }

        public CommandResults Result { get; }

        /// <summary>
        ///     The bytes a read brings back; empty for a write or a failure.
        /// </summary>
        public byte[] Data { get; }
    }

    public enum ReadWriteStatus
    {
        Read,
        Write,
        Reset
    }
}
