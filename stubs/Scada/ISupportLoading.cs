// Stand-in for the SCADA host library's ISupportLoading: an object loaded from a stream, such
// as an interface file received from SCADA-Server.
using System.IO;

namespace Scada
{
    public interface ISupportLoading
    {
        void LoadFromStream(Stream stream);
    }
}
