// Part of the stand-in for Xamarin.Mac: loads the project's XIB files (Interface Builder's XML) the way
// a nib loads on macOS. Not Xamarin's code; written from the wizard's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Foundation;

namespace AppKit
{
    static class NibLoader
    {
        static readonly Dictionary<string, Type> ElementTypes = new Dictionary<string, Type>
        {
            ["customObject"] = typeof(NSObject),
            ["window"] = typeof(NSWindow),
            ["view"] = typeof(NSView),
            ["customView"] = typeof(NSView),
            ["textField"] = typeof(NSTextField),
            ["button"] = typeof(NSButton),
            ["box"] = typeof(NSBox),
            ["progressIndicator"] = typeof(NSProgressIndicator),
        };

        // Creates every object of <name>.xib, connects the outlets, then wakes the owner and the objects.
        public static void Load(string nibName, NSObject owner)
        {
            var xib = XDocument.Load(Path.Combine(NSBundle.MainBundle.ResourcePath, nibName + ".xib"));
            var objects = new Dictionary<string, NSObject>();
            foreach (var element in xib.Root.Element("objects").Elements())
            {
                Create(element, objects);
            }
            objects["-2"] = owner;
            foreach (var outlet in xib.Descendants("outlet"))
            {
                var source = objects[(string)outlet.Parent.Parent.Attribute("id")];
                Connect(source, (string)outlet.Attribute("property"), objects[(string)outlet.Attribute("destination")]);
            }
            foreach (var obj in objects.Values)
            {
                obj.AwakeFromNib();
            }
        }

        // A placeholder (File's Owner, First Responder, Application) has a negative id and is not created.
        static NSObject Create(XElement element, Dictionary<string, NSObject> objects)
        {
            var id = (string)element.Attribute("id");
            if (id.StartsWith("-"))
                return null;
            var customClass = (string)element.Attribute("customClass");
            var type = customClass == null ? ElementTypes[element.Name.LocalName] : RegisteredType(customClass);
            // A plain object is made with init, a view or window with initWithCoder:.
            var obj = element.Name.LocalName == "customObject" ? (NSObject)Activator.CreateInstance(type, true)
                : (NSObject)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { new NSCoder(element) }, null);
            objects[id] = obj;
            var children = element.Elements("subviews").Elements()
                .Concat(element.Elements("view").Where(v => (string)v.Attribute("key") == "contentView"));
            foreach (var child in children)
            {
                var view = (NSView)Create(child, objects);
                if (obj is NSWindow window)
                    window.SetContentView(view);
                else
                    ((NSView)obj).AddSubview(view);
            }
            return obj;
        }

        static Type RegisteredType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Xamarin.Mac"))
                .SelectMany(a => a.GetTypes())
                .First(t => t.GetCustomAttribute<RegisterAttribute>(false)?.Name == name);
        }

        // Outlets are the owner's [Outlet] properties, or Cocoa's own: window, view, delegate.
        static void Connect(NSObject source, string property, NSObject destination)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = source.GetType(); type != null; type = type.BaseType)
            {
                var p = type.GetProperty(property, flags) ?? type.GetProperty(char.ToUpper(property[0]) + property.Substring(1), flags);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(source, destination);
                    return;
                }
            }
            throw new MissingMemberException(source.GetType().Name, property);
        }
    }
}
