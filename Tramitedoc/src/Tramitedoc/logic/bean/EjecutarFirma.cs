/*
 * Describes one document by URL and path, together with a tipoFirma value and five more strings.
 * FirmaMasiva and Message each hold lists of it, and ToString gives its JSON form.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Tramitedoc.logic.bean
{
    class EjecutarFirma
    {
        public string urlDoc { get; set; }

        public string rutaDoc { get; set; }

        public string tipoFirma { get; set; }

        public string deMesaPartes { get; set; }

        public string fonoInstitucion { get; set; }

        public string anexo { get; set; }

        public string pagWeb { get; set; }

        /// <summary>
        /// Every parameter is a string, so passing two arguments in the wrong order compiles
        /// without warning and lands in the wrong property.
        /// </summary>
        public EjecutarFirma(string urlDoc, string rutaDoc, string tipoFirma, string deMesaPartes, string fonoInstitucion, string anexo, string pagWeb)
        {
            this.urlDoc = urlDoc;
            this.rutaDoc = rutaDoc;
            this.tipoFirma = tipoFirma;
            this.deMesaPartes = deMesaPartes;
            this.fonoInstitucion = fonoInstitucion;
            this.anexo = anexo;
            this.pagWeb = pagWeb;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
