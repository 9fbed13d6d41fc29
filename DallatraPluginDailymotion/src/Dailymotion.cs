/*
 * Adapts Dailymotion to the host's service model. It searches the public video API and turns
 * music-channel hits into Sarki results. It also resolves a video page to a downloadable file
 * address. Search results carry a VideoUrl built from a fixed prefix and the API id, which
 * UrlPattern later parses back for Embed. Results and errors go back through the base-class
 * callbacks CozumlemeBitis, CozumlemeBitisHata, AramaSonucGeldi and AramaBitis, not through return
 * values.
 */
using JsonFx.Json;
using Dallatra.Core.Network;
using Dallatra.Core.Utils;
using Dallatra.SDK;
using Sabitler = Dallatra.SDK.Sabitler;
using System;
using System.Text.RegularExpressions;

namespace Dallatra.Plugin.Dailymotion
{
    public class Dailymotion : Sunucu, IEklenti
    {
        public string Adi
        {
            get { return "Dailymotion"; }
        }
        public string Yazan
        {
            get { return "Dallatra Labs"; }
        }
        public int Versiyon
        {
            get { return 1040; }
        }
        public string Aciklama
        {
            get { return "www.dailymotion.com için eklenti"; }
        }
        public string GuncellemeAdresi
        {
            get { return "http://www.dallatra.example/update/update.php?plugin=Dailymotion"; }
        }
        public Sunucu Konteyner
        {
            get { return this; }
        }

        public override string ServisAdi
        {
            get { return "Dailymotion"; }
        }

        public override bool Donusturulebilir
        {
            get { return true; }
        }

        public override string VideoUzanti
        {
            get { return "flv"; }
        }

        /// <summary>
        /// The id group accepts only lowercase letters and digits, and matching is case-sensitive,
        /// so ".../video/x7ab9" gives "x7ab9" while ".../video/x7AB" gives just "x7".
        /// </summary>
        public override string UrlPattern
        {
            get { return @"(https?://)?(www\.)?dailymotion\.com\/video\/(?<video_id>[a-z0-9]+)"; }
        }

        /// <summary>
        /// The title is not read from the page; the Baslik already on sarki is kept, so a song with
        /// an empty Baslik fails even when a file address is found.
        /// </summary>
        public override void Cozumle(Sarki sarki)
        {
            using (WebIslemleriAsync istek = new WebIslemleriAsync(new Uri(sarki.VideoUrl), false))
            {
                istek.GET(x =>
                {
                    if (x.Exception == null)
                    {
                        string icerik = WebIslemleriAsync.Oku(x.Akim);
                        // Decoding first lets the sdURL pattern match text that the page holds in
                        // percent-encoded form.
                        icerik = Araclar.UrlDecode(icerik);
                        string baslik = sarki.Baslik;
                        string dosyaUrl = ParseSdUrl(icerik);
                        // ParseSdUrl returns an empty string when its pattern finds nothing, and
                        // that case is reported here as a failure.
                        if (string.IsNullOrEmpty(baslik) || string.IsNullOrEmpty(dosyaUrl))
                        {
                            CozumlemeBitisHata(sarki, Sabitler.Mesajlar.BasarisizOldu);
                        }
                        else
                        {
                            CozumlemeBitis(sarki, baslik, dosyaUrl);
                        }
                    }
                    else
                    {
                        CozumlemeBitisHata(sarki, Sabitler.Mesajlar.BasarisizOldu);
                    }
                });
            }
        }

        public override void Ara(string kelime)
        {
            int sonucSayisi = 100;
            bool has_more = true;
            // page is an exclusive bound, so with page = 2 the loop issues a single request, for
            // page 1, of up to 100 videos.
            int page = 2;
            string onek = @"http://www.dailymotion.com/video/";
            int id = 1;
            using (WebIslemleriAsync istek = new WebIslemleriAsync())
            {
                for (var i = 1; i < page; i++)
                {
                    // has_more is written by the response callback, so it can only stop requests
                    // issued after a callback has run.
                    if (has_more)
                    {
                        // For the term "a b" the query becomes
                        // search=a%20b&sort=relevance&page=1&limit=100; a null term becomes an
                        // empty search.
                        istek.Url = new Uri(string.Format("https://api.dailymotion.com/videos?search={0}&sort=relevance&page={1}&limit={2}", Uri.EscapeDataString(kelime ?? string.Empty), i, sonucSayisi));
                        istek.GET(x =>
                        {
                            if (x.Exception == null)
                            {
                                string icerik = WebIslemleriAsync.Oku(x.Akim);

                                if (!string.IsNullOrEmpty(icerik))
                                {
                                    JsonReader reader = new JsonReader();
                                    dynamic json = reader.Read(icerik);
                                    has_more = json.has_more;
                                    // A response with no list field makes this dynamic access
                                    // throw a binder exception, and an empty list an index error.
                                    // Both are reported as no results, and the rest of the
                                    // callback is skipped.
                                    try
                                    {
                                        var firstItem = json.list[0];
                                    }
                                    catch (Exception e) when (e is Microsoft.CSharp.RuntimeBinder.RuntimeBinderException || e is IndexOutOfRangeException)
                                    {
                                        AramaBitis(Sabitler.Mesajlar.SonuclarGetirilemedi, kelime);
                                        return;
                                    }
                                    foreach (var liste in json.list)
                                    {
                                        // Only items whose channel is "music" become results, and
                                        // id keeps counting across them, so the results of one
                                        // search get distinct LocalIDs starting at 1.
                                        if (liste.channel == "music")
                                        {
                                            Sarki sarki = new Sarki();
                                            sarki.LocalID = id++;
                                            sarki.Baslik = liste.title;
                                            // The URL is rebuilt in the form UrlPattern accepts,
                                            // so Embed and Cozumle can work from it later.
                                            sarki.VideoUrl = onek + liste.id;
                                            sarki.Sure = "00:00";
                                            sarki.Servis = this;
                                            AramaSonucGeldi(sarki, kelime);
                                        }
                                    }
                                    // The lambda captures the for-loop variable i itself, so this
                                    // compares the value i has when the callback runs; once the
                                    // loop has finished, i equals page.
                                    if (i == page)
                                        AramaBitis(Sabitler.Mesajlar.BasariliOldu, kelime);
                                }
                                else
                                {
                                    AramaBitis(Sabitler.Mesajlar.SonuclarGetirilemedi, kelime);
                                }
                            }
                            else
                            {
                                AramaBitis(Sabitler.Mesajlar.SonuclarGetirilemedi, kelime);
                            }

                        });
                    }
                }


            }
        }

        public override string Embed(Sarki sarki)
        {
            // A URL that UrlPattern does not match gives an empty id, producing an address that
            // ends in "/video/".
            var id = ParseUrlId(sarki.VideoUrl);
            return string.Format("http://www.dailymotion.com/embed/video/{0}", id);
        }

        private string ParseUrlId(string url)
        {
            return new Regex(UrlPattern).Match(url).Groups["video_id"].ToString();
        }

        private static string ParseSdUrl(string src)
        {
            return new Regex(@"sdURL\"":\""(?<sdUrl>(.*?))\""").Match(src).Groups["sdUrl"].ToString().Replace("\\", "");
        }

        private static string ParseSequenceStr(string src)
        {
            return new Regex(@"\""sequence\"":\""([^<>\""]*?)\""").Match(src).Groups["sequence"].ToString();
        }
    }
}
