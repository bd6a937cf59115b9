using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommLayer;
using CommLayerInterface;
using DeviceLayerInterface.Enums;
using FeatureGenerics.Interfaces;
using NetworkLayout;
using Utility;
using Utility.Types;

namespace FeatureGenerics.Scripts
{
    /// <summary>
    /// Runs device actions one at a time. The next queued action starts only after every request
    /// issued by the current one has been answered.
    /// </summary>
    public abstract class FeatureScript : IFeatureScript
    {
        /// <summary>
        /// Transaction ids still awaiting a response for the current action. Guarded by the
        /// _actionQueue lock.
        /// </summary>
        private readonly List<int> _transactionIdQueue = new List<int>();
        private readonly NestedQueue<FeatureStatusKey, Action> _actionQueue = new NestedQueue<FeatureStatusKey, Action>();
        private readonly CancellationToken _cancellationToken = new CancellationToken();
        private Action _currentAction;
        /// <summary>
        /// Combined with &amp;= over every response in a sub-queue, so one non-Ok response makes
        /// the whole feature result false. Reset to true after the completion event.
        /// </summary>
        private bool _readWriteResult = true;
        private readonly ICommunicationManager _commMan;

        private const byte LOCK_ADDR = 0x02;
        private const byte UNLOCK_BYTE = 0x55;
        private const byte LOCK_BYTE = 0xff;

        private const byte COMMAND_ADDR = 0x0c;

        public event EventHandler<FeatureEventArgs> FeatureReceived;
        public event EventHandler<FeatureEventArgs> FeatureWritten;
        public event EventHandler<FeatureEventArgs> FeatureReset;

        public Dictionary<string, DataTable> FeatureData { get; }

        protected FeatureScript(ICommunicationManager commMan)
        {
            _commMan = commMan;
            FeatureData = new Dictionary<string, DataTable>();
            // Raises FeatureReceived, FeatureWritten or FeatureReset once every action queued
            // under one feature key has been dequeued.
            _actionQueue.SubQueueBecameEmpty += Event_OnSubQueueBecameEmpty;
        }

        /// <summary>
        ///     The common data exchange for all devices.
        /// </summary>
        private ICommunicationManager CommMan => _commMan;

        /// <summary>
        ///     Get linked <see cref="DataTable" /> containing data only needed by this script.
        /// </summary>
        /// <param name="featureName">Feature script to get the corresponding <see cref="DataTable" />.</param>
        /// <returns><see cref="DataTable" /> containing data only needed by this script.</returns>
        public DataTable GetData(string featureName) { return FeatureData[featureName]; }

        public abstract List<ushort> UsedMemoryBanks();

        /// <summary>
        ///     Read data from a memory bank.
        /// </summary>
        /// <param name="memoryBank">The memory bank to read from.</param>
        /// <param name="address">The address to read from.</param>
        /// <param name="numberOfBytes">Number of bytes to read.</param>
        /// <param name="function">Function to call when a response from the device is received.</param>
        /// <param name="node"></param>
        public void ReadMemoryBank(ushort memoryBank, byte address, byte numberOfBytes,
            Action<CommunicationMessage> function, NetworkNode node)
        {
            // Event_TransactionIdGenerated records the request's id so the matching response can
            // be found in Execute_EventDataChanged.
            CommMan.DataContainerRead(node, memoryBank, address, numberOfBytes, Event_DataChanged(function), Event_TransactionIdGenerated);
        }

        public void WriteMemoryBank(ushort memoryBank, byte address, byte[] data, NetworkNode node)
        {
            CommMan.DataContainerWrite(node, memoryBank, address, data, Event_DataChanged(), Event_TransactionIdGenerated);
        }

        /// <summary>
        ///     Set value of read or write.
        /// </summary>
        /// <param name="valueToSetTo">Value to set to.</param>
        protected void SetReadWriteStatus(bool valueToSetTo)
        {
            _readWriteResult = valueToSetTo;
        }

