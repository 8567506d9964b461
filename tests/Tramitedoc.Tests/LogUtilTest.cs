using System;
using System.IO;
using LogUtil;
using Xunit;

namespace Tramitedoc.Tests
{
    public class LogUtilTest
    {
        [Fact]
        public void SetMensajeLog_escribeOkYErrorEnElArchivoDelDia()
        {
            string carpeta = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            ServiceLog.IniciaLog(carpeta);
            Log log = new Log("X");

            log.SetMensajeLog("texto");
            log.SetMensajeLog("falla", true);

            string[] lineas = File.ReadAllLines(carpeta + "log_" + DateTime.Now.ToString("dd_MM_yyyy") + ".txt");
            Assert.Equal(2, lineas.Length);
            Assert.Matches(@"^\[\d\d-\d\d-\d{4} \d\d:\d\d:\d\d \]\[X\]\[OK\]\[1\]\[texto\]$", lineas[0]);
            Assert.Matches(@"^\[\d\d-\d\d-\d{4} \d\d:\d\d:\d\d \]\[X\]\[ERROR\]\[1\]\[falla\]$", lineas[1]);
        }

        [Fact]
        public void IniciaLog_lanzaCuandoNoPuedeCrearLaCarpeta()
        {
            string archivo = Path.GetTempFileName();

            Assert.Throws<Exception>(() => ServiceLog.IniciaLog(archivo + Path.DirectorySeparatorChar + "logs" + Path.DirectorySeparatorChar));
        }
    }
}
