// Stand-in for the host program's SDK: the messages plug-ins report with.
namespace Dallatra.SDK.Sabitler
{
    public static class Mesajlar
    {
        public const string BasarisizOldu = "Çözümleme başarısız oldu";
        public const string SonuclarGetirilemedi = "Sonuçlar getirilemedi";
        public const string BasariliOldu = "Arama başarılı oldu";
        public const string UrlCozumlenemedi = "Adres çözümlenemedi";
        public const string HataVar = "Aramada hata var";
        public const string Tamam = "Arama tamam";
        public const string DosyaYok = "Dosya yok";
        public const string AramaHatasi = "Arama hatası";
        public const string Basarili = "Arama başarılı";
        public const string SarkiBulunamadi = "Şarkı bulunamadı";
        public const string BaglantiVar = "Bağlantı var, sonuç yok";
        public const string BaglantiIslendi = "Bağlantı işlendi";
        public const string BILGI_ALINAMADI = "Bilgi alınamadı";
        public const string ARANAMADI = "Aranamadı";
        public const string ARAMA_BITTI = "Arama bitti";
    }
}
