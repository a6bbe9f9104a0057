/*
 * Computes a 16-bit CRC over a byte range, most significant bit first, with polynomial 0x1021 and
 * start value 0; a 256-entry table, built once when the type is first used, replaces eight shift
 * steps per byte.
 */
using System.Security;

namespace PullingView
{
    static class CRC16
    {
        const ushort polynomial = 0x1021;
        const ushort initialValue = 0;

        static readonly ushort[] table = CreateTable();

        internal static ushort ComputeChecksum(byte[] bytes, int startIndex, int count)
        {
            ushort crc = initialValue;
            for (int i = startIndex; i < startIndex + count; ++i)
            {
                // The CRC's high byte combined with the next byte picks the entry, and the cast
                // drops the bits shifted past 16.
                crc = (ushort)(table[(crc >> 8 ^ bytes[i]) & 0xff] ^ (crc << 8));
            }
            return crc;
        }

        static ushort[] CreateTable()
        {
            var table = new ushort[256];
            for (int i = 0; i < table.Length; ++i)
            {
                table[i] = CreateTableEntry(i);
            }
            return table;
        }

        static ushort CreateTableEntry(int index)
        {
            ushort tableEntry = (ushort)index;
            tableEntry <<= 8;
            for (int i = 0; i < 8; ++i)
            {
                if ((tableEntry & (1 << 15)) != 0)
                {
                    tableEntry = (ushort)((tableEntry << 1) ^ polynomial);
                }
                else
                {
                    tableEntry <<= 1;
                }
            }
            return tableEntry;
        }
    }
}
