using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace caltarix.Data
{
    /// <summary>
    /// A page of a YouTube Data API v3 list (playlistItems, search or videos). NetworkManager sets
    /// error on a failed request; a read answer leaves it null.
    /// </summary>
    public class Playlist
    {
        public string error { get; set; }
        public string nextPageToken { get; set; }
        public List<Item> items { get; set; } = new List<Item>();
    }

    public class Item
    {
        /// <summary>
        /// The video id for search and videos answers; the playlist item id for playlistItems
        /// answers (whose video id is snippet.resourceId.videoId).
        /// </summary>
        [JsonConverter(typeof(VideoIdConverter))]
        public string id { get; set; }
        public Snippet snippet { get; set; }
        public ContentDetails contentDetails { get; set; }
    }

    public class Snippet
    {
        public string title { get; set; }
        public string description { get; set; }
        public DateTime publishedAt { get; set; }
        public ResourceId resourceId { get; set; }
        public Thumbnails thumbnails { get; set; }
    }

    public class ResourceId
    {
        public string videoId { get; set; }
    }

    public class Thumbnails
    {
        public Thumbnail @default { get; set; }
        public Thumbnail medium { get; set; }
        public Thumbnail high { get; set; }
    }

    public class Thumbnail
    {
        public string url { get; set; }
    }

    public class ContentDetails
    {
        public DateTime videoPublishedAt { get; set; }
    }

    /// <summary>
    /// Search answers give the id as an object ({"kind": ..., "videoId": ...}), the other lists as
    /// a string: both are read into the string.
    /// </summary>
    public class VideoIdConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Object)
                return (string)token["videoId"];
            return (string)token;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((string)value);
        }
    }
}
