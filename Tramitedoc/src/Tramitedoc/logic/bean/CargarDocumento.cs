/*
 * Pairs a document URL with a path, and ToString serializes both to JSON under the keys urlDoc and
 * rutaDoc.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Tramitedoc.logic.bean
{
    class CargarDocumento
    {
        public string urlDoc { get; set; }

        public string rutaDoc { get; set; }
        public CargarDocumento(string urlDoc, string rutaDoc)
        {
            this.urlDoc = urlDoc;
            this.rutaDoc = rutaDoc;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
