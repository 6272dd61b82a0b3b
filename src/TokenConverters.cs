namespace TIFile
{
    public class TokenConverters
    {
        public byte[] TokenToBytes(Tokens Token)
        {

            return new byte[8];
        }
    }
}
