using System.IO.Compression;

namespace QuavoTro.models
{
    public class VersionResponse
    {
        public bool succes;
        public string version;

        public VersionResponse(bool s, string v)
        {
            succes = s;
            version = v;
        }
    }
}
