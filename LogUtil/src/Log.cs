/*
 * Gives callers a logger tied to one source class name. Each SetMensajeLog call fills this
 * instance's single LogBean and passes it to ServiceLog, whose IniciaLog must already have run.
 */
using System;

namespace LogUtil
{
    public class Log
    {
        private LogBean _logBean;

        public LogBean logBean { get => _logBean; set => _logBean = value; }

        public Log(string pClassNameSource)
        {
            logBean = new LogBean();
            logBean.classNameSource = pClassNameSource;
        }

        /// <summary>
        /// le marca  la menseje inicial a la clase.
        /// </summary>
        /// <param name="pMensaje"></param>
        public void SetMensajeLog(string pMensaje, bool pEsError = false)
        {
            try
            {
                logBean.mensaje = pMensaje;
                logBean.esError = pEsError;
                // The same bean is reused on every call, and ServiceLog copies it before writing,
                // so the next call can safely overwrite it.
                ServiceLog.SetServiceMensajeLog(logBean);
            }
            catch (Exception e)
            {
                throw new Exception("Error al publicar el log. " + e.Message);
            }
        }
    }
}
