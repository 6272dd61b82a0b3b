/*
 * Copies a token's bytes into the start of a zero-filled 8-byte variable name.
 */
namespace TIFile
{
    public class TokenConverters
    {
        public byte[] TokenToBytes(Tokens Token)
        {
            byte[] Name = new byte[8];
            TokenHex.GetValueInBytes(Token).CopyTo(Name, 0);
            return Name;
        }
    }
}
