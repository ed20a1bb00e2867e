// Stand-in for the Ext framework's URI query helper.
namespace Ext.String
{
    public static class UriQuery
    {
        /// <summary>The text after the '?' of a URI, up to any '#'; empty when there is none.</summary>
        public static string ExtractQueryText(string uri)
        {
            int start = uri == null ? -1 : uri.IndexOf('?');
            if (start < 0)
            {
                return "";
            }
            int end = uri.IndexOf('#', start);
            return end < 0 ? uri.Substring(start + 1) : uri.Substring(start + 1, end - start - 1);
        }
    }
}
