/*
 * Lets a user send a fan-art photo along with a nickname. PhotoDialog asks whether to pick a photo
 * or take one, and PhotoPicker handles the permissions and stores the result in file.
 * TogglePrivacy flips the Privacy flag. SendMail checks that all inputs are present, logs in and
 * uploads through NetworkManager, then moves to CaricaResult on success. The page expects to run
 * inside a NavigationPage that is shown modally, because it both pushes pages and pops the modal.
 */
using System;
using System.Net.Http;
using caltarix.Common;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.GoogleAnalytics;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace caltarix.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CaricaPage : ContentPage
	{
        /// <summary>
        /// Set by PhotoPicker and read by SendMail. Each pick overwrites it, so a picker that
        /// returns null clears an earlier photo while the preview keeps showing it.
        /// </summary>
        private MediaFile file;
        /// <summary>
        /// Starts false. SendMail refuses to upload until the checkbox has turned it true.
        /// </summary>
        private Boolean Privacy;

        public CaricaPage ()
		{
			InitializeComponent ();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Fan - Carica");
            }
        }

        async void PhotoDialog(System.Object sender, EventArgs e)
        {
            // The result is matched against the same literal button titles, so renaming one means
            // changing both. Cancelling or dismissing the sheet matches neither and does nothing.
            string action = await DisplayActionSheet("Foto", "Annulla", null, "Foto da rullino", "Scatta nuova foto");
            
            if (action == "Foto da rullino")
            {
                PhotoPicker(false);

            } else if (action == "Scatta nuova foto")
            {
                PhotoPicker(true);
            }
        }

        void TogglePrivacy(System.Object sender, EventArgs e)
        {
            Privacy = !Privacy;

            if (Privacy)
            {
                Checkbox.Source = "checked_checkbox";
            }
            else
            {
                Checkbox.Source = "empty_checkbox";
            }
        }

        void OpenPrivacy(System.Object sender, EventArgs e)
        {
            WebContentPage wp = new WebContentPage("https://www.iubenda.com/privacy-policy/00000000");

            // PushAsync only works because this page sits inside the NavigationPage created by
            // FanPage.Carica.
            Navigation.PushAsync(wp);
        }

        /// <summary>
        /// Async void, so PhotoDialog does not wait for it. The media plugin is initialised before
        /// any support flag is read.
        /// </summary>
        async void PhotoPicker(Boolean take)
        {
            await CrossMedia.Current.Initialize();

            PermissionStatus status;

            if (take)
            {
                status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

                if (status != PermissionStatus.Granted)
                {
                    // If the platform says a rationale should be shown, the user is sent to
                    // settings and no request is made.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                    {
                        await DisplayAlert("Attenzione", "L'applicazione ha bisogno di accedere alla fotocamera, abilita i permessi nelle impostazioni del telefono", "OK");

                        return;
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);

                    // The request result replaces the checked status only if it contains an entry
                    // for the camera.
                    if (results.ContainsKey(Permission.Camera))
                    {
                        status = results[Permission.Camera];
                    }
                }

                // Unknown is let through as well as Granted.
                if (status != PermissionStatus.Granted && status != PermissionStatus.Unknown ) 
                {
                    await DisplayAlert("Attenzione", "Abilita i permessi per accedere alla fotocamera nelle impostazioni del telefono, .", "OK");

                    return;
                }

                if (!CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("Errore", "Non supportato dal tuo telefono", "OK");

                    return;
                }

                file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    PhotoSize = PhotoSize.Medium,
                });
            } else
            {
                status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Photos);
                // The gallery path needs both Photos and Storage, and each is tracked separately.
                PermissionStatus storage = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (status != PermissionStatus.Granted || storage != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Photos))
                    {
                        await DisplayAlert("Attenzione", "L'applicazione ha bisogno di accedere alla libreria foto, abilita i permessi nelle impostazioni del telefono", "OK");

                        return;
                    }

                    // Both permissions are requested in a single prompt.
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Photos, Permission.Storage });

                    if (results.ContainsKey(Permission.Photos))
                    {
                        status = results[Permission.Photos];
                    }

                    if (results.ContainsKey(Permission.Storage))
                    {
                        storage = results[Permission.Storage];
                    }
                }

                if (status != PermissionStatus.Granted || storage != PermissionStatus.Granted)
                {
                    // Only a known Photos status blocks here. If Photos is Unknown, the code goes
                    // on even when Storage was refused.
                    if (status != PermissionStatus.Unknown)
                    {
                        await DisplayAlert("Attenzione", "Abilita i permessi per accedere alla libreria foto nelle impostazioni del telefono", "OK");

                        return;
                    }
                }

                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Errore", "Non supportato dal tuo telefono", "OK");

                    return;
                }

                file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Medium,
                });
            }

            if (file != null)
            {
                // The lambda reads the field each time the image loads, so it opens a new stream
                // from whatever file holds at that moment.
                Img.Source = ImageSource.FromStream(() =>
                {
                    return file.GetStream();
                });

                // The button image changes to show that a photo has been chosen and can be
                // replaced.
                CaricaButton.Source = "modifica_button";
            }
        }

        /// <summary>
        /// Checks run in a fixed order: connection, privacy, nickname, then photo. The first one
        /// that fails shows its own alert and stops the send.
        /// </summary>
        async void SendMail(System.Object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("Attenzione", "Connessione internet assente", "Chiudi");

                return;
            }

            if (!Privacy)
            {
                await DisplayAlert(null, "Accetta la Privacy Policy per inviare", "Chiudi");

                return;
            }

            // Only null and empty are rejected. A nickname made of spaces passes.
            if (Nickname.Text == "" || Nickname.Text == null)
            {
                await DisplayAlert("Attenzione", "Inserire il Nickname", "Chiudi");

                return;
            }

            if (file == null)
            {
                await DisplayAlert("Attenzione", "Selezionare un'immagine", "Chiudi");

                return;
            }

            // The spinner and overlay are toggled on the main thread while the network calls run.
            Device.BeginInvokeOnMainThread(() =>
            {
                ActivityIndicator.IsVisible = true;
                ActivityIndicator.IsRunning = true;

                Overlay.IsVisible = true;
            });

            // Login is awaited before the upload, but its result is not checked here.
            await NetworkManager.Instance.WpLogin();

            HttpResponseMessage Result = await NetworkManager.Instance.WpUpload(Nickname.Text, file);

            String responseString = Result != null ? await Result.Content.ReadAsStringAsync() : null;

            // The overlay is hidden before the outcome is checked, so both the success and the
            // failure path clear it.
            Device.BeginInvokeOnMainThread(() =>
            {
                ActivityIndicator.IsVisible = false;
                ActivityIndicator.IsRunning = false;

                Overlay.IsVisible = false;
            });

            // A null response counts as a failure, the same as a non-2xx status.
            if (Result != null && Result.IsSuccessStatusCode)
            {
                CaricaResult cr = new CaricaResult();
                // Pushed onto this modal NavigationPage without animation, so the result page's
                // Cancel closes the whole upload flow.
                await Navigation.PushAsync(cr, false);

            } else
            {
                await DisplayAlert("Attenzione", "C'è un problema nell'inviare la tua Fan Art, riprova più tardi.", "Chiudi");
            }
        }

        void Cancel(System.Object sender, System.EventArgs e)
        {
            // Pops the whole modal NavigationPage, not only this page.
            Navigation.PopModalAsync();
        }
    }
}
