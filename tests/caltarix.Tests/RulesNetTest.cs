/*
 * Each test breaks one network path: an offline switch, an unreachable server address, or input
 * the upload page rejects. It then checks that the screen stops showing "(loading)" or that the
 * expected alert appears.
 */
using System;
using caltarix.Pages;
using Xamarin.Forms;
using Xunit;

namespace caltarix.Tests
{
    /// <summary>
    /// The error paths the network jobs rest on: offline lists, the upload page's checks and a refused upload.
    /// </summary>
    public class RulesNetTest : AppTest
    {
        [Fact]
        public void OfflinePlaylistAndGalleryShowNothingAndStopLoading()
        {
            StartOn("tab_guarda");
            Environment.SetEnvironmentVariable("CALTARIX_OFFLINE", "1");
            var list = JobsNetTest.Playlist(Phone, GuardaPage.PLAYLIST_SFIDE);
            Do("wait 1");
            // The item count is read on the UI thread, where the list is updated.
            Assert.Equal(0, Phone.OnUi(() => JobsNetTest.Count(list)));
            Assert.DoesNotContain("(loading)", Phone.Screen());
            Do("tap tab_fan", "tap Galleria", "wait 1");
            var grid = Named<Grid>("Gallery");
            // The gallery grid must stay empty and must not hold any placeholder children.
            Assert.Empty(Phone.OnUi(() => grid.Children));
        }

        [Fact]
        public void HomeStopsLoadingWhenDriveCannotBeReached()
        {
            _ = Common.NetworkManager.Instance;     // its clients keep the replacement server for the run
            // Port 0 makes the system choose a free port. Stopping the listener right after
            // recording that port leaves an address where connections are refused.
            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            Environment.SetEnvironmentVariable("CALTARIX_GOOGLEAPIS", "http://127.0.0.1:" + ((System.Net.IPEndPoint)closed.LocalEndpoint).Port);
            closed.Stop();
            // The app is started only after the server address is redirected.
            Start(false);
            Do("tap Entra", "wait 2");
            Assert.DoesNotContain("(loading)", Phone.Screen());
        }

        [Fact]
        public void UploadAlertsForMissingPrivacyNicknameOrImageAndForARefusedUpload()
        {
            StartOn("tab_fan");
            Do("tap Carica");
            // The checks come in a fixed order: privacy, then nickname, then image. Each alert is
            // closed with Chiudi before the next field is filled.
            Assert.Contains("Accetta la Privacy Policy per inviare", Do("tap Invia"));
            Do("answer Chiudi", "tap Checkbox");
            Assert.Contains("Inserire il Nickname", Do("tap Invia"));
            Do("answer Chiudi", "type Nickname Pippo");
            Assert.Contains("Selezionare un'immagine", Do("tap Invia"));
            // A zero-byte picture gives the picker a file to return, but an upload of it is
            // refused.
            JobsNetTest.Picture(Dir, "vuota.png", new byte[0]);
            Do("answer Chiudi", "tap CaricaButton", "answer Foto da rullino");
            Do("tap Invia");
            WaitFor("C'è un problema nell'inviare la tua Fan Art");
            // After the failure alert the upload page must still be the page shown.
            Shown<CaricaPage>();
        }
    }
}
