/*
 * Converts between JSON text and the message types the program exchanges. Each deserealize method
 * passes the text to Json.NET's JsonConvert.DeserializeObject for one target type. Each serealize
 * method returns the object's own ToString(), so the outgoing text is whatever that type's
 * ToString produces. None of the methods catch anything, so malformed JSON or a null object raises
 * its exception in the caller.
 */
using Newtonsoft.Json;
using Tramitedoc.logic.bean;

namespace Tramitedoc.logic.service {
    internal class ProcessResponse {
        public static Message deserealizeJsonMessage(string json) {
            return JsonConvert.DeserializeObject<Message>(json);
        }

        public static string serealizeMessageJson(Message message) {
            // A null message throws NullReferenceException here, and the other serealize methods
            // behave the same way.
            return message.ToString();
        }

        public static AbrirDocumento deserealizeJsonAbrirDocumento(string json) {
            return JsonConvert.DeserializeObject<AbrirDocumento>(json);
        }

        public static string serealizeAbrirDocumentoJson(AbrirDocumento abrirDocumento) {
            return abrirDocumento.ToString();
        }

        public static string serealizeDatosMaquinaActualJson(DatosMaquinaActual datos) {
            return datos.ToString();
        }

        public static DatosMaquinaActual deserealizeJsonDatosMaquinaActual(string json) {
            return JsonConvert.DeserializeObject<DatosMaquinaActual>(json);
        }

        public static string serealizeSelecDirectoryJson(SelecDirectory dir) {
            return dir.ToString();
        }

        public static CargarDocumento deserealizeJsonCargarDocumento(string json) {
            return JsonConvert.DeserializeObject<CargarDocumento>(json);
        }

        public static string serealizeCargarDocumentoJson(CargarDocumento cargarDocumento) {
            return cargarDocumento.ToString();
        }

        public static VerificarExisteDoc deserealizeJsonVerificarExisteDoc(string json) {
            return JsonConvert.DeserializeObject<VerificarExisteDoc>(json);
        }

        public static EjecutarFirma deserealizeJsonEjecutarFirma(string json) {
            return JsonConvert.DeserializeObject<EjecutarFirma>(json);
        }

        public static GenerarDocumento deserealizeJsonGenerarDocumento(string json) {
            return JsonConvert.DeserializeObject<GenerarDocumento>(json);
        }
    }
}
