/*
 * Drives a five-page wizard in one window. AwakeFromNib creates the intro, check, registry,
 * upgrade and summary page controllers and stacks all their views in one placeholder view. The
 * UpgradeStep property then decides which one view is visible and how the step guide of icons and
 * labels is colored. The Back, Next, registry-Next and Exit buttons either move UpgradeStep or a
 * registry subpage, or hand work to the check and upgrade pages, and pages call back through the
 * public properties to toggle buttons and share values. Every UI write in the setters and helpers
 * goes through InvokeOnMainThread, and all visible text comes from LanguageManage.
 */
using System;
using AppKit;
using Foundation;
using QuadaVel.ProPlusUpdater.Class;
using QuadaVel.ProPlusUpdater.Model;

namespace QuadaVel.ProPlusUpdater
{
    [Register("MainWindowController")]
    public class MainWindowController : NSWindowController
    {
        /// <summary>
        /// Backing field for CheckPageSuccess; it is only stored and returned here.
        /// </summary>
        private bool _checkPageSuccess;

        /// <summary>
        /// Current wizard page. The setter reacts only when the value changes, so this field's
        /// initial value never triggers a redraw.
        /// </summary>
        private UpgradeStep _upgradeStep;

        /// <summary>
        /// The four button outlets are connected by the nib loader. Back and Next are enabled or
        /// disabled through BackStepEnabled and NextStepEnabled, and Next, registry-Next and Exit
        /// are shown or hidden through ButtonVisibilityType.
        /// </summary>
        [Outlet]
        private NSButton placeHolderBackButton { get; set; }

        [Outlet]
        private NSButton placeHolderExitButton { get; set; }

        [Outlet]
        private NSButton placeHolderNextButton { get; set; }

        [Outlet]
        private NSButton placeHolderNextRegistrySubpageButton { get; set; }

        /// <summary>
        /// Container that gets all five page views as overlapping subviews. Only the hidden flags
        /// decide which page shows.
        /// </summary>
        [Outlet]
        private NSView placeHolderSubView { get; set; }

        /// <summary>
        /// Each icon box is paired with the label of the same step. ShowUpgradeStepGuide recolors
        /// each pair as reached (blue icon, normal label) or pending (gray).
        /// </summary>
        [Outlet]
        private NSBox viewIconCheck { get; set; }

        [Outlet]
        private NSBox viewIconIntro { get; set; }

        [Outlet]
        private NSBox viewIconRegistry { get; set; }

        [Outlet]
        private NSBox viewIconSummary { get; set; }

        [Outlet]
        private NSBox viewIconUpgrade { get; set; }

        [Outlet]
        private NSTextField viewLabelCheck { get; set; }

        [Outlet]
        private NSTextField viewLabelIntro { get; set; }

        [Outlet]
        private NSTextField viewLabelRegistry { get; set; }

        [Outlet]
        private NSTextField viewLabelSummary { get; set; }

        [Outlet]
        private NSTextField viewLabelUpgrade { get; set; }

        /// <summary>
        /// Disposes each connected outlet and nulls its property, so a second call skips outlets
        /// that are already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (placeHolderBackButton != null)
            {
                placeHolderBackButton.Dispose();
                placeHolderBackButton = null;
            }
            if (placeHolderExitButton != null)
            {
                placeHolderExitButton.Dispose();
                placeHolderExitButton = null;
            }
            if (placeHolderNextButton != null)
            {
                placeHolderNextButton.Dispose();
                placeHolderNextButton = null;
            }
            if (placeHolderNextRegistrySubpageButton != null)
            {
                placeHolderNextRegistrySubpageButton.Dispose();
                placeHolderNextRegistrySubpageButton = null;
            }
            if (placeHolderSubView != null)
            {
                placeHolderSubView.Dispose();
                placeHolderSubView = null;
            }
            if (viewIconIntro != null)
            {
                viewIconIntro.Dispose();
                viewIconIntro = null;
            }
            if (viewLabelIntro != null)
            {
                viewLabelIntro.Dispose();
                viewLabelIntro = null;
            }
            if (viewIconCheck != null)
            {
                viewIconCheck.Dispose();
                viewIconCheck = null;
            }
            if (viewLabelCheck != null)
            {
                viewLabelCheck.Dispose();
                viewLabelCheck = null;
            }
            if (viewIconRegistry != null)
            {
                viewIconRegistry.Dispose();
                viewIconRegistry = null;
            }
            if (viewLabelRegistry != null)
            {
                viewLabelRegistry.Dispose();
                viewLabelRegistry = null;
            }
            if (viewIconUpgrade != null)
            {
                viewIconUpgrade.Dispose();
                viewIconUpgrade = null;
            }
            if (viewLabelUpgrade != null)
            {
                viewLabelUpgrade.Dispose();
                viewLabelUpgrade = null;
            }
            if (viewIconSummary != null)
            {
                viewIconSummary.Dispose();
                viewIconSummary = null;
            }
            if (viewLabelSummary != null)
            {
                viewLabelSummary.Dispose();
                viewLabelSummary = null;
            }
        }

