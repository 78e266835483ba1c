using Android.Support.V4.Content;

namespace DaldeNex.MathPad.Droid
{
    /// <summary>
    /// Only for Android 7.0 and up
    /// This class exists to make using the correct xml provider easier
    /// Android 7.0+ requires a FileProvider to view an image
    /// </summary>
    public class GenericFileProvider : FileProvider
    {
    }
}
