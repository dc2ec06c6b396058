/*
 * Pairs the local and remote versions and flags whether the remote one is newer.
 */
using System;

namespace QuavoTro.models
{
    public class UpdateResponse
    {
        public VersionResponse currentVersion;
        public VersionResponse remoteVersion;
        public bool updateAvailable;

        public UpdateResponse(VersionResponse current, VersionResponse remote)
        {
            currentVersion = current;
            remoteVersion = remote;
            // Only a strictly older local version counts. For example, "1.2" against "1.10"
            // compares 2 < 10, giving true, while equal versions give false. new Version throws on
            // non-numeric or single-part strings.
            this.updateAvailable = CompareVersion(current.version, remote.version) < 0;
        }
        public static int CompareVersion(string v1, string v2)
        {
            Version version1 = new Version(v1);
            Version version2 = new Version(v2);
            return version1.CompareTo(version2);
        }
    }
}
