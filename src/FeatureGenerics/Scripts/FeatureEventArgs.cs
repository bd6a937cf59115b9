/*
 * Event data reporting a feature name, a boolean result and the network node it concerns; the
 * constructor sets all three once.
 */
namespace FeatureGenerics.Scripts
{
    using System;

    using NetworkLayout;

    public class FeatureEventArgs : EventArgs
    {
        public FeatureEventArgs(string featureName, bool result, NetworkNode node)
        {
            this.FeatureName = featureName;
            this.Result = result;
            this.Node = node;
        }

        public string FeatureName { get; private set; }

        public bool Result { get; private set; }

        public NetworkNode Node { get; private set; }
    }
}
