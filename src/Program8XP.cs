using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;

namespace TIFile
{
    /// <summary>
    /// Saves a Z80 assembly program to a Program8XP (.8xp) file.
    /// </summary>
    public class Program8XP
    {
        /// <summary>
        /// Contains every byte saved in this file (not including header!)
        /// </summary>
        private static List<byte> AllBytes;

        /// <summary>
        /// AllBytes and writer are static and reset by each Save8XP call, so saves must not
        /// overlap.
        /// </summary>
        private static StreamWriter writer;

        /// <summary>
        /// Save a binary file as a TI executable.
        /// </summary>
        /// <param name="bin">Binary file</param>
        /// <param name="ProgName">Name of the output TI-file's program</param>
        /// <param name="output">Name of the file that is the output (.8xp)</param>
        public static void ConvertBinTo8XP(string bin, string ProgName, string output)
        {
            StreamReader read = new StreamReader(bin);
            byte[] bytes = new byte[read.BaseStream.Length];
            read.BaseStream.Read(bytes, 0, (int)read.BaseStream.Length);
            read.Close();

            Save8XP(true, bytes, ProgName, output);
        }

        public static void SaveASCIIProgram(bool Protected, string Data, string ProgName, string File)
        {
            Save8XP(Protected, TIFile.StringToBytes(Data), ProgName, File);
        }

        /// <summary>
        /// Save an Array of bytes as a program onto a file.
        /// </summary>
        /// <param name="Data">The code</param>
        /// <param name="ProgName">Name of the output TI-File's program</param>
        /// <param name="File">Name of the file that is the output (.8xp)</param>
        public static void Save8XP(bool Protected, byte[] Data, string ProgName, string File)
        {
            // The checksum sums AllBytes from offset 55, so it must start empty for each file.
            AllBytes = new List<byte>();

            //Length of the prgm y=
            int LengthOfProgram = Data.Length;

            // StringToBytes maps only A-Z and 0-9, hence the upper-casing; the name is then cut to
            // 8 bytes.
            ProgName = ProgName.ToUpper();
            //Cut off at max 8 characters long
            if (ProgName.Length > 8)
                ProgName = ProgName.Remove(8);

            Console.WriteLine("Creating program " + ProgName);

            //Create writer
            writer = new StreamWriter(File);

            //Signature
            byte[] header = HexToBytes("2a2a54493833462a000000");
            // Header (11 bytes) and comment (42 bytes) fill offsets 0-52; the data-section length
            // fills 53-54, so checksummed data starts at 55.
            header[8] = 0x1a;
            header[9] = 0x0a;

            byte[] desc = HexToBytes("4372656174656420627920436f6e76657274385800000000000000000000000000000000000000000000");

            Console.WriteLine("Begin write...");
            Write(header, 0, header.Length);
            Write(desc, 0, desc.Length);

            //Data section length
            Write(BitConverter.GetBytes((short)(LengthOfProgram + 19)), 0, 2);

            // 13, little-endian: data length word, type byte, 8-byte name and two zero bytes.
            byte[] VariableHeaderLength = new byte[2];
            VariableHeaderLength[0] = 13;
            Write(VariableHeaderLength, 0, 2);

            //Variable data length
            Write(BitConverter.GetBytes((short)(LengthOfProgram + 2)), 0, 2);
                                    
            //6 if Protected, 5 if not
            WriteByte((byte)((Protected) ? 6 : 5));

            //Name
            Write(StringToBytes(ProgName), 0, ProgName.Length);

            //Padding after name
            if (ProgName.Length < 8)
                for (int i = 0; i < (8 - ProgName.Length); i++)
                    WriteByte((0x00));


            Write(new byte[2], 0, 2);
            Write(BitConverter.GetBytes((short)(LengthOfProgram + 2)), 0, 2);

            Write(BitConverter.GetBytes((short)(LengthOfProgram)), 0, 2);
            Write(Data, 0, (LengthOfProgram));


            // The sum wraps in 16 bits and is written after the data without being added to
            // AllBytes.
            writer.BaseStream.Write(GetChecksum(), 0, GetChecksum().Length);

            writer.Close();
            Console.WriteLine("Write successful.");
        }
        
        

        /// <summary>
        /// Writes all bytes to both the output and the list of output
        /// </summary>
        private static void Write(byte[] bytes, int startIndex, int Length)
        {
            // AllBytes takes the whole array whatever range is passed, so callers must pass full
            // arrays for the checksum to match the file.
            AllBytes.AddRange(bytes);
            writer.BaseStream.Write(bytes, startIndex, Length);
        }

        private static void WriteByte(byte b)
        {
            AllBytes.Add(b);
            writer.BaseStream.WriteByte(b);
        }

        private static byte[] GetChecksum()
        {
            short Sum = 0;
            for (int i = 55; i < AllBytes.Count; i++)
                Sum += AllBytes[i];

            return BitConverter.GetBytes(Sum);
        }

        /// <summary>
        /// Converts a Hex string to its respective byte
        /// </summary>
        /// <param name="HexValue">Hex string</param>
        public static byte HexToByte(string HexValue)
        {
            int value = 0;
            // A failed parse leaves value 0, so bad hex yields 0; the cast keeps the low 8 bits.
            int.TryParse(HexValue, NumberStyles.HexNumber, null, out value);
            return (byte)value;
        }

        private static byte[] StringToBytes(string Str)
        {
            byte[] Ret = new byte[Str.Length];
            int i = 0;
            string Abc = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            string Hex = "4142434445464748494a4b4c4d4e4f505152535455565758595a30313233343536373839";
            foreach (char C in Str)
            {
                // A character outside A-Z and 0-9 gives index -1, and Substring then throws.
                Ret[i] = HexToByte(Hex.Substring(Abc.IndexOf(C.ToString()) * 2, 2));
                i++;
            }

            return Ret;
        }

        /// <summary>
        /// converts an array of hex characters into the array of bytes that it represents
        /// </summary>
        public static byte[] HexToBytes(string Hex)
        {
            // Expects an even length; with an odd one the last Substring throws.
            byte[] Bytes = new byte[Hex.Length / 2];
            for (int i = 0; i < Hex.Length; i += 2)
            {
                Bytes[i / 2] = HexToByte(Hex.Substring(i, 2));
            }
            return Bytes;
        }

        /// <param name="Input">Array of bytes to write as hex</param>
        public static string BytesToHex(byte[] Input)
        {
            string Return = "";
            foreach (byte Byte in Input) Return += ByteToHex(Byte);
            return Return;
        }

        public static string ByteToHex(byte Byte)
        {
            // Always two uppercase digits, e.g. 74 is 4*16+10, giving "4A".
            int first = Byte / 16;
            int second = Byte % 16;
            string Hex = "0123456789ABCDEF";

            return Hex.Substring(first, 1) + Hex.Substring(second, 1);
        }
    }
}
