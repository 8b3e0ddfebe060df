/*
 * Runs the device upgrade page. When it appears, it polls DeviceManage until a device SSID is
 * known, then hooks Socket.IO connect, disconnect and reconnect events on
 * DeviceManage.SocketClient. The connect handler builds the device description. Only when the
 * device reports a type and its MAC equals the main window's MAC does it reveal the upgrade panel
 * and enable Next. Upgrade_Execute checks and writes the registry code, then pushes
 * DeviceManage.VhFile through InteractionAPIs on a background task and sets the main window's Back
 * and Next buttons for each outcome. Four properties carry state to the controls: each setter
 * stores the value and forwards it to AppKit on the main thread.
 */
using AppKit;
using Foundation;
using QuadaVel.ProPlusUpdater;
using QuadaVel.ProPlusUpdater.Class;
using Quobject.SocketIoClientDotNet.Client;
using System;
using System.Text;
using System.Threading;
using Task = System.Threading.Tasks.Task;

namespace QuadaVel.ProPlusUpdater
{
    [Register("SubViewUpgradeController")]
    public partial class SubViewUpgradeController : NSViewController
    {
        private bool _upgradeViewHidden = true;
        public bool UpgradeViewHidden
        {
            get { return _upgradeViewHidden; }
            set
            {
                if (_upgradeViewHidden != value)
                {
                    // Any change in visibility wipes the error line, so an error message must be
                    // set after the panel is toggled, not before.
                    ErrorTips = "";
                    _upgradeViewHidden = value;
                    this.InvokeOnMainThread(() =>
                    {
                        placeHolderUpgradeView.Hidden = _upgradeViewHidden;
                    });
                }
            }
        }
        private int _progressValue = 0;
        public int ProgressValue
        {
            get { return _progressValue; }
            set {
                if (_progressValue!=value)
                {
                    _progressValue = value;
                    this.InvokeOnMainThread(() =>
                    {
                        // The bar is shown only for values 1 to 100: 100 shows it full, while 0
                        // (or anything above 100) hides it.
                        placeHolderProgress.Hidden = _progressValue<=0 || _progressValue > 100;
                        placeHolderProgress.DoubleValue = _progressValue;
                    });
                }
            }
        }
        private string _tips = "";
        public string Tips
        {
            get { return _tips; }
            set
            {
                if (_tips != value)
                {
                    _tips = value;
                    this.InvokeOnMainThread(() =>
                    {
                        placeHolderLabelTips.StringValue = _tips;
                    });
                    
                }
            }
        }
        private string _errorTips = "";
        public string ErrorTips
        {
            get
            {
                // InvokeOnMainThread runs synchronously, so the getter returns the label's current
                // text read on the main thread, not just the cached field.
                this.InvokeOnMainThread(() =>
                {
                    _errorTips = placeHolderLabelErrorTips.StringValue;

                });
                return _errorTips;
            }
            set
            {
                if (_errorTips != value)
                {
                    _errorTips = value;
                    this.InvokeOnMainThread(() =>
                    {
                        placeHolderLabelErrorTips.StringValue = _errorTips;
                    });
                }
            }
        }
        public SubViewUpgradeController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public SubViewUpgradeController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public SubViewUpgradeController() : base("SubViewUpgrade", NSBundle.MainBundle)
        {
            Initialize();
        }

        void Initialize()
        {
        }

