// A plain stand-in for an Android device's launcher (not Android's): it starts the installed app's launcher
// activity on the Mono.Android stand-in, then takes typed actions, a line each, until quit or the input ends.
using System;
using System.Reflection;
using Android.App;

namespace AndroidHostProgram
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Assembly app = AndroidHost.FindApp(AppContext.BaseDirectory);
            AndroidHost host = new AndroidHost(Console.Out);
            host.Start(app);
            Console.WriteLine(AndroidHost.Usage);

            string line;
            while ((line = Console.ReadLine()) != null && host.Type(line))
            {
            }
        }
    }
}
