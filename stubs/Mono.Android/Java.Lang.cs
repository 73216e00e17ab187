// A plain stand-in for Android's runtime (Mono.Android), not Xamarin's code: Java.Lang.
namespace Java.Lang
{
    public class Object
    {
    }
}
