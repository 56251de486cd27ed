/*
 * Lists the videos of one playlist, all videos, search results or, when the id is null, the saved
 * favourites, in a ListView with paging. DownloadData fetches one page through NetworkManager
 * using NextPageToken and appends it to the current items. The ItemAppearing handler calls
 * DownloadData again when the last item appears and a token remains. Search replaces the list with
 * the first page of results and sets ResponseSearch, after which later pages also come from
 * search. Clearing the search text resets the paging state and reloads from the start. Selecting
 * an item pushes its detail page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlaylistPage : ContentPage
    {
        /// <summary>
        /// Last page fetched by DownloadData from whichever source is active.
        /// </summary>
        Data.Playlist Response;
        /// <summary>
        /// First page of search results; when non-null, the page is in search mode, which changes
        /// the source DownloadData uses and the way Handle_ItemSelected builds the detail page.
        /// </summary>
        Data.Playlist ResponseSearch;

        string PlaylistId;
        /// <summary>
        /// Token for the next page; once something has loaded, null means there are no more pages.
        /// </summary>
        string NextPageToken;
        /// <summary>
        /// False until the first successful response. Together with NextPageToken it lets
        /// DownloadData fetch when nothing has loaded yet or when more pages remain.
        /// </summary>
        bool AlreadyLoaded = false;

        public PlaylistPage(string playlistId)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Chooses the title image by comparing the id with GuardaPage's playlist constants; a
            // null id is the favourites list.
            if(playlistId == GuardaPage.PLAYLIST_SFIDE) ImageTitle.Source = "sfide_title";
            if (playlistId == GuardaPage.PLAYLIST_TUTTI) ImageTitle.Source = "tutti_title";
            if (playlistId == GuardaPage.PLAYLIST_FIGURE) ImageTitle.Source = "figure_title";
            if (playlistId == GuardaPage.PLAYLIST_CREATIVI) ImageTitle.Source = "creativi_title";
            if (playlistId == GuardaPage.PLAYLIST_TECNOLOGICI) ImageTitle.Source = "tesoro_title";
            if (playlistId == null) ImageTitle.Source = "preferiti_title";
            PlaylistId = playlistId;
            
            // Infinite scroll: the next page is fetched when the last item appears, a next token
            // exists and no load is running (the indicator is hidden). The match against the last
            // item is made by comparing with the list's final element.
            PlaylistView.ItemAppearing += (sender, e) =>
            {
                SearchField.Unfocus();
                
                var items = this.PlaylistView.ItemsSource as List<Data.Item>;
                if (items == null)
                    return;
                
                if (ActivityIndicator.IsVisible || items.Count == 0)
                    return;
                
                var item = e.Item as Data.Item;
                var last = items[items.Count - 1];
                
                if (item == last && NextPageToken != null)
                    DownloadData();
            };
            // Initial load; for favourites, OnAppearing sets the list from the stored items.
            DownloadData();
            // Submitting an empty search resets the page to its unfiltered state and reloads page
            // one; any other text starts a new search.
            SearchField.SearchCommand = new Command(() =>
            {
                if (SearchField.Text == "")
                {
                    ResponseSearch = null;
                    PlaylistView.ItemsSource = null;
                    NextPageToken = null;
                    AlreadyLoaded = false;
                    DownloadData();
                }
                else
                {
                    Search();
                }
            });

            // Clearing the text (null or empty) triggers the same reset without waiting for a
            // submit.
            SearchField.TextChanged += (sender, e) =>
            {
                if(e.NewTextValue == null || e.NewTextValue == "" )
                {
                    this.PlaylistView.ItemsSource = null;
                    ResponseSearch = null;
                    NextPageToken = null;
                    AlreadyLoaded = false;
                    DownloadData();
                }
            };


        }

        void Back(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        void Info(object sender, EventArgs e)
        {
            var content = new InfoPage(Sezione.Playlist);
            Navigation.PushAsync(content);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if(PlaylistId == null)
            {
                // The favourites are copied into a new List each time the page appears, because
                // ItemsSource is cast as List<Data.Item> elsewhere.
                var prefs = new List<Data.Item>(Data.Preferiti.Instance.All());
                this.PlaylistView.ItemsSource = prefs;
            }
        }

        public PlaylistPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            ImageTitle.Source = "preferiti_title";
            
        }

        async void DownloadData()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ActivityIndicator.IsVisible = true;
                ActivityIndicator.IsRunning = true;
                Overlay.IsVisible = true;
            });
            // The current items are captured before the await so the new page is appended to them;
            // null means the list is starting over.
            var OldData = this.PlaylistView.ItemsSource as List<Data.Item>;
            if (!AlreadyLoaded || NextPageToken != null)
            {
                // Picks the source: the all-videos feed when not searching, a search for the
                // current text with the saved token in search mode, and otherwise the playlist's
                // own videos.
                if (PlaylistId == GuardaPage.PLAYLIST_TUTTI && ResponseSearch == null)
                {
                    Response = await Common.NetworkManager.Instance.AllVideos(PlaylistId, NextPageToken);
                } else if (ResponseSearch != null) {
                    Response = await Common.NetworkManager.Instance.Search(SearchField.Text, NextPageToken);
                } else {
                    Response = await Common.NetworkManager.Instance.PlaylistVideos(PlaylistId, NextPageToken);
                }
                
            }
            if (Response.error == null)
            {
                AlreadyLoaded = true;
                // An empty page ends paging by clearing the token, even if the response carries
                // one.
                if (Response.items.Count > 0)
                {
                    NextPageToken = Response.nextPageToken;
                }
                else
                {
                    NextPageToken = null;   
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (OldData != null)
                    {
                        // Concat builds a new list, so ItemsSource is replaced rather than changed
                        // in place. For example, 20 items shown plus a page of 20 gives 40.
                        this.PlaylistView.ItemsSource = OldData.Concat(Response.items).ToList();
                    } else {
                        this.PlaylistView.ItemsSource = Response.items;
                    }
                });
            }
            // The busy overlay is hidden whether or not the response had an error.
            Device.BeginInvokeOnMainThread(() =>
            {
                ActivityIndicator.IsVisible = false;
                ActivityIndicator.IsRunning = false;
                Overlay.IsVisible = false;
            });
        }
        async void Search()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ActivityIndicator.IsVisible = true;
                ActivityIndicator.IsRunning = true;
                Overlay.IsVisible = true;
            });
            // The search starts from an empty token instead of continuing the previous paging
            // state.
            NextPageToken = "";
            if (!AlreadyLoaded || NextPageToken != null)
                ResponseSearch = await Common.NetworkManager.Instance.Search(SearchField.Text, NextPageToken);
            if (ResponseSearch.error == null)
            {
                AlreadyLoaded = true;
                NextPageToken = ResponseSearch.nextPageToken;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Results replace the list instead of being appended. Later pages come through
                    // DownloadData, because ResponseSearch is now set.
                    this.PlaylistView.ItemsSource = ResponseSearch.items;
                });
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                ActivityIndicator.IsVisible = false;
                ActivityIndicator.IsRunning = false;
                Overlay.IsVisible = false;
            });
        }

        void Handle_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            var item = (Data.Item)e.SelectedItem;
            if (item == null)
                return;

            PlaylistDetail content = null;
                
            // Search results open the detail page by item id; playlist items pass the whole item.
            if (ResponseSearch != null)
            {
                content = new PlaylistDetail(item.id);
            }
            else if (PlaylistId == GuardaPage.PLAYLIST_TUTTI)
            {
                content = new PlaylistDetail(item);
            }
            else
            {
                content = new PlaylistDetail(item);
            }
            if (content != null)
            {
                Navigation.PushAsync(content);
            }

            // Clearing the selection lets the same item be tapped again. The null check above
            // skips the event that this reset raises.
            PlaylistView.SelectedItem = null;
        }
    }
}
