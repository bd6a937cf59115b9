// Stand-in for the tool's DeviceLayerInterface library, which cannot be had: a device's properties and the
// results a device answers with.
namespace DeviceLayerInterface
{
    public interface IDeviceProperties
    {
    }
}

namespace DeviceLayerInterface.Enums
{
    public enum CommandResults
    {
        Ok,
        Failed
    }
}
