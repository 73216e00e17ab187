// A plain stand-in for Android's runtime (Mono.Android), not Xamarin's code: Android.Widget.
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        private string m_text = "";
        private Color? m_textColor;

        public TextView(Context context)
            : base(context)
        {
        }

        public string Text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        internal Color? TextColor
        {
            get { return m_textColor; }
        }

        public void SetTextColor(Color color)
        {
            m_textColor = color;
        }
    }

    public class Button : TextView
    {
        public event EventHandler Click;

        public Button(Context context)
            : base(context)
        {
        }

        internal void PerformClick()
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context)
            : base(context)
        {
        }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context)
            : base(context)
        {
        }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context)
            : base(context)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            private int m_span = 1;

            public int Span
            {
                get { return m_span; }
                set { m_span = value; }
            }
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string m_text;

        private Toast(string text)
        {
            m_text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // The context and duration are ignored here.
            return new Toast(text);
        }

        public void Show()
        {
            // Show writes the text to AndroidHost.Out at once, whereas Android queues the toast
            // and displays it on screen for the chosen length.
            AndroidHost.Out.WriteLine("Toast: " + m_text);
        }
    }
}
