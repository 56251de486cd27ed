/*
 * Tests for the parental gate in front of external links and for push-topic subscription across
 * app restarts.
 */
using System.Collections.Generic;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace caltarix.Tests
{
    public class RulesShellTest : AppTest
    {
        [Fact]
        public void ParentalGateWrongDigitAlertsAndAsksANewSum()
        {
            StartOn("tab_fan");
            Do("tap Instagram");
            var sums = new HashSet<string>();
            // Five wrong answers, each of which must raise the same alert and lead to a new sum
            // after Riprova.
            for (int i = 0; i < 5; i++)
            {
                sums.Add(Named<Label>("LabelCalcolo").Text);
                Do("tap " + JobsShellTest.Gate(Phone, false));
                Assert.Equal("Numero errato", Assert.IsType<AlertArguments>(Phone.PendingAlert).Message);
                Do("answer Riprova");
            }
            // The sums are random, so repeats are allowed and the test only requires that more
            // than one sum appeared.
            Assert.True(sums.Count > 1);
            // No wrong answer may open the link; only the correct digit below does.
            Assert.Null(Phone.LastOpenedUri);
            Do("tap " + JobsShellTest.Gate(Phone));
            Assert.Equal("https://www.instagram.com/example_channel/", Phone.LastOpenedUri);
        }

        [Fact]
        public void PushSubscribesGeneralOnlyOnTheFirstStart()
        {
            StartOn("tab_home");
            Do("tap Impostazioni", "toggle Notifiche");
            // Stopping and starting again runs the app a second time; that start must not
            // subscribe the general topic again.
            Phone.Stop();
            StartOn("tab_home");
            Assert.Empty(CrossFirebasePushNotification.Current.SubscribedTopics);
        }
    }
}
