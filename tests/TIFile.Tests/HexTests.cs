/*
 * Checks that the hex helpers of Program8XP and TIFile agree, and checks the bytes TokenConverters
 * gives for every Tokens value.
 */
using System;
using Xunit;

namespace TIFile.Tests
{
    public class HexTests
    {
        [Fact]
        public void HexTextAndBytesRoundTrip()
        {
            byte[] Bytes = { 0x00, 0x0F, 0xAA, 0xFF };
            Assert.Equal("000FAAFF", Program8XP.BytesToHex(Bytes));
            Assert.Equal("C9", Program8XP.ByteToHex(0xC9));
            // Parsing accepts lower-case digits even though formatting gives upper case.
            Assert.Equal(Bytes, Program8XP.HexToBytes("000faaff"));
            Assert.Equal(Bytes, TIFile.HexToBytes(Program8XP.BytesToHex(Bytes)));
            Assert.Equal(0xBB, TIFile.HexToByte("BB"));
            Assert.Equal(0xBB, Program8XP.HexToByte("bb"));
        }

        [Fact]
        public void GivesEachTokensOwnBytes()
        {
            // Each token gives 0xAA, then its enum value plus 9 modulo 10, then six zeros: value 3
            // gives 2 and value 0 gives 9.
            foreach (Tokens Token in Enum.GetValues(typeof(Tokens)))
                Assert.Equal(new byte[] { 0xAA, (byte)(((int)Token + 9) % 10), 0, 0, 0, 0, 0, 0 }, new TokenConverters().TokenToBytes(Token));
        }
    }
}
