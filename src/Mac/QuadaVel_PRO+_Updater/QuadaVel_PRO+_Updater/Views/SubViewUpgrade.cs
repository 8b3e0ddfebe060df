using System;
using AppKit;
using Foundation;

namespace QuadaVel.ProPlusUpdater
{
	/// <summary>
	/// Registered under this name so the XIB can create it. It holds no logic.
	/// </summary>
	[Register ("SubViewUpgrade")]
	public class SubViewUpgrade : NSView
	{
		#region Constructors

		// Called when created from unmanaged code
		public SubViewUpgrade (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SubViewUpgrade (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		private void Initialize ()
		{
		}

		#endregion
	}
}