        /// <summary>
        ///     Queue an action to the end of the sub-queue, ordered by <c>featureName</c>.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="featureName"></param>
        /// <param name="readWriteStatus"></param>
        /// <param name="node"></param>
        protected void QueueAction(Action action, string featureName, ReadWriteStatus readWriteStatus,
            NetworkNode node)
        {
            lock (_actionQueue)
            {
                FeatureStatusKey subQueueTag = new FeatureStatusKey(featureName, readWriteStatus, node);
                // Starts processing only when idle. Otherwise the running chain reaches this
                // action when earlier ones finish.
                _actionQueue.EnqueueSingle(subQueueTag, action);

                // Invoke next queued action if queue was empty.
                if (_currentAction == null)
                    Invoke_NextQueuedAction();
            }
        }

        /// <summary>
        ///     Queue a list of action to the end of the sub-queue, ordered by <c>featureName</c>.
        /// </summary>
        /// <param name="actions"></param>
        /// <param name="featureName"></param>
        /// <param name="readWriteStatus"></param>
        /// <param name="node"></param>
        protected void QueueActions(List<Action> actions, string featureName, ReadWriteStatus readWriteStatus,
            NetworkNode node)
        {
            lock (_actionQueue)
            {
                FeatureStatusKey subQueueTag = new FeatureStatusKey(featureName, readWriteStatus, node);
                _actionQueue.EnqueueSubQueue(subQueueTag, actions);

                // Invoke next queued action if queue was empty.
                if (_currentAction == null)
                    Invoke_NextQueuedAction();
            }
        }

        /// <summary>
        ///     Queue a list of action to the end of the sub-queue, ordered by <c>featureName</c>, without creating <b>new</b> sub-queue (only use this if
        ///     there is an existing sub-queue that you wish to append the actions into.
        /// </summary>
        /// <param name="actions"></param>
        /// <param name="featureName"></param>
        /// <param name="readWriteStatus"></param>
        /// <param name="node"></param>
        protected void QueueActionsToExistingSubQueue(List<Action> actions, string featureName,
            ReadWriteStatus readWriteStatus, NetworkNode node)
        {
            lock (_actionQueue)
            {
                FeatureStatusKey subQueueTag = new FeatureStatusKey(featureName, readWriteStatus, node);

                foreach (Action action in actions)
                    _actionQueue.EnqueueSingleToExistingSubQueue(subQueueTag, action);

                // Invoke next queued action if queue was empty.
                if (_currentAction == null)
                    Invoke_NextQueuedAction();
            }
        }

        /// <summary>
        ///     Read a command directly from the device.
        /// </summary>
        /// <param name="command">Command to read.</param>
        /// <param name="function"></param>
        /// <param name="node"></param>
        protected void ReadCommand(int command, Action<CommunicationMessage> function, NetworkNode node)
        {
            CommMan.CmdRead(node, new[] { command }, Event_DataChanged(function), Event_TransactionIdGenerated);
        }

        /// <summary>
        ///     Write a command directly to the device.
        /// </summary>
        /// <param name="command">Command to write.</param>
        /// <param name="data">Data associated with the command.</param>
        /// <param name="node"></param>
        protected void WriteCommand(int command, byte[] data, NetworkNode node)
        {
            CommMan.CmdWrite(node, new[] { command }, data, Event_DataChanged(), Event_TransactionIdGenerated);
        }

        /// <summary>
        ///     Lock the specified memory bank.
        /// </summary>
        /// <param name="memoryBank"></param>
        /// <param name="node"></param>
        protected void LockMemoryBank(ushort memoryBank, NetworkNode node)
        {
            CommMan.DataContainerWrite(node, memoryBank, LOCK_ADDR, new[] { LOCK_BYTE }, Event_ResponseReceivedHandler(),
                Event_TransactionIdGenerated);
        }

