/*
 * Resolves soundcloud track URLs into a title and a stream URL, and searches tracks through the
 * public API, reporting results through the base class callbacks. Search results store their
 * VideoUrl as the permalink, then '#', then the track id. Cozumle later reads that id back from
 * the fragment to query the streams endpoint. Resolution chains two asynchronous GETs, first the
 * page and then the streams JSON, and a failure at either step ends in CozumlemeBitisHata.
 */
#region Using directives

using System;
using System.Text.RegularExpressions;

using Dallatra.Core.Network;

using Dallatra.SDK;
using Dallatra.SDK.Sabitler;

using JsonFx.Json;

#endregion

namespace Dallatra.Plugin.Soundcloud
{
	public class Soundcloud : Sunucu, IEklenti
	{
		#region Öznitelikler

		public override string ServisAdi
		{
			get { return "Soundcloud"; }
		}

		public override bool Donusturulebilir
		{
			get { return false; }
		}

		public override string VideoUzanti
		{
			get { return "mp3"; }
		}

		/// <summary>
		/// The pattern is unanchored, so CheckUrl accepts any text that contains a match; the
		/// second path segment may carry a '#digits' fragment, as in
		/// soundcloud.com/artist/song#123.
		/// </summary>
		public override string UrlPattern
		{
			get { return @"(https?://)?(www\.)?soundcloud\.com\/[a-z\-_0-9]+\/([a-z\-_0-9]+#\d+|[a-z\-_0-9]+)"; }
		}

		public string ApiKey
		{
			get { return "YOUR_API_KEY"; }
		}

		public string ClientId
		{
			get { return "YOUR_CLIENT_ID"; }
		}

		#endregion

		#region Özel Metodlar

		public override void Cozumle(Sarki sarki)
		{
			if (CheckUrl(sarki.VideoUrl))
			{
				using (WebIslemleriAsync browser = new WebIslemleriAsync(new Uri(sarki.VideoUrl)))
				{
					browser.GET(x =>
					{
						if (x.Exception == null)
						{
							WebIslemleriAsync.Oku(x.Akim);

							// For soundcloud.com/artist/song#123 this gives "song", and the next
							// line gives "123".
							string title = ParseTitle(sarki.VideoUrl);
							// The id is empty when the URL has no '#digits' fragment, and URLs
							// built by ParseIslemleriArama always carry one.
							string track_id = ParseTrackId(sarki.VideoUrl);
							string api_url = string.Format("https://api.sndcdn.com/i1/tracks/{0}/streams?client_id={1}", track_id, ClientId);
							browser.Url = new Uri(api_url);
							browser.GET(x2 =>
							{
								if (x2.Exception == null)
								{
									string metadata = WebIslemleriAsync.Oku(x2.Akim);
									string download_url = ParseDownloadUrl(metadata);

									CozumlemeBitis(sarki, title, download_url);
								}
								else
									CozumlemeBitisHata(sarki, Mesajlar.UrlCozumlenemedi);
							});
						}
						else
							CozumlemeBitisHata(sarki, Mesajlar.UrlCozumlenemedi);
					});
				}
			}
			else
				CozumlemeBitisHata(sarki, Mesajlar.UrlCozumlenemedi);
		}

        public override void Ara(string kelime)
        {
            using (WebIslemleriAsync browser = new WebIslemleriAsync(new Uri(string.Format("http://api.soundcloud.com/tracks.json?client_id={0}&q={1}", ApiKey, Core.Utils.Araclar.UrlEncode(kelime))), false, null, null, null, 5000, null, null))
            {
                browser.GET(x =>
                {
                    if (x.Exception == null)
                    {
                        string src = WebIslemleriAsync.Oku(x.Akim);
                        ParseIslemleriArama(kelime, src);
                    }
                    else
                        AramaBitis(Mesajlar.HataVar, kelime);
                });
            }
        }

		public override string Embed(Sarki sarki)
		{
			return string.Format("http://www.media-portal.example/embed/Soundcloud.php?url={0}", sarki.VideoUrl);
		}

		private static string ParseTrackId(string url)
		{
			return new Regex(@"#(?<track_id>(\d+))").Match(url).Groups["track_id"].ToString();
		}

		private static string ParseTitle(string url)
		{
			return new Regex(@"(https?://)?(www\.)?soundcloud\.com\/[a-z\-_0-9]+\/(?<title>([a-z\-_0-9]+))").Match(url).Groups["title"].ToString();
		}

		private static string ParseDownloadUrl(string src)
		{
			return new Regex(@"{"".*?"":""(?<stream_url>(.*?))""[,}]").Match(src).Groups["stream_url"].ToString();
		}

		private void ParseIslemleriArama(string kelime, string src)
		{
			// An empty reply or "[]" ends the search with HataVar and sends no results.
			if (string.IsNullOrEmpty(src) || src == "[]")
			{
				AramaBitis(Mesajlar.HataVar, kelime);
				return;
			}

			var reader = new JsonReader();
			dynamic json = reader.Read(src);
			// Probes indexing: a reply that reads as something other than an array throws
			// RuntimeBinderException and is reported as an error.
			try { var firstItem = json[0]; }
			catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
			{
				AramaBitis(Mesajlar.HataVar, kelime);
				return;
			}

			int sayac = 1;
			foreach (var item in json)
			{
				Sarki sarki = new Sarki();
				sarki.LocalID = sayac++;
				// The '#id' suffix is what ParseTrackId reads back in Cozumle.
				sarki.VideoUrl = string.Format("{0}#{1}", item.permalink_url, item.id);
				sarki.Baslik = item.title;
				// Hours are dropped, so 215000 ms gives 03:35 and 3725000 ms gives 02:05.
				sarki.Sure = TimeSpan.FromMilliseconds(item.duration).ToString("mm':'ss");
				sarki.Servis = this;
				AramaSonucGeldi(sarki, kelime);
			}

			// Sent once, after every item has gone through AramaSonucGeldi.
			AramaBitis(Mesajlar.Tamam, kelime);
		}

		private bool CheckUrl(string url)
		{
			return Regex.IsMatch(url, UrlPattern);
		}

		#endregion


		#region IEklenti Members

		public string Adi
		{
			get { return "Soundcloud"; }
		}

		public string Yazan
		{
			get { return "Sample Vendor"; }
		}

		public int Versiyon
		{
			get { return 1021; }
		}

		public string Aciklama
		{
			get { return "www.soundcloud.com için eklenti"; }
		}

		public string GuncellemeAdresi
		{
			get { return "http://www.media-portal.example/update/update.php?plugin=Soundcloud"; }
		}

		public Sunucu Konteyner
		{
			// The plugin's container is this same instance.
			get { return this; }
		}

		#endregion
	}
}
