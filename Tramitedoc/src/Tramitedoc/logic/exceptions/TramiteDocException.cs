using System;

namespace Tramitedoc.logic.exceptions
{
    /// <summary>
    /// Failure detected by Tramitedoc itself (no signing software, the signer ended with an error);
    /// FirmarDocumentoPrincipal turns it into the error Message sent to the browser.
    /// </summary>
    class TramiteDocException : Exception
    {
        public TramiteDocException(string mensaje) : base(mensaje)
        {
        }
    }
}
