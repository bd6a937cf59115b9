/*
 * Serves as the shared base for feature data handlers. It holds a validated view model and the
 * feature's identity, passes the attached script's received, written and reset events on through
 * its own events, and reports failures through an error event. Subclasses must implement
 * HandleFeatureDataReceived and may override the empty read, write and reset hooks. Setting Script
 * moves the event subscriptions from the old script to the new one, then calls
 * SetAdditionalScriptRequirements. ExecuteReadWriteFunction adds a feature item name to
 * FeaturesPending under a lock before running the given action.
 */
using System;
using System.Collections.Generic;
using CommLayerInterface;
using FeatureGenerics.Interfaces;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Utility;
using static System.String;



namespace FeatureGenerics.DataHandler
{
    public abstract class FeatureDataHandlerBase : IFeatureDataHandler
    {
        #region Attributes

        private IFeatureScript _script;
        public List<string> FeaturesPending { get; } = new List<string>();
        public string StatusMessage { get; set; } = Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Validate runs on the passed model before anything else. A null feature leaves FeatureId
        /// and FeatureLongName null.
        /// </summary>
        protected FeatureDataHandlerBase(FeatureViewModel viewModel, IFeatures feature)
        {
            Model = viewModel;
            Model.Validate();

            if (feature != null)
            {
                FeatureId = feature.FeatureId;
                FeatureLongName = feature.LongName;
            }
        }

        #endregion

        #region Property

        public string FeatureId { get; }
        public string FeatureLongName { get; }
        public NetworkNode ReadNode { get; set; }
        public NetworkNode WriteNode { get; set; }
        public bool RecoverableErrorDetectedDuringRead { get; set; }
        public FeatureViewModel Model { get; }
        /// <summary>
        /// Recomputed through UsedMemoryBanks on every read, so it follows whichever Script is
        /// currently set.
        /// </summary>
        public List<ushort> FeatureMemoryBanks => UsedMemoryBanks();

        public IFeatureScript Script
        {
            get { return _script; }
            set
            {
                // Unsubscribing the previous script first stops it from raising this handler's
                // events after it is replaced; without this, both scripts would feed the same
                // events.
                if (_script != null)
                {
                    _script.FeatureWritten               -= Script_FeatureWritten;
                    _script.FeatureReset                 -= Script_FeatureReset;
                    _script.FeatureReceived              -= Script_FeatureReceived;
                }
                _script = value;

                _script.FeatureReceived              += Script_FeatureReceived;
                _script.FeatureWritten               += Script_FeatureWritten;
                _script.FeatureReset                 += Script_FeatureReset;

                // Runs after the new script's events are subscribed, so overrides already see the
                // new script in place.
                SetAdditionalScriptRequirements();
            }
        }

        public ReadWriteStatus State { get; set; }

        public FeatureViewModel TempModel { get; set; }

        public bool ActionResult { get; set; }
        public bool ReadWriteResult { get; set; }

        #endregion

        #region Method

        public abstract void HandleFeatureDataReceived(string featureName);

        public virtual void ReadEnabled()
        {
        }

        public virtual void ReadConfiguration()
        {
        }

        public virtual void WriteEnabled()
        {
        }

        public virtual void WriteConfiguration()
        {
        }

        public virtual void ResetConfiguration()
        {
        }

        public void SetActionResultStatus(bool result, string message)
        {
            ActionResult = result;
            StatusMessage = message;
        }

        /// <summary>
        /// Nothing is raised when the event has no subscribers. A null or empty title falls back to
        /// the resource title, so a title of "" yields Strings.DataHandler_ErrorTitle. The
        /// arguments always carry Success.Failure and CommunicationAction.Write.
        /// </summary>
        public void InvokeErrorMessage(string message, string title = null)
        {
            string tempTitle;
            if (ErrorMessage != null)
            {
                if (!IsNullOrEmpty(title))
                    tempTitle = title;
                else
                    tempTitle = Strings.DataHandler_ErrorTitle;

                ErrorMessage(
                    this,
                    new ResultEventArgs(
                        FeatureId, 
                        Success.Failure, 
                        message, 
                        CommunicationAction.Write, 
                        tempTitle));
            }
        }

        public event EventHandler<ResultEventArgs> ErrorMessage;
        public event EventHandler<FeatureEventArgs> FeatureDataReceived;
        public event EventHandler<FeatureEventArgs> FeatureDataReset;
        public event EventHandler<FeatureEventArgs> FeatureDataWritten;

        protected void ExecuteReadWriteFunction(Action functionToExecute, string featureItemName)
        {
            // The lock covers only the Add to the shared list; functionToExecute runs after the
            // lock is released.
            lock (FeaturesPending)
            {
                FeaturesPending.Add(featureItemName);
            }
            functionToExecute();
        }

        /// <summary>
        /// When no script is set, this returns a new empty list rather than null.
        /// </summary>
        protected virtual List<ushort> UsedMemoryBanks() 
            => Script != null ? Script.UsedMemoryBanks() : new List<ushort>();

        protected virtual void SetAdditionalScriptRequirements()
        {

        }

        /// <summary>
        /// Passes on the script's own sender, not this handler, together with the script's event
        /// arguments.
        /// </summary>
        private void Script_FeatureReceived(object sender, FeatureEventArgs e) => FeatureDataReceived?.Invoke(sender, e);

        private void Script_FeatureWritten(object sender, FeatureEventArgs e) => FeatureDataWritten?.Invoke(sender, e);

        private void Script_FeatureReset(object sender, FeatureEventArgs e) => FeatureDataReset?.Invoke(sender, e);

        #endregion
    }
}
