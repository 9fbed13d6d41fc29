// Stand-in for the host program's SDK: what a plug-in tells the host about itself.
namespace Dallatra.SDK
{
    public interface IEklenti
    {
        string Adi { get; }
        string Yazan { get; }
        int Versiyon { get; }
        string Aciklama { get; }
        string GuncellemeAdresi { get; }
        Sunucu Konteyner { get; }
    }
}
