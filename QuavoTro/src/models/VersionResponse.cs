/*
 * Carries a version string and whether it was actually read; on failure, the string holds a
 * default.
 */
using System.IO.Compression;

namespace QuavoTro.models
{
    public class VersionResponse
    {
        public bool success;
        public string version;

        public VersionResponse(bool s, string v)
        {
            success = s;
            version = v;
        }
    }
}
