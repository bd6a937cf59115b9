// Stand-in for the tool's Utility library, which cannot be had: a feature's names, the command checksum and
// a cancellation flag.
namespace Utility
{
    using System.Linq;

    public interface IFeatures
    {
        string FeatureId { get; }

        string LongName { get; }
    }

    public static class Calculation
    {
        /// <summary>
        ///     The 8-bit sum of the bytes of <paramref name="data" /> and <paramref name="command" />.
        /// </summary>
        public static byte CalculateCheckSum(byte[] data, byte[] command)
        {
            return (byte)data.Concat(command).Sum(b => b);
        }
    }

    public class CancellationToken
    {
        public bool IsCancellationRequested { get; set; }
    }
}
