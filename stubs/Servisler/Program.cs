// Stand-in for the five web services the plug-ins call (Dailymotion, Soundcloud, Mp3Skull,
// muzpoisk.net, Youtube): an HTTP proxy on a loopback port that answers their requests from
// katalog.txt. http:// requests come in absolute form; https:// ones through CONNECT and TLS,
// with a certificate signed by a CA made at start and written to the PEM file named by args[0].
// The port is printed on the first line of standard output.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace Dallatra.Servisler
{
    // One line of the catalogue: "Sanatci - Ad|saniye|kanal"; No is its line number.
    record Kayit(int No, string Baslik, int Sure, string Kanal)
    {
        public string Permalink
        {
            get { return "http://soundcloud.com/" + string.Join("/", Baslik.Split(" - ").Select(Slug)); }
        }

        public string Dakika
        {
            get { return string.Format("{0}:{1:00}", Sure / 60, Sure % 60); }
        }

        private static string Slug(string metin)
        {
            string duz = new string(metin.ToLowerInvariant().Replace('ı', 'i').Normalize(NormalizationForm.FormD).Where(c => c < 128).ToArray());
            return Regex.Replace(duz, "[^a-z0-9]+", "-").Trim('-');
        }
    }

    static class Program
    {
        // songs on one muzpoisk.net result page
        const int SayfaBoyu = 2;
        static List<Kayit> katalog;
        static ECDsa caAnahtar = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        static X509Certificate2 ca;
        static ConcurrentDictionary<string, X509Certificate2> sertifikalar = new ConcurrentDictionary<string, X509Certificate2>();

        static void Main(string[] args)
        {
            katalog = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "katalog.txt"))
                .Select(s => s.Split('|'))
                .Select((p, i) => new Kayit(i + 1, p[0], int.Parse(p[1]), p[2])).ToList();
            var istek = new CertificateRequest("CN=Servisler stand-in CA", caAnahtar, HashAlgorithmName.SHA256);
            istek.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            ca = istek.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(30));
            File.WriteAllText(args[0], ca.ExportCertificatePem());

            var dinleyici = new TcpListener(IPAddress.Loopback, 0);
            dinleyici.Start();
            Console.WriteLine(((IPEndPoint)dinleyici.LocalEndpoint).Port);
            while (true)
            {
                TcpClient istemci = dinleyici.AcceptTcpClient();
                Task.Run(() => Baglanti(istemci));
            }
        }

        static void Baglanti(TcpClient istemci)
        {
            using (istemci)
            {
                Stream akim = istemci.GetStream();
                string[] satir = BaslikOku(akim).Split(' ');
                Uri adres;
                if (satir[0] == "CONNECT")
                {
                    string host = satir[1].Split(':')[0];
                    Yaz(akim, "HTTP/1.1 200 Connection established\r\n\r\n");
                    var ssl = new SslStream(akim);
                    ssl.AuthenticateAsServer(sertifikalar.GetOrAdd(host, Sertifika));
                    akim = ssl;
                    adres = new Uri("https://" + host + BaslikOku(akim).Split(' ')[1]);
                }
                else
                {
                    adres = new Uri(satir[1]);
                }
                var (kod, govde) = Cevap(adres);
                byte[] veri = Encoding.UTF8.GetBytes(govde);
                Yaz(akim, string.Format("HTTP/1.1 {0}\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n",
                    kod == 200 ? "200 OK" : "404 Not Found", veri.Length));
                akim.Write(veri);
                akim.Flush();
            }
        }

        // The request line and headers, up to the empty line.
        static string BaslikOku(Stream akim)
        {
            var metin = new StringBuilder();
            int b;
            while (!metin.ToString().EndsWith("\r\n\r\n") && (b = akim.ReadByte()) >= 0)
                metin.Append((char)b);
            return metin.ToString();
        }

        static void Yaz(Stream akim, string metin)
        {
            akim.Write(Encoding.ASCII.GetBytes(metin));
        }

        // A certificate for host, signed by the CA.
        static X509Certificate2 Sertifika(string host)
        {
            var anahtar = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var istek = new CertificateRequest("CN=" + host, anahtar, HashAlgorithmName.SHA256);
            var san = new SubjectAlternativeNameBuilder();
            san.AddDnsName(host);
            istek.CertificateExtensions.Add(san.Build());
            using (X509Certificate2 sertifika = istek.Create(ca, ca.NotBefore, ca.NotAfter, RandomNumberGenerator.GetBytes(8)))
            {
                return sertifika.CopyWithPrivateKey(anahtar);
            }
        }

        // Entries whose title holds every word of the search, case aside.
        static List<Kayit> Ara(string kelime)
        {
            string[] kelimeler = (kelime ?? "").Split(new[] { ' ', '_' }, StringSplitOptions.RemoveEmptyEntries);
            return katalog.Where(k => kelimeler.All(w => k.Baslik.Contains(w, StringComparison.OrdinalIgnoreCase))).ToList();
        }

        static int Sayi(string metin, int varsayilan)
        {
            int sayi;
            return int.TryParse(metin, out sayi) ? sayi : varsayilan;
        }

        static (int, string) Sayfa(Func<Kayit, bool> kosul, Func<Kayit, string> govde)
        {
            Kayit kayit = katalog.FirstOrDefault(kosul);
            return kayit == null ? (404, "Not Found") : (200, govde(kayit));
        }

        static (int, string) Cevap(Uri adres)
        {
            var q = HttpUtility.ParseQueryString(adres.Query);
            string yol = Uri.UnescapeDataString(adres.AbsolutePath);
            switch (adres.Host + yol)
            {
                case "api.dailymotion.com/videos":
                {
                    int sayfa = Sayi(q["page"], 1), limit = Sayi(q["limit"], 10);
                    List<Kayit> bulunan = Ara(q["search"]);
                    return (200, JsonSerializer.Serialize(new
                    {
                        page = sayfa, limit, has_more = bulunan.Count > sayfa * limit,
                        list = bulunan.Skip((sayfa - 1) * limit).Take(limit).Select(k => new { id = "x" + k.No, title = k.Baslik, channel = k.Kanal })
                    }));
                }
                case "api.soundcloud.com/tracks.json":
                    return (200, JsonSerializer.Serialize(Ara(q["q"]).Select(k => new { id = k.No, title = k.Baslik, permalink_url = k.Permalink, duration = k.Sure * 1000 })));
                case "muzpoisk.net/aj.php":
                    return (200, string.Concat(Ara(q["melody"]).Skip(Sayi(q["p"], 0) * SayfaBoyu).Take(SayfaBoyu).Select(k => string.Format(
                        "<div class=\"song\">\n<span style=\"display:none;\" id=\"norber\">http://muzpoisk.net/files/{0}.mp3</span>\n" +
                        "<span style=\"display:none;\" id=\"xftitle\">{1}</span>\n</div>\n<div style=\"float:right;\">\n<div class=\"time\">\n({2})\n</div>\n</div>\n",
                        k.No, k.Baslik, k.Dakika))));
                case "gdata.youtube.com/feeds/api/videos":
                {
                    int bas = Sayi(q["start-index"], 1), en = Sayi(q["max-results"], 25);
                    List<Kayit> bulunan = Ara(q["q"]);
                    var veri = new Dictionary<string, object> { ["totalItems"] = bulunan.Count, ["startIndex"] = bas, ["itemsPerPage"] = en };
                    var items = bulunan.Skip(bas - 1).Take(en).Select(k => new { id = "yt" + k.No, title = k.Baslik, duration = k.Sure }).ToList();
                    if (items.Count > 0)
                        veri["items"] = items;
                    return (200, JsonSerializer.Serialize(new { apiVersion = "2.1", data = veri }));
                }
                case "www.youtube.com/watch":
                    return Sayfa(k => "yt" + k.No == q["v"], k => string.Format(
                        "<html><head><meta itemprop=\"name\" content=\"{0}\"></head><body>\n<script>var ytplayer = ytplayer || {{}};ytplayer.config = " +
                        "{{\"args\":{{\"url_encoded_fmt_stream_map\":\"url={1}&quality=hd720&type=video%2Fmp4&sig=hd720.yt{3},url={2}&quality=medium&type=video%2Fx-flv&sig=medium.yt{3}\"}}}}</script>\n</body></html>",
                        k.Baslik, WebUtility.UrlEncode("http://r1.youtube.com/videoplayback/yt" + k.No + ".mp4"),
                        WebUtility.UrlEncode("http://r1.youtube.com/videoplayback/yt" + k.No + ".flv"), k.No));
            }
            if (adres.Host == "mp3skull.com" && yol.StartsWith("/mp3/") && yol.EndsWith(".html"))
                return (200, "<html><body>\n" + string.Concat(Ara(yol.Substring(5, yol.Length - 10)).Select(k => string.Format(
                    "<div id=\"song_html\">\n<div class=\"left\">192 kbps<br />{0}<br />5 mb</div>\n<div id=\"right_song\">\n" +
                    "<div style=\"font-size:15px;\"><b>{1}</b></div>\n<div style=\"clear:both;\"></div>\n<div style=\"float:left;\">\n<div style=\"float:left; height:27px;\">\n" +
                    "<div style=\"float:left;\"><a href=\"{2}\" rel=\"nofollow\">Download</a></div>\n</div></div></div></div>\n",
                    k.Dakika, WebUtility.HtmlEncode(k.Baslik), WebUtility.UrlEncode("http://mp3skull.com/files/" + k.No + ".mp3")))) + "</body></html>");
            if (adres.Host == "www.dailymotion.com" && yol.StartsWith("/video/"))
                return Sayfa(k => "/video/x" + k.No == yol, k => "<html><body><embed flashvars=\"" +
                    WebUtility.UrlEncode("{\"sdURL\":\"http:\\/\\/www.dailymotion.com\\/cdn\\/H264-512x384\\/video\\/x" + k.No + ".mp4\"}") + "\"></body></html>");
            if (adres.Host == "soundcloud.com")
                return Sayfa(k => k.Permalink == "http://soundcloud.com" + yol, k => "<html><title>" + WebUtility.HtmlEncode(k.Baslik) + "</title></html>");
            var akis = Regex.Match(yol, "^/i1/tracks/([0-9]+)/streams$");
            if (adres.Host == "api.sndcdn.com" && akis.Success)
                return Sayfa(k => k.No.ToString() == akis.Groups[1].Value, k => "{\"http_mp3_128_url\":\"https://ec-media.sndcdn.com/" + k.No + ".128.mp3\",\"preview_mp3_128_url\":\"https://ec-media.sndcdn.com/" + k.No + ".preview.mp3\"}");
            return (404, "Not Found");
        }
    }
}
