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
            var intCheck = CompairVersion(current.version, remote.version);
            this.updateAvailable = intCheck < 0;
        }
        public static int CompairVersion(string v1, string v2)
        {
            Version version1 = new Version(v1);
            Version version2 = new Version(v2);
            var result = version1.CompareTo(version2);
            return result;
        }
    }
}
