/*
 * Drives the device-check page of a step wizard. Each time the page appears it resets its
 * progress, tips and upgrade panel, then a background task polls DeviceManage until it reports an
 * SSID and registers socket handlers. On connect, a handler builds a localized device summary and
 * does one of three things: it switches the main window to an Exit button, shows the upgrade
 * panel, or marks the check as passed. Next is enabled in the last two cases. Disconnect and
 * reconnect reset DeviceManage and the prompt, and leaving the page disposes the socket. Property
 * setters cache a value and push it to their outlet on the main thread only when it changes, so
 * background code can assign them directly.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using QuadaVel.ProPlusUpdater.Class;
using QuadaVel.ProPlusUpdater.Model;
using Foundation;

namespace QuadaVel.ProPlusUpdater
{
    public partial class SubViewCheckController : NSViewController
    {
        /// <summary>
        /// Percentage for the progress indicator; ProgressValue decides which values keep the
        /// indicator visible.
        /// </summary>
        private int _progressValue;

        /// <summary>
        /// Static, so one flag is shared by every instance of this controller. It is true while the
        /// SSID polling loop runs, so a repeated ViewDidAppear returns instead of starting a second
        /// loop.
        /// </summary>
        private static bool _searching;

        private string _tips = "";

        public string Tips
        {
            get { return _tips; }
            set
            {
                // Equal values are skipped so repeated assignments of the same text cost no
                // main-thread dispatch.
                if (_tips == value)
                    return;
                _tips = value;
                // The setter is also called from task and socket threads, so the label is updated
                // on the main thread.
                InvokeOnMainThread(() => { placeHolderLabelTips.StringValue = _tips; });
            }
        }

        private string _errorTips = "";

        public string ErrorTips
        {
            get { return _errorTips; }
            set
            {
                if (_errorTips == value)
                    return;
                _errorTips = value;
                InvokeOnMainThread(() => { placeHolderLabelErrorTips.StringValue = _errorTips; });
            }
        }

        private bool _upgradeViewHidden = true;

        public bool UpgradeViewHidden
        {
            get { return _upgradeViewHidden; }
            set
            {
                if (_upgradeViewHidden == value)
                    return;
                // Any change of the upgrade panel's visibility also clears the error text, so an
                // old message is not left beside the panel.
                ErrorTips = "";
                _upgradeViewHidden = value;
                InvokeOnMainThread(() => { placeHolderUpgradeView.Hidden = _upgradeViewHidden; });
            }
        }

        public int ProgressValue
        {
            get { return _progressValue; }
            set
            {
                if (_progressValue == value)
                    return;
                _progressValue = value;
                InvokeOnMainThread(() =>
                {
                    // The indicator shows only for values 1 to 100. For example, 0 hides it, 50
                    // shows it half full, and 101 hides it again.
                    placeHolderProgress.Hidden = (_progressValue <= 0) || (_progressValue > 100);
                    placeHolderProgress.DoubleValue = _progressValue;
                });
            }
        }

        #region Constructors

        // Called when created from unmanaged code

        public SubViewCheckController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file

        [Export("initWithCoder:")]
        public SubViewCheckController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file

        public SubViewCheckController() : base("SubViewCheck", NSBundle.MainBundle)
        {
            Initialize();
        }

        // Shared initialization code

        private void Initialize()
        {
        }

        #endregion

        //strongly typed view accessor

        public new SubViewCheck View => (SubViewCheck) base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            InitWindow();
        }

        private void InitWindow()
        {
            InvokeOnMainThread(() =>
            {
                placeHolderWelcome.StringValue = LanguageManage.Instance.GetDefines("SubViewCheck_LabelContent_Welcome");
                Tips = LanguageManage.Instance.GetDefines("Content_Tips_ConnectWifi");
                // Animation is started once, when the nib loads, not on each appearance.
                placeHolderProgress.StartAnimation(this);
                placeHolderProgress.Layer.BackgroundColor = NSColor.SystemBlueColor.CGColor;
            });
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // Resets the page every time it is shown, before any device data has arrived.
            ProgressValue = 0;
            ErrorTips = "";
            UpgradeViewHidden = true;
            AppDelegate.mainWindowController.BackStepEnabled = true;
            // On a later visit, Next is enabled at once if an earlier check set CheckPageSuccess.
            AppDelegate.mainWindowController.NextStepEnabled = AppDelegate.mainWindowController.CheckPageSuccess;
            if (_searching) return;
            Task.Factory.StartNew(() =>
            {
                // Polls every 500 ms with no upper limit; the socket handlers below are registered
                // only once an SSID is known.
                while (DeviceManage.Ssid == "")
                {
                    _searching = true;
                    DeviceManage.GetSSID();
                    DeviceManage.GetInfo();
                    DeviceManage.GetMac();
                    Thread.Sleep(500);
                }
                _searching = false;
                // The connect handler only starts a task and returns; the retries and the summary
                // are built on that task.
                DeviceManage.SocketClient.On(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_CONNECT, () =>
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Console.WriteLine(
                                $"{DateTime.Now} socket {Quobject.SocketIoClientDotNet.Client.Socket.EVENT_CONNECT} {DeviceManage.SocketClient}");
                            var i = 20;
                            // i-- > 0 allows at most 20 attempts: i is tested at 20 down to 1. At
                            // 500 ms each that is about 10 seconds before the summary is built
                            // anyway.
                            while ((DeviceManage.Ssid == "") && i-- > 0)
                            {
                                DeviceManage.GetSSID();
                                DeviceManage.GetInfo();
                                DeviceManage.GetMac();
                                Thread.Sleep(500);
                            }
                            var str = new System.Text.StringBuilder();
                            str.AppendFormat(LanguageManage.Instance.GetDefines("Content_DeviceInfo_SSID"), DeviceManage.Ssid);
                            str.AppendFormat(LanguageManage.Instance.GetDefines("Content_DeviceInfo_Version"), DeviceManage.Version);
                            // An empty or null device type ends the wizard. The buttons switch to
                            // Exit, Back is disabled, and Next is not enabled here.
                            if (string.IsNullOrEmpty(DeviceManage.Type))
                            {
                                str.AppendLine(LanguageManage.Instance.GetDefines("Content_DeviceInfo_NotSupport"));
                                AppDelegate.mainWindowController.ButtonVisibilityType = ButtonType.Exit;
                                AppDelegate.mainWindowController.BackStepEnabled = false;
                            }
                            else
                            {
                                // The MAC is kept on the main window controller, which is where
                                // the registry page reads it when it appears.
                                AppDelegate.mainWindowController.MacAddress = DeviceManage.MacAddress;
                                str.AppendFormat(LanguageManage.Instance.GetDefines("Content_DeviceInfo_MacCode"), DeviceManage.MacAddress);
                                // If CompareVersion is true, the upgrade panel is shown. Otherwise
                                // the check counts as passed, and ViewDidAppear later uses that to
                                // enable Next.
                                if (DeviceManage.CompareVersion())
                                {
                                    str.AppendLine(LanguageManage.Instance.GetDefines("Content_DeviceInfo_NeedUpgrade"));
                                    UpgradeViewHidden = false;
                                }
                                else
                                {
                                    str.AppendLine(LanguageManage.Instance.GetDefines("Content_DeviceInfo_UpgradeSuccess"));
                                    AppDelegate.mainWindowController.CheckPageSuccess = true;
                                }
                                AppDelegate.mainWindowController.NextStepEnabled = true;
                            }
                            // The Tips setter does its own main-thread dispatch, so this
                            // background task can assign it.
                            Tips = str.ToString();
                        }
                        catch (Exception e)
                        {
                            // Failures are only logged; Tips keeps whatever text it had before.
                            Console.WriteLine($"socket {e.Message} {Quobject.SocketIoClientDotNet.Client.Socket.EVENT_CONNECT}");
                        }
                    });
                });
                DeviceManage.SocketClient.On(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_DISCONNECT, () =>
                {
                    try
                    {
                        Console.WriteLine(
                            $"{DateTime.Now} socket {Quobject.SocketIoClientDotNet.Client.Socket.EVENT_DISCONNECT} {DeviceManage.SocketClient.GetHashCode()}");
                        // Disconnect and reconnect both reinitialise DeviceManage and restore the
                        // Wi-Fi prompt.
                        DeviceManage.Init();
                        Tips = LanguageManage.Instance.GetDefines("Content_Tips_ConnectWifi");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(
                            $"socket {e.Message} {Quobject.SocketIoClientDotNet.Client.Socket.EVENT_DISCONNECT}");
                    }
                });
                DeviceManage.SocketClient.On(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_RECONNECT, () =>
                {
                    try
                    {
                        Console.WriteLine(
                            $"{DateTime.Now} socket {Quobject.SocketIoClientDotNet.Client.Socket.EVENT_RECONNECT} {DeviceManage.SocketClient.GetHashCode()}");
                        DeviceManage.Init();
                        Tips = LanguageManage.Instance.GetDefines("Content_Tips_ConnectWifi");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(
                            $"socket {e.Message} {Quobject.SocketIoClientDotNet.Client.Socket.EVENT_RECONNECT}");
                    }
                });
            });
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
            Tips = LanguageManage.Instance.GetDefines("Content_Tips_ConnectWifi");
            // The socket is disposed before Init, and the prompt is reset, so the next visit
            // starts from the Wi-Fi tip.
            DeviceManage.DisposeSocketIO();
            DeviceManage.Init();
        }

        public void Upgrade_Execute()
        {
            // CompareVersion is checked again when the action runs. If it is still true, the page
            // shows an error and switches to Exit instead of advancing.
            if (DeviceManage.CompareVersion())
            {
                ErrorTips = LanguageManage.Instance.GetDefines("Content_DeviceInfo_NeedSelfUpgrade");
                AppDelegate.mainWindowController.ButtonVisibilityType = ButtonType.Exit;
                AppDelegate.mainWindowController.BackStepEnabled = false;
            }
            else
            {
                // Advances the main window's step counter by one.
                AppDelegate.mainWindowController.UpgradeStep += 1;
            }
        }

        public bool GetUpgradeViewHidden()
        {
            var hidden = false;
            // InvokeOnMainThread waits for the delegate, so hidden holds the outlet's current
            // state on return. That state is read from the view, not from _upgradeViewHidden.
            InvokeOnMainThread(() => { hidden = placeHolderUpgradeView.Hidden; });
            return hidden;
        }
    }
}
