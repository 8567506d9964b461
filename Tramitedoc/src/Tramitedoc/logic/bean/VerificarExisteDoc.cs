/*
 * Holds a document path and a verBloqueo flag, and ToString emits both as JSON.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Tramitedoc.logic.bean
{
    class VerificarExisteDoc
    {
        public bool verBloqueo { get; set; }

        public string rutaDoc { get; set; }

        /// <summary>
        /// The constructor takes the path first, although the flag is declared first.
        /// </summary>
        public VerificarExisteDoc(string rutaDoc, bool verBloqueo)
        {
            this.rutaDoc = rutaDoc;
            this.verBloqueo = verBloqueo;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
