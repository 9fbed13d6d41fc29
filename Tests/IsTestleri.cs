// One test for each job of the plug-ins, run against stubs/Servisler and its catalogue.
using System;
using System.Linq;
using Dallatra.Ornek;
using Dallatra.Plugin.Dailymotion;
using Dallatra.Plugin.Downmuziq;
using Dallatra.Plugin.Mp3Skull;
using Dallatra.Plugin.Soundcloud;
using Dallatra.Plugin.Youtube;
using Dallatra.SDK;
using Dallatra.SDK.Sabitler;
using Xunit;

namespace Dallatra.Tests
{
    public class IsTestleri
    {
        // Searches through the plug-in's Konteyner, as the host does.
        internal static Dinleyici Ara(IEklenti eklenti, string kelime, int bitisSayisi = 1)
        {
            var dinleyici = new Dinleyici(eklenti.Konteyner);
            Assert.True(dinleyici.Ara(kelime, bitisSayisi));
            return dinleyici;
        }

        // Each song as "LocalID|Baslik|Sure|VideoUrl".
        static string[] Sarkilar(Dinleyici dinleyici)
        {
            return dinleyici.Sarkilar.Select(s => s.LocalID + "|" + s.Baslik + "|" + s.Sure + "|" + s.VideoUrl).ToArray();
        }

        // Resolves the song found at place sira.
        static void Cozumle(Dinleyici dinleyici, int sira, string baslik, string dosyaUrl)
        {
            Assert.True(dinleyici.Cozumle(dinleyici.Sarkilar[sira - 1]));
            Assert.Null(dinleyici.Hata);
            Assert.Equal(baslik, dinleyici.Baslik);
            Assert.Equal(dosyaUrl, dinleyici.DosyaUrl);
        }

        [Fact]
        public void EklentilerListelenir()
        {
            var eklentiler = Program.EklentileriYukle(AppContext.BaseDirectory).OrderBy(e => e.Adi)
                .Select(e => e.Adi + " " + e.Versiyon + " " + e.Konteyner.ServisAdi + " " + e.Konteyner.VideoUzanti + " " + e.Konteyner.Donusturulebilir);
            Assert.Equal(new[] { "Dailymotion 1040 Dailymotion flv True", "Downmuziq 1020 Downmuziq mp3 False", "Mp3Skull 1020 Mp3Skull mp3 False",
                "Soundcloud 1021 Soundcloud mp3 False", "Youtube 1050 Youtube flv True" }, eklentiler);
        }

        [Fact]
        public void DailymotionAramasiYalnizMuzikKanaliniVerir()
        {
            Dinleyici d = Ara(new Dailymotion(), "tarkan");
            Assert.Equal(new[] { "1|Tarkan - Kuzu Kuzu|00:00|http://www.dailymotion.com/video/x1", "2|Tarkan - Şımarık|00:00|http://www.dailymotion.com/video/x2",
                "3|Tarkan - Dudu|00:00|http://www.dailymotion.com/video/x3", "4|Sezen Aksu & Tarkan - Geri Dönme|00:00|http://www.dailymotion.com/video/x5" }, Sarkilar(d));
            Assert.Equal(new[] { Mesajlar.BasariliOldu }, d.Mesajlar);
        }

        [Fact]
        public void SoundcloudAramasi()
        {
            Dinleyici d = Ara(new Soundcloud(), "sezen aksu");
            Assert.Equal(new[] { "1|Sezen Aksu & Tarkan - Geri Dönme|04:19|http://soundcloud.com/sezen-aksu-tarkan/geri-donme#5",
                "2|Sezen Aksu - Gülümse|04:23|http://soundcloud.com/sezen-aksu/gulumse#6", "3|Sezen Aksu - Firuze|03:48|http://soundcloud.com/sezen-aksu/firuze#7" }, Sarkilar(d));
            Assert.Equal(new[] { Mesajlar.Tamam }, d.Mesajlar);
        }

        [Fact]
        public void Mp3SkullAramasi()
        {
            Dinleyici d = Ara(new Mp3Skull(), "sezen aksu");
            Assert.Equal(new[] { "1|Sezen Aksu & Tarkan - Geri Dönme|4:19|http://mp3skull.com/files/5.mp3",
                "2|Sezen Aksu - Gülümse|4:23|http://mp3skull.com/files/6.mp3", "3|Sezen Aksu - Firuze|3:48|http://mp3skull.com/files/7.mp3" }, Sarkilar(d));
            Assert.Equal(new[] { Mesajlar.Basarili }, d.Mesajlar);
        }

