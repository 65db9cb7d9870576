// Stand-in helper (not a Unity API): formats floats the way Unity's value types print them.
using System.Globalization;

namespace UnityEngine
{
    internal static class Format
    {
        public static string F(float v)
        {
            return v.ToString("F2", CultureInfo.InvariantCulture);
        }
    }
}
