/*
 * Builds in-memory archives whose entries all hold "new" and extracts them with
 * Zip.ExtractToDirectory. The first archive overwrites an existing file, creates a missing folder
 * and includes a directory entry. The second has an entry that climbs out of the target folder,
 * which must throw IOException without writing.
 */
using System.IO;
using System.IO.Compression;
using QuavoTro;
using Xunit;

namespace Tests
{
    // Applying a launcher update, as CallaVo's applyUpdate extracts assist.zip.
    public class ZipTests
    {
        private static ZipArchive Archive(params string[] entries)
        {
            MemoryStream stream = new MemoryStream();
            // leaveOpen true keeps the MemoryStream usable after the writing archive is disposed,
            // which is what completes the archive; its position is then rewound for reading.
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (string name in entries)
                {
                    using (StreamWriter writer = new StreamWriter(archive.CreateEntry(name).Open()))
                    {
                        writer.Write("new");
                    }
                }
            }
            stream.Position = 0;
            return new ZipArchive(stream, ZipArchiveMode.Read);
        }

        [Fact]
        public void ExtractToDirectoryOverwritesFilesMakesTheirFoldersAndRefusesEntriesOutsideTheFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string folder = Path.Combine(root, "assist");
            Directory.CreateDirectory(Path.Combine(folder, "lib"));
            File.WriteAllText(Path.Combine(folder, "lib", "a.txt"), "old");

            using (ZipArchive archive = Archive("lib/", "lib/a.txt", "bin/b.txt"))
            {
                Zip.ExtractToDirectory(archive, folder, true);
            }
            Assert.Equal("new", File.ReadAllText(Path.Combine(folder, "lib", "a.txt")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(folder, "bin", "b.txt")));

            using (ZipArchive archive = Archive("../x"))
            {
                Assert.Throws<IOException>(() => Zip.ExtractToDirectory(archive, folder, true));
            }
            // Combined with the folder, "../x" would land at root/x, so that file must not exist.
            Assert.False(File.Exists(Path.Combine(root, "x")));
            Directory.Delete(root, true);
        }
    }
}
