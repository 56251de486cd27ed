/*
 * Renders the AdvView element as an Android image whose picture and link come from a drive service
 * obtained through DependencyService. When a new element is attached, the renderer authenticates,
 * loads the drive and then the adverts, in that order. It then looks through the advert file list
 * for a name equal to the view's AdvId and copies that file's url into Source and its description
 * into LinkUrl. Any exception in this sequence is written to the console, and the image keeps
 * whatever Source it already had.
 */
using System.Drawing;
using caltarix.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


[assembly: ExportRenderer(typeof(caltarix.AdvView), typeof(caltarix.Droid.AdvViewRenderer))]

namespace caltarix.Droid
{
    public class AdvViewRenderer : ImageRenderer
    {
        public AdvViewRenderer(Android.Content.Context context) : base(context)
        {
        }

        /// <summary>
        /// The method is async void, so the base call runs at once while the awaited loading
        /// finishes after the renderer has returned. The image therefore fills in later.
        /// </summary>
        protected async override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
            // Loading runs only when a non-null element replaces a different one. Detaching, where
            // NewElement is null, starts no load.
            if (e.NewElement != e.OldElement && (e.NewElement != null))
            {
                AdvView view = (AdvView)Element;
                try
                {
                    // The three awaits run one after another, so GetAdvFiles is read only after
                    // LoadAdv has completed.
                    await DependencyService.Get<caltarix.Common.IDrive>().Auth();
                    await DependencyService.Get<caltarix.Common.IDrive>().LoadDrive();
                    await DependencyService.Get<caltarix.Common.IDrive>().LoadAdv();
                    System.Console.Write("IMPOSTO ADV");
                    var files = DependencyService.Get<caltarix.Common.IDrive>().GetAdvFiles();
                    foreach (caltarix.Common.GoogleFiles file in files)
                    {
                        // Every matching file is applied, so with duplicate names the last match
                        // wins. With no match, Source and LinkUrl stay unchanged.
                        if (file.name == view.AdvId)
                        {
                            e.NewElement.Source = file.url;
                            view.LinkUrl = file.description;
                        }
                    }

                }
                catch (System.Exception exc)
                {
                    System.Console.Write("Errore adv");
                }
            }
        }
    }
}