        /// <summary>
        /// The inequality checks in these plain setters only skip redundant writes and have no side
        /// effects.
        /// </summary>
        public bool CheckPageSuccess
        {
            get { return _checkPageSuccess; }
            set
            {
                if (_checkPageSuccess != value)
                {
                    _checkPageSuccess = value;
                }
            }
        }

        /// <summary>
        /// Starts as an empty string. While it stays null or empty, Next on the check page shows
        /// the wait-for-Wi-Fi tip instead of advancing.
        /// </summary>
        public String MacAddress
        {
            get
            {
                return _macAddress;
            }
            set
            {
                if (_macAddress != value)
                {
                    _macAddress = value;
                }
            }
        }

        public String RegistryCode
        {
            get
            {
                return _registryCode;
            }
            set
            {
                if (_registryCode != value)
                {
                    _registryCode = value;
                }
            }
        }

        private SubViewIntroController SubViewIntro { get; set; }

        private SubViewCheckController SubViewCheck { get; set; }

        private SubViewRegistryController SubViewRegistry { get; set; }

        private SubViewUpgradeController SubViewUpgrade { get; set; }

        private SubViewSummaryController SubViewSummary { get; set; }

        /// <summary>
        /// Setting this property both switches the visible page and recolors the guide. It must not
        /// be set before AwakeFromNib has created the page controllers, because ShowSubView
        /// dereferences all five.
        /// </summary>
        public UpgradeStep UpgradeStep
        {
            get { return _upgradeStep; }
            set
            {
                if (_upgradeStep != value)
                {
                    // The out-of-range values are mapped to the ends of the wizard. For example, a
                    // Next increment that yields Complete settles on Summary, and a Back decrement
                    // that yields Unknown settles on Intro.
                    if (value == UpgradeStep.Complete)
                    {
                        _upgradeStep = UpgradeStep.Summary;
                    }
                    else if (value == UpgradeStep.Unknown)
                    {
                        _upgradeStep = UpgradeStep.Intro;
                    }
                    else
                    {
                        _upgradeStep = value;
                    }

                    // This runs after the field is written, because both helpers read UpgradeStep
                    // when they execute on the main thread.
                    ShowSubView();
                    ShowUpgradeStepGuide();
                }
            }
        }

        public Boolean BackStepEnabled
        {
            get { return _backStepEnabled; }
            set
            {
                if (_backStepEnabled != value)
                {
                    _backStepEnabled = value;
                    // The lambda reads the field rather than value, so if several changes are
                    // queued, the button ends with the latest stored state.
                    InvokeOnMainThread(() => { placeHolderBackButton.Enabled = _backStepEnabled; });
                }
            }
        }

        public Boolean NextStepEnabled
        {
            get { return _nextStepEnabled; }
            set
            {
                if (_nextStepEnabled != value)
                {
                    _nextStepEnabled = value;
                    InvokeOnMainThread(() => { placeHolderNextButton.Enabled = _nextStepEnabled; });
                }
            }
        }

        /// <summary>
        /// Exactly one of the three forward/exit buttons stays visible for Next, RegistryNext or
        /// Exit. For example, RegistryNext hides Next and Exit and shows only the registry-subpage
        /// Next button. Any other value hides all three.
        /// </summary>
        public ButtonType ButtonVisibilityType
        {
            get { return _buttonVisibilityType; }
            set
            {
                if (_buttonVisibilityType != value)
                {
                    _buttonVisibilityType = value;
                    InvokeOnMainThread(() =>
                    {
                        placeHolderNextButton.Hidden = _buttonVisibilityType != ButtonType.Next;
                        placeHolderNextRegistrySubpageButton.Hidden = _buttonVisibilityType != ButtonType.RegistryNext;
                        placeHolderExitButton.Hidden = _buttonVisibilityType != ButtonType.Exit;
                    });
                }
            }
        }

