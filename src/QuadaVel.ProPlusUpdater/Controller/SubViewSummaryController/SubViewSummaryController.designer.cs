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
	partial class SubViewSummaryController
	{
		[Outlet]
		AppKit.NSButton placeHolderButtonWebsite { get; set; }

		[Outlet]
		AppKit.NSTextField placeHolderLabelVisit { get; set; }

		[Outlet]
		AppKit.NSTextField placeHolderTips { get; set; }


		[Outlet]
		AppKit.NSTextField placeHolderWelcome { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (placeHolderTips != null) {
				placeHolderTips.Dispose ();
				placeHolderTips = null;
			}

			if (placeHolderWelcome != null) {
				placeHolderWelcome.Dispose ();
				placeHolderWelcome = null;
			}

			if (placeHolderLabelVisit != null) {
				placeHolderLabelVisit.Dispose ();
				placeHolderLabelVisit = null;
			}

			if (placeHolderButtonWebsite != null) {
				placeHolderButtonWebsite.Dispose ();
				placeHolderButtonWebsite = null;
			}
		}
	}
}