        //strongly typed view accessor
        public new SubViewUpgrade View
        {
            get
            {
                return (SubViewUpgrade)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            InitWindow();
        }

        #region View Lifecycle
        private void InitWindow()
        {
            this.InvokeOnMainThread(() => {
            placeHolderWecome.StringValue= LanguageManage.Instance.GetDefines("SubViewUpgrade_LabelContent_Welcome");
                // Going through the Tips property keeps _tips in step with the label, so a later
                // equality check compares against what is displayed.
                Tips = LanguageManage.Instance.GetDefines("Content_Tips_ConnectWifi");
                placeHolderProgress.StartAnimation(this);
                placeHolderProgress.Layer.BackgroundColor = NSColor.SystemBlueColor.CGColor;
            });
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // Next stays disabled until the connect handler confirms a supported device with a
            // matching MAC.
            AppDelegate.mainWindowController.NextStepEnabled = false;
            ProgressValue = 0;
            ErrorTips = "";
            UpgradeViewHidden = true;
            Task.Factory.StartNew(() =>
            {
                // This loop has no retry limit: it checks every 500 ms, and the socket handlers
                // below are registered only once an SSID has been obtained.
                while (DeviceManage.Ssid == "")
                {//获取当前设备的IP地址等信息
                    DeviceManage.GetSSID();
                    DeviceManage.GetInfo();
                    DeviceManage.GetMac();
                    Thread.Sleep(500);
                }

                DeviceManage.SocketClient.On(Socket.EVENT_CONNECT, () =>
                {
                    // The handler body runs on its own task, so the socket callback returns at
                    // once while the retry loop below runs for up to about ten seconds.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Console.WriteLine("{0} socket {1} {2}", DateTime.Now, Socket.EVENT_CONNECT, DeviceManage.SocketClient);

                            // Post-decrement lets the loop run at most 20 times (20 × 500 ms ≈ 10
                            // s). If the SSID is still empty afterwards, the text is built from
                            // whatever values DeviceManage holds.
                            int tries = 20;
                            while (DeviceManage.Ssid == "" && tries-- > 0)
                            {//获取当前设备的IP地址等信息
                                DeviceManage.GetSSID();
                                DeviceManage.GetInfo();
                                DeviceManage.GetMac();
                                Thread.Sleep(500);
                            }

                            StringBuilder sb = new StringBuilder();
                            sb.AppendFormat(LanguageManage.Instance.GetDefines("Content_DeviceInfo_SSID"), DeviceManage.Ssid);
                            sb.AppendFormat(LanguageManage.Instance.GetDefines("Content_DeviceInfo_Version"), DeviceManage.Version);
                            // There are three outcomes. With no device type, the page shows "not
                            // supported" and switches the main button to Exit. If the MAC differs,
                            // it shows a fixed mismatch message. Otherwise it lists the MAC and
                            // registry codes, unhides the panel and enables Next.
                            if (string.IsNullOrEmpty(DeviceManage.Type))
                            {
                                sb.AppendLine(LanguageManage.Instance.GetDefines("Content_DeviceInfo_NotSupport"));
                                AppDelegate.mainWindowController.ButtonVisibilityType = Model.ButtonType.Exit;
                            }
                            else if (DeviceManage.MacAddress != AppDelegate.mainWindowController.MacAddress)
                            {
                                // This message is a literal, not a LanguageManage key, so it is
                                // not localized.
                                sb.AppendLine("\n\n该设备不匹配,请返回设备检查\n");
                            }
                            else
                            {
                                sb.AppendFormat(LanguageManage.Instance.GetDefines("Content_DeviceInfo_MacCode"), AppDelegate.mainWindowController.MacAddress);
                                sb.AppendFormat(LanguageManage.Instance.GetDefines("Content_DeviceInfo_RegistryCode"), AppDelegate.mainWindowController.RegistryCode);
                                sb.AppendLine(LanguageManage.Instance.GetDefines("Content_DeviceInfo_ConfirmUpgrade"));
                                // Unhiding the panel also clears ErrorTips through the
                                // UpgradeViewHidden setter.
                                UpgradeViewHidden = false;
                                AppDelegate.mainWindowController.NextStepEnabled = true;
                            }

                            // Tips is assigned once, after the whole text is built, so the label
                            // gets a single update.
                            Tips = sb.ToString();

                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("socket {0} {1}", ex.Message, Socket.EVENT_CONNECT);
                        }
                    });
                });

                DeviceManage.SocketClient.On(Socket.EVENT_DISCONNECT, () =>
                {
                    try
                    {
                        Console.WriteLine("{0} socket {1} {2}", DateTime.Now, Socket.EVENT_DISCONNECT, DeviceManage.SocketClient.GetHashCode());
                        // Disconnect and reconnect share the same reset: DeviceManage.Init is
                        // called, the tip returns to the connect-to-Wi-Fi prompt, and the error
                        // line is cleared.
                        DeviceManage.Init();
                        Tips = LanguageManage.Instance.GetDefines("Content_Tips_ConnectWifi");
                        ErrorTips = "";
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("socket {0} {1}", ex.Message, Socket.EVENT_DISCONNECT);
                    }
                });
                DeviceManage.SocketClient.On(Socket.EVENT_RECONNECT, () =>
                {
                    try
                    {
                        Console.WriteLine("{0} socket {1} {2}", DateTime.Now, Socket.EVENT_RECONNECT, DeviceManage.SocketClient.GetHashCode());
                        DeviceManage.Init();
                        Tips = LanguageManage.Instance.GetDefines("Content_Tips_ConnectWifi");
                        ErrorTips = "";
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("socket {0} {1}", ex.Message, Socket.EVENT_RECONNECT);
                    }
                });
            });
        }
        #endregion

        #region 功能
        public void Upgrade_Execute()
        {
            // Both step buttons are disabled before any work. Each exit re-enables a different
            // set: a failed check enables only Back, a failed write enables Back and Next, a
            // failed upgrade enables only Back, and success enables only Next.
            AppDelegate.mainWindowController.BackStepEnabled = false;
            AppDelegate.mainWindowController.NextStepEnabled = false;
            ErrorTips = "";
            //验证VH注册码校验码是否正确,否则不允许操作
            if (!DeviceManage.CheckVHRegistryCode(AppDelegate.mainWindowController.RegistryCode))
            {
                ErrorTips = LanguageManage.Instance.GetDefines("Content_CheckRegistryCode_Failed");
                AppDelegate.mainWindowController.BackStepEnabled = true;
                return;
            }

            if (!DeviceManage.SetVHRegistryCode(AppDelegate.mainWindowController.RegistryCode))
            {
                ErrorTips = LanguageManage.Instance.GetDefines("Content_SetRegistryCode_Failed");
                AppDelegate.mainWindowController.BackStepEnabled = true;
                AppDelegate.mainWindowController.NextStepEnabled = true;
                return;
            }

            Task.Factory.StartNew(() =>
            {
                // Setting 100 shows the bar for the whole synchronous upgrade call, and resetting
                // to 0 on failure hides it again.
                ProgressValue = 100;
                // The result object is filled in by UpgradeVHServerSync, and only its Success flag
                // is read afterwards.
                var ret = new InteractionAPIs.ApiResult();
                InteractionAPIs.UpgradeVHServerSync(DeviceManage.VhFile, ret);
                if (!ret.Success)
                {
                    ProgressValue = 0;
                    ErrorTips = LanguageManage.Instance.GetDefines("Content_Upgrade_Failed");
                    AppDelegate.mainWindowController.BackStepEnabled = true;
                    AppDelegate.mainWindowController.NextStepEnabled = false;
                    return;
                }
                // On success the Socket.IO connection is disposed through DeviceManage before the
                // success text is shown and the panel is hidden.
                DeviceManage.DisposeSocketIO();
                Tips = LanguageManage.Instance.GetDefines("Content_Upgrade_Success");
                UpgradeViewHidden = true;
                AppDelegate.mainWindowController.NextStepEnabled = true;
            });
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
            // Leaving the page restores the Wi-Fi prompt and disposes the socket. The next
            // ViewDidAppear polls again and registers the handlers again on
            // DeviceManage.SocketClient.
            Tips = LanguageManage.Instance.GetDefines("Content_Tips_ConnectWifi");
            ErrorTips = "";
            DeviceManage.DisposeSocketIO();
        }

        #endregion
    }
}
