using AppKit;
using Foundation;

namespace QuadaVel.ProPlusUpdater
{
	[Register ("SubViewCheckController")]
	partial class SubViewCheckController
	{
		[Outlet]
		AppKit.NSTextField placeHolderLabelErrorTips { get; set; }

		[Outlet]
		AppKit.NSTextField placeHolderLabelTips { get; set; }

		[Outlet]
		AppKit.NSProgressIndicator placeHolderProgress { get; set; }

        [Outlet]
		AppKit.NSView placeHolderUpgradeView { get; set; }

        [Outlet]
		AppKit.NSTextField placeHolderWelcome { get; set; }
		
		private void ReleaseDesignerOutlets()
		{
			if (placeHolderLabelErrorTips != null) {
				placeHolderLabelErrorTips.Dispose ();
				placeHolderLabelErrorTips = null;
			}
			if (placeHolderLabelTips != null) {
				placeHolderLabelTips.Dispose ();
				placeHolderLabelTips = null;
			}
			if (placeHolderProgress != null) {
				placeHolderProgress.Dispose ();
				placeHolderProgress = null;
			}
			if (placeHolderUpgradeView != null) {
				placeHolderUpgradeView.Dispose ();
				placeHolderUpgradeView = null;
			}
			if (placeHolderWelcome != null) {
				placeHolderWelcome.Dispose ();
				placeHolderWelcome = null;
			}
		}
	}
}
