// Stand-in for the SCADA host library's ScadaException.
using System;

namespace Scada
{
    public class ScadaException : Exception
    {
        public ScadaException(string message)
            : base(message)
        {
        }

        public ScadaException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
