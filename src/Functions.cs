/*
 * Reports whether a file exists at a path, by calling File.Exists.
 */
using System;
using System.IO;

namespace BoutCheetahLauncher
{
    class Functions
    {
        public static bool FileExists(String file)
        {
            return File.Exists(file);
        }
    }
}