        /// <summary>
        ///     Unlock the specified memory bank.
        /// </summary>
        /// <param name="memoryBank"></param>
        /// <param name="node"></param>
        protected void UnlockMemoryBank(ushort memoryBank, NetworkNode node)
        {
            CommMan.DataContainerWrite(node, memoryBank, LOCK_ADDR, new[] { UNLOCK_BYTE }, Event_ResponseReceivedHandler(),
                Event_TransactionIdGenerated);
        }

        /// <summary>
        ///     Unlock <paramref name="memoryBank" />, write an entry in its command area and optionally lock the
        ///     <paramref name="memoryBank" />
        /// </summary>
        /// <param name="memoryBank"></param>
        /// <param name="command"></param>
        /// <param name="data"></param>
        /// <param name="node"></param>
        /// <param name="lockMembank">
        ///     <see langword="true"></see> to also lock <paramref name="memoryBank" />
        ///     after the write.
        /// </param>
        protected void WriteCommandEntry(ushort memoryBank, byte command, byte[] data, NetworkNode node,
            bool lockMembank = true)
        {
            byte checksum;
            byte[] newData;

            // Data is placed so it ends just before COMMAND_ADDR, followed by the command and then
            // the checksum. With 3 data bytes the address is 0x09: data fills 0x09–0x0b, the
            // command goes at 0x0c and the checksum at 0x0d.
            byte address = (byte)(COMMAND_ADDR - data.Length);

            checksum = Calculation.CalculateCheckSum(data, new[] { command });

            newData = new byte[data.Length + 2];
            Array.Copy(data, 0, newData, 0, data.Length);
            newData[data.Length] = command;
            newData[data.Length + 1] = checksum;

            // Unlock, write and lock are separate requests, each adding a transaction id. The
            // current action completes only when all of them are answered.
            UnlockMemoryBank(memoryBank, node);

            WriteMemoryBank(memoryBank, address, newData, node);

            if (lockMembank)
                LockMemoryBank(memoryBank, node);
        }


        /// <summary>
        ///     Invoke the feature received event.
        /// </summary>
        /// <param name="featureName"></param>
        /// <param name="node"></param>
        /// <param name="result"></param>
        protected void InvokeFeatureReceivedEvent(string featureName, NetworkNode node, bool result)
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // a null handler.
            EventHandler<FeatureEventArgs> handler = FeatureReceived;
            if (handler == null)
                return;

            handler(this, new FeatureEventArgs(featureName, result, node));
        }


        private void Event_TransactionIdGenerated(int transactionId)
        {
            // Save the commands transaction id so we can see the response.
            lock (_actionQueue)
            {
                _transactionIdQueue.Add(transactionId);
            }
        }

        private DataCollector.DataChangedHandler Event_DataChanged()
        {
            return Event_DataChanged(message => { });
        }

        private DataCollector.DataChangedHandler Event_DataChanged(Action<CommunicationMessage> function)
        {
            return message =>
            {
                // The result is updated before the caller's function runs and before the queue
                // advances.
                _readWriteResult &= message.Result == CommandResults.Ok;
                function(message);

                // If one of the names in the list is being expected then remove out transaction id and go
                // onto the next action (only one action is done for each feature script at a time).
                Execute_EventDataChanged(message);
            };
        }

        private DataCollector.DataChangedHandler Event_ResponseReceivedHandler()
        {
            return Event_ResponseReceived;
        }

        private void Event_ResponseReceived(CommunicationMessage message)
        {
            _readWriteResult &= message.Result == CommandResults.Ok;
            Execute_EventDataChanged(message);
        }

        private void Execute_EventDataChanged(CommunicationMessage message)
        {
            lock (_actionQueue)
            {
                // Remove the transaction id of the received response.
                int index = _transactionIdQueue.IndexOf(message.TransactionId);
                // The id must have been recorded first. IndexOf returns -1 otherwise, and
                // RemoveAt(-1) throws ArgumentOutOfRangeException.
                _transactionIdQueue.RemoveAt(index);

                // Go onto the next action when all responses of the current action are received.
                if (_transactionIdQueue.Any() == false)
                {
                    // The running action stays at the head while it executes, because it was only
                    // Peek-ed. It is removed here once its last response arrives.
                    _actionQueue.Dequeue(); // Dequeue the previous action.
                    Invoke_NextQueuedAction();
                }
            }
        }

