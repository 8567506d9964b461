/*
 * Holds a single message string and serves as the element type of Message.messageMR.
 */
namespace Tramitedoc.logic.bean
{
    class MensajeRespuesta
    {
        public string message { get; set; }
    }
}
