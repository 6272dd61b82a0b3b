/*
 * Assembles a source file synchronously, running TASM as a separate process. Build copies the
 * assembler files beside the source, starts the process and spins until the Exited handler deletes
 * those copies and sets a volatile flag. Static fields carry the directory and the include choice
 * to that handler, so overlapping builds would share them. BuildTo8xp chains a build into a fixed
 * intermediate binary, then converts it to a protected program file.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace TIFile
{
    /// <summary>
    /// Compiles Z80 assembly, if programmed in proper format.
    /// </summary>
    public class z80
    {
        private static string CompileDirectory;
        private static string FileName;
        private static bool UsedTi83P;
        
        
        /// <summary>
        /// Builds a .z80 source to a binary file.
        /// </summary>
        /// <param name="AssemblyFile">The .z80 assembly file</param>
        /// <param name="Output">output binary file</param>
        public static void Build(string AssemblyFile, string Output, bool UseTI83plus)
        {
            DoneCompiling = false;
            CompileDirectory = Helpers.GetDirectoryFromFile(AssemblyFile);

            Helpers.CopyFileFromAssembly("Tasm.exe", CompileDirectory + "Tasm.exe");

            if (UseTI83plus)
                Helpers.CopyFileFromAssembly("ti83plus.inc", CompileDirectory + "ti83plus.inc");
            UsedTi83P = UseTI83plus;
            Helpers.CopyFileFromAssembly("TASM80.tab", CompileDirectory + "TASM80.TAB");

            Process Tasm = Process.Start(CompileDirectory + "Tasm.exe", "-b -80 \"" + AssemblyFile + "\" \"" + Output + "\"");

            Tasm.Exited += new EventHandler(Tasm_Exited);
            Tasm.EnableRaisingEvents = true;

            // Volatile makes each pass re-read the flag, which is set on the thread that runs the
            // Exited callback.
            while (!DoneCompiling) { } //wait for the process to finish.
        }

        private static volatile bool DoneCompiling = false;
        private static void Tasm_Exited(object sender, EventArgs e)
        {
            File.Delete(CompileDirectory + "Tasm.exe");

            if (UsedTi83P)
                File.Delete(CompileDirectory + "ti83plus.inc");
            File.Delete(CompileDirectory + "TASM80.TAB");
            DoneCompiling = true;
        }

        public static void BuildTo8xp(string AssemblyFile, string Output, string ProgName)
        {
            // AsmOutput.bin resolves against the current directory. Deleting it first stops a
            // binary left over from an earlier build from being converted.
            File.Delete("AsmOutput.bin");
            Build(AssemblyFile, "AsmOutput.bin", true);
            Program8XP.ConvertBinTo8XP("AsmOutput.bin", ProgName, Output);
        }
    }
}
