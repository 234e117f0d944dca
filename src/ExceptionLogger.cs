using System;
using System.IO;

namespace BoutCheetahLauncher
{
    class ExceptionLogger
    {
        /// <summary>
        /// Appends the date and time and the exception's text to exceptions.log in the working
        /// folder.
        /// </summary>
        public static void addtoexceptions(Exception excpt)
        {
            File.AppendAllText("exceptions.log", DateTime.Now + " " + excpt.ToString() + Environment.NewLine);
        }
    }
}
