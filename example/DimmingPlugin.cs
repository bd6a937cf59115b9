/*
 * Gives the framework the Dimming feature's parts: a DimmingScript on the given communication
 * manager, a DimmingViewModel, and a DimmingDataHandler over that model. The constant Id keys the
 * feature's data in the script, the view model and the data handler.
 */
using CommLayerInterface;
using DeviceLayerInterface;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Utility;

namespace Example
{
    /// <summary>
    ///     A small feature plug-in: a light's minimum level, level, fade time and name, kept in one memory bank of the device.
    /// </summary>
    public class DimmingPlugin : IFeaturePlugin
    {
        public const string Id = "Dimming";

        public string FeatureId => Id;

        public FeatureScript GetScript(string scriptId, ICommunicationManager commManager, object specialParametersObject = null)
        {
            // The same kind of script is returned for any scriptId.
            return new DimmingScript(commManager);
        }

        public FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object specialParametersObject = null)
        {
            // Falls back to Id when no readable name is given.
            return new DimmingViewModel(featureVersion, readableName ?? Id);
        }

        public void InitializeViewModel(IDeviceProperties properties, FeatureViewModel viewModel, NetworkNode readNode = null)
        {
            // Marks the model as having an enabled flag, which DimmingDataHandler reads and writes
            // along with the parameters.
            viewModel.HasEnabled = true;
        }

        public FeatureDataHandlerBase GetDataHandler(FeatureViewModel viewModel, IFeatures featureSet = null, PrivilegesData privilegesData = null)
        {
            return new DimmingDataHandler(viewModel, featureSet);
        }
    }
}
