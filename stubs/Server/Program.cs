// Stands in for the three outside services the app calls, which cannot be reached here: the YouTube Data API v3
// (playlistItems, search, videos), the Google Drive API v3 (a folder's files and their content) and the fan-art
// site's WordPress REST API (JWT token, fan-art upload and list). One plain ASP.NET Core process on 127.0.0.1
// (default http://127.0.0.1:5080, or --urls / ASPNETCORE_URLS). Every answer is computed from the request and
// the data files in data/; uploaded fan art is kept in CALTARIX_SERVER_STORE (default a folder in the temp folder).
using System.Buffers.Text;
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Microsoft.Extensions.FileProviders;

var builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] == null)
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull);
var app = builder.Build();

string data = Path.Combine(AppContext.BaseDirectory, "data");
string store = Environment.GetEnvironmentVariable("CALTARIX_SERVER_STORE") ?? Path.Combine(Path.GetTempPath(), "caltarix-server-store");
Directory.CreateDirectory(Path.Combine(store, "uploads"));
var json = new JsonSerializerOptions(JsonSerializerDefaults.Web);
T Read<T>(string file) => JsonSerializer.Deserialize<T>(File.ReadAllText(file), json);

var youtube = Read<YouTubeData>(Path.Combine(data, "youtube.json"));
var videos = youtube.Videos.OrderByDescending(v => v.PublishedAt).ToList();
var driveFiles = Read<List<DriveFile>>(Path.Combine(data, "drive.json"));
var users = Read<List<User>>(Path.Combine(data, "users.json"));
var tokens = new ConcurrentDictionary<string, User>();
string uploadsIndex = Path.Combine(store, "fanart.json");
var uploads = File.Exists(uploadsIndex) ? Read<List<Fanart>>(uploadsIndex) : new List<Fanart>();
var fanart = Read<List<Fanart>>(Path.Combine(data, "fanart.json")).Concat(uploads).ToList();

app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(data, "youtube", "thumbs")), RequestPath = "/youtube/thumbs" });
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(store, "uploads")), RequestPath = "/uploads" });
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(data, "fanart")), RequestPath = "/uploads" });

IResult GoogleError(int code, string reason, string message) =>
    Results.Json(new { error = new { code, message, errors = new[] { new { message, domain = "global", reason } } } }, statusCode: code);

// Any non-empty key passes this check, whereas YouTube and Drive reject an unknown or invalid key
// with a 400 error.
async ValueTask<object> KeyRequired(EndpointFilterInvocationContext c, EndpointFilterDelegate next) =>
    string.IsNullOrEmpty(c.HttpContext.Request.Query["key"])
        ? GoogleError(403, "forbidden", "Method doesn't allow unregistered callers (callers without established identity). Please use API Key or other form of API consumer identity to call this API.")
        : await next(c);

// YouTube Data API v3: lists newest first, maxResults (default 5, at most 50) a page, pageToken/nextPageToken.
bool Part(HttpRequest r, string part) => ((string)r.Query["part"]).Split(',').Contains(part);
object Thumbnails(HttpRequest r, Video v)
{
    var t = new { url = $"{r.Scheme}://{r.Host}/youtube/thumbs/{v.Thumbnail}" };
    return new { @default = t, medium = t, high = t };
}
IResult YouTubeList(HttpRequest r, string kind, List<object> items)
{
    int max = int.TryParse(r.Query["maxResults"], out int m) ? Math.Clamp(m, 0, 50) : 5;
    int start = 0;
    string token = r.Query["pageToken"];
    if (!string.IsNullOrEmpty(token))
    {
        try { start = BitConverter.ToInt32(Base64Url.DecodeFromChars(token)); } catch (Exception) { start = -1; }
        if (start < 0 || start > items.Count)
            return GoogleError(400, "invalidPageToken", "The request specifies an invalid page token.");
    }
    return Results.Json(new
    {
        kind,
        nextPageToken = start + max < items.Count ? Base64Url.EncodeToString(BitConverter.GetBytes(start + max)) : null,
        prevPageToken = start > 0 ? Base64Url.EncodeToString(BitConverter.GetBytes(Math.Max(0, start - max))) : null,
        pageInfo = new { totalResults = items.Count, resultsPerPage = max },
        items = items.Skip(start).Take(max)
    });
}
var yt = app.MapGroup("/youtube/v3").AddEndpointFilter(KeyRequired).AddEndpointFilter(async (c, next) =>
    string.IsNullOrEmpty(c.HttpContext.Request.Query["part"]) ? GoogleError(400, "required", "Required parameter: part") : await next(c));

