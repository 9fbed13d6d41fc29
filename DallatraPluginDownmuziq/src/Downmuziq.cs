using System;
using Dallatra.SDK;
using Sabitler = Dallatra.SDK.Sabitler;
using Dallatra.Core.Utils;
using Dallatra.Core.Network;
using System.Text.RegularExpressions;
namespace Dallatra.Plugin.Downmuziq
{
    public class Downmuziq : Sunucu,IEklenti
    {
        #region Public variables
        public string Adi
        {
            get { return "Downmuziq"; }
        }
        public string Yazan
        {
            get { return "Dallatra Labs"; }
        }
        public int Versiyon
        {
            get { return 1020; }
        }
        public string Aciklama
        {
            get { return "www.downmuziq.com için eklenti"; }
        }
        public string GuncellemeAdresi
        {
            get { return "http://www.plugins.example/update/update.php?plugin=Downmuziq";}
        }
        public Sunucu Konteyner
        {
            get { return this; }
        }
        public override string ServisAdi
        {
            get { return "Downmuziq"; }
        }
        public override bool Donusturulebilir
        {
            get { return false; }
        }
        public override string VideoUzanti
        {
            get { return "mp3"; }
        }
        public override string UrlPattern
        {
            get { return null; }
        }

        #endregion
        #region Public methods
        public override void Cozumle(Sarki sarki)
        {
            if (sarki.VideoUrl != null)
            {
                CozumlemeBitis(sarki, sarki.Baslik, sarki.VideoUrl);
            }
            else
            {
                CozumlemeBitisHata(sarki, Sabitler.Mesajlar.SarkiBulunamadi);
            }
        }
        public override void Ara(string kelime)
        {
            kelime = Araclar.UrlEncode(kelime);
            using (WebIslemleriAsync w = new WebIslemleriAsync())
            {
                for (int p = 0; p < 5; p++)
                {
                    w.Url = new Uri(String.Format("http://muzpoisk.net/aj.php?p={0}&melody={1}",p,kelime));
                    w.GET(x =>
                    {
                        string src = WebIslemleriAsync.Oku(x.Akim);
                        ParseIslemleriArama(kelime, src); 
                    }, null);
                }
            }
        }
        public override string Embed(Sarki sarki)
        {
            return String.Format("http://www.plugins.example/embed/player.php?mp3={0}",sarki.VideoUrl);
        }
        #endregion
        #region Private methods
        void ParseIslemleriArama(string kelime, string src)
        {
            if (String.IsNullOrEmpty(src))
            {
                AramaBitis(Sabitler.Mesajlar.BaglantiVar, kelime);
                return;
            }
            Regex rg = new Regex("<span\\sstyle=\"display:none;\"\\sid=\"norber\">(?<url>(.*?))</span>\\s+<span\\sstyle=\"display:none;\"\\sid=\"xftitle\">(?<title>(.*?))</span>\\s+</div>\\s+<div\\sstyle=\".*\">\\s+<div\\sclass=\".*\">\\s+\\((?<duration>(.*?))\\)\\s+</div>");
            var result = rg.Matches(src); int i = 0;
            if (result.Count > 0)
            {
                foreach (Match m in result)
                {
                    Sarki sarki = new Sarki
                    {
                        LocalID = i,
                        VideoUrl = m.Groups["url"].ToString(),
                        Baslik = m.Groups["title"].ToString(),
                        Sure = m.Groups["duration"].ToString(),
                        Servis = this
                    };
                    i++;
                    AramaSonucGeldi(sarki, kelime);
                }
            }
            AramaBitis(Sabitler.Mesajlar.BaglantiIslendi, kelime);
        }
        #endregion
    }
}
