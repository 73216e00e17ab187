// A plain stand-in for Android's runtime (Mono.Android), not Xamarin's code: Android.App.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        private string m_label;
        private bool m_mainLauncher;
        private string m_icon;

        public string Label
        {
            get { return m_label; }
            set { m_label = value; }
        }

        public bool MainLauncher
        {
            get { return m_mainLauncher; }
            set { m_mainLauncher = value; }
        }

        public string Icon
        {
            get { return m_icon; }
            set { m_icon = value; }
        }
    }

    public class Activity : Context
    {
        private static readonly Context s_applicationContext = new Context();
        private static readonly Dictionary<string, SharedPreferences> s_activityPreferences = new Dictionary<string, SharedPreferences>();

        private readonly Window m_window = new Window();
        internal Java.Lang.Object m_lastNonConfigurationInstance;
        internal View m_contentView;
        internal Menu m_menu;
        private bool m_finishing;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// True while it is destroyed for good, false while it is destroyed to be created again (a rotation)
        /// </summary>
        public bool IsFinishing
        {
            get { return m_finishing; }
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return false;
        }

        public virtual bool OnPrepareOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual Java.Lang.Object OnRetainNonConfigurationInstance()
        {
            return null;
        }

        public Java.Lang.Object LastNonConfigurationInstance
        {
            get { return m_lastNonConfigurationInstance; }
        }

        /// <summary>
        /// Ignores the feature and always returns true, unlike Android, which reports whether the
        /// feature is supported.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            return true;
        }

        public Window Window
        {
            get { return m_window; }
        }

        public Context ApplicationContext
        {
            get { return s_applicationContext; }
        }

        public MenuInflater MenuInflater
        {
            get { return new MenuInflater(this); }
        }

        /// <summary>
        /// Inflates Resources/layout/NAME.axml, NAME being the Resource.Layout field with that id
        /// </summary>
        public void SetContentView(int layoutResID)
        {
            Assembly app = GetType().Assembly;
            m_contentView = View.Inflate(this, AppResources.Load(app, "layout", AppResources.Name(app, "Layout", layoutResID)));
        }

        public T FindViewById<T>(int id) where T : View
        {
            return m_contentView == null ? null : (T)m_contentView.Find(id);
        }

        /// <summary>
        /// Runs the action now on the UI thread, else queues it to the UI thread
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper == null || Looper.MyLooper() != null)
            {
                action();
            }
            else
            {
                Looper.MainLooper.Post(action);
            }
        }

        public string GetString(int resId)
        {
            Assembly app = GetType().Assembly;
            return AppResources.String(app, AppResources.Name(app, "String", resId));
        }

        public string GetText(int resId)
        {
            return GetString(resId);
        }

        /// <summary>
        /// Only prints a line, unlike Android, which moves the task behind other tasks.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot)
        {
            AndroidHost.Out.WriteLine("(the app moved to the back)");
            return true;
        }

        public void StartActivity(Intent intent)
        {
            AndroidHost.Current.StartActivity(intent.ActivityType);
        }

        /// <summary>
        /// The preferences private to this activity
        /// </summary>
        public ISharedPreferences GetPreferences(FileCreationMode mode)
        {
            // The mode is ignored and values are kept only in memory for this process, unlike
            // Android, which stores them in a preferences file.
            lock (s_activityPreferences)
            {
                SharedPreferences preferences;
                if (!s_activityPreferences.TryGetValue(GetType().FullName, out preferences))
                {
                    preferences = new SharedPreferences();
                    s_activityPreferences[GetType().FullName] = preferences;
                }
                return preferences;
            }
        }

        internal void PerformCreate()
        {
            // The saved state is always null here, unlike Android, which passes the saved bundle
            // when an activity is recreated.
            OnCreate(null);
            m_menu = new Menu();
            OnCreateOptionsMenu(m_menu);
            OnResume();
        }

        internal void PerformResume()
        {
            OnResume();
        }

        internal void PerformPause()
        {
            OnPause();
        }

        internal void PerformDestroy(bool finishing)
        {
            m_finishing = finishing;
            OnDestroy();
        }
    }
}
