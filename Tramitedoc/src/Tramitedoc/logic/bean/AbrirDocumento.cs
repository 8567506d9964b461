/*
 * Carries a document URL, a path and a client-side path, and ToString returns them as one JSON
 * object keyed by property name.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Tramitedoc.logic.bean
{
    class AbrirDocumento
    {
        public string urlDoc { get; set; }

        public string rutaDoc { get; set; }

        public string rutaDoClient { get; set; }

        public AbrirDocumento(string urlDoc, string rutaDoc, string rutaDoClient)
        {
            this.urlDoc = urlDoc;
            this.rutaDoc = rutaDoc;
            this.rutaDoClient = rutaDoClient;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