yt.MapGet("/playlistItems", (HttpRequest r) =>
{
    string id = r.Query["playlistId"];
    if (string.IsNullOrEmpty(id))
        return GoogleError(400, "missingRequiredParameter", "No filter selected. Expected one of: playlistId, id");
    if (id != youtube.Channel.Uploads && !youtube.Playlists.ContainsKey(id))
        return GoogleError(404, "playlistNotFound", "The playlist identified with the request's playlistId parameter cannot be found.");
    return YouTubeList(r, "youtube#playlistItemListResponse", videos.Where(v => id == youtube.Channel.Uploads || v.Playlists.Contains(id)).Select((v, i) => (object)new
    {
        kind = "youtube#playlistItem",
        id = Base64Url.EncodeToString(Encoding.UTF8.GetBytes(id + "." + v.Id)),
        snippet = Part(r, "snippet") ? new { publishedAt = v.PublishedAt, channelId = youtube.Channel.Id, title = v.Title, description = v.Description, thumbnails = Thumbnails(r, v), channelTitle = youtube.Channel.Title, playlistId = id, position = i, resourceId = new { kind = "youtube#video", videoId = v.Id } } : null,
        contentDetails = Part(r, "contentDetails") ? new { videoId = v.Id, videoPublishedAt = v.PublishedAt } : null
    }).ToList());
});

