// A plain stand-in for Android's runtime (Mono.Android), not Xamarin's code: Android.Preferences.
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android.Preferences
{
    public class PreferenceManager
    {
        private static readonly SharedPreferences s_defaultSharedPreferences = new SharedPreferences();

        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return s_defaultSharedPreferences;
        }

        internal static SharedPreferences Default
        {
            get { return s_defaultSharedPreferences; }
        }
    }

    internal class Preference
    {
        public string m_key;
        public string m_title;
        public string m_summary;
        public string m_defaultValue;
    }

    public class PreferenceActivity : Activity
    {
        internal readonly List<Preference> m_preferences = new List<Preference>();

        /// <summary>
        /// Shows the preferences of the preference screen with that Resource.Layout id
        /// </summary>
        public void AddPreferencesFromResource(int preferencesResId)
        {
            Assembly app = GetType().Assembly;
            XElement screen = AppResources.Load(app, "layout", AppResources.Name(app, "Layout", preferencesResId));
            // Only the screen's direct children are read, with four attributes each, and nothing
            // is shown, whereas Android also builds the preferences nested in categories and
            // displays the screen.
            foreach (XElement element in screen.Elements())
            {
                m_preferences.Add(new Preference
                {
                    m_key = AppResources.Attribute(app, element, "key"),
                    m_title = AppResources.Attribute(app, element, "title"),
                    m_summary = AppResources.Attribute(app, element, "summary"),
                    m_defaultValue = AppResources.Attribute(app, element, "defaultValue")
                });
            }
        }
    }
}
