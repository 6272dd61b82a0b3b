/*
 * Shared file utilities. One extracts an embedded resource from the running assembly to disk; the
 * other trims a path down to its directory.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TIFile
{
    class Helpers
    {
        public static void CopyFileFromAssembly(string AssemblyFile, string NewLocation)
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Stream Stream = assembly.GetManifestResourceStream("TIFile." + AssemblyFile);
            Stream Out = File.Create(NewLocation);
            byte[] Data = new byte[Stream.Length];

            Stream.Read(Data, 0, (int)Stream.Length);
            Out.Write(Data, 0, (int)Stream.Length);
            Out.Close();
            Stream.Close();
        }

        public static string GetDirectoryFromFile(string File)
        {
            // Keeps text up to and including the last separator, so "a\b\c.z80" gives "a\b\". With
            // no separator LastIndexOf is -1, and Remove(0) returns an empty string.
            return File.Remove(File.LastIndexOf(Path.DirectorySeparatorChar) + 1);
        }
    }
}