yt.MapGet("/search", (HttpRequest r) =>
{
    string channelId = r.Query["channelId"], type = r.Query["type"];
    var terms = ((string)r.Query["q"] ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
    var compare = CultureInfo.InvariantCulture.CompareInfo;
    // Matches come newest first, and every word of q must occur in the title or description,
    // ignoring case and accents. YouTube's search orders results by relevance unless an order
    // parameter is given, and this code ignores order.
    return YouTubeList(r, "youtube#searchListResponse", videos
        .Where(v => (string.IsNullOrEmpty(channelId) || channelId == youtube.Channel.Id) && (string.IsNullOrEmpty(type) || type.Split(',').Contains("video"))
            && terms.All(t => compare.IndexOf(v.Title + "\n" + v.Description, t, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0))
        .Select(v => (object)new
        {
            kind = "youtube#searchResult",
            id = new { kind = "youtube#video", videoId = v.Id },
            snippet = new { publishedAt = v.PublishedAt, channelId = youtube.Channel.Id, title = v.Title, description = v.Description, thumbnails = Thumbnails(r, v), channelTitle = youtube.Channel.Title, liveBroadcastContent = "none", publishTime = v.PublishedAt }
        }).ToList());
});

yt.MapGet("/videos", (HttpRequest r) =>
{
    string ids = r.Query["id"];
    if (string.IsNullOrEmpty(ids))
        return GoogleError(400, "missingRequiredParameter", "No filter selected. Expected one of: chart, id, myRating");
    // The id list is paged here by maxResults and pageToken, like the other lists, whereas
    // YouTube's videos call does not support maxResults together with id.
    return YouTubeList(r, "youtube#videoListResponse", ids.Split(',').Select(id => videos.FirstOrDefault(v => v.Id == id)).Where(v => v != null).Select(v => (object)new
    {
        kind = "youtube#video",
        id = v.Id,
        snippet = Part(r, "snippet") ? new { publishedAt = v.PublishedAt, channelId = youtube.Channel.Id, title = v.Title, description = v.Description, thumbnails = Thumbnails(r, v), channelTitle = youtube.Channel.Title } : null,
        contentDetails = Part(r, "contentDetails") ? new { duration = v.Duration, dimension = "2d", definition = "hd" } : null
    }).ToList());
});

// Google Drive API v3: a folder's files ("q='<folder>' in parents", optionally "name = '<name>'"), the fields asked
// for ("fields=files(id,name,...)"), and a file's metadata or, with alt=media, its content from data/drive/<name>.
string[] Fields(HttpRequest r, bool list)
{
    string fields = r.Query["fields"];
    if (string.IsNullOrEmpty(fields))
        return ["kind", "id", "name", "mimeType"];
    var files = Regex.Match(fields, @"files\(([^)]*)\)");
    if (list)
        fields = files.Success ? files.Groups[1].Value : "*";
    return fields.Trim() == "*" ? ["kind", "id", "name", "mimeType", "description", "parents"] : fields.Split(',', StringSplitOptions.TrimEntries);
}
Dictionary<string, object> FileJson(DriveFile f, string[] fields) =>
    new Dictionary<string, object> { ["kind"] = "drive#file", ["id"] = f.Id, ["name"] = f.Name, ["mimeType"] = f.MimeType, ["description"] = f.Description, ["parents"] = f.Parents }
        .Where(p => fields.Contains(p.Key)).ToDictionary();
var drive = app.MapGroup("/drive/v3").AddEndpointFilter(KeyRequired);

drive.MapGet("/files", (HttpRequest r) =>
{
    string q = (string)r.Query["q"] ?? "";
    // Only the "in parents" and "name =" clauses of q are read, and any other clause, such as
    // trashed or mimeType, is ignored, whereas Drive applies its whole query language. There is no
    // pageSize or nextPageToken either, so all matches come back in one list.
    var parent = Regex.Match(q, @"'([^']*)'\s+in\s+parents");
    var name = Regex.Match(q, @"name\s*=\s*'([^']*)'");
    var files = driveFiles.Where(f => (!parent.Success || f.Parents.Contains(parent.Groups[1].Value)) && (!name.Success || f.Name == name.Groups[1].Value));
    return Results.Json(new { kind = "drive#fileList", incompleteSearch = false, files = files.Select(f => FileJson(f, Fields(r, true))) });
});

drive.MapGet("/files/{id}", (string id, HttpRequest r) =>
{
    var f = driveFiles.FirstOrDefault(d => d.Id == id);
    if (f == null)
        return GoogleError(404, "notFound", "File not found: " + id + ".");
    if (r.Query["alt"] == "media")
        return Results.File(Path.Combine(data, "drive", f.Name), f.MimeType);
    return Results.Json(FileJson(f, Fields(r, false)));
});

// Fan-art WordPress API: a JWT-auth token for a user of data/users.json, upload with that token, list newest first.
IResult WpError(int status, string code, string message) => Results.Json(new { code, message, data = new { status } }, statusCode: status);
object WpImage(HttpRequest r, Fanart f)
{
    var image = new { source_url = $"{r.Scheme}://{r.Host}/uploads/{f.File}" };
    return new { id = f.Id, date = f.Date.ToString("s"), fanart_meta_fields = new { autore = f.Autore }, fanart_image_meta_fields = new { thumbnail = image, full = image } };
}

app.MapPost("/wp-json/jwt-auth/v1/token", async (HttpRequest r) =>
{
    var form = r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty;
    var user = users.FirstOrDefault(u => u.Username == form["username"] || u.Email == form["username"]);
    if (user == null)
        return WpError(403, "[jwt_auth] invalid_username", "Unknown username. Check again or try your email address.");
    if (user.Password != form["password"])
        return WpError(403, "[jwt_auth] incorrect_password", "The password you entered for the username " + user.Username + " is incorrect.");
    // The token is random hex kept only in memory, so it never expires but is lost when this
    // process restarts, whereas the jwt-auth endpoint issues a signed JWT that carries its own
    // expiry.
    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
    tokens[token] = user;
    return Results.Json(new { token, user_email = user.Email, user_nicename = user.Nicename, user_display_name = user.DisplayName });
});

app.MapPost("/wp-json/fanart/v1/fanart/upload", async (HttpRequest r) =>
{
    string auth = r.Headers.Authorization;
    string token = auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7).Trim() : "";
    if (token == "")
        return WpError(401, "rest_forbidden", "Sorry, you are not allowed to do that.");
    if (!tokens.ContainsKey(token))
        return WpError(403, "jwt_auth_invalid_token", "Invalid token.");
    var form = r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty;
    string autore = form["autore"];
    var file = form.Files["file"];
    if (string.IsNullOrWhiteSpace(autore) || file == null || file.Length == 0)
        return WpError(400, "rest_missing_callback_param", "Missing parameter(s): autore, file");
    Fanart entry;
    lock (fanart)
    {
        int id = fanart.Max(f => f.Id) + 1;
        entry = new Fanart(id, DateTime.Now, autore, id + "-" + Regex.Replace(Path.GetFileName(file.FileName), "[^A-Za-z0-9._-]", "_"));
        using (var s = File.Create(Path.Combine(store, "uploads", entry.File)))
            file.CopyTo(s);
        fanart.Add(entry);
        uploads.Add(entry);
        File.WriteAllText(uploadsIndex, JsonSerializer.Serialize(uploads, json));
    }
    return Results.Json(WpImage(r, entry));
});

app.MapGet("/wp-json/fanart/v1/fanart/", (HttpRequest r, HttpResponse response) =>
{
    int perPage = int.TryParse(r.Query["per_page"], out int pp) ? pp : 10;
    int page = int.TryParse(r.Query["page"], out int p) ? p : 1;
    if (perPage < 1 || perPage > 100 || page < 1)
        return WpError(400, "rest_invalid_param", "Invalid parameter(s): per_page, page");
    List<Fanart> all;
    lock (fanart)
        all = fanart.OrderByDescending(f => f.Date).ThenByDescending(f => f.Id).ToList();
    int pages = (all.Count + perPage - 1) / perPage;
    if (page > Math.Max(pages, 1))
        return WpError(400, "rest_post_invalid_page_number", "The page number requested is larger than the number of pages available.");
    response.Headers["X-WP-Total"] = all.Count.ToString();
    response.Headers["X-WP-TotalPages"] = pages.ToString();
    return Results.Json(all.Skip((page - 1) * perPage).Take(perPage).Select(f => WpImage(r, f)));
});

app.Run();

record YouTubeData(Channel Channel, Dictionary<string, string> Playlists, List<Video> Videos);
record Channel(string Id, string Title, string Uploads);
record Video(string Id, string Title, string Description, DateTime PublishedAt, string Duration, string Thumbnail, string[] Playlists);
record DriveFile(string Id, string Name, string MimeType, string Description, string[] Parents);
record User(string Username, string Email, string Password, string Nicename, string DisplayName);
record Fanart(int Id, DateTime Date, string Autore, string File);
