// Stands in for Xamarin.Forms.Platform.Android.Platform (with the parts of the page renderers that show pages):
// after each step of the UI thread it finds the shown page (the top modal page or MainPage, down through the
// current pages of NavigationPage / TabbedPage / CarouselPage; it keeps the modal pages as the app's
// navigation, where other navigation throws as on Android), makes the registered renderer of each element
// of it, lays it out at the screen's size, sends Disappearing / Appearing once when the shown page changes,
// shows the visible rows of lists, holds the alerts until the phone answers them, and turns the screen
// when the phone is turned and the activity's RequestedOrientation lets it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content.PM;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class Platform : INavigation
    {
        static Platform current;

        readonly UiThread ui = UiThread.Main;
        readonly FormsAppCompatActivity activity;
        readonly Application application;
        readonly Dictionary<VisualElement, IVisualElementRenderer> renderers = new Dictionary<VisualElement, IVisualElementRenderer>();
        readonly Dictionary<ListView, List<Cell>> rows = new Dictionary<ListView, List<Cell>>();
        readonly Dictionary<ListView, int> firstRows = new Dictionary<ListView, int>();
        readonly Dictionary<ItemsView, List<object>> items = new Dictionary<ItemsView, List<object>>();
        readonly Dictionary<ItemsView, List<View>> itemViews = new Dictionary<ItemsView, List<View>>();
        readonly List<Page> modals = new List<Page>();
        List<Page> shown = new List<Page>();
        List<Element> elements = new List<Element>();
        bool refreshing;

        internal Platform(FormsAppCompatActivity activity, Application application)
        {
            current = this;
            this.activity = activity;
            this.application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, arguments) => Alerts.Add(arguments));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, arguments) => Alerts.Add(arguments));
            ui.StepDone += Refresh;
            application.NavigationProxy.Inner = this;
        }

        /// <summary>
        /// The addresses the browser was asked to open, oldest first.
        /// </summary>
        public List<string> OpenedUris { get; } = new List<string>();

        /// <summary>
        /// The alerts (AlertArguments) and action sheets (ActionSheetArguments) on the screen, oldest first.
        /// </summary>
        public List<object> Alerts { get; } = new List<object>();

        /// <summary>
        /// The shown pages, from the root (MainPage or the top modal page) to the page the user sees.
        /// </summary>
        public IReadOnlyList<Page> ShownPages => shown;

        public Page ShownPage => shown.LastOrDefault();

        /// <summary>
        /// The shown pages and all below the page the user sees (visible or not, with the shown rows of lists).
        /// </summary>
        public IReadOnlyList<Element> ShownElements => elements;

        /// <summary>
        /// How the phone is held; the screen follows when RequestedOrientation lets it.
        /// </summary>
        public bool PhoneLandscape { get; set; }

        public bool Landscape { get; private set; }

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            IVisualElementRenderer renderer = null;
            current?.renderers.TryGetValue(element, out renderer);
            return renderer;
        }

        /// <summary>
        /// The rows of the list on the screen now.
        /// </summary>
        public IReadOnlyList<Cell> ShownRows(ListView list) => rows.TryGetValue(list, out var cells) ? cells : new List<Cell>();

        /// <summary>
        /// Scrolls the list down by a screen (no further than its last row).
        /// </summary>
        public void Scroll(ListView list)
        {
            int shownCount = ShownRows(list).Count;
            int count = ((ITemplatedItemsView<Cell>)list).TemplatedItems.Count;
            firstRows.TryGetValue(list, out int first);
            firstRows[list] = Math.Max(0, Math.Min(first + Math.Max(1, shownCount), count - shownCount));
        }

        // As on Android, the app's own navigation (outside a NavigationPage) has modal pages only.
        public IReadOnlyList<Page> ModalStack => modals.ToList();

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

        public Task PushModalAsync(Page modal, bool animated)
        {
            modals.Add(modal);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            if (modals.Count == 0)
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var modal = modals[modals.Count - 1];
            modals.Remove(modal);
            return Task.FromResult(modal);
        }

        public void InsertPageBefore(Page page, Page before) => throw NotGlobal(nameof(InsertPageBefore));

        public Task<Page> PopAsync() => throw NotGlobal(nameof(PopAsync));

        public Task<Page> PopAsync(bool animated) => throw NotGlobal(nameof(PopAsync));

        public Task PopToRootAsync() => throw NotGlobal(nameof(PopToRootAsync));

        public Task PopToRootAsync(bool animated) => throw NotGlobal(nameof(PopToRootAsync));

        public Task PushAsync(Page page) => throw NotGlobal(nameof(PushAsync));

        public Task PushAsync(Page page, bool animated) => throw NotGlobal(nameof(PushAsync));

        public void RemovePage(Page page) => throw NotGlobal(nameof(RemovePage));

        static Exception NotGlobal(string method) => new InvalidOperationException(method + " is not supported globally on Android, please use a NavigationPage.");

        internal bool SendBackButtonPressed()
        {
            Page root = modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage;
            return root?.SendBackButtonPressed() ?? false;
        }

        /// <summary>
        /// The activity ends: the shown pages disappear and their renderers go.
        /// </summary>
        internal void Dispose()
        {
            ui.StepDone -= Refresh;
            for (int i = shown.Count - 1; i >= 0; i--)
                shown[i].SendDisappearing();
            foreach (var renderer in renderers.Values)
            {
                renderer.SetElement(null);
                renderer.Dispose();
            }
            renderers.Clear();
            shown.Clear();
        }

        void Refresh()
        {
            if (refreshing || application.MainPage == null)
                return;
            refreshing = true;
            try
            {
                for (int pass = 0; pass < 10 && RefreshOnce(); pass++)
                {
                }
            }
            finally
            {
                refreshing = false;
            }
        }

        // One look at the screen; true when something changed (so another look is needed).
        bool RefreshOnce()
        {
            // Before the pages change: a page that goes and the page that comes may each ask for an
            // orientation in one step; the screen turns to what is asked when the step is over.
            bool turned = Turn();
            var chain = new List<Page>();
            Page page = modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage;
            while (page != null)
            {
                chain.Add(page);
                page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            bool pageChanged = !chain.SequenceEqual(shown);
            var old = shown;
            if (pageChanged)
            {
                for (int i = old.Count - 1; i >= 0; i--)
                {
                    if (!chain.Contains(old[i]))
                        old[i].SendDisappearing();
                }
                shown = chain;
            }

            var now = new List<Element>(chain.Take(chain.Count - 1));
            bool rowsChanged = Collect(chain[chain.Count - 1], now);
            bool elementsChanged = !now.SequenceEqual(elements);
            // As on Android, a covered page (under a pushed or modal page, another tab) keeps its renderers;
            // they go when their element leaves the app.
            foreach (var element in renderers.Keys.Except(now.OfType<VisualElement>()).Where(e => !InApp(e)).ToList())
            {
                var renderer = renderers[element];
                renderers.Remove(element);
                renderer.SetElement(null);
                renderer.Dispose();
            }
            if (elementsChanged)
            {
                foreach (var element in now.OfType<VisualElement>())
                {
                    element.IsPlatformEnabled = true;
                    if (!renderers.ContainsKey(element))
                    {
                        var type = Registrar.Registered.GetHandlerType(element.GetType());
                        if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
                        {
                            var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, activity);
                            renderers[element] = renderer;
                            renderer.SetElement(element);
                        }
                    }
                }
                elements = now;
            }
            if (pageChanged || elementsChanged || turned)
                Layout(chain);
            SizeNativeViews();

            if (pageChanged)
            {
                foreach (var p in chain)
                {
                    if (!old.Contains(p))
                        p.SendAppearing();
                }
            }
            return pageChanged || elementsChanged || rowsChanged || turned;
        }

        bool InApp(Element element)
        {
            while (element.Parent != null && !(element.Parent is Application))
                element = element.Parent;
            return element == application.MainPage || modals.Contains(element);
        }

        // The element and all below it, in tree order; lists give their shown rows. True when the rows changed.
        bool Collect(Element element, List<Element> into)
        {
            into.Add(element);
            bool changed = false;
            if (element is ListView list)
                changed = ShowRows(list);
            else if (element is ItemsView itemsView)
                changed = MakeItems(itemsView);

            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is ListView)
                children = children.Concat(rows[(ListView)element]);
            else if (element is ViewCell cell)
                children = cell.View != null ? new[] { cell.View } : new Element[0];
            foreach (var child in children.ToList())
            {
                if (!(child is Page))
                    changed |= Collect(child, into);
            }
            return changed;
        }

        // The rows that fill the list's height from its first shown row (back at the top when the list empties);
        // each new one gets ItemAppearing.
        bool ShowRows(ListView list)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            firstRows.TryGetValue(list, out int first);
            first = firstRows[list] = Math.Max(0, Math.Min(first, templated.Count - 1));
            var now = new List<Cell>();
            double y = 0;
            for (int i = first; i < templated.Count && (y < list.Height || now.Count == 0) && list.Height > 0; i++)
            {
                var cell = templated[i];
                double height = list.RowHeight > 0 ? list.RowHeight : 48;
                if (cell is ViewCell viewCell && viewCell.View != null)
                {
                    foreach (var view in Descendants(viewCell.View).OfType<VisualElement>())
                        view.IsPlatformEnabled = true;
                    if (list.RowHeight <= 0)
                    {
                        double measured = viewCell.View.Measure(list.Width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;
                        if (measured > 0)
                            height = measured;
                    }
                    viewCell.View.Layout(new Rectangle(0, y, list.Width, height));
                }
                y += height;
                now.Add(cell);
            }
            rows.TryGetValue(list, out var old);
            rows[list] = now;
            if (old != null && old.SequenceEqual(now))
                return false;
            foreach (var cell in old ?? new List<Cell>())
            {
                if (!now.Contains(cell))
                    list.SendCellDisappearing(cell);
            }
            foreach (var cell in now)
            {
                if (old == null || !old.Contains(cell))
                    list.SendCellAppearing(cell);
            }
            return true;
        }

        // A view from the item template for each item of a CollectionView / CarouselView.
        bool MakeItems(ItemsView itemsView)
        {
            var now = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (items.TryGetValue(itemsView, out var old) && old.SequenceEqual(now))
                return false;
            items[itemsView] = now;
            if (itemViews.TryGetValue(itemsView, out var views))
                views.ForEach(itemsView.RemoveLogicalChild);
            itemViews[itemsView] = views = new List<View>();
            foreach (var item in now)
            {
                var template = itemsView.ItemTemplate;
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(item, itemsView);
                var view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                itemsView.AddLogicalChild(view);
                views.Add(view);
            }
            return true;
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        // Follows the phone's turn where the activity lets the screen turn; true when the screen turned.
        bool Turn()
        {
            bool want;
            switch (activity.RequestedOrientation)
            {
                case ScreenOrientation.Portrait:
                case ScreenOrientation.SensorPortrait:
                case ScreenOrientation.ReversePortrait:
                case ScreenOrientation.UserPortrait:
                case ScreenOrientation.Nosensor:
                    want = false;
                    break;
                case ScreenOrientation.Landscape:
                case ScreenOrientation.SensorLandscape:
                case ScreenOrientation.ReverseLandscape:
                case ScreenOrientation.UserLandscape:
                    want = true;
                    break;
                case ScreenOrientation.Locked:
                    want = Landscape;
                    break;
                default:
                    want = PhoneLandscape;
                    break;
            }
            if (want == Landscape)
                return false;
            Landscape = want;
            var metrics = activity.Resources.DisplayMetrics;
            int small = Math.Min(metrics.WidthPixels, metrics.HeightPixels);
            int large = Math.Max(metrics.WidthPixels, metrics.HeightPixels);
            metrics.WidthPixels = Landscape ? large : small;
            metrics.HeightPixels = Landscape ? small : large;
            ((AndroidDeviceInfo)Device.Info).SetScreen(metrics.WidthPixels, metrics.HeightPixels, metrics.Density);
            return true;
        }

        // Each shown page fills the screen; inside it Xamarin.Forms lays out what became ready (IsPlatformEnabled).
        void Layout(List<Page> chain)
        {
            var screen = new Rectangle(Point.Zero, Device.Info.ScaledScreenSize);
            foreach (var page in chain)
            {
                if (page.Bounds != screen)
                    page.Layout(screen);
            }
        }

        // Native views take their element's place and size, in pixels.
        void SizeNativeViews()
        {
            double density = Device.Info.ScalingFactor;
            foreach (var pair in renderers)
            {
                var bounds = pair.Key.Bounds;
                int left = (int)(bounds.X * density), top = (int)(bounds.Y * density);
                pair.Value.View.Layout(left, top, left + (int)(Math.Max(0, bounds.Width) * density), top + (int)(Math.Max(0, bounds.Height) * density));
            }
        }
    }
}
