/*
 * Runs Updater against a local HTTP server that serves a temp folder laid out as assist/release
 * and assist/dist/<version>. The constructor starts the server, each test writes the files it
 * needs, and Dispose closes the server and deletes the folder. Check writes the local version file
 * that CheckForUpdate reads, and Download turns DownloadZip's completion callback into a result
 * the test can wait on.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using QuavoTro;
using QuavoTro.models;
using Xunit;

namespace Tests
{
    // The launcher's update jobs, through QuavoTro as KIM_Assist.App builds it, against the
    // update server's stand-in serving a temp folder.
    public class UpdateServerTests : IDisposable
    {
        private readonly string served = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string endpoint;
        private readonly HttpListener server;

        public UpdateServerTests()
        {
            Directory.CreateDirectory(Path.Combine(served, "assist", "dist"));
            // Port 0 lets the OS pick a free port; the probe is stopped right away so HttpListener
            // can bind that port, though another process could take it in between.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            server = UpdateServer.Server.Start(served, prefix);
            endpoint = prefix + "assist/";
        }

        public void Dispose()
        {
            server.Close();
            Directory.Delete(served, true);
        }

        private Task<UpdateResponse> Check(string localVersion)
        {
            string versionFile = Path.Combine(served, "assist.xml");
            File.WriteAllText(versionFile, "<package><version>" + localVersion + "</version></package>");
            return new Updater(endpoint, versionFile, "/package/version").CheckForUpdate();
        }

        [Fact]
        public async Task CheckForUpdateComparesTheServedReleaseAsAVersion()
        {
            // 1.10.0 beats 1.9.0 only when the parts are compared as numbers (10 > 9); compared as
            // text, "1.10.0" sorts before "1.9.0".
            File.WriteAllText(Path.Combine(served, "assist", "release"), "1.10.0");

            UpdateResponse newer = await Check("1.9.0");
            Assert.True(newer.updateAvailable);
            Assert.Equal("1.10.0", newer.remoteVersion.version);

            Assert.False((await Check("1.10.0")).updateAvailable);
        }

        [Fact]
        public async Task CheckForUpdateReportsNoneWhenNothingAnswers()
        {
            // With the listener closed, the request cannot connect, and CheckForUpdate must then
            // report no update instead of throwing.
            server.Close();
            Assert.False((await Check("1.0.0")).updateAvailable);
        }

        private AsyncCompletedEventArgs Download(string version, string zipName)
        {
            TaskCompletionSource<AsyncCompletedEventArgs> done = new TaskCompletionSource<AsyncCompletedEventArgs>();
            new Updater(endpoint, null, null).DownloadZip(version, zipName, (s, e) => { }, (s, e) => done.SetResult(e));
            // The bounded wait makes a callback that never fires fail the test after 20 seconds
            // instead of hanging it.
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(20)));
            return done.Task.Result;
        }

        [Fact]
        public void DownloadZipFetchesTheServedVersionOrReportsAnError()
        {
            byte[] zip = { 80, 75, 5, 6, 1, 2, 3 };
            File.WriteAllBytes(Path.Combine(served, "assist", "dist", "2.0.0"), zip);
            string zipName = Path.Combine(served, "assist.zip");

            Assert.Null(Download("2.0.0", zipName).Error);
            Assert.Equal(zip, File.ReadAllBytes(zipName));

            Assert.NotNull(Download("9.9.9", Path.Combine(served, "missing.zip")).Error);
        }
    }
}
