// Stand-in for Xamarin.Mac's AppKit (macOS only): just the types and members that the wizard
// calls, drawn with Mono's System.Windows.Forms. Not Xamarin's code; written from the wizard's callers.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSApplication : NSObject
    {
        public static NSApplication SharedApplication { get; private set; }

        public NSApplicationDelegate Delegate { get; set; }

        public static void Init()
        {
            SharedApplication = new NSApplication();
            MainThread = new Control();
            MainThread.CreateControl();
        }

        // Loads the main nib named in Info.plist, finishes launching, then runs the UI loop.
        public static void Main(string[] args)
        {
            var plist = XDocument.Load(Path.Combine(NSBundle.MainBundle.ContentsPath, "Info.plist"));
            var key = plist.Descendants("key").First(k => k.Value == "NSMainNibFile");
            NibLoader.Load(((XElement)key.NextNode).Value, SharedApplication);
            SharedApplication.Delegate?.DidFinishLaunching(new NSNotification());
            Application.Run();
        }

        // Ends the process with C's exit(), as AppKit does: no managed shutdown, whose finalizers crash
        // now and then while the UI still runs.
        public void Terminate(object sender)
        {
            exit(0);
        }

        [DllImport("libc")]
        static extern void exit(int status);
    }

    public class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification) { }
    }

    public class NSWindow : NSObject
    {
        internal readonly Form Form = new Form { FormBorderStyle = FormBorderStyle.FixedSingle, MaximizeBox = false };

        public event EventHandler WillClose;

        public NSWindow(IntPtr handle) : base(handle) { }

        public NSWindow(NSCoder coder)
        {
            Form.Text = (string)coder.Element.Attribute("title");
            Form.ClientSize = Size.Round(NSView.Decode(coder.Element, "contentRect").Size);
            Form.FormClosing += (sender, e) => WillClose?.Invoke(this, EventArgs.Empty);
        }

        public string Title
        {
            get { return Form.Text; }
            set { Form.Text = value; }
        }

        internal void SetContentView(NSView view)
        {
            Form.Controls.Add(view.Control);
        }

        public void Center()
        {
            // Only the start position is set in this stub, which Windows Forms applies when the
            // form is first shown; AppKit's center moves the window at once, even when it is
            // already on screen.
            Form.StartPosition = FormStartPosition.CenterScreen;
        }

        public void MakeKeyAndOrderFront(NSObject sender)
        {
            Form.Show();
            Form.Activate();
        }
    }

    public class NSWindowController : NSObject
    {
        readonly string _windowNibName;
        NSWindow _window;

        public NSWindowController(IntPtr handle) : base(handle) { }

        public NSWindowController(NSCoder coder) { }

        public NSWindowController(string windowNibName)
        {
            _windowNibName = windowNibName;
        }

        // The nib loads once, on the first use of the window.
        public NSWindow Window
        {
            get
            {
                if (_window == null && _windowNibName != null)
                {
                    NibLoader.Load(_windowNibName, this);
                }
                return _window;
            }
            set { _window = value; }
        }
    }

    public class NSViewController : NSObject
    {
        readonly string _nibName;
        NSView _view;

        public NSViewController(IntPtr handle) : base(handle) { }

        public NSViewController(NSCoder coder) { }

        public NSViewController(string nibNameOrNull, NSBundle nibBundleOrNull)
        {
            // The bundle argument is ignored in this stub, unlike AppKit, which looks for the nib
            // in that bundle, or in the main bundle when it is null.
            _nibName = nibNameOrNull;
        }

        // The nib loads once, on the first use of the view.
        public NSView View
        {
            get
            {
                if (_view == null && _nibName != null)
                {
                    NibLoader.Load(_nibName, this);
                }
                return _view;
            }
            set
            {
                _view = value;
                _view.Controller = this;
            }
        }

        // Called when the view becomes visible in a shown window, and when it stops being visible.
        public virtual void ViewDidAppear() { }

        public virtual void ViewDidDisappear() { }
    }

    public class NSView : NSObject
    {
        internal readonly Control Control;
        readonly RectangleF _frame;
        bool _hidden;
        bool _appeared;
        CALayer _layer;
        NSViewController _controller;

        public NSView(IntPtr handle) : base(handle)
        {
            Control = CreateControl(null);
        }

        public NSView(NSCoder coder)
        {
            Control = CreateControl(coder.Element);
            _frame = Decode(coder.Element, "frame");
            Control.Size = Size.Round(_frame.Size);
            Hidden = (string)coder.Element.Attribute("hidden") == "YES";
        }

        internal virtual Control CreateControl(XElement xib)
        {
            return new Panel();
        }

        internal static RectangleF Decode(XElement xib, string rectKey)
        {
            var rect = xib.Elements("rect").First(r => (string)r.Attribute("key") == rectKey);
            return new RectangleF((float)rect.Attribute("x"), (float)rect.Attribute("y"), (float)rect.Attribute("width"), (float)rect.Attribute("height"));
        }

        internal static NSColor DecodeColor(XElement xib, string colorKey)
        {
            var color = xib?.Elements("color").FirstOrDefault(c => (string)c.Attribute("key") == colorKey);
            var name = (string)color?.Attribute("name");
            return name == null ? null : (NSColor)typeof(NSColor).GetProperty(char.ToUpper(name[0]) + name.Substring(1)).GetValue(null);
        }

        internal NSViewController Controller
        {
            set
            {
                _controller = value;
                Control.VisibleChanged += (sender, e) =>
                {
                    if (Control.Visible == _appeared)
                        return;
                    _appeared = Control.Visible;
                    if (_appeared)
                        _controller.ViewDidAppear();
                    else
                        _controller.ViewDidDisappear();
                };
            }
        }

        public bool Hidden
        {
            get { return _hidden; }
            set
            {
                _hidden = value;
                Control.Visible = !value;
            }
        }

        public CALayer Layer => _layer ?? (_layer = new CALayer(Control));

        // Cocoa's origin is the bottom-left corner; the view added last is drawn on top.
        public void AddSubview(NSView aView)
        {
            var frame = aView._frame;
            Control.Controls.Add(aView.Control);
            aView.Control.Location = Point.Round(new PointF(frame.X, Control.Height - frame.Y - frame.Height));
            aView.Control.BringToFront();
        }
    }

    public class NSTextField : NSView
    {
        NSColor _textColor;

        public NSTextField(NSCoder coder) : base(coder)
        {
            var color = DecodeColor(coder.Element.Element("textFieldCell"), "textColor");
            if (color != null)
                TextColor = color;
        }

        // A text box where the XIB makes the field editable, else a label.
        internal override Control CreateControl(XElement xib)
        {
            var cell = xib.Element("textFieldCell");
            Control control = (string)cell.Attribute("editable") == "YES" ? (Control)new TextBox() : new Label();
            control.Text = (string)cell.Attribute("title") ?? "";
            return control;
        }

        public string StringValue
        {
            get { return Control.Text; }
            set { Control.Text = value; }
        }

        public NSColor TextColor
        {
            get { return _textColor; }
            set
            {
                _textColor = value;
                Control.ForeColor = value.Color;
            }
        }
    }

    public class NSButton : NSView
    {
        public event EventHandler Activated;

        public NSButton(NSCoder coder) : base(coder) { }

        internal override Control CreateControl(XElement xib)
        {
            var button = new Button { Text = (string)xib.Element("buttonCell").Attribute("title") ?? "" };
            button.Click += (sender, e) => Activated?.Invoke(this, EventArgs.Empty);
            return button;
        }

        public string Title
        {
            get { return Control.Text; }
            set { Control.Text = value; }
        }

        public bool Enabled
        {
            get { return Control.Enabled; }
            set { Control.Enabled = value; }
        }

        public void PerformClick(NSObject sender)
        {
            if (Enabled)
                Activated?.Invoke(this, EventArgs.Empty);
        }
    }

    public class NSBox : NSView
    {
        NSColor _fillColor;

        public NSBox(NSCoder coder) : base(coder)
        {
            var color = DecodeColor(coder.Element, "fillColor");
            if (color != null)
                FillColor = color;
        }

        public NSColor FillColor
        {
            get { return _fillColor; }
            set
            {
                _fillColor = value;
                Control.BackColor = value.Color;
            }
        }
    }

    public class NSProgressIndicator : NSView
    {
        public NSProgressIndicator(NSCoder coder) : base(coder) { }

        internal override Control CreateControl(XElement xib)
        {
            return new ProgressBar { Minimum = (int?)xib.Attribute("minValue") ?? 0, Maximum = (int?)xib.Attribute("maxValue") ?? 100 };
        }

        public double DoubleValue
        {
            // The value is cut to a whole number in this stub, unlike AppKit, which keeps it as a
            // double: 42.9 shows as 42.
            set { ((ProgressBar)Control).Value = (int)value; }
        }

        // A determinate bar has nothing to animate.
        public void StartAnimation(NSObject sender) { }
    }

    public class NSColor : NSObject
    {
        internal readonly Color Color;

        NSColor(Color color) { Color = color; }

        /// <summary>
        /// These colours are fixed values in this stub, unlike AppKit, whose system blue and label
        /// colours change with the appearance, such as dark mode.
        /// </summary>
        public static NSColor SystemBlueColor { get; } = new NSColor(Color.FromArgb(0, 122, 255));

        public static NSColor SystemGrayColor { get; } = new NSColor(Color.FromArgb(142, 142, 147));

        public static NSColor LabelColor { get; } = new NSColor(Color.Black);

        public CGColor CGColor => new CGColor(Color);
    }

    // The general pasteboard is the clipboard.
    public class NSPasteboard : NSObject
    {
        public static NSPasteboard GeneralPasteboard { get; } = new NSPasteboard();

        public void ClearContents()
        {
            Clipboard.Clear();
        }

        /// <summary>
        /// Declaring types does nothing in this stub, unlike AppKit, which clears the pasteboard
        /// and makes the given types the ones it holds.
        /// </summary>
        public void DeclareTypes(string[] newTypes, NSObject newOwner) { }

        public bool SetStringForType(string str, string type)
        {
            // The type is ignored in this stub, and the string goes to the clipboard as plain
            // text, whereas AppKit stores it under the given type.
            Clipboard.SetText(str);
            return true;
        }
    }
}

namespace CoreGraphics
{
    public class CGColor
    {
        internal readonly Color Color;

        internal CGColor(Color color) { Color = color; }
    }
}

namespace CoreAnimation
{
    public class CALayer
    {
        readonly Control _control;

        internal CALayer(Control control) { _control = control; }

        public CGColor BackgroundColor
        {
            set { _control.BackColor = value.Color; }
        }
    }
}
