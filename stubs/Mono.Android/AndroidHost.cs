// A plain stand-in for Android's runtime (Mono.Android), not Xamarin's code: the host's part. It starts the
// app's launcher activity on one UI thread and takes typed actions in place of a touch screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class AndroidHost
    {
        public const string Usage = "typed actions: click ID | menu ID | set KEY VALUE | back | rotate | show | quit";

        internal static AndroidHost Current;
        internal static TextWriter Out = Console.Out;

        private readonly List<Activity> m_activities = new List<Activity>();

        public AndroidHost(TextWriter output)
        {
            Out = TextWriter.Synchronized(output);
            Current = this;
        }

        /// <summary>
        /// The assembly of the folder's app: the one with an activity marked MainLauncher
        /// </summary>
        public static Assembly FindApp(string folder)
        {
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                try
                {
                    Assembly assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                    if (Launcher(assembly) != null)
                    {
                        return assembly;
                    }
                }
                catch (Exception)
                {
                    // not an app
                }
            }
            return null;
        }

        static Type Launcher(Assembly app)
        {
            return app.GetTypes().FirstOrDefault(t =>
            {
                ActivityAttribute activity = t.GetCustomAttribute<ActivityAttribute>();
                return activity != null && activity.MainLauncher;
            });
        }

        /// <summary>
        /// Starts the UI thread and on it the app's launcher activity
        /// </summary>
        public void Start(Assembly app)
        {
            Looper.StartMainLooper(e => Out.WriteLine("exception: " + e));
            OnUiThread(() => Launch(Launcher(app), null));
        }

        /// <summary>
        /// Takes one typed action on the UI thread; false once it is quit
        /// </summary>
        public bool Type(string line)
        {
            string[] words = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            if (words[0] == "quit")
            {
                Looper.MainLooper.Quit();
                return false;
            }
            OnUiThread(() => Act(words));
            return true;
        }

        void OnUiThread(Action action)
        {
            ManualResetEventSlim done = new ManualResetEventSlim();
            Looper.MainLooper.Post(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    done.Set();
                }
            });
            done.Wait();
        }

        void Launch(Type type, Java.Lang.Object retained)
        {
            Activity activity = (Activity)Activator.CreateInstance(type);
            activity.m_lastNonConfigurationInstance = retained;
            m_activities.Add(activity);
            activity.PerformCreate();
        }

        internal void StartActivity(Type type)
        {
            // Only pauses the activity below. Android also stops it once the new one is shown.
            m_activities[m_activities.Count - 1].PerformPause();
            Launch(type, null);
        }

        void Act(string[] words)
        {
            if (m_activities.Count == 0)
            {
                Out.WriteLine("the app is closed");
                return;
            }
            Activity top = m_activities[m_activities.Count - 1];
            Assembly app = top.GetType().Assembly;
            string name = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "click":
                    Button button = top.FindViewById<View>(AppResources.Id(app, "Id", name)) as Button;
                    if (button != null)
                    {
                        button.PerformClick();
                        return;
                    }
                    break;
                case "menu":
                    MenuItem item = top.m_menu.m_items.Find(i => i.ItemId == AppResources.Id(app, "Id", name));
                    if (item != null)
                    {
                        top.OnPrepareOptionsMenu(top.m_menu);
                        top.OnOptionsItemSelected(item);
                        return;
                    }
                    break;
                case "set":
                    PreferenceActivity screen = top as PreferenceActivity;
                    if (screen != null && words.Length > 2 && screen.m_preferences.Exists(p => p.m_key == name))
                    {
                        PreferenceManager.Default.PutString(name, words[2]);
                        return;
                    }
                    break;
                case "back":
                    // There is no stop step here, whereas Android calls OnStop between the pause
                    // and the destroy.
                    top.PerformPause();
                    top.PerformDestroy(true);
                    m_activities.Remove(top);
                    if (m_activities.Count > 0)
                    {
                        m_activities[m_activities.Count - 1].PerformResume();
                    }
                    return;
                case "rotate":
                    // Called before the pause here, and the new OnCreate always gets null. Android
                    // calls it between stop and destroy and passes the new activity a saved
                    // Bundle.
                    Java.Lang.Object retained = top.OnRetainNonConfigurationInstance();
                    top.PerformPause();
                    top.PerformDestroy(false);
                    m_activities.Remove(top);
                    Launch(top.GetType(), retained);
                    return;
                case "show":
                    Show(top);
                    return;
            }
            Out.WriteLine("not understood: " + string.Join(" ", words));
            Out.WriteLine(Usage);
        }

        /// <summary>
        /// Prints the screen as text: a line a view, a table row on one line
        /// </summary>
        void Show(Activity top)
        {
            Out.WriteLine("== " + top.GetType().Name);
            PreferenceActivity screen = top as PreferenceActivity;
            if (screen != null)
            {
                foreach (Preference preference in screen.m_preferences)
                {
                    Out.WriteLine(preference.m_key + ": " + preference.m_title + " (" + preference.m_summary + ") = "
                        + PreferenceManager.Default.GetString(preference.m_key, preference.m_defaultValue));
                }
            }
            if (top.m_contentView != null)
            {
                Print(top.m_contentView, top.GetType().Assembly);
            }
        }

        void Print(View view, Assembly app)
        {
            ViewGroup group = view as ViewGroup;
            if (view is TableRow)
            {
                Out.WriteLine(string.Join(" | ", group.Children.Select(child => Describe(child, app))));
            }
            else if (group != null)
            {
                foreach (View child in group.Children)
                {
                    Print(child, app);
                }
            }
            else
            {
                Out.WriteLine(Describe(view, app));
            }
        }

        string Describe(View view, Assembly app)
        {
            TextView text = view as TextView;
            if (view is Button)
            {
                return "[" + AppResources.Name(app, "Id", view.Id) + "]";
            }
            if (text == null)
            {
                return "";
            }
            return text.TextColor.HasValue ? text.Text + " (" + text.TextColor.Value + ")" : text.Text;
        }
    }
}
