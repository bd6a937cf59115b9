/*
 * Connects the Dimming view model to its script and to save files. Device data moves as a one-row
 * DataTable stored under DimmingPlugin.Id in the script's FeatureData. ToTable turns the model
 * into that row, and FromTable copies a row back into the model, with the enabled flag and the
 * parameters chosen separately. HandleFeatureDataReceived runs after a read completes and depends
 * on ReadWriteResult having been set first.
 */
using System.Data;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using Utility;

namespace Example
{
    public class DimmingDataHandler : FeatureDataHandlerBase, IFileDataHandler
    {
        public DimmingDataHandler(FeatureViewModel viewModel, IFeatures feature)
            : base(viewModel, feature)
        {
        }

        private DimmingViewModel Dimming => (DimmingViewModel)Model;

        private DimmingScript DimmingScript => (DimmingScript)Script;

        public override void ReadConfiguration()
        {
            ExecuteReadWriteFunction(() => DimmingScript.Read(ReadNode), DimmingPlugin.Id);
        }

        public override void WriteConfiguration()
        {
            // The row has to be stored before the script runs, because DimmingScript.Write takes
            // its bytes from the first row stored under the feature id.
            Script.FeatureData[DimmingPlugin.Id] = ToTable();
            ExecuteReadWriteFunction(() => DimmingScript.Write(WriteNode), DimmingPlugin.Id);
        }

        /// <summary>
        ///     Moves the read bytes into the model, or, when the read failed (<see cref="FeatureDataHandlerBase.ReadWriteResult" />), raises the error.
        /// </summary>
        public override void HandleFeatureDataReceived(string featureName)
        {
            if (!ReadWriteResult)
            {
                SetActionResultStatus(false, FeatureGenericStrings.DataHandler_Error_CommunicationFailure);
                InvokeErrorMessage(StatusMessage);
                return;
            }

            // Both flags are true, so a device read overwrites the enabled flag and every
            // parameter.
            FromTable(Script.GetData(featureName), true, true);
            SetActionResultStatus(true, FeatureGenericStrings.DataHandler_Ok);
        }

        public FeatureData GetFeatureData(bool allowSaving)
        {
            var data = new FeatureData(DimmingPlugin.Id, null, Model.FeatureVersion);
            // Without saving permission, the result still names the feature and its version but
            // carries no item data.
            if (allowSaving)
                data.ItemData.Add(DimmingPlugin.Id, new FeatureItemData { ItemName = DimmingPlugin.Id, FeatureData = ToTable() });
            return data;
        }

        public FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration)
        {
            // Expects the item under DimmingPlugin.Id that GetFeatureData(true) adds.
            FromTable(data.ItemData[DimmingPlugin.Id].FeatureData, allowLoadingEnabled, allowLoadingConfiguration);
            return Model;
        }

        public bool IsDataValidForSaving()
        {
            Model.Validate();
            return Model.IsValid;
        }

        private DataTable ToTable()
        {
            DataTable table = DimmingScript.CreateTable();
            // The value order must match the columns of DimmingScript.CreateTable: enabled,
            // minimum level, level, fade time, name.
            table.Rows.Add(Model.FeatureEnabled, Dimming.MinLevel.Value, Dimming.Level.Value, Dimming.FadeTime.Value, Dimming.Name.Value);
            return table;
        }

        private void FromTable(DataTable table, bool loadEnabled, bool loadConfiguration)
        {
            // Only the first row is read; loadEnabled and loadConfiguration act independently, so
            // the parameters can be loaded without the enabled flag or the other way round.
            DataRow row = table.Rows[0];
            if (loadEnabled)
                Model.FeatureEnabled = (bool)row["Enabled"];
            if (!loadConfiguration)
                return;

            Dimming.MinLevel.Value = (int)row["MinLevel"];
            Dimming.Level.Value = (int)row["Level"];
            Dimming.FadeTime.Value = (int)row["FadeTime"];
            Dimming.Name.Value = (string)row["Name"];
        }
    }
}
