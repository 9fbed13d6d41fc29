// The mistakes that the plug-ins check for, each reported through its own message.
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
    public class HataTestleri
    {
        // The error message that resolving a song with these fields gives.
        static string CozumlemeHatasi(Sunucu sunucu, string videoUrl, string baslik = "Başlık")
        {
            var dinleyici = new Dinleyici(sunucu);
            Assert.True(dinleyici.Cozumle(new Sarki { VideoUrl = videoUrl, Baslik = baslik }));
            return dinleyici.Hata;
        }

        [Fact]
        public void DailymotionBasliksizVeBilinmeyenVideoVeBosArama()
        {
            Assert.Equal(Mesajlar.BasarisizOldu, CozumlemeHatasi(new Dailymotion(), "http://www.dailymotion.com/video/x1", null));
            Assert.Equal(Mesajlar.BasarisizOldu, CozumlemeHatasi(new Dailymotion(), "http://www.dailymotion.com/video/x99"));
            Dinleyici d = IsTestleri.Ara(new Dailymotion(), "yokboyle");
            Assert.Empty(d.Sarkilar);
            Assert.Equal(new[] { Mesajlar.SonuclarGetirilemedi }, d.Mesajlar);
        }

        [Fact]
        public void SoundcloudParcaAdresiOlmayanBulunamayanVeBosArama()
        {
            Assert.Equal(Mesajlar.UrlCozumlenemedi, CozumlemeHatasi(new Soundcloud(), "http://www.youtube.com/watch?v=yt1"));
            // a page the service does not have, then a page it has with a track id it does not
            Assert.Equal(Mesajlar.UrlCozumlenemedi, CozumlemeHatasi(new Soundcloud(), "http://soundcloud.com/tarkan/yokboyle#99"));
            Assert.Equal(Mesajlar.UrlCozumlenemedi, CozumlemeHatasi(new Soundcloud(), "http://soundcloud.com/tarkan/dudu#99"));
            Dinleyici d = IsTestleri.Ara(new Soundcloud(), "yokboyle");
            Assert.Empty(d.Sarkilar);
            Assert.Equal(new[] { Mesajlar.HataVar }, d.Mesajlar);
        }

        [Fact]
        public void Mp3SkullBosAramaVeAdressizSarki()
        {
            Dinleyici d = IsTestleri.Ara(new Mp3Skull(), "yokboyle");
            Assert.Empty(d.Sarkilar);
            Assert.Equal(new[] { Mesajlar.AramaHatasi }, d.Mesajlar);
            Assert.Equal(Mesajlar.DosyaYok, CozumlemeHatasi(new Mp3Skull(), null));
        }

        [Fact]
        public void DownmuziqBosSayfalarVeAdressizSarki()
        {
            Dinleyici d = IsTestleri.Ara(new Downmuziq(), "yokboyle", 5);
            Assert.Empty(d.Sarkilar);
            Assert.Equal(new[] { Mesajlar.BaglantiVar, Mesajlar.BaglantiVar, Mesajlar.BaglantiVar, Mesajlar.BaglantiVar, Mesajlar.BaglantiVar }, d.Mesajlar);
            Assert.Equal(Mesajlar.SarkiBulunamadi, CozumlemeHatasi(new Downmuziq(), null));
        }

        [Fact]
        public void YoutubeKimliksizAdresBilinmeyenVideoVeBosArama()
        {
            Assert.Equal(Mesajlar.BILGI_ALINAMADI, CozumlemeHatasi(new Youtube(), "http://www.dailymotion.com/video/x1"));
            Assert.Equal(Mesajlar.BILGI_ALINAMADI, CozumlemeHatasi(new Youtube(), "http://www.youtube.com/watch?v=yt99"));
            Dinleyici d = IsTestleri.Ara(new Youtube(), "yokboyle");
            Assert.Empty(d.Sarkilar);
            Assert.Equal(new[] { Mesajlar.ARANAMADI }, d.Mesajlar);
        }
    }
}
