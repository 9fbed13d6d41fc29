// Stand-in for the host program's SDK: one song found by a service.
namespace Dallatra.SDK
{
    public class Sarki
    {
        public int LocalID { get; set; }
        public string Baslik { get; set; }
        public string VideoUrl { get; set; }
        public string Sure { get; set; }
        public Sunucu Servis { get; set; }
    }
}
