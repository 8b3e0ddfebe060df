using System;
using AppKit;
using Foundation;

namespace QuadaVel.ProPlusUpdater
{
	/// <summary>
	/// Register exposes this class to the Objective-C runtime as MainWindow, the name the nib uses
	/// to create the window.
	/// </summary>
	[Register ("MainWindow")]
	public class MainWindow : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public MainWindow (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public MainWindow (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}


		#endregion

		void ReleaseDesignerOutlets ()
		{

		}
	}
}
