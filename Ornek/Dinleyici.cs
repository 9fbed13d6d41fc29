// Example host: runs a search or a resolve on a Sunucu and collects what its events report.
using System.Collections.Generic;
using System.Threading;
using Dallatra.SDK;

namespace Dallatra.Ornek
{
    public class Dinleyici
    {
        private const int ZamanAsimi = 10000;
        private readonly Sunucu sunucu;
        private readonly SemaphoreSlim aramaBitti = new SemaphoreSlim(0);
        private readonly SemaphoreSlim cozumlemeBitti = new SemaphoreSlim(0);

        public Dinleyici(Sunucu sunucu)
        {
            this.sunucu = sunucu;
            sunucu.SonucGeldi += (sarki, kelime) => Sarkilar.Add(sarki);
            sunucu.AramaBitti += (mesaj, kelime) => { Mesajlar.Add(mesaj); aramaBitti.Release(); };
            sunucu.CozumlemeBitti += (sarki, baslik, dosyaUrl) => { Baslik = baslik; DosyaUrl = dosyaUrl; cozumlemeBitti.Release(); };
            sunucu.CozumlemeHatasi += (sarki, mesaj) => { Hata = mesaj; cozumlemeBitti.Release(); };
        }

        public List<Sarki> Sarkilar { get; } = new List<Sarki>();
        public List<string> Mesajlar { get; } = new List<string>();
        public string Baslik { get; private set; }
        public string DosyaUrl { get; private set; }
        public string Hata { get; private set; }

        // Searches and waits for as many finish messages; false on a time-out.
        public bool Ara(string kelime, int bitisSayisi = 1)
        {
            sunucu.Ara(kelime);
            for (int i = 0; i < bitisSayisi; i++)
            {
                if (!aramaBitti.Wait(ZamanAsimi))
                    return false;
            }
            return true;
        }

        // Resolves and waits for the result or the error; false on a time-out.
        public bool Cozumle(Sarki sarki)
        {
            sunucu.Cozumle(sarki);
            return cozumlemeBitti.Wait(ZamanAsimi);
        }
    }
}
