// Stand-in for TASM, the Telemark Assembler (Tasm.exe, a DOS/Windows program that can't be had here).
// Called as the library calls it, Tasm.exe -80 -b SOURCE OUTPUT, it rewrites the TASM syntax of SOURCE
// and of the files it includes into pasmo's, hands the assembling to Debian's pasmo, which writes OUTPUT,
// and prints each error as TASM does: SOURCE line NNNN: MESSAGE.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Tasm
{
    class Program
    {
        /// <summary>
        /// The rewritten files go here, so that nothing else is left beside the source
        /// </summary>
        private static string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        /// <summary>
        /// For each rewritten file, the source's line number of each line written
        /// </summary>
        private static Dictionary<string, List<int>> Lines = new Dictionary<string, List<int>>();

        static int Main(string[] args)
        {
            List<string> Files = new List<string>();
            // Options are skipped unread, so this stub always assembles Z80 into a plain binary;
            // TASM reads them, -80 choosing the Z80 table and -b binary output.
            foreach (string Arg in args)
                if (!Arg.StartsWith("-"))
                    Files.Add(Path.GetFullPath(Arg));

            Directory.CreateDirectory(Folder);
            Rewrite(Files[0]);

            ProcessStartInfo PasmoStart = new ProcessStartInfo("pasmo", "--err \"" + Path.GetFileName(Files[0]) + "\" \"" + Files[1] + "\"");
            PasmoStart.WorkingDirectory = Folder;
            PasmoStart.UseShellExecute = false;
            PasmoStart.RedirectStandardOutput = true;
            Process Pasmo = Process.Start(PasmoStart);
            string Output = Pasmo.StandardOutput.ReadToEnd();
            Pasmo.WaitForExit();
            Directory.Delete(Folder, true);

            //pasmo gives where the error is (first where a macro was used), then the message
            foreach (Match Error in Regex.Matches(Output, @"ERROR.* on line (\d+) of file (.*)\r?\n(?:ERROR .*\r?\n)*ERROR: (.*)"))
                Console.WriteLine(Error.Groups[2].Value + " line " + Lines[Error.Groups[2].Value][int.Parse(Error.Groups[1].Value) - 1].ToString("0000") + ": " + Error.Groups[3].Value);

            return Pasmo.ExitCode;
        }

        /// <summary>
        /// Rewrites a TASM file, and the files it includes, into pasmo's syntax in Folder
        /// </summary>
        private static void Rewrite(string File)
        {
            List<string> Written = new List<string>();
            List<int> Map = new List<int>();
            Lines[Path.GetFileName(File)] = Map;
            string[] Source = System.IO.File.ReadAllLines(File);

            for (int i = 0; i < Source.Length; i++)
            {
                Match Include = Regex.Match(Source[i], "^\\s*#include\\s+\"(.*)\"", RegexOptions.IgnoreCase);
                Match Define = Regex.Match(Source[i], @"^\s*#define\s+(\w+)(\((.*?)\))?\s*(.*)$", RegexOptions.IgnoreCase);

                if (Include.Success)
                {
                    Rewrite(Path.Combine(Path.GetDirectoryName(File), Include.Groups[1].Value));
                    Written.Add(" INCLUDE \"" + Path.GetFileName(Include.Groups[1].Value) + "\"");
                }
                else if (Define.Groups[2].Success)
                {
                    Written.Add(Define.Groups[1].Value + " MACRO " + Define.Groups[3].Value);
                    foreach (string Part in Define.Groups[4].Value.Split('\\'))
                        Written.Add(" " + DropDots(Part));
                    Written.Add(" ENDM");
                }
                else if (Define.Success)
                    Written.Add(Define.Groups[1].Value + " EQU " + Define.Groups[4].Value);
                else
                    Written.Add(DropDots(Source[i]));

                while (Map.Count < Written.Count)
                    Map.Add(i + 1);
            }

            System.IO.File.WriteAllLines(Path.Combine(Folder, Path.GetFileName(File)), Written);
        }

        /// <summary>
        /// .org .db .dw .equ .end are pasmo's org db dw equ end
        /// </summary>
        private static string DropDots(string Line)
        {
            return Regex.Replace(Line, @"(^|\s)\.(org|db|dw|equ|end)\b", "$1$2", RegexOptions.IgnoreCase);
        }
    }
}
