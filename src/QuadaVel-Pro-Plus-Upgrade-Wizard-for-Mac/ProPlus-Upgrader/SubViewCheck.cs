using System;
using AppKit;
using Foundation;

namespace QuadaVel.ProPlusUpdater
{
	/// <summary>
	/// Register exposes this view to the Objective-C runtime so the nib can create it by this name.
	/// </summary>
	[Register ("SubViewCheck")]
	public class SubViewCheck : NSView
	{
		#region Constructors

		// Called when created from unmanaged code
		public SubViewCheck (IntPtr handle) : base(handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SubViewCheck (NSCoder coder) : base(coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion
	}
}
