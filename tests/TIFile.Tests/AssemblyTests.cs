/*
 * Checks the assembly path on a small program that clears the screen and prints a message.
 * z80.Build, z80.BuildTo8xp and Tasm.CompileZ80 must each produce the expected machine code, and a
 * label that doesn't resolve must give one error that carries its source line. Each test writes
 * its source into a new temporary folder and makes that folder the current directory, so relative
 * names such as prog.bin are created there.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace TIFile.Tests
{
    public class AssemblyTests
    {
        const string Source = "#include \"ti83plus.inc\"\n.org $9D93\n.db t2ByteTok,tAsmCmp\n    bcall(_ClrLCDFull)\n    ld hl,Msg\n    bcall(_PutS)\n    ret\nMsg:\n    .db \"Hi\",0\n.end\n";
        /// <summary>
        /// 0x21 0x9F 0x9D is ld hl with Msg's address: 12 bytes come before Msg, so $9D93 + 12 =
        /// $9D9F, stored low byte first.
        /// </summary>
        static readonly byte[] Code = { 0xBB, 0x6D, 0xEF, 0x40, 0x45, 0x21, 0x9F, 0x9D, 0xEF, 0x0A, 0x45, 0xC9, (byte)'H', (byte)'i', 0 };

        /// <summary>
        /// Writes the source into a new folder, which becomes the current directory
        /// </summary>
        static string WriteSource(string Text)
        {
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
            File.WriteAllText("prog.z80", Text);
            return Path.GetFullPath("prog.z80");
        }

        [Fact]
        public void BuildsBinaryAndRemovesTasmFiles()
        {
            z80.Build(WriteSource(Source), "prog.bin", true);
            Assert.Equal(Code, File.ReadAllBytes("prog.bin"));
            // Only the source and the binary may remain, so the build must leave no other files in
            // the folder.
            Assert.Equal(new[] { "prog.bin", "prog.z80" }, Directory.GetFiles(".").Select(Path.GetFileName).OrderBy(Name => Name));
        }

        [Fact]
        public void BuildsProgram()
        {
            string SourceFile = WriteSource(Source);
            // The program is written to a subfolder, away from the source, so the source is found
            // by its full path.
            Directory.SetCurrentDirectory(Directory.CreateDirectory("out").FullName);
            z80.BuildTo8xp(SourceFile, Path.GetFullPath("prog.8xp"), "prog");
            // The program's data is the code length as two little-endian bytes, followed by the
            // code; ReadVariable also checks type 6 and the upper-cased name.
            Assert.Equal(new byte[] { (byte)Code.Length, 0 }.Concat(Code), VariableFileTests.ReadVariable(Path.GetFullPath("prog.8xp"), 6, "PROG", 0));

            //a failed assembly gives no program, not the last one built
            File.WriteAllText(SourceFile, Source.Replace("ld hl,Msg", "ld hl,Nowhere"));
            Assert.Throws<FileNotFoundException>(() => z80.BuildTo8xp(SourceFile, Path.GetFullPath("prog.8xp"), "prog"));
        }

        [Fact]
        public void CompilesGoodSourceWithoutErrors()
        {
            Assert.Empty(Tasm.CompileZ80(WriteSource(Source), Path.GetFullPath("prog.bin")));
            Assert.Equal(Code, File.ReadAllBytes("prog.bin"));
        }

        [Fact]
        public void GivesErrorWithItsLine()
        {
            TasmError Error = Assert.Single(Tasm.CompileZ80(WriteSource(Source.Replace("ld hl,Msg", "ld hl,Nowhere")), Path.GetFullPath("prog.bin")));
            Assert.Equal(5, Error.Line);
            Assert.Contains("Nowhere", Error.Name);
        }
    }
}
