// Stand-in for the host program's SDK: the service a plug-in searches and resolves on; its
// results reach the host through the events below.
using System;

namespace Dallatra.SDK
{
    public abstract class Sunucu
    {
        public abstract string ServisAdi { get; }
        public abstract bool Donusturulebilir { get; }
        public abstract string VideoUzanti { get; }
        public abstract string UrlPattern { get; }

        public abstract void Cozumle(Sarki sarki);
        public abstract void Ara(string kelime);
        public abstract string Embed(Sarki sarki);

        // (sarki, kelime)
        public event Action<Sarki, string> SonucGeldi;
        // (mesaj, kelime)
        public event Action<string, string> AramaBitti;
        // (sarki, baslik, dosyaUrl)
        public event Action<Sarki, string, string> CozumlemeBitti;
        // (sarki, mesaj)
        public event Action<Sarki, string> CozumlemeHatasi;

        protected void AramaSonucGeldi(Sarki sarki, string kelime)
        {
            SonucGeldi?.Invoke(sarki, kelime);
        }

        protected void AramaBitis(string mesaj, string kelime)
        {
            AramaBitti?.Invoke(mesaj, kelime);
        }

        protected void CozumlemeBitis(Sarki sarki, string baslik, string dosyaUrl)
        {
            CozumlemeBitti?.Invoke(sarki, baslik, dosyaUrl);
        }

        protected void CozumlemeBitisHata(Sarki sarki, string mesaj)
        {
            CozumlemeHatasi?.Invoke(sarki, mesaj);
        }
    }
}
