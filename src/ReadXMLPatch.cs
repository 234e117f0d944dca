/*
 * Reads a patch manifest in XML into parallel per-folder arrays of file names, versions and MD5
 * strings, plus an optional updater version and hash. process reads the document twice: the first
 * pass counts folder elements and the file elements under each one, and the second fills the
 * arrays through addfolder and addfile. find_folder_array and find_file_array reject duplicate
 * names case-insensitively. Each failure returns a distinct negative code and 0 means success.
 */
using System;
using System.Xml;

namespace BoutCheetahLauncher
{
    class ReadXMLPatch
    {
        public String[] folders;
        public String[][] files;
        public int[][] filesversion;
        public String[][] filesMD5Hash;
        /// <summary>
        /// Holds the file count for each folder by document order, counted during the first pass; a
        /// manifest with more than 500 folders overflows it, and process then returns -2.
        /// </summary>
        public int[] numberoffiles = new int[500];
        public int numberoffolders;
        /// <summary>
        /// Shaped like files, but process leaves every entry false.
        /// </summary>
        public bool[][] fileneedsupdated;
        /// <summary>
        /// Set from the last updater element that has attributes; stays 0 if there is none.
        /// </summary>
        public int updaterversion;
        public String updaterhash = "";

        /// <summary>
        /// Returns 0 on success, -1 if the file does not exist, -2 on any exception, -3 for a
        /// repeated folder path, -4 for no free folder slot, -5 for a non-numeric file version, -6
        /// for a repeated file name in one folder, -7 for no free file slot, -8 for a non-numeric
        /// updater version and -9 for an updater element without md5.
        /// </summary>
        public int process(String file)
        {
            XmlTextReader reader = null;
            try
            {
                if (!Functions.FileExists(file))
                {
                    return -1;
                }

                // Index of the current folder. A file element seen before any folder increments
                // numberoffiles[-1], which throws, so process returns -2.
                int i = -1;

                reader = new XmlTextReader(file);
                // With a null resolver, external resources the document refers to are not fetched.
                reader.XmlResolver = null;

                //initial parse to determine array sizes
                while(reader.Read())
                {
                    if(reader.IsStartElement() && reader.Name.Equals("folder", StringComparison.OrdinalIgnoreCase))
                    {
                        numberoffolders++;
                        i++;                        
                    }
                    else if (reader.IsStartElement() && reader.Name.Equals("file", StringComparison.OrdinalIgnoreCase))
                    {
                        // For example, folder A with two files and then folder B with one gives
                        // numberoffiles {2, 1}.
                        numberoffiles[i]++;
                    }
                }

                reader.Close();
                // XmlTextReader only moves forward, so a fresh reader is needed for the second
                // pass over the same file.
                reader = new XmlTextReader(file);
                reader.XmlResolver = null;

                //initialize arrays
                folders = new String[numberoffolders];
                files = new String[numberoffolders][];
                filesversion = new int[numberoffolders][];
                filesMD5Hash = new String[numberoffolders][];
                fileneedsupdated = new bool[numberoffolders][];
                // Sizing each folder exactly from the first-pass counts means addfile normally
                // finds a free slot.
                for (int h = 0; h < numberoffolders; h++)
                {
                    files[h] = new String[numberoffiles[h]];
                    filesversion[h] = new int[numberoffiles[h]];
                    filesMD5Hash[h] = new String[numberoffiles[h]];
                    fileneedsupdated[h] = new bool[numberoffiles[h]];
                }

                //fill the arrays
                while (reader.Read())
                {
                    if (reader.IsStartElement() && reader.Name.Equals("folder", StringComparison.OrdinalIgnoreCase))
                    {
                        //read folder
                        String path = reader.GetAttribute("Path");
                        // Path matching ignores case, so "Data" and "data" count as a duplicate
                        // and return -3.
                        if (find_folder_array(path) != -1)
                        {
                            reader.Close();
                            return -3;
                        }
                        // addfolder fills the first null slot, so i follows document order and
                        // later file elements go into this folder.
                        i = addfolder(path);
                        if (i == -1)
                        {
                            reader.Close();
                            return -4;
                        }
                    }
                    else if (reader.IsStartElement() && reader.Name.Equals("file", StringComparison.OrdinalIgnoreCase))
                    {

                        //read file
                        String name = reader.GetAttribute("name");
                        String version = reader.GetAttribute("version");
                        int fileversion;
                        // A missing version attribute gives null, which TryParse rejects, so that
                        // case also returns -5.
                        if (!Int32.TryParse(version, out fileversion))
                        {
                            reader.Close();
                            return -5;
                        }
                        // Only names already added to this folder are checked, so the same name
                        // may appear in different folders.
                        if (find_file_array(i, name) != -1)
                        {
                            reader.Close();
                            return -6;
                        }
                       
                        String md5 = reader.GetAttribute("md5");
                        // The md5 attribute is stored even when it is missing, as null.
                        if (!addfile(i, name, fileversion, md5))
                        {
                            reader.Close();
                            return -7;
                        }
                    }
                    else if (reader.IsStartElement() && reader.Name.Equals("updater", StringComparison.OrdinalIgnoreCase) && reader.HasAttributes == true)
                    {
                        String version = reader.GetAttribute("version");
                        int parsedversion;
                        if (!Int32.TryParse(version, out parsedversion))
                        {
                            reader.Close();
                            return -8;
                        }
                        updaterversion = parsedversion;

                        String md5 = reader.GetAttribute("md5");
                        // A missing updater version is caught above as -8.
                        if (md5 == null)//if md5 isnt specified
                        {
                            reader.Close();
                            return -9;
                        }
                        updaterhash = md5;
                    }
                }
                reader.Close();

                return 0;
            }
            catch (System.Exception excpt)
            {
                // Closes whichever pass's reader was open when the exception came.
                if (reader != null)
                {
                    reader.Close();
                }
                ExceptionLogger.addtoexceptions(excpt);
                return -2;
            }
        }

        
        /// <summary>
        /// Returns the slot index or -1 when every slot is taken; an exception, such as folders not
        /// yet allocated, is logged and also gives -1.
        /// </summary>
        public int addfolder(String name)
        {
            try
            {
                for (int i = 0; i < folders.Length; i++)
                {
                    if (folders[i] == null)
                    {
                        folders[i] = name;
                        return i;
                    }
                }

                return -1;
            }
            catch (System.Exception excpt)
            {
                ExceptionLogger.addtoexceptions(excpt);
                return -1;
            }
        }

