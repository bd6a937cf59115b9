// Stand-in for the tool's CommLayer library, which cannot be had: the delegate that receives a device's answer.
namespace CommLayer
{
    using CommLayerInterface;

    public class DataCollector
    {
        public delegate void DataChangedHandler(CommunicationMessage message);
    }
}
