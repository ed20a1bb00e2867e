// Stand-in for the Ext framework's number formatting.
using System.Globalization;

namespace Ext.String
{
    public static class NumberString
    {
        /// <summary>The number with commas between thousands, whatever the culture: 12345 gives "12,345".</summary>
        public static string ToCommaSeparatedStringI(this int value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }
    }
}
