/*
 * Runs the registration page, which places three sub-views (MAC address, buy and write) inside a
 * box and shows one of them. SubpageType selects the sub-view, and ShowSubView hides the others on
 * the main thread. On appearance, the MAC from the main window controller fills its field and
 * gates the Next button. On disappearance, the code typed by the user is handed back to the main
 * window controller. The RegistryCode and ErrorTips getters read their outlets on the main thread,
 * so they return what is on screen, including user typing, not only what was last set.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using QuadaVel.ProPlusUpdater.Class;
using QuadaVel.ProPlusUpdater.Model;
using Foundation;

namespace QuadaVel.ProPlusUpdater
{
    public partial class SubViewRegistryController : NSViewController
    {
        private RegistrySubpageType _subpageType;

        public RegistrySubpageType SubpageType
        {
            get { return _subpageType; }
            set
            {
                // The comparison uses the incoming raw value, so assigning 3 still proceeds even
                // when RegistryCode is already stored.
                if (_subpageType == value)
                    return;
                //兼容性处理
                if (value == (RegistrySubpageType) 3)
                {
                    // Raw value 3 is stored as RegistryCode, and -1 as MacCode.
                    _subpageType = RegistrySubpageType.RegistryCode;
                }
                else if (value == (RegistrySubpageType)(-1))
                {
                    _subpageType = RegistrySubpageType.MacCode;
                }
                else
                {
                    _subpageType = value;
                }
                // Every accepted change refreshes which sub-view is visible.
                ShowSubView();
            }
        }

        private string _registryCode = "";

        public string RegistryCode
        {
            get
            {
                InvokeOnMainThread(() =>
                {
                    // The getter refreshes the cached field from the text box, so it returns typed
                    // input.
                    _registryCode = placeHolderTextBoxRegCode.StringValue;
                });
                return _registryCode;
            }
            set
            {
                if (_registryCode == value) return;
                _registryCode = value;
                InvokeOnMainThread(() => { placeHolderTextBoxRegCode.StringValue = _registryCode; });
            }
        }

        private string _errorTips = "";

        public string ErrorTips
        {
            get
            {
                InvokeOnMainThread(() =>
                {
                    // The error label is read back the same way, so the getter matches the screen.
                    _errorTips = placeHolderLabelErrorTips.StringValue;
                });
                return _errorTips;
            }
            set
            {
                if (_errorTips == value)
                    return;
                _errorTips = value;
                InvokeOnMainThread(() => { placeHolderLabelErrorTips.StringValue = _errorTips; });
            }
        }

        #region Constructors

        // Called when created from unmanaged code
        public SubViewRegistryController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public SubViewRegistryController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file
        public SubViewRegistryController() : base("SubViewRegistry", NSBundle.MainBundle)
        {
            Initialize();
        }

        #endregion

        private void Initialize()
        {
        }

        //strongly typed view accessor
        public new SubViewRegistry View => (SubViewRegistry) base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            InitWindow();
        }

        private void InitWindow()
        {
            InvokeOnMainThread(() =>
            {
                placeHolderWelcome.StringValue = LanguageManage.Instance.GetDefines("SubViewRegistry_LabelContent_Welcome");
                placeHolderLabelMacAddress.StringValue = LanguageManage.Instance.GetDefines("SubViewRegistry_LabelContent_TipsStep1");
                placeHolderButtonCopy.Title = LanguageManage.Instance.GetDefines("SubViewRegistry_ButtonContent_CopyClick");
                placeHolderMacCodeErrorTips.StringValue = LanguageManage.Instance.GetDefines("SubViewRegistry_LabelContent_GetMacCodeFailed");
                placeHolderLabelGetRegCode.StringValue = LanguageManage.Instance.GetDefines("SubViewRegistry_LabelContent_TipsStep2");
                placeHolderLabelVisit.StringValue = LanguageManage.Instance.GetDefines("SubViewRegistry_LabelContent_Access");
                placeHolderLabelWriteRegCode.StringValue = LanguageManage.Instance.GetDefines("SubViewRegistry_LabelContent_TipsStep3");
                // All three sub-views are added to the box once, here, and visibility alone
                // switches between them.
                placeHolderSubView.AddSubview(placeHolderMacAddressView);
                placeHolderSubView.AddSubview(placeHolderBuyView);
                placeHolderSubView.AddSubview(placeHolderWriteView);
                placeHolderButtonCopy.Activated += (sender, e) =>
                {
                    var pasteboard = NSPasteboard.GeneralPasteboard;
                    pasteboard.ClearContents();
                    var str = placeHolderTextBoxMacAddress.StringValue;
                    // The legacy string pasteboard type is declared before the text is set for it.
                    var arr = new[] {"NSStringPboardType"};
                    pasteboard.DeclareTypes(arr, null);
                    pasteboard.SetStringForType(str, arr[0]);
                    // The button is disabled for 2 seconds after copying. The wait runs off the
                    // main thread, and the button is re-enabled on the main thread.
                    placeHolderButtonCopy.Enabled = false;
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(2000);
                        InvokeOnMainThread(() => { placeHolderButtonCopy.Enabled = true; });
                    });
                };
                placeHolderTextButtonWebsite.Activated += (sender, e) =>
                {
                    // Whatever text the button title shows, trimmed, is passed to Process.Start.
                    Process.Start(new ProcessStartInfo(placeHolderTextButtonWebsite.Title.Trim()));
                };
                // Applies the current SubpageType once the sub-views exist.
                ShowSubView();
            });
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            InvokeOnMainThread(() =>
            {
                placeHolderTextBoxMacAddress.StringValue = AppDelegate.mainWindowController.MacAddress;
                // The failure note is visible only when no MAC is known, and Next is enabled only
                // when one is.
                placeHolderMacCodeErrorTips.Hidden = !string.IsNullOrEmpty(AppDelegate.mainWindowController.MacAddress);
                AppDelegate.mainWindowController.NextStepEnabled =
                    !string.IsNullOrEmpty(AppDelegate.mainWindowController.MacAddress);
                ErrorTips = "";
            });
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
            // The value comes from the text box through the RegistryCode getter.
            AppDelegate.mainWindowController.RegistryCode = RegistryCode;
        }

        private void ShowSubView()
        {
            InvokeOnMainThread(() =>
            {
                // For each of the three named types exactly one view is visible; any other stored
                // value hides all three.
                placeHolderMacAddressView.Hidden = SubpageType != RegistrySubpageType.MacCode;
                placeHolderBuyView.Hidden = SubpageType != RegistrySubpageType.BuyRegistryCode;
                placeHolderWriteView.Hidden = SubpageType != RegistrySubpageType.RegistryCode;
            });
        }
    }
}
