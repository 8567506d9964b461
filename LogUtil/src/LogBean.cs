/*
 * Holds one log entry: the message, the source class name and the error flag. ServiceLog writes
 * every field except codigo into each line.
 */
namespace LogUtil
{
    public class LogBean
    {
        private string _mensaje;
        private string _codigo;
        private string _classNameSource;
        private bool _esError;
         
        public string mensaje { get => _mensaje; set => _mensaje = value; }
        public string codigo { get => _codigo; set => _codigo = value; }
        public string classNameSource { get => _classNameSource; set => _classNameSource = value; }
        public bool esError { get =>_esError; set => _esError = value; }
    }
}