        /// <summary>
        /// Stores the name, version and hash at the same index in the three parallel arrays and
        /// returns false when the folder has no null slot or an exception is logged.
        /// </summary>
        public bool addfile(int folder, String file, int fileversion, String MD5Hash)
        {
            try
            {
                for (int i = 0; i < files[folder].Length; i++)
                {
                    if (files[folder][i] == null)
                    {
                        files[folder][i] = file;
                        filesversion[folder][i] = fileversion;
                        filesMD5Hash[folder][i] = MD5Hash;
                        return true;
                    }
                }

                return false;
            }
            catch (System.Exception excpt)
            {
                ExceptionLogger.addtoexceptions(excpt);
                return false;
            }
        }

        /// <summary>
        /// Scans only up to numberoffolders and skips empty slots, returning -1 when nothing
        /// matches or an exception is logged.
        /// </summary>
        public int find_folder_array(String folder)
        {
            try
            {
                for (int i = 0; i < numberoffolders; i++)
                {
                    if (folders[i] != null && folders[i].Equals(folder, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }

                return -1;
            }
            catch (System.Exception excpt)
            {
                ExceptionLogger.addtoexceptions(excpt);
                return -1;
            }
        }

        public int find_file_array(int folder, String file)
        {
            try
            {
                // The bound is the counted size of this folder, which matches the length of
                // files[folder].
                for (int i = 0; i < numberoffiles[folder]; i++)
                {
                    if (files[folder][i] != null && files[folder][i].Equals(file, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
                return -1;
            }
            catch (System.Exception excpt)
            {
                ExceptionLogger.addtoexceptions(excpt);
                return -1;
            }
        }
    }
}
