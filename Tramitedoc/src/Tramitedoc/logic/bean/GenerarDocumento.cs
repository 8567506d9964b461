/*
 * Carries a URL, a path and a remplazaArchivo flag. ToString writes the flag to JSON as true or
 * false, not as a string.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Tramitedoc.logic.bean
{
    class GenerarDocumento
    {
        public string urlDoc { get; set; }

        public string rutaDoc { get; set; }

        public bool remplazaArchivo { get; set; }

        public GenerarDocumento(string urlDoc, string rutaDoc, bool remplazaArchivo)
        {
            this.urlDoc = urlDoc;
            this.rutaDoc = rutaDoc;
            this.remplazaArchivo = remplazaArchivo;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