        private void Invoke_NextQueuedAction()
        {
            // When cancellation is requested, every queued action is dropped and the pending
            // result is marked failed.
            if (_cancellationToken != null && _cancellationToken.IsCancellationRequested)
            {
                // Drop all queued actions.
                lock (_actionQueue)
                {
                    while (!_actionQueue.IsEmpty)
                    {
                        _readWriteResult = false;
                        _actionQueue.Dequeue();
                    }
                }
            }

            lock (_actionQueue)
            {
                // A null _currentAction marks the queue idle. The Queue methods rely on this to
                // decide whether to start.
                _currentAction = null;

                // Select next action if there is one.
                if (!_actionQueue.IsEmpty)
                    _currentAction = _actionQueue.Peek();
            }

            // The action runs outside the lock.
            if (_currentAction == null)
                return;

            // Execute next action.
            _currentAction.Invoke();

            // An action that sent no requests, or whose responses all arrived during Invoke, would
            // never trigger a response callback, so it is completed here. Runs of such actions
            // recurse once per action.
            lock (_actionQueue)
            {
                if (_transactionIdQueue.Any() == false)
                {
                    _actionQueue.Dequeue(); // Dequeue the previous action.
                    Invoke_NextQueuedAction();
                }
            }
        }

        /// <summary>
        /// Event handler for when a sub-queue becomes empty. USed for invoking <see cref="FeatureReceived"/> / <see cref="FeatureWritten"/> etc.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="subQueueBecameEmptyEventArgs"></param>
        private void Event_OnSubQueueBecameEmpty(object sender, SubQueueBecameEmptyEventArgs<FeatureStatusKey> subQueueBecameEmptyEventArgs)
        {
            string featureName = subQueueBecameEmptyEventArgs.SubQueueTag.FeatureName;
            ReadWriteStatus readWriteStatus = subQueueBecameEmptyEventArgs.SubQueueTag.Status;
            NetworkNode node = subQueueBecameEmptyEventArgs.SubQueueTag.Node;

            EventHandler<FeatureEventArgs> handler;
            // Any status other than Read, Write or Reset throws InvalidOperationException.
            switch (readWriteStatus)
            {
                case ReadWriteStatus.Read:
                    handler = FeatureReceived;
                    break;
                case ReadWriteStatus.Write:
                    handler = FeatureWritten;
                    break;
                case ReadWriteStatus.Reset:
                    handler = FeatureReset;
                    break;
                default:
                    throw new InvalidOperationException();
            }
            // Invoke the feature event
            Event_FeatureEvent(featureName, _readWriteResult, node, handler);

            // Set result value for the next feature's read or write.
            _readWriteResult = true;
        }

        /// <summary>
        /// Handles the readWriteStatus values, in addition it notifies the node that the featureScript has finished it's update/read.
        /// </summary>
        /// <param name="featureName"> Name of featureScript which is used to identify who should recieve internal notification , can be empty </param>
        /// <param name="result"> Result of read/write comes from CommunicationMessages and is sent to ALL OTHER scripts since this can influence how scripts read and write </param>
        /// <param name="node"> Node to be dealt with </param>
        /// <param name="handler"> Task to be done on Node/featureScript, possible tasks are Read, Write and Reset</param>
        private void Event_FeatureEvent(string featureName, bool result, NetworkNode node, EventHandler<FeatureEventArgs> handler)
        {
            FeatureEventArgs args = new FeatureEventArgs(featureName, result, node);
            // No subscribers means nothing is raised, but the caller still resets the result for
            // the next feature.
            handler?.Invoke(this, args);
        }
    }
}
