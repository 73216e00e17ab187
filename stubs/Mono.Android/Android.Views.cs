// A plain stand-in for Android's runtime (Mono.Android), not Xamarin's code: Android.Views.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public enum WindowFeatures
    {
        NoTitle = 1,
    }

    public enum SoftInput
    {
        StateHidden = 2,
    }

    public class Window : Java.Lang.Object
    {
        /// <summary>
        /// There is no soft keyboard here: typed lines stand for it
        /// </summary>
        public void SetSoftInputMode(SoftInput mode)
        {
        }
    }

    public interface IMenu
    {
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    internal class Menu : Java.Lang.Object, IMenu
    {
        public readonly List<MenuItem> m_items = new List<MenuItem>();
    }

    internal class MenuItem : Java.Lang.Object, IMenuItem
    {
        private readonly int m_itemId;

        public MenuItem(int itemId)
        {
            m_itemId = itemId;
        }

        public int ItemId
        {
            get { return m_itemId; }
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context m_context;

        public MenuInflater(Context context)
        {
            m_context = context;
        }

        /// <summary>
        /// Adds the items of Resources/menu/NAME.xml to the menu
        /// </summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            Assembly app = m_context.GetType().Assembly;
            foreach (XElement item in AppResources.Load(app, "menu", AppResources.Name(app, "Menu", menuRes)).Elements("item"))
            {
                ((Menu)menu).m_items.Add(new MenuItem(AppResources.IdAttribute(app, item)));
            }
        }
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        private int m_id = NoId;
        private ViewGroup.LayoutParams m_layoutParameters;

        public View(Context context)
        {
        }

        public int Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public ViewGroup.LayoutParams LayoutParameters
        {
            get { return m_layoutParameters; }
            set { m_layoutParameters = value; }
        }

        /// <summary>
        /// Nothing is drawn here: padding and background are not kept
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        /// <summary>
        /// An empty body drops the colour, whereas Android sets it as the view's background.
        /// </summary>
        public void SetBackgroundColor(Color color)
        {
        }

        internal virtual View Find(int id)
        {
            return m_id == id ? this : null;
        }

        /// <summary>
        /// Creates the view an element of a layout names (Android.Widget.NAME), its android:id and its children
        /// </summary>
        internal static View Inflate(Context context, XElement element)
        {
            Assembly app = context.GetType().Assembly;
            // Only classes in Android.Widget can be named, whereas Android's inflater also accepts
            // fully qualified view class names; width, height and other layout attributes are not
            // read here.
            Type type = typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName, true);
            View view = (View)Activator.CreateInstance(type, context);
            view.Id = AppResources.IdAttribute(app, element);
            foreach (XElement child in element.Elements())
            {
                ((ViewGroup)view).AddView(Inflate(context, child));
            }
            return view;
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> m_children = new List<View>();

        public ViewGroup(Context context)
            : base(context)
        {
        }

        internal List<View> Children
        {
            get { return m_children; }
        }

        public void AddView(View child)
        {
            m_children.Add(child);
        }

        public void RemoveAllViews()
        {
            m_children.Clear();
        }

        internal override View Find(int id)
        {
            View found = base.Find(id);
            foreach (View child in m_children)
            {
                if (found == null)
                {
                    found = child.Find(id);
                }
            }
            return found;
        }

        public class LayoutParams : Java.Lang.Object
        {
        }
    }
}
