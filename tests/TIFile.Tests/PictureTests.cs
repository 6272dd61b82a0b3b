/*
 * Writes a picture variable through TIFile and reads it back from memory through Picture8X, both
 * as bitmaps at scale 1 and 3 and as raw bits. The 756 data bytes are 63 rows of 12 bytes, so each
 * row has 96 pixels with the most significant bit leftmost. A set bit must read as black and a
 * clear bit as white.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace TIFile.Tests
{
    public class PictureTests
    {
        /// <summary>
        /// Every byte of i * 7 | 1 is odd, so the rightmost pixel of each byte is always set.
        /// </summary>
        static readonly byte[] Picture = Enumerable.Range(0, 756).Select(i => (byte)(i * 7 | 1)).ToArray();

        static MemoryStream WritePicture()
        {
            string File = Path.GetTempFileName();
            TIFile Output = new TIFile(File, FileType.Picture, new byte[] { 0x60, 0, 0, 0, 0, 0, 0, 0 });
            // The data begins with its own length, 756, as a little-endian short, before the pixel
            // bytes.
            Output.Write(BitConverter.GetBytes((short)Picture.Length));
            Output.Write(Picture);
            Output.Close(false);
            return new MemoryStream(System.IO.File.ReadAllBytes(File));
        }

        static bool IsSet(int x, int y)
        {
            // Pixel x of row y is in byte y*12 + x/8 under mask 0x80 >> x%8; for x=10, y=1 that is
            // byte 13, mask 0x20.
            return (Picture[y * 12 + x / 8] & (0x80 >> (x % 8))) != 0;
        }

        [Fact]
        public void ReadsEveryPixelAtAnySize()
        {
            MemoryStream File = WritePicture();
            Bitmap Plain = Picture8X.ToBitmap(File);
            Bitmap Scaled = Picture8X.ToBitmap(File, 3);
            Assert.Equal(new Size(288, 192), Scaled.Size);
            for (int y = 0; y < 63; y++)
                for (int x = 0; x < 96; x++)
                {
                    int Expected = (IsSet(x, y) ? Color.Black : Color.White).ToArgb();
                    Assert.Equal(Expected, Plain.GetPixel(x, y).ToArgb());
                    // At scale 3 each pixel becomes a 3x3 block, and this point samples inside the
                    // block rather than at its corner.
                    Assert.Equal(Expected, Scaled.GetPixel(x * 3 + 2, y * 3 + 1).ToArgb());
                }
        }

        [Fact]
        public void ReadsAllDataBytesInBitmapBitOrder()
        {
            // BitArray counts each byte's bits from the least significant, so GetData must reverse
            // the bits within each byte: bit i is pixel i%96 of row i/96.
            BitArray Data = new BitArray(Picture8X.GetData(WritePicture()));
            Assert.Equal(756 * 8, Data.Length);
            for (int i = 0; i < Data.Length; i++)
                Assert.Equal(IsSet(i % 96, i / 96), Data[i]);
        }
    }
}
