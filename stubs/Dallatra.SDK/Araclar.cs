// Stand-in for the host program's SDK: text helpers, handed on to System.Net.WebUtility.
using System.Net;

namespace Dallatra.Core.Utils
{
    public static class Araclar
    {
        public static string UrlEncode(string metin)
        {
            return WebUtility.UrlEncode(metin);
        }

        public static string UrlDecode(string metin)
        {
            return WebUtility.UrlDecode(metin);
        }

        public static string HtmlDecode(string metin)
        {
            return WebUtility.HtmlDecode(metin);
        }
    }
}
