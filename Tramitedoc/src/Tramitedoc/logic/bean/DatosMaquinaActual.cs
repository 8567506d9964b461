/*
 * Holds five strings, among them the PC name, user and IP, which are set once through the
 * constructor. ToString returns them as one JSON object keyed by property name.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Tramitedoc.logic.bean
{
    class DatosMaquinaActual
    {
        public string nombrePC { get; set; }

        public string usuPC { get; set; }

        public string ipPC { get; set; }

        public string swFirma { get; set; }

        public string rutaPrincipal { get; set; }

        /// <summary>
        /// Arguments are stored as given, so a null argument is kept and serialized as a JSON null.
        /// </summary>
        public DatosMaquinaActual(string nombrePC, string usuPC, string ipPC, string swFirma, string rutaPrincipal)
        {
            this.nombrePC = nombrePC;
            this.usuPC = usuPC;
            this.ipPC = ipPC;
            this.swFirma = swFirma;
            this.rutaPrincipal = rutaPrincipal;
        }
        
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
