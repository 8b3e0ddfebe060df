/*
 * Drives the whole wizard through the Check, Registry and Upgrade pages while a Device object,
 * made from SSID, firmware version, type and MAC arguments, lives inside a using block. After a
 * block ends, the Check page goes back to asking for the Wi-Fi connection, and two tests use this
 * to swap one device for another. Each test starts the wizard in English, then clicks buttons,
 * waits for texts and checks what is shown, hidden or enabled. ToRegistry and EnterCode build on
 * each other so later tests start on the page they need, and control values are set through OnMain
 * so they change on the UI thread.
 */
using System.Threading;
using System.Windows.Forms;
using AppKit;
using Xunit;

namespace QuadaVel.ProPlusUpdater.Tests
{
    // The jobs of the Check, Registry and Upgrade pages against the device stand-in.
    public class DeviceTests
    {
        /// <summary>
        /// Given to the device and expected back in the check and upgrade texts and in the MAC
        /// field of the Registry page; the mismatch test swaps in a different one.
        /// </summary>
        const string Mac = "00:11:22:33:44:55";
        static readonly string[] ProPlus = { "--ssid", "QuadaVel-PRO", "--version", "6.3.30.267", "--type", "pro", "--mac", Mac };
        const string Ready = "The device is ready for the PRO+ upgrade. Click Next to continue.";

        /// <summary>
        /// The tips are built as lines that each end in a newline, so a finished check is
        /// recognised by its last line; the comparison is ordinal, so the current culture cannot
        /// change the match.
        /// </summary>
        static void WaitForTips(Wizard w, string page, string end) =>
            w.WaitFor(() => w.Text(page + ".placeHolderLabelTips").EndsWith(end + "\n", System.StringComparison.Ordinal));

        // Intro, then the Check page with a PRO+ device, then the Registry page.
        static void ToRegistry(Wizard w)
        {
            // Next stays disabled on Check until the device has been read, so the wait for the
            // ready line must come before the second click.
            w.Click("placeHolderNextButton");
            WaitForTips(w, "SubViewCheck", Ready);
            w.Click("placeHolderNextButton");
        }

        // On to the code subpage of the Registry page, and a code entered there.
        static void EnterCode(Wizard w, string code)
        {
            ToRegistry(w);
            // The Registry page opens on the MAC subpage; the first Next goes to the buy subpage
            // and the second to the code subpage.
            w.Click("placeHolderNextButton");
            w.Click("placeHolderNextButton");
            // The text is set on the UI thread, which owns the control.
            w.OnMain(() => ((NSTextField)w.Get("SubViewRegistry.placeHolderTextBoxRegCode")).StringValue = code);
        }

        /// <summary>
        /// The dead end the wizard reaches on an unusable device: only the Exit button shows, and
        /// Back cannot be clicked.
        /// </summary>
        static void AssertOnlyExitIsLeft(Wizard w)
        {
            Assert.False(w.Hidden("placeHolderExitButton"));
            Assert.True(w.Hidden("placeHolderNextButton"));
            Assert.False(w.Enabled("placeHolderBackButton"));
        }

        [Fact]
        public void CheckShowsACurrentDeviceAndLeadsToRegistry()
        {
            Wizard.Run("en-us", w =>
            {
                using (new Device(ProPlus))
                {
                    w.Click("placeHolderNextButton");
                    WaitForTips(w, "SubViewCheck", Ready);
                    Assert.Equal($"Wi-Fi (SSID): QuadaVel-PRO\nFirmware version: 6.3.30.267\nMAC address: {Mac}\n{Ready}\n",
                        w.Text("SubViewCheck.placeHolderLabelTips"));
                    Assert.True(w.Hidden("SubViewCheck.placeHolderUpgradeView"));
                    Assert.True(w.Enabled("placeHolderNextButton"));
                    w.Click("placeHolderNextButton");
                    Assert.False(w.Hidden("SubViewRegistry.View"));
                }
            });
        }

        [Fact]
        public void CheckOfADeviceWithNoTypeLeavesOnlyExit()
        {
            Wizard.Run("en-us", w =>
            {
                // There is no --type argument, so the device is reported as not supporting PRO+,
                // and its MAC does not appear in the tips.
                using (new Device("--ssid", "QuadaVel", "--version", "6.3.30.267", "--mac", Mac))
                {
                    w.Click("placeHolderNextButton");
                    WaitForTips(w, "SubViewCheck", "This device does not support the PRO+ upgrade.");
                    Assert.DoesNotContain(Mac, w.Text("SubViewCheck.placeHolderLabelTips"));
                    AssertOnlyExitIsLeft(w);
                }
            });
        }

        [Fact]
        public void CheckOfOldFirmwareAsksForAFirmwareUpgradeFirst()
        {
            Wizard.Run("en-us", w =>
            {
                using (new Device("--ssid", "QuadaVel", "--version", "6.3.29.300", "--type", "pro", "--mac", Mac))
                {
                    w.Click("placeHolderNextButton");
                    WaitForTips(w, "SubViewCheck", "The device firmware is out of date and must be upgraded first.");
                    Assert.False(w.Hidden("SubViewCheck.placeHolderUpgradeView"));
                    w.Click("placeHolderNextButton");
                    Assert.Equal("Please upgrade the device firmware first, then run this wizard again.", w.Text("SubViewCheck.placeHolderLabelErrorTips"));
                    Assert.False(w.Hidden("SubViewCheck.View"));
                    AssertOnlyExitIsLeft(w);
                }
            });
        }

