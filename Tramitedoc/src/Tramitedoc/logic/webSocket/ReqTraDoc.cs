/*
 * Holds one eagerly created instance whose private constructor builds a RequisitosTramiteDoc;
 * ToString returns that object's text, which WpfProgressBarVerifConf splits on commas.
 */
#region

using Tramitedoc.logic.service;
using Tramitedoc.logic.util;
using Tramitedoc.logic.bean;
using Newtonsoft.Json;
using LogUtil;

#endregion

namespace Tramitedoc.logic.webSocket
{
    /// <summary>
    ///     Instancia unica que expone los requisitos del tramite documentario
    /// </summary>
    internal class ReqTraDoc
    {
        private static readonly ReqTraDoc instancia = new ReqTraDoc();
        /// <summary>
        /// Static, assigned once by the private constructor.
        /// </summary>
        private static RequisitosTramiteDoc requisitosTramiteDoc;

        private ReqTraDoc()
        {
            requisitosTramiteDoc = new RequisitosTramiteDoc();
        }

        public static ReqTraDoc getInstance()
        {
            return instancia;
        }

        public override string ToString()
        {
            return requisitosTramiteDoc.ToString();
        }
    }
}
