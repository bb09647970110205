/*
 * Sends the app's two HTTP requests over one shared static HttpClient. Each endpoint is read from
 * settings as a JSON byte array that Compressor.Unzipp turns into the request URL.
 */
using System.Net.Http;
using System.Threading.Tasks;
using QuizApp.Extensions;
using QuizApp.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace QuizApp.Services
{
    public static class HttpCommunication
    {
        static readonly HttpClient _httpClient = new HttpClient();

        public static async Task<string> GetImageJsonAsync()
        {
            var settings = DependencyService.Get<Settings>();
            var imageApiUrl = settings.Get<string>("i", string.Empty);
            var imageApiUrlUn = Compressor.Unzipp(JsonConvert.DeserializeObject<byte[]>(imageApiUrl));
            // Returns the raw response body; DailyImage does the parsing.
            return await _httpClient.GetStringAsync(imageApiUrlUn);
        }

        public static async Task UploadLogsAsync(Log[] logs)
        {
            var settings = DependencyService.Get<Settings>();
            // Logs are sent as zipped JSON bytes, not as plain JSON text.
            var logsJson = new ByteArrayContent(Compressor.Zip(JsonConvert.SerializeObject(logs)));
            var logsApiUrl = settings.Get<string>("l", string.Empty);
            var logsApiUrlUn = Compressor.Unzipp(JsonConvert.DeserializeObject<byte[]>(logsApiUrl));
            // An error status throws too, so the caller keeps the logs.
            (await _httpClient.PostAsync(logsApiUrlUn, logsJson)).EnsureSuccessStatusCode();
        }
    }
}
