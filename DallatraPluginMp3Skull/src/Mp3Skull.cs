/*
 * Searches a music site by keyword and turns each hit on its results page into a song entry. The
 * page is fetched asynchronously, URL-decoded, and scanned with one regex for duration, title and
 * download link. Each hit is reported through the base class's result callback, followed by one
 * final status call. Resolving a song makes no new request: the link captured during search is
 * passed straight through. The embed address wraps that same link.
 */
using System;
using Dallatra.SDK;
using Sabitler = Dallatra.SDK.Sabitler;
using Dallatra.Core;
using Dallatra.Core.Utils;
using Dallatra.Core.Network;
using System.Text.RegularExpressions;

namespace Dallatra.Plugin.Mp3Skull
{
    public class Mp3Skull : Sunucu, IEklenti
    {
        #region Implements Properties
        public string Adi
        {
            get { return "Mp3Skull"; }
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
            get { return "www.mp3skull.com için eklenti"; }
        }

        public string GuncellemeAdresi
        {
            get { return "http://www.dallatra.example/update/update.php?plugin=Mp3Skull"; }
        }

        public Sunucu Konteyner
        {
            get { return this; }
        }
        #endregion

        public override string ServisAdi
        {
            get { return "Mp3Skull"; }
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

        #region Cozumle
        /// <summary>
        /// Relies on VideoUrl having been filled by Ara; a song without it gets the missing-file
        /// error instead of a result.
        /// </summary>
        public override void Cozumle(Sarki sarki)
        {
            if (sarki.VideoUrl != null)
                CozumlemeBitis(sarki, sarki.Baslik, sarki.VideoUrl);
            else
                CozumlemeBitisHata(sarki, Sabitler.Mesajlar.DosyaYok);
        }
        #endregion

        #region Ara
		public override void Ara(string kelime)
        {
            // The pattern takes the duration between two line breaks, the title from the bold 15px
            // div, and the href of the left-floated div. Its fixed runs of whitespace and `.*`
            // steps tie it to an exact number of lines between these parts, so any change in page
            // layout yields zero matches.
            Regex regex = new Regex("<br\\s/>(?<duration>(.*?))<br\\s/>.*\\s+" +
                                                 ".*\\s+<div\\sstyle=\"font-size:15px;\"><b>(?<title>(.*?))</b></div>\\s+.*\\s+.*\\s+.*\\s+" +
                                                 "<div\\s+style=\"float:left;\"><a\\shref=\"(?<download>(.*?))\""
                                                 );

            // Spaces become underscores because the keyword is placed in the page path; other
            // characters are escaped so they stay inside the path.
            using (WebIslemleriAsync istek = new WebIslemleriAsync(new Uri(string.Format("http://mp3skull.com/mp3/{0}.html", Uri.EscapeDataString(kelime.Replace(" ","_")))), false, null, null, null, 0, null, null))
            {
                // Numbers results in page order starting at 1, so three matches get LocalID 1, 2
                // and 3. The callback captures and increments this counter.
                int id = 1;
                istek.GET(delegate(WebIslemleriCallbackDurum x)
                {
                    if (x.Exception == null)
                    {
                        string veri = WebIslemleriAsync.Oku(x.Akim);
                        if (veri != null)
                        {
                            // Decoding the whole page before matching means captured links and
                            // titles arrive already URL-decoded; titles are HTML-decoded as well.
                            veri = Araclar.UrlDecode(veri);

                            MatchCollection matches = regex.Matches(veri);
                            // A readable page with no recognisable hit counts as a failed search,
                            // not an empty success.
                            if (matches.Count == 0)
                            {
                                AramaBitis(Sabitler.Mesajlar.AramaHatasi, kelime);
                                return;
                            }
                            foreach (Match match in matches)
                            {
                                Sarki aramaSonucu = new Sarki()
                                {
                                    LocalID = id++,
                                    Baslik = Araclar.HtmlDecode(match.Groups["title"].ToString()),
                                    Sure = match.Groups["duration"].ToString(),
                                    VideoUrl = match.Groups["download"].ToString(),
                                    Servis = this
                                };

                                AramaSonucGeldi(aramaSonucu, kelime);
                            }
                            // Success is reported only after every match has been passed on, so
                            // listeners see all results before the final status.
                            AramaBitis(Sabitler.Mesajlar.Basarili, kelime);
                        }
                        else
                        {
                            AramaBitis(Sabitler.Mesajlar.AramaHatasi, kelime);
                        }
                    }
                    else
                    {
                        // A request exception ends the search with the same error as an empty
                        // page.
                        AramaBitis(Sabitler.Mesajlar.AramaHatasi, kelime);
                    }
                }, null);
            }
        }
        #endregion

        public override string Embed(Sarki sarki)
        {
            // The stored link is inserted as is, without further escaping.
            return string.Format("http://www.dallatra.example/embed/player.php?mp3={0}", sarki.VideoUrl);
        }
    }
}
