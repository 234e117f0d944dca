/*
 * Tests ReadXMLPatch on patch lists written to temporary files. A good list must parse to 0 and
 * fill the folder and file arrays in order. Bad lists must give set negative codes, and some of
 * them must also write to exceptions.log. Folder and file lookups and additions are checked on the
 * parsed list.
 */
using System;
using System.IO;
using Xunit;

namespace BoutCheetahLauncher
{
    public class ReadXMLPatchTests
    {
        /// <summary>
        /// The capitalised Folder tag, the XML comment and b.dat's missing md5 are all expected to
        /// parse, and the missing md5 should stay null.
        /// </summary>
        const String List =
            "<?xml version=\"1.0\"?>\n" +
            "<patchlist>\n" +
            "  <!-- the updater comes first -->\n" +
            "  <updater version=\"3\" md5=\"u5\"/>\n" +
            "  <folder Path=\"data\">\n" +
            "    <file name=\"a.dat\" version=\"2\" md5=\"m1\"/>\n" +
            "    <file name=\"b.dat\" version=\"5\"/>\n" +
            "  </folder>\n" +
            "  <Folder Path=\"maps\">\n" +
            "    <file name=\"a.dat\" version=\"1\" md5=\"m2\"/>\n" +
            "  </Folder>\n" +
            "</patchlist>\n";

        static String Write(String xml)
        {
            String path = Path.GetTempFileName();
            File.WriteAllText(path, xml);
            return path;
        }

        static ReadXMLPatch Read()
        {
            ReadXMLPatch patch = new ReadXMLPatch();
            // Read fails the calling test at once unless the list parses to 0.
            Assert.Equal(0, patch.process(Write(List)));
            return patch;
        }

        [Fact]
        public void ReadsPatchList()
        {
            ReadXMLPatch patch = Read();

            Assert.Equal(3, patch.updaterversion);
            Assert.Equal("u5", patch.updaterhash);
            Assert.Equal(2, patch.numberoffolders);
            Assert.Equal(new[] { "data", "maps" }, patch.folders);
            // Only the first three counts are compared. The third is 0, so the counts array has a
            // slot beyond the two folders.
            Assert.Equal(new[] { 2, 1, 0 }, patch.numberoffiles[0..3]);
            Assert.Equal(new[] { new[] { "a.dat", "b.dat" }, new[] { "a.dat" } }, patch.files);
            Assert.Equal(new[] { new[] { 2, 5 }, new[] { 1 } }, patch.filesversion);
            Assert.Equal(new[] { new[] { "m1", null }, new[] { "m2" } }, patch.filesMD5Hash);
            Assert.Equal(new[] { new[] { false, false }, new[] { false } }, patch.fileneedsupdated);
        }

        /// <summary>
        /// Expected codes: -2 for a file before any folder or for malformed XML, with the exception
        /// logged. -3 for folder names equal ignoring case, -5 for a non-numeric file version, -6
        /// for file names equal ignoring case, -8 for a non-numeric updater version and -9 for an
        /// updater without md5.
        /// </summary>
        [Theory]
        [InlineData(null, -1, null)]
        [InlineData("<l><file name=\"f\" version=\"1\"/><folder Path=\"a\"/></l>", -2, "IndexOutOfRangeException")]
        [InlineData("<l><folder Path=\"a\"></l>", -2, "XmlException")]
        [InlineData("<l><folder Path=\"a\"/><folder Path=\"A\"/></l>", -3, null)]
        [InlineData("<l><folder Path=\"a\"><file name=\"f\" version=\"x\"/></folder></l>", -5, null)]
        [InlineData("<l><folder Path=\"a\"><file name=\"f\" version=\"1\"/><file name=\"F\" version=\"2\"/></folder></l>", -6, null)]
        [InlineData("<l><updater version=\"x\" md5=\"m\"/></l>", -8, null)]
        [InlineData("<l><updater version=\"1\"/></l>", -9, null)]
        public void RefusesBadList(String xml, int code, String logged)
        {
            // A null case uses a new, unused name in the temp folder, which must give -1.
            String path = xml == null ? Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) : Write(xml);
            // Keeping the log's starting length lets the check below search only text that this
            // call appends.
            int before = File.Exists("exceptions.log") ? File.ReadAllText("exceptions.log").Length : 0;

            Assert.Equal(code, new ReadXMLPatch().process(path));

            if (logged != null)
            {
                Assert.Contains(logged, File.ReadAllText("exceptions.log").Substring(before));
            }
        }

        [Fact]
        public void FindsFolderAndFileIgnoringCase()
        {
            ReadXMLPatch patch = Read();

            // Lookups ignore case and return the index. They return -1 on no match or on folder
            // index -1.
            Assert.Equal(1, patch.find_folder_array("MAPS"));
            Assert.Equal(-1, patch.find_folder_array("sounds"));
            Assert.Equal(1, patch.find_file_array(0, "B.DAT"));
            Assert.Equal(-1, patch.find_file_array(0, "c.dat"));
            Assert.Equal(-1, patch.find_file_array(-1, "a.dat"));
        }

        [Fact]
        public void AddsNothingWhenEverySlotIsTaken()
        {
            ReadXMLPatch patch = Read();

            // On the parsed list, addfolder is expected to return -1 and addfile false.
            Assert.Equal(-1, patch.addfolder("sounds"));
            Assert.False(patch.addfile(1, "c.dat", 1, "m3"));
        }
    }
}
