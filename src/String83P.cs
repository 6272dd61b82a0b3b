/*
 * Writes a string as a variable named by the Str0 token. The body is a 2-byte length followed by
 * the low byte of each character, and the variable is left unarchived.
 */
using System;

namespace TIFile
{
    public class String83P
    {
        public static void SaveString(string File, string String)
        {
            //Bytes follow
            byte[] Name = new byte[8];
            Name[0] = TokenHex.GetValueInBytes(Tokens.Str0)[0];
            Name[1] = TokenHex.GetValueInBytes(Tokens.Str0)[1];

            TIFile OutputFile = new TIFile(File, FileType.String, Name);
            OutputFile.Write(BitConverter.GetBytes((short)String.Length));
            OutputFile.Write(TIFile.StringToBytes(String));
            OutputFile.Close(false);
        }
    }
}
