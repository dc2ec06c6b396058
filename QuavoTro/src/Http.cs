/*
 * Wraps access to one update server whose base address is fixed at construction. Get fetches a
 * relative path as text. Download saves a release archive to disk and reports progress and
 * completion through handlers the caller passes in.
 */
using QuavoTro.models;
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace QuavoTro
{
    public class Http
    {
        private string updateApi;

        public Http(string endpoint)
        {
            updateApi = endpoint;
        }

        /// <summary>
        /// Builds a new client for each call, with a 10-second timeout and an XML Accept header.
        /// Relative endpoints resolve against updateApi, and a non-success status throws, so
        /// callers see failures as exceptions.
        /// </summary>
        private async Task<HttpResponseMessage> Requester(string endpoint)
        {
            using (var client = new HttpClient())
            {
                // Set UP Request
                client.Timeout = TimeSpan.FromSeconds(10);
                client.BaseAddress = new Uri(updateApi);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
                // Make Request
                HttpResponseMessage response = await client.GetAsync(endpoint);
                response.EnsureSuccessStatusCode();
                return response;
            }
        }

        public async Task<string> Get(string endpoint)
        {
            // The response is disposed only after its body has been read as a string.
            using (HttpResponseMessage response = await Requester(endpoint))
            {
                return await response.Content.ReadAsStringAsync();
            }
        }
        public void Download(string version, string zipName, DownloadProgressChangedEventHandler DownloadProgressChanged, AsyncCompletedEventHandler DownloadCompleted)
        {
            using (WebClient client = new WebClient())
            {
                // Set UP Request
                client.DownloadProgressChanged += DownloadProgressChanged;
                client.DownloadFileCompleted += DownloadCompleted;
                // The address is plain string concatenation, so updateApi must end with a
                // separator for "dist/" to form a path segment. The call returns at once, and the
                // result arrives through the handlers.
                client.DownloadFileAsync(new Uri(updateApi + "dist/" + version), zipName);
            }
        }
    }
}
