/*
 * Starts the wizard in each test and checks its first state, moving between the Intro and Check
 * pages, the texts for several language settings, and that closing the window or clicking Exit
 * ends the process. It also checks that steps and Registry subpages set past either end are pulled
 * back to that end. Step-guide colours are read through StepsReached, and everything on screen is
 * read on the UI thread through OnMain.
 */
using System.Linq;
using System.Windows.Forms;
using AppKit;
using QuadaVel.ProPlusUpdater.Model;
using Xunit;

namespace QuadaVel.ProPlusUpdater.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The order of the step guide; each name also forms the viewIcon and viewLabel names of
        /// that step.
        /// </summary>
        static readonly string[] Steps = { "Intro", "Check", "Registry", "Upgrade", "Summary" };

        /// <summary>
        /// The title is read from the main window controller on the UI thread.
        /// </summary>
        static string Title(Wizard w) => w.OnMain(() => AppDelegate.mainWindowController.Window.Title);

        // The step guide: how many steps, from the first, are coloured as reached.
        static int StepsReached(Wizard w) => w.OnMain(() => Steps.Count(s =>
            ((NSBox)w.Get("viewIcon" + s)).FillColor == NSColor.SystemBlueColor
            && ((NSTextField)w.Get("viewLabel" + s)).TextColor == NSColor.LabelColor));

        [Fact]
        public void StartShowsTheIntroPage()
        {
            Wizard.Run("en-us", w =>
            {
                Assert.Equal("QuadaVel PRO+ Upgrade Wizard", Title(w));
                Assert.Equal(new[] { "Introduction", "Check device", "Registration", "Upgrade", "Summary" }, Steps.Select(s => w.Text("viewLabel" + s)));
                Assert.Equal("Welcome to the QuadaVel PRO+ Upgrade Wizard", w.Text("SubViewIntro.placeHolderWelcome"));
                Assert.StartsWith("This wizard upgrades", w.Text("SubViewIntro.placeHolderTips"));
                Assert.True(w.Hidden("SubViewCheck.View"));
                Assert.Equal(1, StepsReached(w));
                Assert.False(w.Enabled("placeHolderBackButton"));
                Assert.True(w.Enabled("placeHolderNextButton"));
                Assert.False(w.Hidden("placeHolderNextButton"));
                Assert.True(w.Hidden("placeHolderExitButton"));
            });
        }

        [Fact]
        public void NextAndBackMoveBetweenIntroAndCheck()
        {
            Wizard.Run("en-us", w =>
            {
                w.Click("placeHolderNextButton");
                Assert.True(w.Hidden("SubViewIntro.View"));
                Assert.False(w.Hidden("SubViewCheck.View"));
                Assert.Equal("Checking the device", w.Text("SubViewCheck.placeHolderWelcome"));
                Assert.Equal("Please connect this computer to the Wi-Fi network of your QuadaVel device.", w.Text("SubViewCheck.placeHolderLabelTips"));
                Assert.Equal(2, StepsReached(w));
                Assert.True(w.Enabled("placeHolderBackButton"));
                // With no device present, Next stays disabled on Check.
                Assert.False(w.Enabled("placeHolderNextButton"));

                w.Click("placeHolderBackButton");
                Assert.False(w.Hidden("SubViewIntro.View"));
                Assert.True(w.Hidden("SubViewCheck.View"));
                Assert.Equal(1, StepsReached(w));
                Assert.False(w.Enabled("placeHolderBackButton"));
                Assert.True(w.Enabled("placeHolderNextButton"));
            });
        }

        // Terminate ends the process; the steps fail if it is still running.
        [Fact]
        public void ClosingTheWindowEndsTheProgram()
        {
            Wizard.Run("en-us", w =>
            {
                // The lambda returns 0 only because OnMain is used here as a function with a
                // result.
                w.OnMain(() => { Application.OpenForms[0].Close(); return 0; });
                Assert.Fail("still running");
            });
        }

        [Fact]
        public void ExitEndsTheProgram()
        {
            Wizard.Run("en-us", w =>
            {
                // The Exit button is hidden on the Intro page, so the button type is switched to
                // Exit before it is clicked.
                AppDelegate.mainWindowController.ButtonVisibilityType = ButtonType.Exit;
                w.Click("placeHolderExitButton");
                Assert.Fail("still running");
            });
        }

        [Fact]
        public void EachLanguageSettingGivesItsTexts()
        {
            // German, Chinese and French settings each give their own title and labels.
            Wizard.Run("de", w =>
            {
                Assert.Equal("QuadaVel PRO+ Upgrade-Assistent", Title(w));
                Assert.Equal("Weiter", w.OnMain(() => ((NSButton)w.Get("placeHolderNextButton")).Title));
            });
            Wizard.Run("zh-cn", w =>
            {
                Assert.Equal("QuadaVel PRO+ 升级向导", Title(w));
                Assert.Equal("简介", w.Text("viewLabelIntro"));
            });
            Wizard.Run("fr", w =>
            {
                Assert.Equal("Assistant de mise à niveau QuadaVel PRO+", Title(w));
                Assert.Equal("Bienvenue dans l'assistant de mise à niveau QuadaVel PRO+", w.Text("SubViewIntro.placeHolderWelcome"));
            });
        }

        [Fact]
        public void StepsAndSubpagesPastEitherEndMapToThatEnd()
        {
            Wizard.Run("en-us", w =>
            {
                var main = AppDelegate.mainWindowController;
                // Complete lies past Summary and maps to it, with all five steps coloured; Unknown
                // maps to Intro.
                main.UpgradeStep = UpgradeStep.Complete;
                Assert.Equal(UpgradeStep.Summary, main.UpgradeStep);
                Assert.False(w.Hidden("SubViewSummary.View"));
                Assert.Equal(5, StepsReached(w));
                main.UpgradeStep = UpgradeStep.Unknown;
                Assert.Equal(UpgradeStep.Intro, main.UpgradeStep);
                Assert.False(w.Hidden("SubViewIntro.View"));

                var registry = (SubViewRegistryController)w.Get("SubViewRegistry");
                // 3 is past RegistryCode, the last subpage, and -1 is before MacCode, the first;
                // each is pulled to that end, and that subpage's view is shown.
                registry.SubpageType = (RegistrySubpageType)3;
                Assert.Equal(RegistrySubpageType.RegistryCode, registry.SubpageType);
                Assert.False(w.Hidden("SubViewRegistry.placeHolderWriteView"));
                registry.SubpageType = (RegistrySubpageType)(-1);
                Assert.Equal(RegistrySubpageType.MacCode, registry.SubpageType);
                Assert.False(w.Hidden("SubViewRegistry.placeHolderMacAddressView"));
                Assert.True(w.Hidden("SubViewRegistry.placeHolderWriteView"));
            });
        }
    }
}
