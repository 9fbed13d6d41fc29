using System;
using JsonFx.Json;
using Dallatra.Core.Network;
using Dallatra.Core.Utils;
using Dallatra.SDK;
using Dallatra.SDK.Sabitler;
using System.Text.RegularExpressions;
using System.Linq;
namespace Dallatra.Plugin.Youtube
{
    /// <summary>
    /// Resolves a video page address to a stream link and searches the catalogue; acts as its own
    /// server container through Konteyner.
    /// </summary>
    public class Youtube : Sunucu, IEklenti
    {
        private const int MaxResult = 50;

        #region IEklenti Members

        public string Adi
        {
            get { return "Youtube"; }
        }

        public string Yazan
        {
            get { return "Dallatra Labs"; }
        }

        public int Versiyon
        {
            get { return 1050; }
        }

        public string Aciklama
        {
            get { return "www.youtube.com için eklenti"; }
        }

        public string GuncellemeAdresi
        {
            get { return "http://www.dallatra.com/update/update.php?plugin=Youtube"; }
        }

        public Sunucu Konteyner
        {
            get { return this; }
        }

        #endregion

        #region Sunucu Members

        public override string UrlPattern
        {
            get
            {
                // The named group video_id is what VideoidGetir reads; it matches youtu.be short
                // links, watch?v= and /v/ forms, and otherwise takes the last path segment.
                return @"(https?://)?(www\.)?youtu(?:\.be|be\.com)/(?:.*v(?:/|=)|(?:.*/)?)(?<video_id>[a-zA-Z0-9-_]+)";
            }
        }

        public override string ServisAdi
        {
            get { return "Youtube"; }
        }

        public override bool Donusturulebilir
        {
            get { return true; }
        }

        public override string VideoUzanti
        {
            get { return "flv"; }
        }

        #endregion

        #region Cozumleme Islemleri

        public override void Cozumle(Sarki sarki)
        {
            string videoId = VideoidGetir(sarki.VideoUrl);
            if (string.IsNullOrEmpty(videoId))
            {
                CozumlemeBitisHata(sarki, Mesajlar.BILGI_ALINAMADI);
                return;
            }

            using (var wiA = new WebIslemleriAsync(new Uri(sarki.VideoUrl),false,null,null,null))
            {
                wiA.GET(x =>
                               {
                                   if (x.Exception == null)
                                   {
                                       var src = WebIslemleriAsync.Oku(x.Akim);
                                       ParseIslemleriCozumleme(sarki, src);
                                   }
                                   else
                                   {
                                       CozumlemeBitisHata(sarki, Mesajlar.BILGI_ALINAMADI);
                                   }
                               });
            }
        }

        private void ParseIslemleriCozumleme(Sarki sarki, string src)
        {
            // An empty Match leaves the group empty, so a page without this meta tag yields an
            // empty title rather than an error.
            var match = new Regex(@"itemprop=""name""\scontent=""(?<title>(.*?))""").Match(src);
            var title = match.Groups["title"].ToString();

            match = new Regex(@"ytplayer\.config\s+=\s+(?<playerConfig>(.*?))</script>").Match(src);
            var strPlayerConfig = match.Groups["playerConfig"].ToString();

            var reader = new JsonReader();
            dynamic objPlayerConfig = reader.Read(strPlayerConfig);
            // Probing the member first turns a config without args or the stream map into a
            // failure result instead of an exception escaping the callback.
            try
            {
                var streamMap = objPlayerConfig.args.url_encoded_fmt_stream_map;
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                CozumlemeBitisHata(sarki, Mesajlar.BILGI_ALINAMADI);
                return;
            }

            var url_encoded_fmt_stream_map = objPlayerConfig.args.url_encoded_fmt_stream_map;

            // The stream map is a comma-separated list of query strings; splitting on this pattern
            // also yields empty pieces, which the filter below skips.
            var videos = Regex.Split(url_encoded_fmt_stream_map, "(.*?)(,|$)");

            string video = "";
            foreach (string strVideo in videos)
            {
                // Only the first medium-quality FLV entry is used, matching the flv VideoUzanti;
                // if none matches, video stays empty and both fields below come out empty.
                if (strVideo.Contains("quality=medium") && strVideo.Contains("video%2Fx-flv"))
                {
                    video = strVideo;
                    break;
                }
            }

            string url = new Regex(@"url=(?<url>(.*?))(&|$)").Match(video).Groups["url"].ToString();
            string sig = new Regex(@"sig=(?<sig>(.*?))(&|$)").Match(video).Groups["sig"].ToString();

            // Decoding after joining turns the still-encoded url value into a usable address with
            // the signature appended as its query.
            var dosyaUrl = Araclar.UrlDecode(url + "?signature=" + sig);
            
            // This check runs after decoding, so an empty url or sig still ends in failure before
            // any result is reported.
            if (string.IsNullOrEmpty(sig) || string.IsNullOrEmpty(url))
            {
                CozumlemeBitisHata(sarki, Mesajlar.BILGI_ALINAMADI);
                return;
            }

            CozumlemeBitis(sarki, title, dosyaUrl);
        }

        private string VideoidGetir(string url)
        {
            var match = new Regex(UrlPattern).Match(url);
            return match.Groups["video_id"].ToString();
        }

        #endregion

        #region Arama Islemleri

        public override void Ara(string kelime)
        {
            // Results always start at index 1 and stop at MaxResult, so one call returns at most
            // 50 items.
            string url = string.Format("http://gdata.youtube.com/feeds/api/videos?q={0}&format=5&start-index=1&max-results={1}&v=2&alt=jsonc", Araclar.UrlEncode(kelime), MaxResult);

            using (var wiA = new WebIslemleriAsync(new Uri(url)))
            {
                wiA.GET(x =>
                {
                    if (x.Exception == null)
                    {
                        var src = WebIslemleriAsync.Oku(x.Akim);
                        ParseIslemleriArama(kelime, src);
                    }
                    else
                    {
                        AramaBitis(Mesajlar.ARANAMADI, kelime);
                    }
                });
            }
        }

        public override string Embed(Sarki sarki)
        {
            return string.Format("http://www.dallatra.com/embed/player.php?mp3={0}", sarki.VideoUrl);
        }

        private void ParseIslemleriArama(string kelime, string src)
        {
            if (string.IsNullOrEmpty(src))
            {
                AramaBitis(Mesajlar.ARANAMADI, kelime);
                return;
            }
            var reader = new JsonReader();
            dynamic json = reader.Read(src);
            try
            {
                // Reading the first item makes a missing data, missing items or an empty list
                // (a binder or an index error) end the search as not found.
                var firstItem = json.data.items[0];
            }
            catch (Exception e) when (e is Microsoft.CSharp.RuntimeBinder.RuntimeBinderException || e is IndexOutOfRangeException)
            {
                AramaBitis(Mesajlar.ARANAMADI, kelime);
                return;
            }

            // LocalID numbers results from 1 in feed order.
            int i = 1;
            foreach (var item in json.data.items)
            {
                var sarki = new Sarki
                                   {
                                       LocalID = i++,
                                       VideoUrl = "http://www.youtube.com/watch?v=" + item.id,
                                       Baslik = item.title,
                                       Sure = TimeSpan.FromSeconds(item.duration).ToString("mm':'ss")
                                   };
                sarki.Servis = this;
                AramaSonucGeldi(sarki, kelime);
            }
            // Signals completion only after every result has been reported.
            AramaBitis(Mesajlar.ARAMA_BITTI, kelime);
        }

        #endregion
    }
}
