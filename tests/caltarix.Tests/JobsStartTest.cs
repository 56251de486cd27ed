/*
 * Checks a first start: the tutorial must show five pages advanced with Avanti, and Entra must
 * open four tabs and store FIRST_TIME as true in the settings.
 */
using caltarix.Pages;
using Xamarin.Forms;
using Xunit;

namespace caltarix.Tests
{
    public class JobsStartTest : AppTest
    {
        [Fact]
        public void FirstStartShowsTheTutorialThenEntraStoresFirstTimeAndShowsTheTabs()
        {
            Assert.Contains("TutorialPage (1/5)", Start());
            for (int i = 2; i <= 5; i++)
                Assert.Contains($"TutorialPage ({i}/5)", Do("tap Avanti"));
            Do("tap Entra");
            var tabs = Assert.IsType<MainPage>(Shown<HomePage>().Parent.Parent);
            Assert.Equal(4, tabs.Children.Count);
            Assert.True(Plugin.Settings.CrossSettings.Current.GetValueOrDefault("FIRST_TIME", false));
        }
    }
}
