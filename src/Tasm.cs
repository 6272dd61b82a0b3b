/*
 * Assembles a .z80 source with the bundled TASM and turns its console output into error records.
 * CompileZ80 copies the assembler, its table and the include file beside the source and runs it
 * from there with standard output redirected. It then waits for exit and parses each " line N:
 * message" entry.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace TIFile
{
    /// <summary>
    /// Compiles TI-assembly (.z80 files) with a bundled TASM.
    /// </summary>
    public class Tasm
    {
        public static void CopyLocal(string Location)
        {
            Helpers.CopyFileFromAssembly("Tasm.exe", Location + "Tasm.exe");
            Helpers.CopyFileFromAssembly("ti83plus.inc", Location + "ti83plus.inc");
            Helpers.CopyFileFromAssembly("TASM80.tab", Location + "TASM80.TAB");
        }

        public static List<TasmError> CompileZ80(string File, string OutputFile)
        {
            string Tasm = Helpers.GetDirectoryFromFile(File) + "Tasm.exe";

            CopyLocal(Helpers.GetDirectoryFromFile(File));

            ProcessStartInfo TasmStart = new ProcessStartInfo();
            TasmStart.FileName = Tasm;
            TasmStart.RedirectStandardOutput = true;
            TasmStart.UseShellExecute = false;
            TasmStart.Arguments= "-80 -b \"" + File + "\" \"" + OutputFile + "\"";
            TasmStart.WindowStyle = ProcessWindowStyle.Hidden;
            Process TasmProcess = Process.Start(TasmStart);
            // Reading all output before WaitForExit keeps the assembler from blocking on a full
            // redirected pipe.
            string Output = TasmProcess.StandardOutput.ReadToEnd();

            TasmProcess.WaitForExit();

            return GetErrorsFromOutput(Output);
        }

        private static List<TasmError> GetErrorsFromOutput(string Output)
        {
            List<TasmError> Return = new List<TasmError>();
            foreach (Match Error in Regex.Matches(Output, @" line (\d+): (.*?)\r?$", RegexOptions.Multiline))
                Return.Add(new TasmError(Error.Groups[2].Value, int.Parse(Error.Groups[1].Value), 0));

            return Return;
        }
    }

    public class TasmError
    {
        public string Name;
        public int Line;
        public int Character;

        public TasmError(string Name, int Line, int Character)
        {
            this.Name = Name;
            this.Line = Line;
            this.Character = Character;
        }
    }
}
