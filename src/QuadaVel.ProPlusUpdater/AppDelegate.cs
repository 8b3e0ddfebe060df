using AppKit;
using Foundation;
using System;
using QuadaVel.ProPlusUpdater.Class;
using System.Threading;

namespace QuadaVel.ProPlusUpdater
{
	[Register ("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		public static MainWindowController mainWindowController;
		Mutex mutex;
		public AppDelegate ()
		{
		}

		public override void DidFinishLaunching(NSNotification notification)
		{

		
            // Named mutex, owned at creation; isOk is false when another instance already holds
            // it, and that second instance exits. The field keeps it alive for the app's lifetime.
            mutex = new Mutex(true, "QuadaVel Pro Plus Update Warzid", out bool isOk);
			if (!isOk)
			{
				Environment.Exit(0);
			}
			Console.WriteLine("DidFinishLaunching {0}",DateTime.Now);
            Init();
            // Held in a static field so the sub-view controllers can reach it through
            // AppDelegate.mainWindowController.
            mainWindowController = new MainWindowController();
			mainWindowController.Window.Center();
			mainWindowController.Window.MakeKeyAndOrderFront(this);

        }
		private void Init()
		{
			InteractionAPIs.BaseUriString = "http://" + UserDefaults.Instance.DefaultIpAddr;
			// Socket.IO's long polling keeps HTTP connections to the device busy: Mono's default of two
			// per host left it unable to see the device leave or come back.
			System.Net.ServicePointManager.DefaultConnectionLimit = 10;
		}
	}
}
