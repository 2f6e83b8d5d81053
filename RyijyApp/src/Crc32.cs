/*
 * Computes the reflected CRC-32 (polynomial 0xEDB88320) from a 256-entry table built once in the
 * constructor, then writes the checksum big-endian into a buffer's last four bytes. Process adds
 * the all-ones preset and final inversion around the table loop.
 */
using System;

namespace RyijyApp {
   class Crc32 {
      private uint[] table = new uint[256];

      public Crc32() {
         uint poly = 0xedb88320;
         uint temp = 0;
         for (uint i = 0; i < table.Length; ++i) {
            temp = i;
            for (int j = 8; j > 0; --j) {
               if ((temp & 1) == 1) {
                  temp = (uint)((temp >> 1) ^ poly);
               }
               else {
                  temp >>= 1;
               }
            }
            table[i] = temp;
         }
      }

      public uint Process(byte[] data, int offset, int length)
      {
        return Process_crc(0xFFFFFFFF, data, offset, length) ^ 0xFFFFFFFF;
      }

      private uint Process_crc(uint crc, byte[] data, int offset, int length) {
         // A length of -1 means run from offset to the end of the array.
         if(length==-1) {
            length = data.Length - offset;
         }
         for (int i = offset; i < offset + length; ++i) {
             crc = (uint)((crc >> 8) ^ table[(crc ^ data[i]) & 0xff]);
         }
         return crc;
      }

      public void InsertCrcToEnd(byte[] data, int startingOffset) {
         // Covers bytes from startingOffset up to the four trailing CRC bytes; a 12-byte chunk
         // with offset 4 gives length 4.
         uint crc = this.Process(data, startingOffset, data.Length - 4 - startingOffset);
         data[data.Length-4] = Convert.ToByte((0xFFU) & (crc >> 24));
         data[data.Length-3] = Convert.ToByte((0xFFU) & (crc >> 16));
         data[data.Length-2] = Convert.ToByte((0xFFU) & (crc >> 8));
         data[data.Length-1] = Convert.ToByte((0xFFU) & (crc));
      }
   }
}
