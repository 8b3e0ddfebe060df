using System;
using Foundation;
using AppKit;

namespace QuadaVel.ProPlusUpdater
{
	/// <summary>
	/// Register exposes this view to the Objective-C runtime so the nib can create it by this name.
	/// </summary>
	[Register ("SubViewIntro")]
	public class SubViewIntro : NSView
	{
		#region Constructors

		// Called when created from unmanaged code
		public SubViewIntro (IntPtr handle) : base(handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SubViewIntro (NSCoder coder) : base(coder)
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
