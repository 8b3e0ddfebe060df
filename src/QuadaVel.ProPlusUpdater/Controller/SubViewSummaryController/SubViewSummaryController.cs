/*
 * Drives the final summary screen. When it is loaded from the SubViewSummary nib, it fills three
 * labels and a button with localized text from LanguageManage and makes the button open the
 * address its own title holds. The outlets are connected during nib loading, so the text is
 * applied in AwakeFromNib and not in a constructor.
 */
using AppKit;
using Foundation;
using QuadaVel.ProPlusUpdater;
using QuadaVel.ProPlusUpdater.Class;
using System;

namespace QuadaVel.ProPlusUpdater
{
    [Register ("SubViewSummaryController")]
    public partial class SubViewSummaryController : NSViewController
    {

		public SubViewSummaryController (IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        [Export ("initWithCoder:")]
        public SubViewSummaryController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        /// <summary>
        /// Builds the controller from the SubViewSummary nib in the main bundle; the outlets stay
        /// null until that nib loads.
        /// </summary>
        public SubViewSummaryController () : base ("SubViewSummary", NSBundle.MainBundle)
        {
            Initialize ();
        }
        
        void Initialize ()
        {
        }
        
        //strongly typed view accessor
        public new SubViewSummary View {
            get {
                // The cast throws if the nib's root view is not a SubViewSummary.
                return (SubViewSummary)base.View;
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
            // AppKit controls must only be touched on the main thread, so every label and button
            // update is marshalled there.
            this.InvokeOnMainThread(() =>
            {
                placeHolderWelcome.StringValue = LanguageManage.Instance.GetDefines("SubViewSummary_LabelContent_Welcome");
                placeHolderTips.StringValue= LanguageManage.Instance.GetDefines("SubViewSummary_LabelContent_Success");
                placeHolderLabelVisit.StringValue = LanguageManage.Instance.GetDefines("SubViewRegistry_LabelContent_Access");
                placeHolderButtonWebsite.Title = LanguageManage.Instance.GetDefines("SubViewSummary_LabelContent_PlusClientDownloadWebsite");
                placeHolderButtonWebsite.Activated += (sender, e) => {
                    // The trimmed button title is passed to Process.Start as the target, so the
                    // localized text for that key must itself be an openable address.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(placeHolderButtonWebsite.Title.Trim()));
                };
            });
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
        }



        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
        }

        #endregion

    }
}
