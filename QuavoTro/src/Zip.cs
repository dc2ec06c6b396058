/*
 * Adds an overwrite option to ZipArchive extraction. Without it, the work is handed to the
 * framework's own extraction. With it, each entry is written on its own, replacing existing files,
 * after a check that its resolved path stays under the destination.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace QuavoTro
{
    public static class Zip
    {
        public static void ExtractToDirectory(this ZipArchive archive, string destinationDirectoryName, bool overwrite)
        {
            if (!overwrite)
            {
                archive.ExtractToDirectory(destinationDirectoryName);
                return;
            }

            DirectoryInfo di = Directory.CreateDirectory(destinationDirectoryName);
            string destinationDirectoryFullPath = di.FullName;
            // The trailing separator makes the prefix check exact, so a sibling folder such as
            // "dest2" does not pass as being inside "dest".
            if (!destinationDirectoryFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                destinationDirectoryFullPath += Path.DirectorySeparatorChar;
            }

            foreach (ZipArchiveEntry file in archive.Entries)
            {
                string completeFileName = Path.GetFullPath(Path.Combine(destinationDirectoryFullPath, file.FullName));
                // An entry such as "../x" resolves outside the destination and aborts the whole
                // extraction, while entries written before it remain.
                if (!completeFileName.StartsWith(destinationDirectoryFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("Trying to extract file outside of destination directory. See this link for more info: https://snyk.io/research/zip-slip-vulnerability");
                }

                // An empty Name means the entry's path ends in a separator, so it is treated as a
                // directory.
                if (file.Name == "")
                {// Assuming Empty for Directory
                    Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                file.ExtractToFile(completeFileName, true);
            }
        }
    }
}
