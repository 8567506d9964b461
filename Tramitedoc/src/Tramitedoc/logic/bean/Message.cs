/*
 * Models one envelope exchanged as JSON. It carries sender, destination, accion, an error code
 * string, an operation number and a text message. Four optional lists hold typed payloads:
 * EjecutarFirma, CargarDocumento, VerificarExisteDoc and MensajeRespuesta entries. A list left
 * unset serializes as null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Tramitedoc.logic.bean
{
    class Message
    {
        public string message { get; set; }

        public List<EjecutarFirma> messageFM { get; set; }

        public List<CargarDocumento> messageCD { get; set; }

        public List<VerificarExisteDoc> messageVE { get; set; }

        public List<MensajeRespuesta> messageMR { get; set; }

        public string sender { get; set; }

        public string destination { get; set; }

        public string accion { get; set; }

        public string error { get; set; }

        public string nrOperacion { get; set; }

        /// <summary>
        /// These defaults make an unfilled instance read as a failure. Newtonsoft uses this public
        /// parameterless constructor when deserializing, so incoming JSON without error or message
        /// keeps "1" and "ERROR".
        /// </summary>
        public Message()
        {
            error = "1";
            message = "ERROR";
        }

        /// <summary>
        /// This overload leaves all four payload lists null.
        /// </summary>
        public Message(string destination, string error, string message, string sender, string accion, string nrOperacion)
        {
            this.destination = destination;
            this.error = error;
            this.message = message;
            this.sender = sender;
            this.accion = accion;
            this.nrOperacion = nrOperacion;
        }

        /// <summary>
        /// Same as the overload above, but also sets messageMR, while the other three lists stay
        /// null.
        /// </summary>
        public Message(string destination, string error, string message,
            string sender, string accion, string nrOperacion, List<MensajeRespuesta> messageMR)
        {
            this.destination = destination;
            this.error = error;
            this.message = message;
            this.sender = sender;
            this.accion = accion;
            this.nrOperacion = nrOperacion;
            this.messageMR = messageMR;
        }

        
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
