// Stand-in for UnityScript.Lang (not available here): the two parsers that the converted scripts call.
using System.Globalization;

namespace UnityScript.Lang
{
    public static class UnityBuiltins
    {
        public static int parseInt(string value) => int.Parse(value, CultureInfo.InvariantCulture);
        public static float parseFloat(string value) => float.Parse(value, CultureInfo.InvariantCulture);
    }
}
