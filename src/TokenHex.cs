/*
 * Attaches a four-digit hex code to each Tokens member and reads it back through reflection. It
 * returns either the text or its two bytes, and these supply the leading bytes of variable names.
 */
using System;

namespace TIFile
{
    public enum Tokens
    {
        [TokenHex("AA09")]
        Str0,
        [TokenHex("AA00")]
        Str1,
        [TokenHex("AA01")]
        Str2,
        [TokenHex("AA02")]
        Str3,
        [TokenHex("AA03")]
        Str4,
        [TokenHex("AA04")]
        Str5,
        [TokenHex("AA05")]
        Str6,
        [TokenHex("AA06")]
        Str7,
        [TokenHex("AA07")]
        Str8,
        [TokenHex("AA08")]
        Str9,
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    sealed class TokenHex : Attribute
    {
        readonly string Value = "";
        // This is a positional argument
        public TokenHex(string Value)
        {
            this.Value = Value;
        }
        public string Hex
        {
            get
            {
                return Value;
            }
        }
        public static string GetValue(Tokens Token)
        {
            // Finds the enum field named by the member and takes its first TokenHex attribute. A
            // member without one would make [0] throw.
            return ((TokenHex)typeof(Tokens).GetField(Token.ToString()).GetCustomAttributes(typeof(TokenHex), false)[0]).Hex;
        }

        public static byte[] GetValueInBytes(Tokens Token)
        {
            return TIFile.HexToBytes(GetValue(Token));
        }
    }
}
