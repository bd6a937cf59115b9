// Stand-in for the tool's NetworkLayout library, which cannot be had: one device on the bus.
namespace NetworkLayout
{
    public class NetworkNode
    {
    }
}
