/*
 * Checks for and installs updates. The local version is read from an XML file, the remote one is
 * the text of the server's "release" path, and UpdateResponse compares the two. Reads that fail
 * fall back to "0.0.1" with success set to false. DownloadZip hands the download to a separate
 * thread and reports through caller handlers. ExtractZip then unpacks the archive, deletes it and
 * can relocate the result.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using QuavoTro.models;

namespace QuavoTro
{
    public class Updater
    {
        public Http httpClient;
        public string xmlPath;
        public string xmlVersionNode;

        public Updater(string endpoint, string versionFilePath, string versionNode)
        {
            xmlPath = versionFilePath;
            xmlVersionNode = versionNode;
            httpClient = new Http(endpoint);
        }

        /// <summary>
        /// Leaves httpClient null, so it must be assigned before any network method is called.
        /// </summary>
        public Updater()
        {
        }

        /// <summary>
        /// Returns null if anything throws, including the version parsing inside UpdateResponse. If
        /// both reads fail, both sides are "0.0.1", so the result reports no update instead of
        /// null.
        /// </summary>
        public async Task<UpdateResponse> CheckForUpdate()
        {
            try
            {
                VersionResponse current = GetCurrentVersionNumber(xmlPath, xmlVersionNode);
                VersionResponse remote = await GetLatestVersionNumber();
                return new UpdateResponse(current, remote);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A missing file, malformed XML or an absent node all leave the default with success
        /// false. The xmlPath parameter shadows the field of the same name.
        /// </summary>
        public VersionResponse GetCurrentVersionNumber(string xmlPath, string node = "/evvetia-assist/version")
        {
            // Default Version
            string version = "0.0.1";
            bool success = false;

            try {
                // Read Version From Data
                if (File.Exists(xmlPath))
                {
                    XmlDocument d = new XmlDocument();
                    d.Load(xmlPath);
                    version = d.DocumentElement.SelectSingleNode(node).InnerText;
                    success = true;
                }
            }
            catch { }

            return new VersionResponse(success, version);
        }

        public async Task<VersionResponse> GetLatestVersionNumber()
        {
            string version = "0.0.1";
            bool success = false;
            try
            {
                // The whole response body, untrimmed, becomes the version text.
                version = await this.httpClient.Get("release");
                success = true;
            }
            catch
            {

            }

            return new VersionResponse(success, version);
        }

        public void DownloadZip(string version, string zipName, DownloadProgressChangedEventHandler progress, AsyncCompletedEventHandler complete)
        {
            Thread updateThread = new Thread(() => {
                this.httpClient.Download(version, zipName, progress, complete);
            });
            updateThread.Start();
        }

        /// <summary>
        /// extractPath is wiped first so stale files from earlier runs do not remain. When movePath
        /// is given, the extracted tree replaces it entirely. Exceptions are swallowed, so callers
        /// cannot tell success from failure, and steps that already ran stay in place.
        /// </summary>
        public void ExtractZip(string zipPath, string extractPath, string movePath = null)
        {
            try
            {
                // Delete Full Destination Every Time To Prevent Overwriting Issues
                if (Directory.Exists(extractPath))
                {
                    Directory.Delete(extractPath, true);
                }
                // Create Directory
                Directory.CreateDirectory(extractPath);
                // Extract From Zip To Folder
                ZipFile.ExtractToDirectory(zipPath, extractPath);
                // Remove Zip After Extraction
                FileInfo info = new FileInfo(zipPath);
                info.Delete();

                if (movePath != null)
                {
                    // Delete Directory To Prepare For Move
                    if (Directory.Exists(movePath))
                    {
                        Directory.Delete(movePath, true);
                    }
                    // Move Extracted Directory To New Location
                    Directory.Move(extractPath, movePath);
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
