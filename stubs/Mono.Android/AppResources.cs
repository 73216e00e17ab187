// A plain stand-in for Android's runtime (Mono.Android), not Xamarin's code: the app's resources, read from
// the Resources folder beside the app's assembly, their ids from the app's own Resource class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Views;

namespace Android.App
{
    internal static class AppResources
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        private static readonly Dictionary<Assembly, Dictionary<string, string>> s_strings = new Dictionary<Assembly, Dictionary<string, string>>();

        private static Type Kind(Assembly app, string kind)
        {
            Type resource = app.GetTypes().First(t => t.Name == "Resource" && !t.IsNested);
            return resource.GetNestedType(kind);
        }

        /// <summary>
        /// The name of a resource id of that kind (Id, Layout, Menu, String), null if the app has none
        /// </summary>
        public static string Name(Assembly app, string kind, int id)
        {
            FieldInfo field = Kind(app, kind).GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id);
            return field == null ? null : field.Name;
        }

        /// <summary>
        /// The id of a named resource of that kind, 0 if the app has none
        /// </summary>
        public static int Id(Assembly app, string kind, string name)
        {
            FieldInfo field = Kind(app, kind).GetField(name);
            return field == null ? 0 : (int)field.GetRawConstantValue();
        }

        public static XElement Load(Assembly app, string folder, string name)
        {
            string path = Path.Combine(Path.GetDirectoryName(app.Location), "Resources", folder, name);
            return XElement.Load(File.Exists(path + ".axml") ? path + ".axml" : path + ".xml");
        }

        public static string String(Assembly app, string name)
        {
            lock (s_strings)
            {
                Dictionary<string, string> strings;
                if (!s_strings.TryGetValue(app, out strings))
                {
                    strings = Load(app, "values", "Strings").Elements("string").ToDictionary(s => (string)s.Attribute("name"), s => s.Value);
                    s_strings[app] = strings;
                }
                return strings[name];
            }
        }

        /// <summary>
        /// An attribute's value, with @string/NAME resolved
        /// </summary>
        public static string Attribute(Assembly app, XElement element, string name)
        {
            string value = (string)element.Attribute(XName.Get(name, AndroidNamespace));
            if (value != null && value.StartsWith("@string/"))
            {
                return String(app, value.Substring("@string/".Length));
            }
            return value;
        }

        /// <summary>
        /// The id that an android:id="@+id/NAME" names
        /// </summary>
        public static int IdAttribute(Assembly app, XElement element)
        {
            string value = Attribute(app, element, "id");
            return value == null ? View.NoId : Id(app, "Id", value.Substring(value.IndexOf('/') + 1));
        }
    }
}
