/*
 * Stand-in for the Android device itself: what it shows is printed (and kept for tests), its screen
 * size, connectivity and enabled accessibility services come from DEVICE_SCREEN, DEVICE_OFFLINE and
 * DEVICE_ACCESSIBILITY, its screen holds pixels that media projections mirror, and the app's
 * package is the assembly that Setup lives in, named by the AndroidManifest.xml beside it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;

namespace Android
{
    public static class Device
    {
        public const int DensityDpi = 420;

        public static readonly ConcurrentQueue<string> Printed = new ConcurrentQueue<string>();
        public static Assembly AppAssembly { get; set; }

        internal static readonly List<Action> Mirrors = new List<Action>();
        internal static readonly Dictionary<Type, Service> RunningServices = new Dictionary<Type, Service>();
        static int[] _pixels = new int[0];

        public static void Print(string line)
        {
            Printed.Enqueue(line);
            Console.WriteLine(line);
        }

        /// <summary>Replaces the file whole, so a process that ends meanwhile leaves the old or the new text.</summary>
        public static void WriteFile(string path, string text)
        {
            File.WriteAllText(path + ".new", text);
            File.Move(path + ".new", path, true);
        }

        public static (int Width, int Height) Screen
        {
            get
            {
                var size = (Environment.GetEnvironmentVariable("DEVICE_SCREEN") ?? "1080x2340").Split('x');
                return (int.Parse(size[0]), int.Parse(size[1]));
            }
        }

        public static bool Offline => Environment.GetEnvironmentVariable("DEVICE_OFFLINE") == "1";
        public static string EnabledAccessibilityServices => Environment.GetEnvironmentVariable("DEVICE_ACCESSIBILITY");

        static XElement Manifest => XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;
        public static string PackageName => (string)Manifest.Attribute("package");
        public static string VersionName => (string)Manifest.Attributes().First(a => a.Name.LocalName == "versionName");

        /// <summary>The screen's pixels as ARGB, row by row at the current screen size.</summary>
        public static int[] Pixels
        {
            get
            {
                var (width, height) = Screen;
                if (_pixels.Length != width * height)
                    _pixels = new int[width * height];
                return _pixels;
            }
        }

        /// <summary>Paints one pixel; every mirror of the screen gets a new frame.</summary>
        public static void Draw(int x, int y, int argb)
        {
            Pixels[y * Screen.Width + x] = argb;
            lock (Mirrors)
                Mirrors.ToList().ForEach(mirror => mirror());
        }

        /// <summary>A constant of the app's Resource class, e.g. ("color", "red_danger"); 0 when none.</summary>
        public static int ResourceId(string type, string name) =>
            (int?)ResourceClass(type)?.GetField(name)?.GetRawConstantValue() ?? 0;

        static Type ResourceClass(string type) =>
            AppAssembly?.GetTypes().FirstOrDefault(t => t.FullName.EndsWith("Resource+" + char.ToUpper(type[0]) + type.Substring(1)));

        /// <summary>The text of a value resource from the app's Resources/values files.</summary>
        public static string ResourceValue(string type, int id)
        {
            var name = ResourceClass(type).GetFields().First(f => (int)f.GetRawConstantValue() == id).Name;
            return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "values"), "*.xml")
                .SelectMany(file => XDocument.Load(file).Root.Elements(type))
                .First(e => (string)e.Attribute("name") == name).Value;
        }
    }
}