        [Fact]
        public void DownmuziqAramasiBesSayfayiOkur()
        {
            Dinleyici d = Ara(new Downmuziq(), "tarkan", 5);
            Assert.Equal(new[] { "0|Tarkan - Kuzu Kuzu|4:05|http://muzpoisk.net/files/1.mp3", "1|Tarkan - Şımarık|3:56|http://muzpoisk.net/files/2.mp3",
                "0|Tarkan - Dudu|4:14|http://muzpoisk.net/files/3.mp3", "1|Tarkan - Haberin Var mı|4:30|http://muzpoisk.net/files/4.mp3",
                "0|Sezen Aksu & Tarkan - Geri Dönme|4:19|http://muzpoisk.net/files/5.mp3" }, Sarkilar(d));
            Assert.Equal(new[] { Mesajlar.BaglantiIslendi, Mesajlar.BaglantiIslendi, Mesajlar.BaglantiIslendi, Mesajlar.BaglantiVar, Mesajlar.BaglantiVar }, d.Mesajlar);
        }

        [Fact]
        public void YoutubeAramasi()
        {
            Dinleyici d = Ara(new Youtube(), "ele güne");
            Assert.Equal(new[] { "1|MFÖ - Ele Güne Karşı|02:05|http://www.youtube.com/watch?v=yt12" }, Sarkilar(d));
            Assert.Equal(new[] { Mesajlar.ARAMA_BITTI }, d.Mesajlar);
        }

        [Fact]
        public void DailymotionSarkisiCozumlenir()
        {
            Cozumle(Ara(new Dailymotion(), "dudu"), 1, "Tarkan - Dudu", "http://www.dailymotion.com/cdn/H264-512x384/video/x3.mp4");
        }

        [Fact]
        public void SoundcloudSarkisiCozumlenir()
        {
            Cozumle(Ara(new Soundcloud(), "sezen aksu"), 2, "gulumse", "https://ec-media.sndcdn.com/6.128.mp3");
        }

        [Fact]
        public void Mp3SkullSarkisiCozumlenir()
        {
            Cozumle(Ara(new Mp3Skull(), "firuze"), 1, "Sezen Aksu - Firuze", "http://mp3skull.com/files/7.mp3");
        }

        [Fact]
        public void DownmuziqSarkisiCozumlenir()
        {
            Cozumle(Ara(new Downmuziq(), "teoman", 5), 1, "Teoman - Paramparça", "http://muzpoisk.net/files/11.mp3");
        }

        [Fact]
        public void YoutubeSarkisiVeYapistirilanAdresCozumlenir()
        {
            Cozumle(Ara(new Youtube(), "tarkan"), 2, "Tarkan - Şımarık", "http://r1.youtube.com/videoplayback/yt2.flv?signature=medium.yt2");
            var d = new Dinleyici(new Youtube());
            d.Sarkilar.Add(new Sarki { VideoUrl = "http://www.youtube.com/watch?v=yt3" });
            Cozumle(d, 1, "Tarkan - Dudu", "http://r1.youtube.com/videoplayback/yt3.flv?signature=medium.yt3");
        }

        [Fact]
        public void EmbedAdresleri()
        {
            var sarki = new Sarki { VideoUrl = "http://www.dailymotion.com/video/x3" };
            Assert.Equal("http://www.dailymotion.com/embed/video/x3", new Dailymotion().Embed(sarki));
            Assert.Equal("http://www.media-portal.example/embed/Soundcloud.php?url=" + sarki.VideoUrl, new Soundcloud().Embed(sarki));
            Assert.Equal("http://www.dallatra.example/embed/player.php?mp3=" + sarki.VideoUrl, new Mp3Skull().Embed(sarki));
            Assert.Equal("http://www.plugins.example/embed/player.php?mp3=" + sarki.VideoUrl, new Downmuziq().Embed(sarki));
            Assert.Equal("http://www.dallatra.com/embed/player.php?mp3=" + sarki.VideoUrl, new Youtube().Embed(sarki));
        }
    }
}
