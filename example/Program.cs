/*
 * Reads the patch list whose path is the only argument and prints the code that process returns.
 * If the code is 0, it lists the updater's version and hash, then each folder with its files
 * indented beneath it.
 */
using System;

namespace BoutCheetahLauncher
{
    class Program
    {
        static void Main(String[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: Example <patch list>");
                return;
            }

            ReadXMLPatch patch = new ReadXMLPatch();
            int result = patch.process(args[0]);
            Console.WriteLine("result: " + result);
            // Any nonzero code means the parse failed, so nothing from it is printed.
            if (result != 0)
            {
                return;
            }

            Console.WriteLine("updater: version " + patch.updaterversion + ", md5 " + patch.updaterhash);
            for (int i = 0; i < patch.numberoffolders; i++)
            {
                Console.WriteLine(patch.folders[i]);
                for (int j = 0; j < patch.numberoffiles[i]; j++)
                {
                    Console.WriteLine("    " + patch.files[i][j] + ", version " + patch.filesversion[i][j] + ", md5 " + patch.filesMD5Hash[i][j]);
                }
            }
        }
    }
}
