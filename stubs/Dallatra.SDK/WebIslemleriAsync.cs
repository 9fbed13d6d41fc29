// Stand-in for the host program's SDK: GET requests that answer through a callback on another
// thread; the requests of one instance run one after the other, in the order they were made.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Dallatra.Core.Network
{
    public class WebIslemleriCallbackDurum
    {
        public Exception Exception { get; set; }
        public Stream Akim { get; set; }
        // GET's second argument, handed back as it was given
        public object Durum { get; set; }
    }

    public class WebIslemleriAsync : IDisposable
    {
        private readonly bool keepAlive;
        private readonly string referer;
        private readonly string userAgent;
        private readonly CookieContainer cerezler;
        private readonly int zamanAsimi;
        private readonly IWebProxy proxy;
        private readonly ICredentials kimlik;
        // the last request queued; the next one starts when it ends
        private Task sira = Task.CompletedTask;

        public WebIslemleriAsync(Uri url = null, bool keepAlive = true, string referer = null, string userAgent = null,
            CookieContainer cerezler = null, int zamanAsimi = 0, IWebProxy proxy = null, ICredentials kimlik = null)
        {
            Url = url;
            this.keepAlive = keepAlive;
            this.referer = referer;
            this.userAgent = userAgent;
            this.cerezler = cerezler;
            this.zamanAsimi = zamanAsimi;
            this.proxy = proxy;
            this.kimlik = kimlik;
        }

        public Uri Url { get; set; }

        public void GET(Action<WebIslemleriCallbackDurum> callback, object durum = null)
        {
            Uri adres = Url;
            lock (this)
            {
                sira = sira.ContinueWith(t => Calistir(adres, callback, durum), TaskScheduler.Default);
            }
        }

        private void Calistir(Uri adres, Action<WebIslemleriCallbackDurum> callback, object durum)
        {
            var sonuc = new WebIslemleriCallbackDurum { Durum = durum };
            WebResponse cevap = null;
            try
            {
                HttpWebRequest istek = WebRequest.CreateHttp(adres);
                istek.KeepAlive = keepAlive;
                istek.Referer = referer;
                istek.UserAgent = userAgent;
                istek.CookieContainer = cerezler;
                istek.Credentials = kimlik;
                if (zamanAsimi > 0)
                    istek.Timeout = zamanAsimi;
                if (proxy != null)
                    istek.Proxy = proxy;
                cevap = istek.GetResponse();
                sonuc.Akim = cevap.GetResponseStream();
            }
            catch (Exception e)
            {
                sonuc.Exception = e;
            }
            using (cevap)
            {
                callback(sonuc);
            }
        }

        public static string Oku(Stream akim)
        {
            if (akim == null)
                return null;
            using (var okuyucu = new StreamReader(akim))
            {
                return okuyucu.ReadToEnd();
            }
        }

        // Cancels nothing: requests already queued still run.
        public void Dispose()
        {
        }
    }
}
