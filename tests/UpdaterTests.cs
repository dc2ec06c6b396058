/*
 * Checks that ExtractZip, given a zip with one updater.xml entry, replaces the target folder's
 * contents and removes the zip: the old file is gone, the entry's text is written, and the zip no
 * longer exists.
 */
using System.IO;
using System.IO.Compression;
using QuavoTro;
using Xunit;

namespace Tests
{
    public class UpdaterTests
    {
        [Fact]
        public void ExtractZipReplacesTheFolderAndDeletesTheZip()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string folder = Path.Combine(root, "updater");
            string zip = Path.Combine(root, "updater.zip");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "old.txt"), "old");
            // The archive is disposed before extraction, so its contents are on disk and the file
            // is no longer held open.
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(archive.CreateEntry("updater.xml").Open()))
            {
                writer.Write("<package><version>2.0.0</version></package>");
            }

            new Updater().ExtractZip(zip, folder);

            Assert.False(File.Exists(Path.Combine(folder, "old.txt")));
            Assert.Equal("<package><version>2.0.0</version></package>", File.ReadAllText(Path.Combine(folder, "updater.xml")));
            Assert.False(File.Exists(zip));
            Directory.Delete(root, true);
        }
    }
}
