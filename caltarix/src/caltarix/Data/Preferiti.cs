using System.Collections.Generic;
using System.Linq;
using caltarix.Common;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace caltarix.Data
{
    /// <summary>
    /// The favourite videos, kept as JSON in the file PREFERITI_FILE through ISaveAndLoad, so they
    /// outlive a restart. A video is known by its video id.
    /// </summary>
    public class Preferiti
    {
        private static Preferiti instance;
        private static Application loadedFor;

        private List<Item> items;

        /// <summary>
        /// Read from the file once for each start of the app (each Application).
        /// </summary>
        public static Preferiti Instance
        {
            get
            {
                if (instance == null || loadedFor != Application.Current)
                {
                    instance = new Preferiti();
                    loadedFor = Application.Current;
                }
                return instance;
            }
        }

        private Preferiti()
        {
            string text = DependencyService.Get<ISaveAndLoad>().LoadText(FileHelper.PREFERITI_FILE);

            items = string.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject<List<Item>>(text);
            if (items == null)
                items = new List<Item>();
        }

        public List<Item> All()
        {
            return items;
        }

        public bool isPreferito(Item video)
        {
            string id = VideoId(video);
            return id != null && items.Any(i => VideoId(i) == id);
        }

        public void Add(Item video)
        {
            if (VideoId(video) == null || isPreferito(video))
                return;

            items.Add(video);
            Save();
        }

        public void Remove(Item video)
        {
            string id = VideoId(video);
            items.RemoveAll(i => VideoId(i) == id);
            Save();
        }

        private void Save()
        {
            DependencyService.Get<ISaveAndLoad>().SaveText(FileHelper.PREFERITI_FILE, JsonConvert.SerializeObject(items));
        }

        /// <summary>
        /// Playlist items carry the video id in snippet.resourceId; search and videos answers in
        /// id.
        /// </summary>
        private static string VideoId(Item video)
        {
            if (video == null)
                return null;
            if (video.snippet != null && video.snippet.resourceId != null)
                return video.snippet.resourceId.videoId;
            return video.id;
        }
    }
}
