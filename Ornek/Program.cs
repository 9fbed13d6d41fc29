// Example host: loads the plug-ins in its own folder and runs their jobs from the command line.
//   Ornek                      lists the plug-ins
//   Ornek ADI KELIME [SIRA]    searches, then resolves the song at place SIRA (1 when not given)
//   Ornek ADI ADRES            resolves an address that the plug-in's UrlPattern matches
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Dallatra.SDK;

namespace Dallatra.Ornek
{
    public static class Program
    {
        // Creates each IEklenti of the plug-in assemblies in the folder.
        public static List<IEklenti> EklentileriYukle(string klasor)
        {
            return Directory.GetFiles(klasor, "DallatraPlugin*.dll").Select(Assembly.LoadFrom)
                .SelectMany(a => a.GetTypes())
                .Where(t => typeof(IEklenti).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (IEklenti)Activator.CreateInstance(t)).ToList();
        }

        public static int Main(string[] args)
        {
            List<IEklenti> eklentiler = EklentileriYukle(AppContext.BaseDirectory);
            if (args.Length == 0)
            {
                foreach (IEklenti e in eklentiler)
                    Console.WriteLine("{0} {1} ({2}) {3} {4} | {5} {6} {7}", e.Adi, e.Versiyon, e.Yazan, e.Aciklama, e.GuncellemeAdresi,
                        e.Konteyner.ServisAdi, e.Konteyner.VideoUzanti, e.Konteyner.Donusturulebilir);
                return 0;
            }
            IEklenti eklenti = eklentiler.FirstOrDefault(e => e.Adi == args[0]);
            if (eklenti == null)
            {
                Console.WriteLine("Böyle bir eklenti yok: {0}. Olanlar: {1}", args[0], string.Join(", ", eklentiler.Select(e => e.Adi)));
                return 1;
            }
            Sunucu sunucu = eklenti.Konteyner;
            var dinleyici = new Dinleyici(sunucu);
            string kelime = args.Length > 1 ? args[1] : "";
            Sarki sarki;
            if (sunucu.UrlPattern != null && Regex.IsMatch(kelime, sunucu.UrlPattern))
            {
                sarki = new Sarki { VideoUrl = kelime, Servis = sunucu };
            }
            else
            {
                sunucu.SonucGeldi += (s, k) => Console.WriteLine("{0}. {1} [{2}] {3}", s.LocalID, s.Baslik, s.Sure, s.VideoUrl);
                sunucu.AramaBitti += (mesaj, k) => Console.WriteLine("Arama: {0}", mesaj);
                if (!dinleyici.Ara(kelime))
                    Console.WriteLine("Arama zaman aşımına uğradı");
                int sira = args.Length > 2 ? int.Parse(args[2]) : 1;
                sarki = dinleyici.Sarkilar.ElementAtOrDefault(sira - 1);
                if (sarki == null)
                {
                    Console.WriteLine("{0}. sırada şarkı yok", sira);
                    return 1;
                }
            }
            if (!dinleyici.Cozumle(sarki))
                Console.WriteLine("Çözümleme zaman aşımına uğradı");
            else if (dinleyici.Hata != null)
                Console.WriteLine("Çözümlenemedi: {0}", dinleyici.Hata);
            else
                Console.WriteLine("Çözümlendi: {0} -> {1}", dinleyici.Baslik, dinleyici.DosyaUrl);
            Console.WriteLine("Embed: {0}", sunucu.Embed(sarki));
            return 0;
        }
    }
}
