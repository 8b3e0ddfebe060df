/*
 * Declares the SubViewRegistry view class, registered under its Objective-C name, together with
 * the outlet half of SubViewRegistryController. That half consists of the controls the nib loader
 * connects for the registration page, and a method that disposes and clears them.
 */
using System;
using AppKit;
using Foundation;

namespace QuadaVel.ProPlusUpdater
{
	/// <summary>
	/// The controller's View property casts its root view to this type, so the nib's root view must
	/// be of this class.
	/// </summary>
	[Register ("SubViewRegistry")]
	public class SubViewRegistry : NSView
	{
		#region Constructors
        // Called when created from unmanaged code
        public SubViewRegistry (IntPtr handle) : base (handle)
        {
            // Initialize is empty, so both construction paths add nothing beyond the base view.
            Initialize ();
        }
        
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SubViewRegistry (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		private void Initialize ()
		{
		}
		#endregion
	}

    [Register("SubViewRegistryController")]
	partial class SubViewRegistryController
	{
		/// <summary>
		/// Copy button that places the MAC field's text on the general pasteboard.
		/// </summary>
		[Outlet]
		AppKit.NSButton placeHolderButtonCopy { get; set; }

        /// <summary>
        /// Buy sub-view, visible when SubpageType is BuyRegistryCode.
        /// </summary>
        [Outlet]
		AppKit.NSView placeHolderBuyView { get; set; }

        /// <summary>
        /// Label behind the controller's ErrorTips, which is cleared on each appearance.
        /// </summary>
        [Outlet]
		AppKit.NSTextField placeHolderLabelErrorTips { get; set; }

        [Outlet]
		AppKit.NSTextField placeHolderLabelGetRegCode { get; set; }

        /// <summary>
        /// Receives the step-1 instruction text.
        /// </summary>
        [Outlet]
		AppKit.NSTextField placeHolderLabelMacAddress { get; set; }

        [Outlet]
		AppKit.NSTextField placeHolderLabelVisit { get; set; }

        [Outlet]
		AppKit.NSTextField placeHolderLabelWriteRegCode { get; set; }

        /// <summary>
        /// MAC sub-view, visible when SubpageType is MacCode.
        /// </summary>
        [Outlet]
		AppKit.NSView placeHolderMacAddressView { get; set; }

        /// <summary>
        /// Failure note shown only while the main window controller has no MAC.
        /// </summary>
        [Outlet]
		AppKit.NSTextField placeHolderMacCodeErrorTips { get; set; }

        /// <summary>
        /// Box that hosts the three sub-views added in InitWindow.
        /// </summary>
        [Outlet]
		AppKit.NSBox placeHolderSubView { get; set; }

        /// <summary>
        /// Filled from the main window controller's MacAddress on each appearance.
        /// </summary>
        [Outlet]
		AppKit.NSTextField placeHolderTextBoxMacAddress { get; set; }

        /// <summary>
        /// Backs RegistryCode in both directions.
        /// </summary>
        [Outlet]
		AppKit.NSTextField placeHolderTextBoxRegCode { get; set; }

        /// <summary>
        /// Its trimmed title is what gets launched when the button is clicked.
        /// </summary>
        [Outlet]
		AppKit.NSButton placeHolderTextButtonWebsite { get; set; }

        [Outlet]
		AppKit.NSTextField placeHolderWelcome { get; set; }

        /// <summary>
        /// Write sub-view, visible when SubpageType is RegistryCode.
        /// </summary>
        [Outlet]
		AppKit.NSView placeHolderWriteView { get; set; }
		
		/// <summary>
		/// Disposes each outlet that is set, then nulls it. Outlets that are already null are
		/// skipped, so calling this twice is harmless.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (placeHolderButtonCopy != null) {
				placeHolderButtonCopy.Dispose ();
				placeHolderButtonCopy = null;
			}
			if (placeHolderBuyView != null) {
				placeHolderBuyView.Dispose ();
				placeHolderBuyView = null;
			}
			if (placeHolderLabelErrorTips != null) {
				placeHolderLabelErrorTips.Dispose ();
				placeHolderLabelErrorTips = null;
			}
			if (placeHolderLabelGetRegCode != null) {
				placeHolderLabelGetRegCode.Dispose ();
				placeHolderLabelGetRegCode = null;
			}
			if (placeHolderLabelMacAddress != null) {
				placeHolderLabelMacAddress.Dispose ();
				placeHolderLabelMacAddress = null;
			}
			if (placeHolderLabelVisit != null) {
				placeHolderLabelVisit.Dispose ();
				placeHolderLabelVisit = null;
			}
			if (placeHolderLabelWriteRegCode != null) {
				placeHolderLabelWriteRegCode.Dispose ();
				placeHolderLabelWriteRegCode = null;
			}
			if (placeHolderMacAddressView != null) {
				placeHolderMacAddressView.Dispose ();
				placeHolderMacAddressView = null;
			}
			if (placeHolderSubView != null) {
				placeHolderSubView.Dispose ();
				placeHolderSubView = null;
			}
			if (placeHolderTextBoxMacAddress != null) {
				placeHolderTextBoxMacAddress.Dispose ();
				placeHolderTextBoxMacAddress = null;
			}
			if (placeHolderTextBoxRegCode != null) {
				placeHolderTextBoxRegCode.Dispose ();
				placeHolderTextBoxRegCode = null;
			}
			if (placeHolderTextButtonWebsite != null) {
				placeHolderTextButtonWebsite.Dispose ();
				placeHolderTextButtonWebsite = null;
			}
			if (placeHolderWelcome != null) {
				placeHolderWelcome.Dispose ();
				placeHolderWelcome = null;
			}
			if (placeHolderWriteView != null) {
				placeHolderWriteView.Dispose ();
				placeHolderWriteView = null;
			}
			// The MAC error label is released last, after the other outlets.
			if (placeHolderMacCodeErrorTips != null) {
				placeHolderMacCodeErrorTips.Dispose ();
				placeHolderMacCodeErrorTips = null;
			}
		}
	}
}
