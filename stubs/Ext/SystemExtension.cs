// Stand-in for the Ext framework's System extensions: the "no date" value and milliseconds since 1970 (UTC) as a date.
using System;

namespace Ext
{
    public static class SystemExtension
    {
        public static readonly DateTime DateNone = DateTime.MinValue;

        public static DateTime MsToDateTime(this long ms)
        {
            return DateTime.UnixEpoch.AddMilliseconds(ms);
        }
    }
}
