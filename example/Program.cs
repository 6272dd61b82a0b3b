/*
 * Assembles a Z80 source and packs it into an .8xp program, or converts a picture variable file
 * into a PNG, choosing the job by the argument count: 3 or 2.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using TIFile;

namespace Example
{
    /// <summary>
    /// Example.exe SOURCE.z80 NAME OUTPUT.8xp, or Example.exe PICTURE.8xi OUTPUT.png
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 3)
            {
                string Source = Path.GetFullPath(args[0]);
                string Output = Path.GetFullPath(args[2]);
                // Assembler errors are printed but do not stop the build; the binary is written
                // beside OUTPUT with a .bin extension, so out/prog.8xp gives out/prog.bin.
                foreach (TasmError Error in Tasm.CompileZ80(Source, Path.ChangeExtension(Output, ".bin")))
                    Console.WriteLine("line " + Error.Line + ": " + Error.Name);

                // args[1] becomes the program's variable name.
                z80.BuildTo8xp(Source, Output, args[1]);
            }
            else if (args.Length == 2)
            {
                using (FileStream Picture = File.OpenRead(args[0]))
                    Picture8X.ToBitmap(Picture).Save(args[1], ImageFormat.Png);
            }
            else
                Console.WriteLine("Example.exe SOURCE.z80 NAME OUTPUT.8xp, or Example.exe PICTURE.8xi OUTPUT.png");
        }
    }
}
