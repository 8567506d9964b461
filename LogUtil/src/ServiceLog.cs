/*
 * Appends log lines to a text file whose name includes the current date, in a folder chosen by
 * IniciaLog. IniciaLog must run first. It stores the folder and the threading choice, creates the
 * folder and proves it writable with a throwaway file. It then fixes the file name and sets the
 * flag that SetServiceMensajeLog checks. Each message is copied and then appended, either on the
 * calling thread or on a new thread of its own. All state is static and shared by every Log
 * instance.
 */
using System;
using System.Threading;

namespace LogUtil
{
    public static class ServiceLog
    {
        #region Fields
        public static bool useThread;
        public static LogBean logBean = new LogBean();
        public static string filePathLog;
        private static string _fileLog;
        private static DateTime currentDate
        {
            get
            {
                return DateTime.Now.ToLocalTime();
            }
        }
        private static string logFileName
        {
            get
            {
                return "log_" + currentDate.ToString("dd_MM_yyyy") + ".txt";
            }
        }
        /// <summary>
        /// Stays false until IniciaLog succeeds, and SetServiceMensajeLog throws while it is false.
        /// </summary>
        public static bool sePuedeEscribirLog = false;
        #endregion

        #region Getters and Setters
        public static string fileLog { get => _fileLog; set => _fileLog = value; }
        private static Thread threadPublish { get => _threadPublish; set => _threadPublish = value; }
        #endregion

        #region Public
        public static void IniciaLog(string pFilePathLog, bool pUseThread = false)
        {
            try
            {
                ServiceLog.useThread = pUseThread;
                // Names are joined to this path by plain concatenation, so it needs a trailing
                // directory separator for the files to land inside the folder.
                ServiceLog.filePathLog = pFilePathLog;
                ServiceLog.sePuedeEscribirLog = createRutaFileLog();
            }
            catch (Exception e)
            {
                throw new Exception("Error al iniciarLog" + e.Message);
            }
        }

        private static bool createRutaFileLog()
        {
            bool result = false;
            try
            {
                if (crearCarpetaLog())
                {
                    // The random name keeps the probe apart from real log files. Writing and then
                    // deleting it checks write access before any message is logged.
                    string testFilePath = filePathLog + System.IO.Path.GetRandomFileName();
                    try
                    {
                        using (System.IO.StreamWriter stream = new System.IO.StreamWriter(testFilePath))
                        {
                            stream.WriteLine("just for test");
                        }
                        System.IO.File.Delete(testFilePath);
                        // The file name is computed once, here, so later writes go to this file
                        // until IniciaLog runs again.
                        ServiceLog.fileLog = filePathLog + logFileName;
                        result = true;
                    }
                    catch (Exception)
                    {
                        // Any failure while writing or deleting the probe is reported as a path
                        // problem, and the outer catch wraps that message once more.
                        throw new Exception("No se puede crear archivos en la ruta especificada." + ServiceLog.filePathLog);
                    }
                    }
                else
                {
                    throw new Exception("Error no se puede crear la carpeta log.");
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error al crear filelog: " + e.Message);
            }
            return result;
        }

        private static bool crearCarpetaLog()
        {
            bool result = false;
            try
            {
                if (!System.IO.Directory.Exists(ServiceLog.filePathLog))
                {
                    // CreateDirectory also creates any missing parent folders.
                    System.IO.Directory.CreateDirectory(ServiceLog.filePathLog);
                }
                result = true;
            }
            catch (Exception e)
            {
                throw new Exception("Error al crear carpeta log." + e.Message);
            }
            return result;
        }

        private static Thread _threadPublish;

        /// <summary>
        /// le marca  la menseje inicial a la clase o un error.
        /// </summary>
        /// <param name="pLogBean"></param>
        public static void SetServiceMensajeLog(LogBean pLogBean)
        {
            try
            {
                logBean = pLogBean;
                // The write gets its own copy: Log reuses one bean per instance, and a later call
                // can change it before a background write reads it.
                LogBean entrada = new LogBean { mensaje = pLogBean.mensaje, codigo = pLogBean.codigo, classNameSource = pLogBean.classNameSource, esError = pLogBean.esError };
                if (ServiceLog.sePuedeEscribirLog)
                {
                    if (ServiceLog.useThread)
                    {
                        // One new thread is started per message, so appends from several threads
                        // can run at once and compete for the file. Their order in the file is not
                        // fixed, and the retry loop in WriteMenssageLogInFile absorbs the
                        // contention.
                        ServiceLog.threadPublish = new Thread(() => WriteMenssageLogInFile(entrada));
                        ServiceLog.threadPublish.Start();
                    }
                    else
                    {
                        WriteMenssageLogInFile(entrada);
                    }
                }
                else
                {
                    throw new Exception("Error al crear ruta archivo file log.");
                }
            }
            catch (Exception e)
            {
                if (ServiceLog.threadPublish != null)
                {
                    if (ServiceLog.threadPublish.IsAlive)
                    {
                        ServiceLog.threadPublish.Abort();
                    }
                }
                throw new Exception("Error al publicar el log. " + e.Message);
            }
        }

        /// <summary>
        /// Writes pLogBean, or the last bean handed to SetServiceMensajeLog when none is given.
        /// </summary>
        public static void WriteMenssageLogInFile(LogBean pLogBean = null)
        {
            LogBean entrada = pLogBean ?? logBean;
            // Makes up to ten attempts to open the file for append, 50 ms apart. If all ten fail,
            // the message is dropped without an exception.
            for (int cont = 1; cont <= 10; cont++)
            {
                try
                {
                    using (System.IO.StreamWriter stream = new System.IO.StreamWriter(ServiceLog.fileLog, true))
                    {
                        string currentTimeLog = System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss ");
                        string tipoLog = "";
                        if (entrada.esError)
                        {
                            tipoLog = "ERROR";
                        }
                        else
                        {
                            tipoLog = "OK";
                        }
                        // The attempt number goes into the line. For example, a first-try success
                        // for class Orders with message saved gives [dd-MM-yyyy HH:mm:ss
                        // ][Orders][OK][1][saved], where the timestamp's trailing space sits
                        // inside its brackets.
                        string escribirLog = "[" + currentTimeLog + "]" + "[" + entrada.classNameSource + "][" + tipoLog + "][" + cont + "][" + entrada.mensaje + "]";
                        stream.WriteLine(escribirLog);
                    }
                    return;
                }
                catch (Exception)
                {
                    // Sleeping only after failures means a caller or write thread can block for
                    // about half a second in the worst case.
                    System.Threading.Thread.Sleep(50);
                }
            }

        }
        #endregion Public
    }
}
