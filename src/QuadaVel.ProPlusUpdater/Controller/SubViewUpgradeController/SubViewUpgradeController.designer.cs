// WARNING
//
// This file has been generated automatically by Xamarin Studio to store outlets and
// actions made in the UI designer. If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using Foundation;
using System.CodeDom.Compiler;

namespace QuadaVel.ProPlusUpdater
{
	partial class SubViewUpgradeController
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
		AppKit.NSTextField placeHolderWecome { get; set; }

		void ReleaseDesignerOutlets ()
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

			if (placeHolderWecome != null) {
				placeHolderWecome.Dispose ();
				placeHolderWecome = null;
			}
		}
	}
}
