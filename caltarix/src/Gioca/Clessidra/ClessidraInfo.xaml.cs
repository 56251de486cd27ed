/*
 * Shows an info page for one of two hourglass sections, chosen by the Sezione value passed to the
 * constructor. The constructor fills the description text and title image, sends a screen view to
 * analytics on Android only, and hides the navigation bar. Tapping the advertisement image opens a
 * store link for the current platform in a modal page. Back closes the top modal page if there is
 * one, and otherwise pops the navigation stack.
 */
using Plugin.FirebasePushNotification;
using Plugin.GoogleAnalytics;
using Plugin.Settings;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages.Gioca.Clessidra
{
    public partial class ClessidraInfo : ContentPage
    {
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }
        public ClessidraInfo(Sezione gioco)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Any Sezione value other than these two cases keeps the Description and TitleImage
            // values set in XAML and sends no analytics view.
            switch (gioco)
            {
                case Sezione.Clessidra1:
                    Description.Text = "<p>Usa la <b>Clessidra</b> per misurare il tempo di una sfida, come timer per una ricetta o per inventare un nuovo modo per farne un utilizzo giocoso con i tuoi amici e in famiglia. </p>" +
                    "<p><b>Clicca start per far partire la Clessidra</b> che, se necessario, puoi mettere in pausa o far ricominciare prima della fine del tempo. </p>" +
                    "<p>Cliccando sulla rotella a lato <b>puoi impostare il tempo</b>, il suono di avviso quando finisce la sabbia e <b>cambiare il colore della sabbia che scorre</b>. </p>" +
                    "<p>E ora corri alla Clessidra, è tempo di giocare!</p>";
                    TitleImage.Source = "clessidra_title";
                    // Screen views are tracked only on Android, so other platforms send nothing to
                    // analytics.
                    if (DeviceInfo.Platform == DevicePlatform.Android)
                        GoogleAnalytics.Current.Tracker.SendView("Info - Clessidra1");
                    break;
                case Sezione.Clessidra2:

                    Description.Text = "<p>Qui puoi personalizzare le impostazioni della tua Clessidra: dal <b>tempo</b> del conto alla rovescia al <b>suono</b> che farà allo scadere del tempo fino al <b>colore</b> della sabbia che scorre. </p>" +
                   "<p>Puoi anche scegliere di non impostare nessun suono se vuoi che la Clessidra sia silenziosa quando finisce il tempo a disposizione. Cliccando la freccia in alto a sinistra torni alla Clessidra e la tua personalizzazione viene salvata automaticamente. </p>" +
                   "<p>Questa Clessidra è realizzata <b>in collaborazione con Selvario:</b> per disegnare e giocare con la sabbia colorata sul tuo dispositivo <b>prova a scaricare l’app</b> che trovi linkata qui in basso. È super divertente, gratuita ed è come sabbiarellare nella realtà.</p>";
                    TitleImage.Source = "clessidra_title";
                    if (DeviceInfo.Platform == DevicePlatform.Android)
                        GoogleAnalytics.Current.Tracker.SendView("Info - Clessidra2");
                    break;
            }
            // Copies the container's XAML background onto the page, so the page colour matches the
            // container.
            BackgroundColor = AbsoluteContainer.BackgroundColor;

            // The tap handler is attached in code, after InitializeComponent has created ImageAdv.
            var gr = new TapGestureRecognizer();
            gr.Tapped += Gr_Tapped;
            ImageAdv.GestureRecognizers.Add(gr);
        }

        private void Gr_Tapped(object sender, EventArgs e)
        {
            string url = "";
            // Every platform other than Android, not only iOS, gets the second link.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                url = @"https://links.example/sand-app-android";
            }
            else
            {
                url = @"https://links.example/sand-app-ios";
            }
            var page = new AdvContentPage(new Uri(url));
            // The push is not awaited, so the handler returns before the modal page appears.
            Navigation.PushModalAsync(page);
        }

        private void Back(object sender, EventArgs e)
        {
            // When any modal page is open, only the top modal is popped and the navigation stack
            // is left unchanged.
            if (Navigation.ModalStack.Count > 0)
            {
                Navigation.PopModalAsync();
                return;
            }
            Navigation.PopAsync();
        }
    }
}
