/*
 * Turns a picture file's pixel block into a monochrome bitmap or raw bytes. Each entry point seeks
 * to offset 74, reads 756 bytes and bit-reverses each one. BitArray numbers the low bit of every
 * byte first, so after the reversal it yields pixels left to right, row by row across 96 columns.
 * Set bits become black.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace TIFile
{
    /// <summary>
    /// Extracts pictures from TI picture files to bitmaps or byte arrays
    /// </summary>
    public class Picture8X
    {
        public static Bitmap ToBitmap(Stream Picture)
        {
            Bitmap Ret = new Bitmap(96, 64);
            // Setting Position needs a seekable stream. Past the end, ReadByte returns -1, which
            // casts to 0xFF and so draws black.
            Picture.Position = 74; //Data is at 74
            List<byte> Bits = new List<byte>();
            for (int i = 0; i < 756; i++)
                Bits.Add(Reverse((byte)Picture.ReadByte()));

            BitArray Data = new BitArray(Bits.ToArray());
            
            for (int y = 0; y < 64; y++)
            {
                for (int x = 0; x < 96; x++)
                {
                    try
                    {
                        // The 756 bytes hold 6048 bits, which is 63 full rows. For y = 63 the
                        // index starts at 6048, the BitArray throws, the catch swallows it, and
                        // that row keeps the bitmap's initial pixels.
                        Ret.SetPixel(x, y, (Data[(y * 96) + x]) ? Color.Black : Color.White);
                    }
                    catch { } //Dirty method, but it works.
                }
            }

            return Ret;
        }

        public static Bitmap ToBitmap(Stream Picture, int pixelSize)
        {
            Bitmap Ret = new Bitmap(96 * pixelSize, 64 * pixelSize);
            Picture.Position = 74; //Data is at 74
            List<byte> Bits = new List<byte>();
            for (int i = 0; i < 756; i++)
                Bits.Add(Reverse((byte)Picture.ReadByte()));

            BitArray Data = new BitArray(Bits.ToArray());
            
            for (int y = 0; y < 64; y++)
            {
                for (int x = 0; x < 96; x++)
                {
                    try
                    {
                        // Paints each source pixel as a pixelSize square. With pixelSize 3, source
                        // pixel (2,1) fills x 6..8 and y 3..5 of a 288 by 192 bitmap.
                        for (int x2 = (x * pixelSize); x2 < (x * pixelSize) + pixelSize; x2++)
                        {
                            for (int y2 = (y * pixelSize); y2 < (y * pixelSize) + pixelSize; y2++)
                            {
                                Ret.SetPixel(x2, y2, (Data[(y * 96) + x]) ? Color.Black : Color.White);
                            }
                        }
                    }
                    catch { } //Dirty method, but it works.
                }
            }

            return Ret;
        }

        /// <summary>
        /// reverse bit order (is: 01101101 becomes: 10110110)
        /// </summary>
        /// <param name="inByte"></param>
        private static byte Reverse(byte inByte)
        {
            byte outByte = 0;
            byte mask = 0x80;

            // The mask walks from bit 7 down to bit 0 while the output shifts right, so the
            // input's top bit ends lowest. 0x01 becomes 0x80, and 0xC0 becomes 0x03.
            while (mask > 0)
            {
                outByte >>= 1;
                if ((inByte & mask) != 0)
                    outByte |= 0x80;

                mask >>= 1;
            }

            return outByte;
        }

        public static byte[] GetData(Stream Picture)
        { 
            // Returns the same reversed bytes the bitmaps use, so the leftmost pixel of each group
            // of eight sits in bit 0.
            Picture.Position = 74; //Data is at 74
            List<byte> Bits = new List<byte>();
            for (int i = 0; i < 756; i++)
                Bits.Add(Reverse((byte)Picture.ReadByte()));

            return Bits.ToArray();
        }
    }
}