        private string _macAddress = "";

        private string _registryCode = "";

        /// <summary>
        /// These defaults match the state the setters assume. For example, setting BackStepEnabled
        /// to true first changes nothing and does not touch the button until it has been set to
        /// false once.
        /// </summary>
        private Boolean _backStepEnabled = true;

        private Boolean _nextStepEnabled = true;

        private ButtonType _buttonVisibilityType = ButtonType.Next;

        #region Constructors

        // Called when created from unmanaged code
        public MainWindowController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public MainWindowController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file
        public MainWindowController() : base("MainWindow")
        {
            // Loads the window from the nib named MainWindow.
            Initialize();
        }

        // Shared initialization code
        private void Initialize()
        {
        }

        #endregion

        //strongly typed window accessor
        public new MainWindow Window 
        {
            get
            {
                // Direct cast, so a window of any other class throws InvalidCastException.
                return (MainWindow)base.Window;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Titles are set before the page controllers exist. InitWindow only touches this
            // controller's own outlets.
            InitWindow();

            // All five controllers are created together, because ShowSubView and
            // ShowUpgradeStepGuide assume every page and outlet is present.
            SubViewIntro = new SubViewIntroController();
            SubViewCheck = new SubViewCheckController();
            SubViewRegistry = new SubViewRegistryController();
            SubViewUpgrade = new SubViewUpgradeController();
            SubViewSummary = new SubViewSummaryController();
            // Add subview
            placeHolderSubView.AddSubview(SubViewIntro.View);
            placeHolderSubView.AddSubview(SubViewCheck.View);
            placeHolderSubView.AddSubview(SubViewRegistry.View);
            placeHolderSubView.AddSubview(SubViewUpgrade.View);
            placeHolderSubView.AddSubview(SubViewSummary.View);

            // Applies the hidden flags for the initial step so that only one stacked page is
            // visible. The step guide colors are not set here.
            ShowSubView();

            // Closing the window ends the whole application rather than just hiding the window.
            Window.WillClose += (sender, e) =>
            {
                // Just exit for now.
                NSApplication.SharedApplication.Terminate(sender);
            };

            placeHolderBackButton.Activated += (sender, e) =>
            {
                // On the registry page, Back first walks back through the subpages. Only from the
                // MacCode subpage does it leave the page, decrementing UpgradeStep and re-enabling
                // Next.
                if (UpgradeStep == UpgradeStep.Registry && SubViewRegistry.SubpageType != RegistrySubpageType.MacCode)
                {
                    SubViewRegistry.SubpageType--;
                }
                else
                {
                    UpgradeStep--;
                    NextStepEnabled = true;
                }
            };
            placeHolderNextButton.Activated += (sender, e) =>
            {
                // The branches are tested in order. On the check page, a visible upgrade view
                // makes Next run the check page's upgrade. Otherwise an empty MacAddress keeps the
                // user on the page with a tip, and only then does the final else advance.
                if (UpgradeStep == UpgradeStep.Check && !SubViewCheck.GetUpgradeViewHidden())
                {
                    SubViewCheck.Upgrade_Execute();
                }
                else if (UpgradeStep == UpgradeStep.Check && String.IsNullOrEmpty(MacAddress))
                {
                    // The view's hidden flag is toggled off and on before the tip is set.
                    SubViewCheck.View.Hidden = true;
                    SubViewCheck.View.Hidden = false;
                    SubViewCheck.Tips = LanguageManage.Instance.GetDefines("Content_Tips_WaitConnectWifi");
                }
                else if (UpgradeStep == UpgradeStep.Registry && SubViewRegistry.SubpageType != RegistrySubpageType.RegistryCode)
                {
                    // Registry subpages before RegistryCode advance one subpage at a time without
                    // leaving the step.
                    SubViewRegistry.SubpageType++;
                }
                else if (UpgradeStep == UpgradeStep.Registry && SubViewRegistry.SubpageType == RegistrySubpageType.RegistryCode)
                {
                    var registryCode = SubViewRegistry.RegistryCode;

                    // if registration code is empty, no further step!
                    if (String.IsNullOrEmpty(registryCode))
                    {
                        // An empty or null registry code shows an error and returns early, which
                        // also skips the Summary button switch below.
                        SubViewRegistry.ErrorTips = LanguageManage.Instance.GetDefines("Content_RegistryCode_NotEmpty");
                        return;
                    }
                    
                    UpgradeStep++;
                }
                // Skip this step if user don't need FW upgrade
                else if (UpgradeStep == UpgradeStep.Upgrade && !SubViewUpgrade.UpgradeViewHidden)
                {
                    // On the upgrade page, a visible upgrade view makes Next start the upgrade
                    // instead of advancing. When that view is hidden, the final else moves
                    // straight on.
                    SubViewUpgrade.Upgrade_Execute();
                }
                else
                {
                    UpgradeStep++;
                }
                // This runs after whichever branch was taken. Once Summary is reached, only Exit
                // is shown and Back is disabled, so the user cannot step back out of the finished
                // wizard.
                if (UpgradeStep == UpgradeStep.Summary)
                {
                    ButtonVisibilityType = ButtonType.Exit;
                    BackStepEnabled = false;
                }
            };
            placeHolderNextRegistrySubpageButton.Activated += (sender, e) =>
            {
                // This button only advances the registry subpage. It never changes UpgradeStep and
                // has no empty-code check.
                SubViewRegistry.SubpageType++;
            };
            placeHolderExitButton.Activated += (sender, e) =>
            {
                // Just exit for now.
                NSApplication.SharedApplication.Terminate(sender);
            };
        }

        private void InitWindow()
        {
            InvokeOnMainThread(() =>
            {
                // Every visible string is looked up by key from LanguageManage. Both Next buttons
                // share one key.
                Window.Title = LanguageManage.Instance.GetDefines("MainWindow_WindowTitle");

                placeHolderNextButton.Title = LanguageManage.Instance.GetDefines("ButtonContent_Next");
                placeHolderNextRegistrySubpageButton.Title = LanguageManage.Instance.GetDefines("ButtonContent_Next");
                placeHolderExitButton.Title = LanguageManage.Instance.GetDefines("ButtonContent_Exit");
                placeHolderBackButton.Title = LanguageManage.Instance.GetDefines("ButtonContent_Back");

                viewLabelIntro.StringValue = LanguageManage.Instance.GetDefines("MainWindow_LabelContent_Intro");
                viewLabelCheck.StringValue = LanguageManage.Instance.GetDefines("MainWindow_LabelContent_Check");
                viewLabelRegistry.StringValue = LanguageManage.Instance.GetDefines("MainWindow_LabelContent_Registry");
                viewLabelUpgrade.StringValue = LanguageManage.Instance.GetDefines("MainWindow_LabelContent_Upgrade");
                viewLabelSummary.StringValue = LanguageManage.Instance.GetDefines("MainWindow_LabelContent_Summary");
            });
        }

        private void ShowSubView()
        {
            InvokeOnMainThread(() =>
            {
                // Each page is hidden unless it matches the current step, so at most one page is
                // visible. For an out-of-range step, all five are hidden.
                SubViewIntro.View.Hidden = UpgradeStep != UpgradeStep.Intro;
                SubViewCheck.View.Hidden = UpgradeStep != UpgradeStep.Check;
                SubViewRegistry.View.Hidden = UpgradeStep != UpgradeStep.Registry;
                SubViewUpgrade.View.Hidden = UpgradeStep != UpgradeStep.Upgrade;
                SubViewSummary.View.Hidden = UpgradeStep != UpgradeStep.Summary;
            });
        }

        private void ShowUpgradeStepGuide()
        {
            InvokeOnMainThread(() =>
            {
                // Steps up to and including the current one are drawn as reached and later ones as
                // pending. For example, on Registry the Intro, Check and Registry pairs are blue
                // and the Upgrade and Summary pairs are gray. Any value not listed leaves all five
                // gray.
                switch (UpgradeStep)
                {
                    case UpgradeStep.Intro:
                        viewIconIntro.FillColor = NSColor.SystemBlueColor;
                        viewLabelIntro.TextColor = NSColor.LabelColor;
                        viewIconCheck.FillColor = NSColor.SystemGrayColor;
                        viewLabelCheck.TextColor = NSColor.SystemGrayColor;
                        viewIconRegistry.FillColor = NSColor.SystemGrayColor;
                        viewLabelRegistry.TextColor = NSColor.SystemGrayColor;
                        viewIconUpgrade.FillColor = NSColor.SystemGrayColor;
                        viewLabelUpgrade.TextColor = NSColor.SystemGrayColor;
                        viewIconSummary.FillColor = NSColor.SystemGrayColor;
                        viewLabelSummary.TextColor = NSColor.SystemGrayColor;
                        break;
                    case UpgradeStep.Check:
                        viewIconIntro.FillColor = NSColor.SystemBlueColor;
                        viewLabelIntro.TextColor = NSColor.LabelColor;
                        viewIconCheck.FillColor = NSColor.SystemBlueColor;
                        viewLabelCheck.TextColor = NSColor.LabelColor;
                        viewIconRegistry.FillColor = NSColor.SystemGrayColor;
                        viewLabelRegistry.TextColor = NSColor.SystemGrayColor;
                        viewIconUpgrade.FillColor = NSColor.SystemGrayColor;
                        viewLabelUpgrade.TextColor = NSColor.SystemGrayColor;
                        viewIconSummary.FillColor = NSColor.SystemGrayColor;
                        viewLabelSummary.TextColor = NSColor.SystemGrayColor;
                        break;
                    case UpgradeStep.Registry:
                        viewIconIntro.FillColor = NSColor.SystemBlueColor;
                        viewLabelIntro.TextColor = NSColor.LabelColor;
                        viewIconCheck.FillColor = NSColor.SystemBlueColor;
                        viewLabelCheck.TextColor = NSColor.LabelColor;
                        viewIconRegistry.FillColor = NSColor.SystemBlueColor;
                        viewLabelRegistry.TextColor = NSColor.LabelColor;
                        viewIconUpgrade.FillColor = NSColor.SystemGrayColor;
                        viewLabelUpgrade.TextColor = NSColor.SystemGrayColor;
                        viewIconSummary.FillColor = NSColor.SystemGrayColor;
                        viewLabelSummary.TextColor = NSColor.SystemGrayColor;
                        break;
                    case UpgradeStep.Upgrade:
                        viewIconIntro.FillColor = NSColor.SystemBlueColor;
                        viewLabelIntro.TextColor = NSColor.LabelColor;
                        viewIconCheck.FillColor = NSColor.SystemBlueColor;
                        viewLabelCheck.TextColor = NSColor.LabelColor;
                        viewIconRegistry.FillColor = NSColor.SystemBlueColor;
                        viewLabelRegistry.TextColor = NSColor.LabelColor;
                        viewIconUpgrade.FillColor = NSColor.SystemBlueColor;
                        viewLabelUpgrade.TextColor = NSColor.LabelColor;
                        viewIconSummary.FillColor = NSColor.SystemGrayColor;
                        viewLabelSummary.TextColor = NSColor.SystemGrayColor;
                        break;
                    case UpgradeStep.Summary:
                        viewIconIntro.FillColor = NSColor.SystemBlueColor;
                        viewLabelIntro.TextColor = NSColor.LabelColor;
                        viewIconCheck.FillColor = NSColor.SystemBlueColor;
                        viewLabelCheck.TextColor = NSColor.LabelColor;
                        viewIconRegistry.FillColor = NSColor.SystemBlueColor;
                        viewLabelRegistry.TextColor = NSColor.LabelColor;
                        viewIconUpgrade.FillColor = NSColor.SystemBlueColor;
                        viewLabelUpgrade.TextColor = NSColor.LabelColor;
                        viewIconSummary.FillColor = NSColor.SystemBlueColor;
                        viewLabelSummary.TextColor = NSColor.LabelColor;
                        break;
                    default:
                        viewIconIntro.FillColor = NSColor.SystemGrayColor;
                        viewLabelIntro.TextColor = NSColor.SystemGrayColor;
                        viewIconCheck.FillColor = NSColor.SystemGrayColor;
                        viewLabelCheck.TextColor = NSColor.SystemGrayColor;
                        viewIconRegistry.FillColor = NSColor.SystemGrayColor;
                        viewLabelRegistry.TextColor = NSColor.SystemGrayColor;
                        viewIconUpgrade.FillColor = NSColor.SystemGrayColor;
                        viewLabelUpgrade.TextColor = NSColor.SystemGrayColor;
                        viewIconSummary.FillColor = NSColor.SystemGrayColor;
                        viewLabelSummary.TextColor = NSColor.SystemGrayColor;
                        break;
                }
            });
        }
    }
}
