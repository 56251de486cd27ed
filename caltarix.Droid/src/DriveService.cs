using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using caltarix.Common;
using Newtonsoft.Json.Linq;

[assembly: Xamarin.Forms.Dependency(typeof(caltarix.Droid.DriveService))]
namespace caltarix.Droid
{
    /// <summary>
    /// The app's Drive folder, read with Drive's REST API (v3) and the API key. The folder holds the
    /// home video (the file "home_video", whose description is the YouTube video id), its preview
    /// ("home_preview.png") and the ad images (files named "adv_...", whose description is the ad's
    /// link). Failures throw: AdvViewRenderer catches them, HomePage's load stops.
    /// </summary>
    public class DriveService : IDrive
    {
        const string GOOGLEAPIS = "https://www.googleapis.com";
        const string HOME_VIDEO = "home_video";
        const string HOME_PREVIEW = "home_preview.png";
        const string ADV = "adv_";

        HttpClient client;
        List<GoogleFiles> files = new List<GoogleFiles>();
        List<GoogleFiles> advFiles = new List<GoogleFiles>();

        public Task Auth()
        {
            client = new HttpClient();
            client.BaseAddress = new Uri(Environment.GetEnvironmentVariable("CALTARIX_GOOGLEAPIS") ?? GOOGLEAPIS);
            return Task.CompletedTask;
        }

        public async Task LoadDrive()
        {
            string query = "/drive/v3/files?q=" + Uri.EscapeDataString("'" + NetworkManager.DRIVE_FOLDER_ID + "' in parents")
                + "&fields=" + Uri.EscapeDataString("files(id,name,description)") + "&key=" + NetworkManager.DRIVE_API_KEY;
            JObject json = JObject.Parse(await client.GetStringAsync(query));

            files = json["files"].Select(f => new GoogleFiles
            {
                name = (string)f["name"],
                description = (string)f["description"],
                url = new Uri(client.BaseAddress, "/drive/v3/files/" + (string)f["id"] + "?alt=media&key=" + NetworkManager.DRIVE_API_KEY).ToString()
            }).ToList();
        }

        public Task LoadAdv()
        {
            advFiles = files.Where(f => f.name.StartsWith(ADV)).ToList();
            return Task.CompletedTask;
        }

        public List<GoogleFiles> GetAdvFiles()
        {
            return advFiles;
        }

        public async Task<List<GoogleFiles>> LoadFiles()
        {
            await LoadDrive();
            return files;
        }

        public Task<string> LoadHomeVideo()
        {
            return Task.FromResult(files.First(f => f.name == HOME_VIDEO).description);
        }

        public Task<byte[]> LoadVideoPreview()
        {
            return client.GetByteArrayAsync(files.First(f => f.name == HOME_PREVIEW).url);
        }
    }
}