        [Fact]
        public void CheckFollowsTheDeviceGoingAwayAndComingBack()
        {
            Wizard.Run("en-us", w =>
            {
                using (new Device(ProPlus))
                {
                    w.Click("placeHolderNextButton");
                    WaitForTips(w, "SubViewCheck", Ready);
                }
                // No click happens between the two using blocks: the test relies on the Check page
                // noticing by itself that the device left and returned.
                w.WaitFor(() => w.Text("SubViewCheck.placeHolderLabelTips") == "Please connect this computer to the Wi-Fi network of your QuadaVel device.");
                using (new Device(ProPlus))
                {
                    WaitForTips(w, "SubViewCheck", Ready);
                }
            });
        }

        [Fact]
        public void RegistryWalksItsSubpages()
        {
            Wizard.Run("en-us", w =>
            {
                using (new Device(ProPlus))
                {
                    ToRegistry(w);
                }
                // The device is already gone here, so the MAC shown comes from the earlier check.
                Assert.Equal(Mac, w.Text("SubViewRegistry.placeHolderTextBoxMacAddress"));
                Assert.True(w.Hidden("SubViewRegistry.placeHolderMacCodeErrorTips"));
                w.Click("SubViewRegistry.placeHolderButtonCopy");
                Assert.Equal(Mac, w.OnMain(() => Clipboard.GetText()));
                Assert.False(w.Enabled("SubViewRegistry.placeHolderButtonCopy"));
                // The Copy button must stay disabled for at least 1.5 seconds after a click and be
                // enabled again within the following wait.
                Thread.Sleep(1500);
                Assert.False(w.Enabled("SubViewRegistry.placeHolderButtonCopy"));
                w.WaitFor(() => w.Enabled("SubViewRegistry.placeHolderButtonCopy"), 2);

                w.Click("placeHolderNextButton");
                Assert.False(w.Hidden("SubViewRegistry.placeHolderBuyView"));
                Assert.True(w.Hidden("SubViewRegistry.placeHolderMacAddressView"));
                Assert.Equal("https://www.quadavel.com/proplus/buy", w.OnMain(() => ((NSButton)w.Get("SubViewRegistry.placeHolderTextButtonWebsite")).Title));
                w.Click("placeHolderNextButton");
                Assert.False(w.Hidden("SubViewRegistry.placeHolderWriteView"));
                w.Click("placeHolderNextButton");
                Assert.Equal("The registration code must not be empty.", w.Text("SubViewRegistry.placeHolderLabelErrorTips"));
                Assert.False(w.Hidden("SubViewRegistry.placeHolderWriteView"));
                Assert.False(w.Hidden("SubViewRegistry.View"));

                w.Click("placeHolderBackButton");
                Assert.False(w.Hidden("SubViewRegistry.placeHolderBuyView"));
                w.Click("placeHolderBackButton");
                Assert.False(w.Hidden("SubViewRegistry.placeHolderMacAddressView"));
                // Back from the first Registry subpage leaves the page and returns to Check.
                w.Click("placeHolderBackButton");
                Assert.False(w.Hidden("SubViewCheck.View"));
            });
        }

        [Fact]
        public void UpgradeSendsTheCodeAndTheDeviceRefusesIt()
        {
            Wizard.Run("en-us", w =>
            {
                using (new Device(ProPlus))
                {
                    EnterCode(w, "QV-1234-5678");
                    // The upgrade tips add the registration code as a fourth line before the
                    // prompt.
                    w.Click("placeHolderNextButton");
                    WaitForTips(w, "SubViewUpgrade", "Click Next to install PRO+ on this device.");
                    Assert.Equal($"Wi-Fi (SSID): QuadaVel-PRO\nFirmware version: 6.3.30.267\nMAC address: {Mac}\nRegistration code: QV-1234-5678\nClick Next to install PRO+ on this device.\n",
                        w.Text("SubViewUpgrade.placeHolderLabelTips"));
                    Assert.True(w.Enabled("placeHolderNextButton"));
                    // The rule tests show the device rejecting this code; after that, Back stays
                    // usable, Next is disabled and the Upgrade page remains.
                    w.Click("placeHolderNextButton");
                    Assert.Equal("The registration code is not valid for this device.", w.Text("SubViewUpgrade.placeHolderLabelErrorTips"));
                    Assert.True(w.Enabled("placeHolderBackButton"));
                    Assert.False(w.Enabled("placeHolderNextButton"));
                    Assert.False(w.Hidden("SubViewUpgrade.View"));
                }
            });
        }

        [Fact]
        public void UpgradeWithAnotherDeviceSaysItDoesNotMatch()
        {
            Wizard.Run("en-us", w =>
            {
                using (new Device(ProPlus))
                {
                    EnterCode(w, "QV-1234-5678");
                }
                // This device has the same SSID, firmware and type as before but a different MAC,
                // so Upgrade ends its tips with the mismatch text after two empty lines and keeps
                // Next disabled.
                using (new Device("--ssid", "QuadaVel-PRO", "--version", "6.3.30.267", "--type", "pro", "--mac", "66:77:88:99:AA:BB"))
                {
                    w.Click("placeHolderNextButton");
                    WaitForTips(w, "SubViewUpgrade", "\n\n该设备不匹配,请返回设备检查\n");
                    Assert.False(w.Enabled("placeHolderNextButton"));
                }
            });
        }
    }
}
