/*
 * Process entry point: initializes Cocoa, then runs the application's event loop until it quits.
 */
using AppKit;

namespace QuadaVel.ProPlusUpdater
{
	class MainClass 
	{
		static void Main(string[] args)
		{
			NSApplication.Init ();
			NSApplication.Main(args); 
		}
	}
}
