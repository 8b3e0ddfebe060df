/*
 * Controller for the first wizard page. Once its outlets are connected, it fills the welcome and
 * tips labels from LanguageManage, and each time the page appears it reaches the main window
 * controller through the static AppDelegate.mainWindowController to disable the Back button.
 */
using System;
using AppKit;
using Foundation;
using QuadaVel.ProPlusUpdater.Class;

namespace QuadaVel.ProPlusUpdater
{
    [Register("SubViewIntroController")]
    public class SubViewIntroController : NSViewController
    {
        [Outlet]
        private NSTextField placeHolderTips { get; set; }
        [Outlet]
        private NSTextField placeHolderWelcome { get; set; }
        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // Intro is the first step, so there is nothing to go back to. This relies on
            // AppDelegate.mainWindowController being assigned before the page first appears.
            AppDelegate.mainWindowController.BackStepEnabled = false;
        }

        /// <summary>
        /// Only forwards to the base class; leaving the page does not re-enable Back.
        /// </summary>
        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
        }

        /// <summary>
        /// Disposes the two label outlets and nulls them, so repeated calls skip released ones.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (placeHolderWelcome != null)
            {
                placeHolderWelcome.Dispose();
                placeHolderWelcome = null;
            }
            if (placeHolderTips != null)
            {
                placeHolderTips.Dispose();
                placeHolderTips = null;
            }
        }
        #region Constructors

        // Called when created from unmanaged code
        public SubViewIntroController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public SubViewIntroController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file
        public SubViewIntroController() : base("SubViewIntro", NSBundle.MainBundle)
        {
            // Loads the SubViewIntro nib from the main bundle.
            Initialize();
        }

        // Shared initialization code
        private void Initialize()
        {
        }
        #endregion

        // strongly typed view accessor
        public new SubViewIntro View
        {
            get
            {
                // Direct cast, so a root view of any other class throws InvalidCastException.
                return (SubViewIntro)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Runs after base.AwakeFromNib, when the label outlets are connected and can take
            // their text.
            InitWindow();
        }

        private void InitWindow()
        {
            // Marshals the label updates onto the main thread.
            InvokeOnMainThread(() =>
            {
                placeHolderWelcome.StringValue = LanguageManage.Instance.GetDefines("SubViewIntro_LabelContent_Welcome");
                placeHolderTips.StringValue = LanguageManage.Instance.GetDefines("SubViewIntro_LabelContent_Tips");
            });
        }
    }
}
