/*
 * Tests the jobs that use the local replacement server AppTest starts. Each test checks data
 * fetched from the server, or confirms that an outside address opens only after the parental gate.
 * Gate solves the sum on screen and returns the address the phone last opened. Playlist pushes a
 * PlaylistPage on the UI thread and returns its list before it has loaded. Count and Until then
 * poll the item count while the list fills.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using caltarix.Droid;
using caltarix.Pages;
using Xamarin.Forms;
using Xunit;

namespace caltarix.Tests
{
    /// <summary>
    /// The jobs that use the replacement server: home video, favourites, playlist and search, video detail,
    /// fan gallery, fan-art upload, the info page's ad.
    /// </summary>
    public class JobsNetTest : AppTest
    {
        /// <summary>
        /// The upload test later downloads the stored file and compares it with these exact bytes.
        /// </summary>
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        /// <summary>Answers the parental gate on the screen right; returns the address the browser opened.</summary>
        string Gate()
        {
            // The label reads "a + ? = n", so splitting gives [a, n] and the answer is n − a. For
            // "3 + ? = 8" the helper taps 5.
            var sum = Named<Label>("LabelCalcolo").Text.Split(" + ? = ");
            Do("tap " + (int.Parse(sum[1]) - int.Parse(sum[0])));
            return Phone.LastOpenedUri;
        }

        /// <summary>Opens PlaylistPage(id) on the shown tab; returns its list.</summary>
        internal static ListView Playlist(Device.Phone phone, string id) => phone.OnUi(() =>
        {
            // The page is built and pushed inside OnUi, and PushAsync is not awaited, so callers
            // poll the returned list rather than expecting items at once.
            var page = new PlaylistPage(id);
            phone.Shown.Navigation.PushAsync(page);
            return page.FindByName<ListView>("PlaylistView");
        });

        /// <summary>
        /// A null or non-list ItemsSource counts as 0, so Until can poll before anything has
        /// loaded.
        /// </summary>
        internal static int Count(ListView list) => (list.ItemsSource as System.Collections.IList)?.Count ?? 0;

        /// <summary>Puts a picture in the phone's pictures folder.</summary>
        internal static void Picture(string dir, string name, byte[] bytes)
        {
            // This must be the same folder Start gives the phone as Pictures, so the photo picker
            // can find the file.
            Directory.CreateDirectory(Path.Combine(dir, "Pictures"));
            File.WriteAllBytes(Path.Combine(dir, "Pictures", name), bytes);
        }

        /// <summary>
        /// The home video's image must arrive as a stream from the server's drive files. Tapping
        /// play must show the gate, and answering it must open the video's address.
        /// </summary>
        [Fact]
        public void HomeVideoComesFromDriveAndPlayOpensTheGateForItsYouTubeAddress()
        {
            Start(false);
            Do("tap Entra");
            WaitFor("btn_youtube_new");
            var video = Named<ContentView>("HomeVideo");
            Assert.IsType<StreamImageSource>(Phone.OnUi(() => video.Content.LogicalChildren.OfType<Image>().First().Source));
            Do("tap btn_youtube_new");
            Shown<AdvContentPage>();
            Assert.Equal("https://www.youtube.com/watch?v=IHa-2o76umf", Gate());
        }

        [Fact]
        public void FavouritesStarAddsAndRemovesAndTheListIsKeptAcrossRestarts()
        {
            StartOn("tab_guarda");
            // A notification carrying a videoId opens that video's detail page.
            Do("notify videoId=fKm-r5kJP1V");
            WaitFor("Album completo");
            Assert.Contains("Video aggiunto ai preferiti", Do("tap PreferitiButton"));
            Do("answer OK");
            // Favourites must outlive Stop, because the new run reuses the same storage directory.
            Phone.Stop();
            StartOn("tab_guarda");
            Assert.Contains("Album completo", Do("tap Preferiti"));
            Do("tap Album completo");
            Assert.Contains("Video rimosso dai preferiti", Do("tap PreferitiButton"));
            Do("answer OK", "back");
            var list = Named<ListView>("PlaylistView");
            // After the only favourite is removed and the page is left, the favourites list must
            // be empty.
            Assert.Equal(0, Phone.OnUi(() => Count(list)));
        }

        /// <summary>
        /// The first page holds 50 items with the loading overlay hidden. Eight scrolls load the
        /// remaining 4 of 54. Each search restarts paging from its own results, and an empty search
        /// reloads the first page of all videos.
        /// </summary>
        [Fact]
        public void PlaylistLoadsFiftyAtATimeSearchesByTextAndClearingReloads()
        {
            StartOn("tab_guarda");
            var list = Playlist(Phone, GuardaPage.PLAYLIST_TUTTI);
            var overlay = Phone.OnUi(() => list.FindByName<View>("Overlay"));
            Until(() => Count(list) == 50 && !overlay.IsVisible);
            for (int i = 0; i < 8; i++)
                Do("scroll PlaylistView");
            Until(() => Count(list) == 54);
            Do("type SearchField Sfida");
            Until(() => Count(list) == 6);
            var found = Phone.OnUi(() => list.ItemsSource.Cast<Data.Item>().ToList());
            Assert.Equal(6, found.Count);
            Assert.All(found, v => Assert.Contains("Sfida", v.snippet.title + v.snippet.description));
            // 53 of the 54 videos say "della": the next page of the search, not of all videos
            Do("type SearchField della");
            // The "della" search has 53 matches, so only the first 50 show until scrolling.
            Until(() => Count(list) == 50);
            for (int i = 0; i < 8; i++)
                Do("scroll PlaylistView");
            Until(() => Count(list) == 53);
            Assert.All(Phone.OnUi(() => list.ItemsSource.Cast<Data.Item>().ToList()), v => Assert.Contains("della", v.snippet.title + v.snippet.description));
            Do("type SearchField");
            Until(() => Count(list) == 50);
            // The first item after clearing must be the first video of the full list, not one left
            // over from the search.
            Assert.Equal("Vlog della settimana 1", Phone.OnUi(() => ((Data.Item)list.ItemsSource.Cast<object>().First()).snippet.title));
            // Clearing an already empty search must still leave just one page of 50, not add
            // another.
            Do("type SearchField");
            Until(() => Count(list) == 50);
        }

        /// <summary>
        /// The detail page must show title, year, the description's link and the video cued in the
        /// activity's player, and the link must go through the gate. A video from the Sfide
        /// playlist must get HTML styled for its web view.
        /// </summary>
        [Fact]
        public void VideoDetailShowsTitleDateLiveLinksAndTheCuedPlayerAndALinkOpensTheGate()
        {
            const string link = "https://www.youtube.com/channel/YOUR_YOUTUBE_CHANNEL_ID";
            StartOn("tab_guarda");
            Do("notify videoId=fKm-r5kJP1V");
            var screen = WaitFor("web: (html) <" + link + ">");
            Assert.Contains("Album completo", screen);
            Assert.Contains("2024", Named<Label>("DateLabel").Text);
            Assert.Equal("fKm-r5kJP1V", ((MainActivity)Phone.Activity).Player.VideoId);
            Do("tap " + link);
            Shown<AdvContentPage>();
            Assert.Equal(link, Gate());
            var list = Playlist(Phone, GuardaPage.PLAYLIST_SFIDE);
            Until(() => Count(list) > 0);
            Do("tap Sfida dei bicchieri");
            var web = Shown<PlaylistDetail>().FindByName<CustomWebView>("WebText");
            // The renderer can be missing or have no Data at first; the null checks make Until
            // keep polling until the HTML holds the width rule.
            Until(() => (Xamarin.Forms.Platform.Android.Platform.GetRenderer(web) as Xamarin.Forms.Platform.Android.WebViewRenderer)?.Control.Data?.Contains("max-width:340px") == true);
        }

        /// <summary>
        /// The gallery must first show 21 cells, with row 0 filling columns 0, 1 and 2. Scrolling
        /// must add more, and tapping a nickname must open its detail.
        /// </summary>
        [Fact]
        public void FanGalleryLoadsPagesOf21InThreeColumnsMoreOnScrollAndTapShowsTheDetail()
        {
            StartOn("tab_fan");
            Do("tap Galleria");
            var grid = Named<Grid>("Gallery");
            Until(() => grid.Children.Count == 21);
            Assert.Equal(new[] { 0, 1, 2 }, Phone.OnUi(() => grid.Children.Where(c => Grid.GetRow(c) == 0).Select(Grid.GetColumn).ToArray()));
            Do("scroll ScrollGrid", "scroll ScrollGrid");
            Until(() => grid.Children.Count > 21);
            Do("tap Giulia");
            Assert.Equal("Giulia", Shown<GalleryDetail>().FindByName<Label>("Nickname").Text);
        }

        [Fact]
        public void UploadSendsThePictureAndNicknameAndShowsTheResultPage()
        {
            StartOn("tab_fan");
            // The picture is placed before the picker opens, so "Foto da rullino" has a file to
            // return.
            Picture(Dir, "disegno.png", Png);
            Do("tap Carica", "tap CaricaButton", "answer Foto da rullino", "tap Checkbox", "type Nickname Pippo", "tap Invia");
            Until(() => Phone.Shown is CaricaResult);
            Do("tap Chiudi", "tap Galleria");
            var grid = Named<Grid>("Gallery");
            Until(() => grid.Children.Count > 0);
            // The newest upload is expected first in the gallery.
            var first = Phone.OnUi(() => ((GalleryCell)grid.Children[0]).ImageFile);
            Assert.Equal("Pippo", first.fanart_meta_fields.autore);
            using var http = new HttpClient();
            // The stored image is downloaded from the address the server reports and must match
            // the uploaded bytes exactly.
            Assert.Equal(Png, http.GetByteArrayAsync(first.fanart_image_meta_fields.full.source_url).Result);
        }

        /// <summary>
        /// The info page's ad must take its image from the server's ad file as a URI source, and
        /// tapping it must lead through the gate to the ad's link.
        /// </summary>
        [Fact]
        public void InfoAdvViewTakesItsImageAndLinkFromTheDriveAdFile()
        {
            StartOn("tab_fan");
            Do("tap ?");
            var adv = Named<AdvView>("Adv");
            // The source starts as something other than a UriImageSource until the ad file
            // arrives, so the test polls for the type.
            Until(() => adv.Source is UriImageSource);
            Assert.Contains("/drive/v3/files/1HF7KVMLp7hvdCTquY1XVcKGAFRFWa94H?alt=media", Phone.OnUi(() => ((UriImageSource)adv.Source).Uri.ToString()));
            Do("tap Adv");
            Assert.Equal("https://ads.app.example/android", Gate());
        }
    }
}
