/*
 * Registers a native-backed NSView subclass for the summary layout so it can be created either
 * from an existing native handle or decoded from a nib coder.
 */
using AppKit;
using Foundation;
using System;

namespace QuadaVel.ProPlusUpdater
{
    [Register ("SubViewSummary")]
    public partial class SubViewSummary : NSView
    {
        public SubViewSummary (IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        [Export ("initWithCoder:")]
        public SubViewSummary (NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        
        void Initialize ()
        {
        }
    }
}
