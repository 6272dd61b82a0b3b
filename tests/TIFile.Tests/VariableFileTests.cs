/*
 * Writes variables through Program8XP, String83P and TIFile into one shared temporary folder and
 * reads each file back with ReadVariable. ReadVariable checks every header field and the checksum
 * before it returns the data. The tests cover programs built from a binary, from bytes and from
 * text, a string, and a picture written both archived and not archived.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace TIFile.Tests
{
    /// <summary>
    /// Checks written files against the TI-83 Plus layout: 55-byte header, 13-byte variable header, data, checksum.
    /// </summary>
    public class VariableFileTests
    {
        static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        internal static byte[] ReadVariable(string File, byte Type, string Name, byte Flag)
        {
            byte[] Bytes = System.IO.File.ReadAllBytes(Path.Combine(Folder, File));
            // Length is the data length at offset 57; offset 53 must hold Length + 17, which is
            // the 2-byte 13, the 13-byte variable header and the second 2-byte length.
            int Length = BitConverter.ToUInt16(Bytes, 57);
            Assert.Equal("**TI83F*\x1a\x0a\0", Encoding.ASCII.GetString(Bytes, 0, 11));
            Assert.Equal(Length + 17, BitConverter.ToUInt16(Bytes, 53));
            Assert.Equal(13, BitConverter.ToUInt16(Bytes, 55));
            Assert.Equal(Type, Bytes[59]);
            // Code page 28591 is Latin-1, so name bytes above 0x7F, such as Str0's 0xAA, map one
            // to one to chars.
            Assert.Equal(Name.PadRight(8, '\0'), Encoding.GetEncoding(28591).GetString(Bytes, 60, 8));
            Assert.Equal(0, Bytes[68]);
            Assert.Equal(Flag, Bytes[69]);
            Assert.Equal(Length, BitConverter.ToUInt16(Bytes, 70));
            // After the 72 header bytes and the data, exactly two bytes remain: the checksum.
            Assert.Equal(72 + Length + 2, Bytes.Length);
            // The checksum is the low 16 bits of the sum of every byte from offset 55 up to the
            // checksum, stored little-endian.
            Assert.Equal(Bytes.Skip(55).Take(17 + Length).Sum(B => B) & 0xFFFF, BitConverter.ToUInt16(Bytes, Bytes.Length - 2));
            return Bytes.Skip(72).Take(Length).ToArray();
        }

        [Fact]
        public void SavesBinaryAndBytesAsProgram()
        {
            File.WriteAllBytes(Path.Combine(Folder, "hello.bin"), new byte[] { 0xBB, 0x6D, 0xC9 });
            Program8XP.ConvertBinTo8XP(Path.Combine(Folder, "hello.bin"), "hello", Path.Combine(Folder, "hello.8xp"));
            // The three bytes of the .bin come back preceded by their little-endian length, with
            // type 6 and the name in capitals.
            Assert.Equal(new byte[] { 3, 0, 0xBB, 0x6D, 0xC9 }, ReadVariable("hello.8xp", 6, "HELLO", 0));

            // With false the type is 5, and the name is cut to eight characters and upper-cased:
            // longer2name gives LONGER2N.
            Program8XP.Save8XP(false, new byte[] { 0xC9 }, "longer2name", Path.Combine(Folder, "open.8xp"));
            Assert.Equal(new byte[] { 1, 0, 0xC9 }, ReadVariable("open.8xp", 5, "LONGER2N", 0));
        }

        [Fact]
        public void SavesTextAsProgram()
        {
            Program8XP.SaveASCIIProgram(true, "HI", "text", Path.Combine(Folder, "text.8xp"));
            Assert.Equal(new byte[] { 2, 0, (byte)'H', (byte)'I' }, ReadVariable("text.8xp", 6, "TEXT", 0));
        }

        [Fact]
        public void SavesTextAsStr0()
        {
            String83P.SaveString(Path.Combine(Folder, "str.8xs"), "HELLO");
            // The string's data is its length followed by its characters, and its name is the two
            // bytes 0xAA 0x09.
            Assert.Equal(new byte[] { 5, 0, (byte)'H', (byte)'E', (byte)'L', (byte)'L', (byte)'O' }, ReadVariable("str.8xs", 4, "\xAA\x09", 0));
        }

        [Fact]
        public void WritesAnyVariableArchivedOrNot()
        {
            // Each pass rewrites the same path, and Close's argument sets the flag at offset 69 to
            // 0x80 when archiving and to 0 otherwise.
            foreach (bool Archive in new[] { false, true })
            {
                // The name is given as eight raw bytes, so the single byte 0x60 followed by zeros
                // is read back as "\x60".
                TIFile File = new TIFile(Path.Combine(Folder, "pic.8xi"), FileType.Picture, new byte[] { 0x60, 0, 0, 0, 0, 0, 0, 0 });
                File.Write(new byte[] { 2, 0 });
                File.WriteByte(0xFF);
                File.WriteByte(0x81);
                File.Close(Archive);
                Assert.Equal(new byte[] { 2, 0, 0xFF, 0x81 }, ReadVariable("pic.8xi", 7, "\x60", (byte)(Archive ? 0x80 : 0)));
            }
        }
    }
}
