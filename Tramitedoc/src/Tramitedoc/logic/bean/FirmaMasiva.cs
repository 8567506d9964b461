/*
 * Groups a list of EjecutarFirma entries with a folder path and serializes them to JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Tramitedoc.logic.bean
{
    class FirmaMasiva
    {
        /// <summary>
        /// There is no constructor, so this list stays null until it is assigned.
        /// </summary>
        public List<EjecutarFirma> datosDocumentos { get; set; }

        public string rutaCarpeta { get; set; }
        
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
