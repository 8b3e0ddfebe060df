/*
 * Checks the device rules directly through DeviceManage, and the language choice of UserDefaults,
 * without the wizard window.
 */
using System;
using QuadaVel.ProPlusUpdater.Class;
using Xunit;

namespace QuadaVel.ProPlusUpdater.Tests
{
    // The rules that the device jobs rest on, against the device stand-in on 127.0.0.1.
    public class RuleTests
    {
        public RuleTests()
        {
            // xUnit makes a new instance for each test, so every test starts with this address.
            InteractionAPIs.BaseUriString = "http://127.0.0.1";
        }

        /// <summary>
        /// The parts compare as numbers, so 1000 beats 267; a missing fourth part counts as older,
        /// an extra fifth part does not, and an empty version counts as older.
        /// </summary>
        [Theory]
        [InlineData("6.3.30.266", true)]
        [InlineData("6.3.30.267", false)]
        [InlineData("6.3.30.1000", false)]
        [InlineData("6.3.30", true)]
        [InlineData("6.3.30.267.1", false)]
        [InlineData("", true)]
        public void FirmwareOlderThanTheTargetVersionNeedsAnUpgrade(string version, bool older)
        {
            using (new Device("--version", version, "--type", "pro"))
            {
                DeviceManage.GetInfo();
                Assert.Equal(version, DeviceManage.Version);
                Assert.Equal(older, DeviceManage.CompareVersion());
            }
        }

        // With no language set, the system's language chooses the texts, also with a region.
        [Theory]
        [InlineData("de_DE.UTF-8", "de")]
        [InlineData("fr_CA.UTF-8", "fr")]
        public void WithNoLanguageSetTheSystemLanguageChoosesIt(string lang, string language)
        {
            var old = Environment.GetEnvironmentVariable("LANG");
            try
            {
                Environment.SetEnvironmentVariable("LANG", lang);
                // The non-public constructor gives a fresh instance that reads LANG as just set,
                // and only the language part is kept, so de_DE gives de.
                Assert.Equal(language, ((UserDefaults)Activator.CreateInstance(typeof(UserDefaults), true)).Language);
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANG", old);
            }
        }

        [Fact]
        public void RegistrationCodeCheckFailsWhenRefusedOrUnanswered()
        {
            using (new Device("--type", "pro"))
            {
                Assert.False(DeviceManage.CheckVHRegistryCode("QV-1234-5678"));
            }
            // Here no device answers, and the check still gives false rather than throwing.
            Assert.False(DeviceManage.CheckVHRegistryCode("QV-1234-5678"));
        }
    }
}
