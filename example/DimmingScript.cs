/*
 * Maps the feature to twelve bytes of memory bank 1, starting at 0x10. Byte 0 is the enabled flag,
 * bytes 1 to 3 hold the minimum level, level and fade time, and bytes 4 to 11 hold the name. Read
 * and Write only queue actions: a successful read stores the decoded row in FeatureData under
 * DimmingPlugin.Id, and Write encodes the row already stored there.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;
using CommLayerInterface;
using DeviceLayerInterface.Enums;
using FeatureGenerics.Scripts;
using NetworkLayout;

namespace Example
{
    /// <summary>
    ///     Reads and writes the feature's bytes at <see cref="Address" /> of <see cref="MemoryBank" />:
    ///     enabled, minimum level, level, fade time and the name's ASCII bytes.
    /// </summary>
    public class DimmingScript : FeatureScript
    {
        public const ushort MemoryBank = 1;
        public const byte Address = 0x10;
        public const byte NameLength = 8;

        public DimmingScript(ICommunicationManager commMan)
            : base(commMan)
        {
        }

        public override List<ushort> UsedMemoryBanks()
        {
            return new List<ushort> { MemoryBank };
        }

        public static DataTable CreateTable()
        {
            var table = new DataTable(DimmingPlugin.Id);
            table.Columns.Add("Enabled", typeof(bool));
            table.Columns.Add("MinLevel", typeof(int));
            table.Columns.Add("Level", typeof(int));
            table.Columns.Add("FadeTime", typeof(int));
            table.Columns.Add("Name", typeof(string));
            return table;
        }

        public void Read(NetworkNode node)
        {
            // Reads the 4 fixed bytes plus NameLength name bytes, 12 in all; on any result other
            // than Ok, FeatureData keeps what it held before.
            QueueAction(() => ReadMemoryBank(MemoryBank, Address, 4 + NameLength, message =>
            {
                if (message.Result == CommandResults.Ok)
                    FeatureData[DimmingPlugin.Id] = ToTable(message.Data);
            }, node), DimmingPlugin.Id, ReadWriteStatus.Read, node);
        }

        public void Write(NetworkNode node)
        {
            // The bytes are taken at call time, so changes made to the stored row after Write
            // returns do not reach the device.
            byte[] bytes = ToBytes(GetData(DimmingPlugin.Id).Rows[0]);
            QueueAction(() =>
            {
                // Unlock, write and lock run together in one queued action, in that order.
                UnlockMemoryBank(MemoryBank, node);
                WriteMemoryBank(MemoryBank, Address, bytes, node);
                LockMemoryBank(MemoryBank, node);
            }, DimmingPlugin.Id, ReadWriteStatus.Write, node);
        }

        private static DataTable ToTable(byte[] bytes)
        {
            DataTable table = CreateTable();
            // Any non-zero first byte counts as enabled; trailing zero bytes are cut from the
            // name, so the bytes 'H','a','l','l',0,0,0,0 give "Hall".
            table.Rows.Add(bytes[0] != 0, (int)bytes[1], (int)bytes[2], (int)bytes[3], Encoding.ASCII.GetString(bytes, 4, NameLength).TrimEnd('\0'));
            return table;
        }

        private static byte[] ToBytes(DataRow row)
        {
            var bytes = new byte[4 + NameLength];
            bytes[0] = (bool)row["Enabled"] ? (byte)1 : (byte)0;
            // Each cast keeps only the low 8 bits of the int.
            bytes[1] = (byte)(int)row["MinLevel"];
            bytes[2] = (byte)(int)row["Level"];
            bytes[3] = (byte)(int)row["FadeTime"];
            // A name shorter than NameLength leaves zero bytes after it; a name that encodes to
            // more than NameLength bytes does not fit, and CopyTo throws.
            Encoding.ASCII.GetBytes((string)row["Name"]).CopyTo(bytes, 4);
            return bytes;
        }
    }
}
