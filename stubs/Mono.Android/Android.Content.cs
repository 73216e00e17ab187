// A plain stand-in for Android's runtime (Mono.Android), not Xamarin's code: Android.Content.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
    }

    public class Intent : Java.Lang.Object
    {
        private readonly Type m_type;

        public Intent(Context packageContext, Type type)
        {
            m_type = type;
        }

        internal Type ActivityType
        {
            get { return m_type; }
        }
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    public interface ISharedPreferencesOnSharedPreferenceChangeListener
    {
        void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
        void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
    }

    /// <summary>
    /// A key/value store whose changes call the registered listeners with the key
    /// </summary>
    internal class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
        private readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> m_listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

        public string GetString(string key, string defValue)
        {
            lock (m_values)
            {
                string value;
                return m_values.TryGetValue(key, out value) ? value : defValue;
            }
        }

        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (m_values)
            {
                if (!m_listeners.Contains(listener))
                {
                    // The list holds each listener strongly, whereas Android keeps only a weak
                    // reference, so here a listener keeps being called until it is unregistered.
                    m_listeners.Add(listener);
                }
            }
        }

        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (m_values)
            {
                m_listeners.Remove(listener);
            }
        }

        internal void PutString(string key, string value)
        {
            ISharedPreferencesOnSharedPreferenceChangeListener[] listeners;
            lock (m_values)
            {
                m_values[key] = value;
                listeners = m_listeners.ToArray();
            }
            // Listeners run at once on the thread that called PutString, whereas Android runs them
            // on the main thread.
            foreach (ISharedPreferencesOnSharedPreferenceChangeListener listener in listeners)
            {
                listener.OnSharedPreferenceChanged(this, key);
            }
        }
    }
}
