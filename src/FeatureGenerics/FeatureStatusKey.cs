/*
 * Read-only key combining a feature name, a read/write status and a network node, with value
 * equality for use in dictionaries or sets.
 */
using CommLayerInterface;

using NetworkLayout;

internal class FeatureStatusKey
{
    private readonly string _featureName;

    private readonly ReadWriteStatus _status;

    private readonly NetworkNode _node;

    public FeatureStatusKey(string featureName, ReadWriteStatus readWriteStatus, NetworkNode node)
    {
        this._featureName = featureName;
        this._status = readWriteStatus;
        this._node = node;
    }

    internal string FeatureName => this._featureName;

    internal ReadWriteStatus Status => this._status;

    internal NetworkNode Node => this._node;

    public override bool Equals(object obj)
    {
        FeatureStatusKey other = obj as FeatureStatusKey;

        if (other == null)
        {
            return false;
        }

        if (this.FeatureName != other.FeatureName)
        {
            return false;
        }

        // Node is compared only when name and status match; a null Node on this key then throws.
        return this.Status == other.Status ? this.Node.Equals(other.Node) : false;
    }

    public override int GetHashCode()
    {
        // Node is left out, which stays consistent with Equals; keys that differ only by node
        // share a hash.
        return this.FeatureName.GetHashCode() ^ this.Status.GetHashCode();
    }
}
