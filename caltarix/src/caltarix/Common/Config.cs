/*
 * Holds endpoint constants and four lazily built HttpClient instances behind the NetworkManager
 * singleton, together with async helpers for a token login, an image upload, a paged image list
 * and YouTube Data API queries. The Instance getter creates every client, and two of the base
 * addresses can be overridden through environment variables. WpLogin stores a token in WpToken,
 * which WpUpload and WpFanartAsync then send as a Bearer header, so login has to finish first.
 * Each helper checks connectivity before sending. Offline, thrown and unsuccessful requests come
 * back as null, an empty list or a Playlist with its error field assigned, never as an exception.
 * All responses are parsed with the shared json_settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace caltarix.Common
{
    public class NetworkManager
    {
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static NetworkManager instance;

        /// <summary>
        /// Each client is built once in the Instance getter with its own base address and a
        /// 300-second timeout, so the helpers pass only relative paths and queries.
        /// </summary>
        private System.Net.Http.HttpClient client;
        private System.Net.Http.HttpClient YoutubeClient;
        private System.Net.Http.HttpClient MailgunClient;
        private System.Net.Http.HttpClient WPClient;

        /// <summary>
        /// Filled from the login response by WpLogin and reset to "" when the login call throws. It
        /// is left unchanged when the device is offline or the status code is not a success.
        /// </summary>
        public string WpToken;

        public const string HOST = "https://www.google.com";
        public const string HOST_WP = "https://fanart.app.example";

        public const string WP_USR = "wp@app.example";
        public const string WP_PWD = "YOUR_WP_PASSWORD";
        /// <summary>
        /// These paths are resolved against WPClient's base address. WpFanartAsync appends the
        /// query string directly after the trailing slash of WP_FANART.
        /// </summary>
        public const string WP_TOKEN = "/wp-json/jwt-auth/v1/token";
        public const string WP_UPLOAD = "/wp-json/fanart/v1/fanart/upload";
        public const string WP_FANART = "/wp-json/fanart/v1/fanart/";

        public const string ADS_SELVARIO_DROID = "https://ads.app.example/android";
        public const string ADS_SELVARIO_IOS = "https://ads.app.example/ios";

        public const string MAILGUN_HOST = "https://api.mailgun.net/v3/";
        public const string MAILGUN_DOMAIN = "mg.app.example";
        public const string MAILGUN_APIKEY  = "YOUR_MAILGUN_API_KEY";
        public const string MAILGUN_TO = "app@app.example";
        public const string MAILGUN_FROM = "app@app.example";
        
        public const string YOUTUBE_HOST = "https://www.googleapis.com";
        public const string YOUTUBE_MAIN_CHANNEL = "YOUR_YOUTUBE_CHANNEL_ID";
        public const string YOUTUBE_API_KEY = "YOUR_YOUTUBE_API_KEY";
        /// <summary>
        /// Format slots: {0} is the playlist id and {1} the API key. maxResults=50 limits each
        /// page, and later pages are fetched by appending a pageToken.
        /// </summary>
        public const string YOUTUBE_PLAYLIST = "/youtube/v3/playlistItems?part=snippet,contentDetails&playlistId={0}&key={1}&maxResults=50";
        /// <summary>
        /// Format slots: {0} is the escaped search text, {1} the API key and {2} the channel id.
        /// </summary>
        public const string YOUTUBE_SEARCH = "/youtube/v3/search?part=snippet&type=video&q={0}&key={1}&maxResults=50&channelId={2}&order=date";
        /// <summary>
        /// Format slots: {0} is the API key and {1} the channel id.
        /// </summary>
        public const string YOUTUBE_ALL = "/youtube/v3/search?part=snippet&key={0}&maxResults=50&channelId={1}&type=video&order=date";
        /// <summary>
        /// Format slots: {0} is the API key and {1} the video id.
        /// </summary>
        public const string YOUTUBE_VIDEO = "/youtube/v3/videos?part=snippet,contentDetails&key={0}&id={1}";

        public const string PATH_SIGNUP = "/test/wp-json/app/v1/users";

        public const string DRIVE_API_KEY = "YOUR_DRIVE_API_KEY";
        public const string DRIVE_FOLDER_ID = "YOUR_DRIVE_FOLDER_ID";

        /// <summary>
        /// An object built with this constructor has all four clients null; only the Instance
        /// getter assigns them, so the helpers must be called through Instance.
        /// </summary>
        public NetworkManager() { }

        // Public property which can be accessed to get and initiate the 
        // Singleton instance when required
        public static NetworkManager Instance
        {
            // On the first read, the getter creates the object and all four clients; every later
            // read returns that same object.
            get
            {
                if (instance == null)
                {
                    instance = new NetworkManager();

                    instance.client = new System.Net.Http.HttpClient();
                    instance.client.BaseAddress = new Uri(HOST);
                    instance.client.Timeout = TimeSpan.FromSeconds(300);

                    instance.YoutubeClient = new System.Net.Http.HttpClient();
                    // CALTARIX_GOOGLEAPIS replaces YOUTUBE_HOST when the variable is set. The Uri
                    // constructor needs an absolute address, so the value must parse as one.
                    instance.YoutubeClient.BaseAddress = new Uri(Environment.GetEnvironmentVariable("CALTARIX_GOOGLEAPIS") ?? YOUTUBE_HOST);
                    instance.YoutubeClient.Timeout = TimeSpan.FromSeconds(300);

                    instance.MailgunClient = new System.Net.Http.HttpClient();
                    instance.MailgunClient.BaseAddress = new Uri(MAILGUN_HOST);
                    instance.MailgunClient.Timeout = TimeSpan.FromSeconds(300);

                    instance.WPClient = new System.Net.Http.HttpClient();
                    // CALTARIX_FANART replaces HOST_WP in the same way and must also be an
                    // absolute URI.
                    instance.WPClient.BaseAddress = new Uri(Environment.GetEnvironmentVariable("CALTARIX_FANART") ?? HOST_WP);
                    instance.WPClient.Timeout = TimeSpan.FromSeconds(300);
                }
                return instance;
            }
        }
        /// <summary>
        /// Posts a multipart form with username and password fields to WP_TOKEN and copies the
        /// token from the parsed WpUser. It returns no value; callers read WpToken afterwards.
        /// </summary>
        async public System.Threading.Tasks.Task WpLogin()
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                var loginForm = new System.Net.Http.MultipartFormDataContent();

                loginForm.Add(new System.Net.Http.StringContent(NetworkManager.WP_USR, System.Text.Encoding.UTF8, "multipart/form-data"), "username");
                loginForm.Add(new System.Net.Http.StringContent(NetworkManager.WP_PWD, System.Text.Encoding.UTF8, "multipart/form-data"), "password");

                try
                {
                    var response = await this.WPClient.PostAsync(NetworkManager.WP_TOKEN, loginForm);

                    if (response.IsSuccessStatusCode)
                    {
                        // json_settings skips unknown JSON properties, so extra fields in the
                        // login response do not stop parsing.
                        var wp_user = Newtonsoft.Json.JsonConvert.DeserializeObject<WpUser>(await response.Content.ReadAsStringAsync(), this.json_settings);

                        this.WpToken = wp_user.token;
                    }
                }
                catch (System.Threading.Tasks.TaskCanceledException e)
                {
                    // A request that exceeds the 300-second timeout surfaces as
                    // TaskCanceledException; this handler and the general one both clear the token
                    // to "".
                    this.WpToken = "";
                }
                catch (Exception e)
                {
                    this.WpToken = "";
                }
            }
        }
        /// <summary>
        /// Returns the raw HttpResponseMessage when the POST completes, whatever its status code,
        /// so the caller has to check the status. Returns null when offline or when sending throws.
        /// </summary>
        async public System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> WpUpload(string name, Plugin.Media.Abstractions.MediaFile file)
        {
            System.Net.Http.HttpResponseMessage response;

            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // DefaultRequestHeaders belongs to the shared WPClient, so this Bearer value is
                // also sent on every later request made with it, including WpFanartAsync and
                // WpLogin.
                this.WPClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", this.WpToken); ;
                System.Net.Http.MultipartFormDataContent content = new System.Net.Http.MultipartFormDataContent();
                content.Add(new System.Net.Http.StringContent(name, System.Text.Encoding.UTF8, "multipart/form-data"), "autore");

                // The whole image is read into memory first; the StreamContent serves only to read
                // it and is disposed at once, which also disposes the stream that file.GetStream()
                // returned.
                var streamContent = new System.Net.Http.StreamContent(file.GetStream());
                byte[] imageBytes = await streamContent.ReadAsByteArrayAsync();
                streamContent.Dispose();
                System.Net.Http.ByteArrayContent imageContent = new System.Net.Http.ByteArrayContent(imageBytes, 0, imageBytes.Count());
                // The part's file name is the last segment of file.Path; for example,
                // "/storage/pics/IMG_1.jpg" is sent as "IMG_1.jpg".
                content.Add(imageContent, "file", System.IO.Path.GetFileName(file.Path));

                try
                {
                    response = await this.WPClient.PostAsync(NetworkManager.WP_UPLOAD, content);

                    return response;
                }
                catch (System.Threading.Tasks.TaskCanceledException e)
                {
                    return null;
                }
                catch (Exception e)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Requests one page of 21 items; for example, page 2 becomes
        /// "/wp-json/fanart/v1/fanart/?per_page=21&amp;page=2". Offline, failed and unsuccessful
        /// calls all return an empty list, which looks the same to callers as a page with no items.
        /// </summary>
        async public System.Threading.Tasks.Task<List<WPImage>> WpFanartAsync(int page)
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                this.WPClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", this.WpToken); ;

                try
                {
                    var response = await this.WPClient.GetAsync(NetworkManager.WP_FANART+"?per_page=21&page="+page);

                    if (response.IsSuccessStatusCode)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<List<WPImage>>(await response.Content.ReadAsStringAsync(), this.json_settings);
                    }
                    else
                    {
                        return new List<WPImage>();
                    }
                }
                catch (System.Threading.Tasks.TaskCanceledException e)
                {
                    return new List<WPImage>();
                }
                catch (Exception e)
                {
                    return new List<WPImage>();
                }
            }
            else
            {
                return new List<WPImage>();
            }
        }
        /// <summary>
        /// Shared by every deserialization in this class. JSON nulls leave the target property at
        /// its default, and JSON properties with no matching member are skipped instead of
        /// throwing.
        /// </summary>
        private Newtonsoft.Json.JsonSerializerSettings json_settings = new Newtonsoft.Json.JsonSerializerSettings()
        {
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
            MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore
        };
        /// <summary>
        /// Builds the playlist query and sends it through YoutubeClient; on success it parses the
        /// body into a Playlist. Failure paths return a new Playlist with error assigned, never
        /// null.
        /// </summary>
        async public System.Threading.Tasks.Task<caltarix.Data.Playlist> PlaylistVideos(string PlaylistId, string NextPageToken)
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                string QUERY = String.Format(NetworkManager.YOUTUBE_PLAYLIST, PlaylistId, NetworkManager.YOUTUBE_API_KEY);
                // A null token requests the first page; any other value is appended as given, so
                // callers pass the token from the previous response to move on.
                if (NextPageToken != null)
                    QUERY += "&pageToken=" + NextPageToken;

                System.Net.Http.HttpResponseMessage response;

                try
                {
                    response = await this.YoutubeClient.GetAsync(QUERY);
                }
                catch (System.Threading.Tasks.TaskCanceledException e)
                {
                    return new caltarix.Data.Playlist() { error = "" };
                }
                catch (Exception e)
                {
                    return new caltarix.Data.Playlist() { error = "" };
                }

                if (response.IsSuccessStatusCode)
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<caltarix.Data.Playlist>(await response.Content.ReadAsStringAsync(), this.json_settings);
                }
                else
                {
                    return new caltarix.Data.Playlist() { error = "" };
                }

            }
            else
            {
                return new caltarix.Data.Playlist() { error = "" };
            }
        }
        /// <summary>
        /// Lists the channel's videos newest first, 50 per page, with the same paging and failure
        /// handling as PlaylistVideos.
        /// </summary>
        async public System.Threading.Tasks.Task<caltarix.Data.Playlist> AllVideos(string PlaylistId, string NextPageToken)
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                string QUERY = String.Format(NetworkManager.YOUTUBE_ALL, NetworkManager.YOUTUBE_API_KEY, NetworkManager.YOUTUBE_MAIN_CHANNEL);
                if (NextPageToken != null)
                    QUERY += "&pageToken=" + NextPageToken;

                System.Net.Http.HttpResponseMessage response;

                try
                {
                    response = await this.YoutubeClient.GetAsync(QUERY);

                }
                catch (System.Threading.Tasks.TaskCanceledException e)
                {
                    return new caltarix.Data.Playlist() { error = "" };
                }
                catch (Exception e)
                {
                    return new caltarix.Data.Playlist() { error = "" };
                }

                if (response.IsSuccessStatusCode)
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<caltarix.Data.Playlist>(await response.Content.ReadAsStringAsync(), this.json_settings);
                }
                else
                {
                    return new caltarix.Data.Playlist() { error = "" };
                }
            }
            else
            {
                return new caltarix.Data.Playlist() { error = "" };
            }
        }
        async public System.Threading.Tasks.Task<caltarix.Data.Playlist> Search(string Query, string NextPageToken)
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // The search text is escaped and a null query is treated as empty. For example, "a
                // b&c" becomes "a%20b%26c", so the spaces and the ampersand cannot split the query
                // string.
                string QUERY = String.Format(NetworkManager.YOUTUBE_SEARCH, Uri.EscapeDataString(Query ?? ""), NetworkManager.YOUTUBE_API_KEY, NetworkManager.YOUTUBE_MAIN_CHANNEL);
                if (NextPageToken != null)
                    QUERY += "&pageToken=" + NextPageToken;

                System.Net.Http.HttpResponseMessage response;

                try
                {
                    response = await this.YoutubeClient.GetAsync(QUERY);
                }
                catch (System.Threading.Tasks.TaskCanceledException e)
                {
                    return new caltarix.Data.Playlist() { error = "" };
                }
                catch (Exception e)
                {
                    return new caltarix.Data.Playlist() { error = "" };
                }

                if (response.IsSuccessStatusCode)
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<caltarix.Data.Playlist>(await response.Content.ReadAsStringAsync(), this.json_settings);
                }
                else
                {
                    return new caltarix.Data.Playlist() { error = "" };
                }
            }
            else
            {
                return new caltarix.Data.Playlist() { error = "" };
            }
        }
        /// <summary>
        /// Fetches the details of a single video by id, with no paging, and parses the result into
        /// the same Playlist type used for lists.
        /// </summary>
        async public System.Threading.Tasks.Task<caltarix.Data.Playlist> Video(string id)
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                string QUERY = String.Format(NetworkManager.YOUTUBE_VIDEO, NetworkManager.YOUTUBE_API_KEY, id);

                System.Net.Http.HttpResponseMessage response;
                try
                {
                    response = await this.YoutubeClient.GetAsync(QUERY);
                }
                catch (System.Threading.Tasks.TaskCanceledException e)
                {
                    return new caltarix.Data.Playlist() { error = "" };
                }
                catch (Exception e)
                {
                    return new caltarix.Data.Playlist() { error = "" };
                }

                if (response.IsSuccessStatusCode)
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<caltarix.Data.Playlist>(await response.Content.ReadAsStringAsync(), this.json_settings);
                }
                else
                {
                    return new caltarix.Data.Playlist() { error = "" };
                }
            }
            else
            {
                return new caltarix.Data.Playlist() { error = "" };
            }
        }
    }
    /// <summary>
    /// Holds only the nested IShake interface, whose Shaking method the implementer supplies.
    /// </summary>
    public class ShakeHelper
    {

        public interface IShake
        {
            void Shaking();
        }
    }
    public interface IDpi
    {
        float GetDpi();
    }
    /// <summary>
    /// GetAdvFiles is the only member here that returns its list directly; every other member
    /// returns a Task.
    /// </summary>
    public interface IDrive
    {
        System.Threading.Tasks.Task Auth();
        System.Threading.Tasks.Task LoadDrive();
        System.Threading.Tasks.Task LoadAdv();
        List<GoogleFiles> GetAdvFiles();
        System.Threading.Tasks.Task<List<GoogleFiles>> LoadFiles();
        System.Threading.Tasks.Task<string> LoadHomeVideo();
        System.Threading.Tasks.Task<byte[]> LoadVideoPreview();
    }
    public interface ISaveAndLoad
    {
        /// <summary>
        /// Text is stored and read back by file name, with LoadText taking the same name that was
        /// given to SaveText.
        /// </summary>
        void SaveText(string filename, string text);
        string LoadText(string filename);
    }
    public interface ITapHelper
    {
        void Start();
        void Stop();
    }
}
