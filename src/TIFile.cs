/*
 * Builds a TI variable file in two phases. The constructor opens the output and at once writes the
 * fixed signature and comment. Write and WriteByte then only buffer the variable's body in memory.
 * Close writes the header, whose lengths depend on the final body size, then the body and a 16-bit
 * checksum, and closes the stream. All data must therefore be added before Close, and the object
 * is spent afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace TIFile
{
    public enum FileType
    {
        RealNumber, RealList, Matrix, YVar, String, Program, ProtectedProgram,
        Picture, GDB, ComplexNumber, ComplexList, Backup, AppVar, OS, App
    }

    public class TIFile
    {
        private string Extention;
        /// <summary>
        /// Holds every byte sent to disk except the checksum, in the order written.
        /// </summary>
        private List<byte> AllBytes;
        /// <summary>
        /// Holds the variable body, buffered by Write and WriteByte until Close.
        /// </summary>
        private List<byte> Data;
        private StreamWriter writer;
        private string File;
        private FileType FileType;
        private byte[] VariableName;
        

        /// <summary>
        /// Creates or overwrites the file immediately. VariableName should be 8 bytes, because
        /// Close's length arithmetic assumes that size.
        /// </summary>
        public TIFile(string File, FileType VarType, byte[] VariableName)
        {
            this.VariableName = VariableName;
            FileType = VarType;
            this.File = File;
            
            writer = new StreamWriter(File);
            AllBytes = new List<byte>();
            Data = new List<byte>();

            byte[] Header = HexToBytes("2a2a54493833462a1a0a00"); //2a2a54493833462a1a0a00
            byte[] Comment = HexToBytes("4372656174656420627920436f6e76657274385800000000000000000000000000000000000000000000");

            _Write(Header, 0, Header.Length);
            _Write(Comment, 0, Comment.Length);
        }

        public void Close(bool Archive)
        {
            // The 17 counts the header bytes between this field and the body: 2 + 2 + 1 type + 8
            // name + 1 + 1 flag + 2 length. For a 5-byte body this writes 22.
            _Write(BitConverter.GetBytes((short)(Data.Count + 17)), 0, BitConverter.GetBytes((short)(Data.Count + 17)).Length);
            _Write(new byte[] { 0x0D, 0x00 }, 0, 2);
            _Write(BitConverter.GetBytes((short)(Data.Count)), 0, BitConverter.GetBytes((short)(Data.Count)).Length);
            _WriteByte(GetAssociatedID(FileType));
            _Write(VariableName, 0, VariableName.Length);
            _WriteByte(0x00);
            _WriteByte((Archive) ? HexToByte("80") : (byte)0x00); //0x80 sets whether archieved or not
            _Write(BitConverter.GetBytes((short)(Data.Count)), 0, BitConverter.GetBytes((short)(Data.Count)).Length);
            _Write(Data.ToArray(), 0, Data.ToArray().Length);

            // Written straight to the stream, so the checksum is not added to AllBytes and is not
            // counted in itself.
            writer.BaseStream.Write(GetChecksum(), 0, GetChecksum().Length);

            writer.Close();
        }

        public void WriteByte(byte Byte)
        {
            Data.Add(Byte);
        }

        public void Write(byte[] Bytes)
        {
            Data.AddRange(Bytes);
        }

        /// <summary>
        /// Converts a Hex string to its respective byte
        /// </summary>
        /// <param name="HexValue">Hex string</param>
        public static byte HexToByte(string HexValue)
        {
            int value = 0;
            // A failed parse leaves 0, and the cast keeps only the low 8 bits. So "zz" gives 0 and
            // "1FF" gives 0xFF.
            int.TryParse(HexValue, System.Globalization.NumberStyles.HexNumber, null, out value);
            return (byte)value;
        }

        public static byte[] StringToBytes(string Str)
        {
            byte[] Ret = new byte[Str.Length];
            int i = 0;
            foreach (char C in Str)
            {
                // Index 0 is the low byte on little-endian hardware, so 'A' gives 0x41 and any
                // higher bits are dropped.
                Ret[i] = BitConverter.GetBytes(C)[0];
                i++;
            }

            return Ret;
        }

        /// <summary>
        /// converts an array of hex characters into the array of bytes that it represents
        /// </summary>
        public static byte[] HexToBytes(string Hex)
        {
            byte[] Bytes = new byte[Hex.Length / 2];
            for (int i = 0; i < Hex.Length; i += 2)
            {
                // Takes the string two characters at a time: "1a0a" gives 0x1A, 0x0A. An odd
                // length fails on the last Substring.
                Bytes[i / 2] = HexToByte(Hex.Substring(i, 2));
            }
            return Bytes;
        }

        

        /// <summary>
        /// Writes all bytes to both the output and the list of output
        /// </summary>
        private void _Write(byte[] bytes, int startIndex, int Length)
        {
            // AllBytes receives the whole array whatever startIndex and Length are. Callers pass
            // full arrays, which keeps the list and the file identical.
            AllBytes.AddRange(bytes);
            writer.BaseStream.Write(bytes, startIndex, Length);
        }

        private void _WriteByte(byte b)
        {
            AllBytes.Add(b);
            writer.BaseStream.WriteByte(b);
        }

        private byte[] GetChecksum()
        {
            short Sum = 0;
            // Skips the first 55 bytes written. The short sum wraps in unchecked arithmetic, so
            // only the low 16 bits survive, returned in machine byte order.
            for (int i = 55; i < AllBytes.Count; i++)
                Sum += AllBytes[i];

            return BitConverter.GetBytes(Sum);
        }

        public byte GetAssociatedID(FileType Type)
        {
            switch (Type)
            {
                case FileType.App:
                    return HexToByte("24");
                case FileType.AppVar:
                    return HexToByte("15");
                case FileType.Backup:
                    return HexToByte("13");
                case FileType.ComplexList:
                    return HexToByte("0D");
                case FileType.ComplexNumber:
                    return HexToByte("0C");
                case FileType.GDB:
                    return HexToByte("08");
                case FileType.Matrix:
                    return HexToByte("02");
                case FileType.OS:
                    return HexToByte("23");
                case FileType.Picture:
                    return HexToByte("07");
                case FileType.Program:
                    return HexToByte("05");
                case FileType.ProtectedProgram:
                    return HexToByte("06");
                case FileType.RealList:
                    return HexToByte("01");
                case FileType.RealNumber:
                    return HexToByte("00");
                case FileType.String:
                    return HexToByte("04");
                // Only YVar, and any value outside the enum, reaches this default.
                default:
                    return HexToByte("03");
            }
        }
    }
}
