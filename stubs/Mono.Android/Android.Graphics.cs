// A plain stand-in for Android's runtime (Mono.Android), not Xamarin's code: Android.Graphics.
namespace Android.Graphics
{
    /// <summary>
    /// A colour, known here by its name: the named colours the demo uses
    /// </summary>
    public struct Color
    {
        private readonly string m_name;

        private Color(string name)
        {
            m_name = name;
        }

        public static Color Black { get { return new Color("Black"); } }
        public static Color DarkBlue { get { return new Color("DarkBlue"); } }
        public static Color DarkCyan { get { return new Color("DarkCyan"); } }
        public static Color DarkGreen { get { return new Color("DarkGreen"); } }
        public static Color Gray { get { return new Color("Gray"); } }
        public static Color Orange { get { return new Color("Orange"); } }
        public static Color Purple { get { return new Color("Purple"); } }
        public static Color Red { get { return new Color("Red"); } }
        public static Color Yellow { get { return new Color("Yellow"); } }

        public override string ToString()
        {
            return m_name;
        }
    }
}
