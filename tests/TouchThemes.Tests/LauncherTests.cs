using System;
using System.Reflection;
using Xunit;

namespace TouchThemes.Tests
{
    // L2: the launcher's update decision over the registry values that Touch Themes writes.
    public class LauncherTests
    {
        static readonly Type Launcher = typeof(Touch_Themes_Launcher.UpdateForm).Assembly.GetType("Touch_Themes_Launcher.Program");

        // Written as Touch Themes writes them at start-up (SettingManager).
        static void WriteSiteVersion(string current, string onSite, int update)
        {
            Helpers.SettingManager.Version = current;
            Helpers.SettingManager.VersionOnSite = onSite;
            Helpers.SettingManager.LinkOnNewVersion = "http://themes.example/downloads/Touch Themes.exe";
            Helpers.SettingManager.VersionOnSiteMD5 = "0123456789abcdef0123456789abcdef";
            Helpers.SettingManager.VersionOnSiteSize = 1234;
            Helpers.SettingManager.DateOfUpdate = update;
        }

        static bool Decide()
        {
            bool loaded = (bool)Launcher.GetMethod("LoadSettings", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            return loaded && (bool)Launcher.GetMethod("TestVersion").Invoke(null, null);
        }

        [Fact]
        public void OlderOrSameSiteVersionIsNotOffered()
        {
            WriteSiteVersion("1.1.3.2 Beta", "1.1.2.9", 0);
            Assert.False(Decide());
            WriteSiteVersion("1.1.3.2 Beta", "1.1.3.2 Beta", 0);
            Assert.False(Decide());
        }

        [Fact]
        public void NoQuestionTwiceOnTheSameDay()
        {
            WriteSiteVersion("1.1.3.2 Beta", "1.1.4.0 Beta", DateTime.Now.Day);
            Assert.False(Decide());
        }
    }
}
