/*
 * Checks that ServiceLog writes Log messages to a daily file in a given folder, directly or
 * through a background thread, and that IniciaLog throws when the folder cannot be created.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using LogUtil;
using Xunit;

namespace Tramitedoc.Tests
{
    public class LogUtilTest
    {
        [Fact]
        public void SetMensajeLog_escribeOkYErrorEnElArchivoDelDia()
        {
            // A fresh folder per run keeps lines from other runs out of the file; the trailing
            // separator is needed because the file path is built by concatenation.
            string carpeta = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            ServiceLog.IniciaLog(carpeta);
            Log log = new Log("X");

            log.SetMensajeLog("texto");
            log.SetMensajeLog("falla", true);

            // The daily file is named log_dd_MM_yyyy.txt from today's date.
            string[] lineas = File.ReadAllLines(carpeta + "log_" + DateTime.Now.ToString("dd_MM_yyyy") + ".txt");
            Assert.Equal(2, lineas.Length);
            // Line layout: date and time with a space before "]", the logger name, OK or ERROR by
            // the second argument, a numeric field ("1" when writing directly) and the text.
            Assert.Matches(@"^\[\d\d-\d\d-\d{4} \d\d:\d\d:\d\d \]\[X\]\[OK\]\[1\]\[texto\]$", lineas[0]);
            Assert.Matches(@"^\[\d\d-\d\d-\d{4} \d\d:\d\d:\d\d \]\[X\]\[ERROR\]\[1\]\[falla\]$", lineas[1]);
        }

        [Fact]
        public void SetMensajeLog_enHiloEscribeCadaMensajeConSuTipo()
        {
            string carpeta = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            // The second argument makes writing happen on another thread, so the file may appear
            // after SetMensajeLog returns.
            ServiceLog.IniciaLog(carpeta, true);
            Log log = new Log("X");

            log.SetMensajeLog("texto");
            log.SetMensajeLog("falla", true);

            string archivo = carpeta + "log_" + DateTime.Now.ToString("dd_MM_yyyy") + ".txt";
            // Waits up to 100 × 50 ms for both lines before reading.
            for (int i = 0; i < 100 && (!File.Exists(archivo) || File.ReadAllLines(archivo).Length < 2); i++)
            {
                System.Threading.Thread.Sleep(50);
            }
            string todo = File.ReadAllText(archivo);
            // The numeric field is matched loosely here, since with the thread it need not be "1".
            Assert.Single(Regex.Matches(todo, @"\[X\]\[OK\]\[\d+\]\[texto\]"));
            Assert.Single(Regex.Matches(todo, @"\[X\]\[ERROR\]\[\d+\]\[falla\]"));
        }

        [Fact]
        public void IniciaLog_lanzaCuandoNoPuedeCrearLaCarpeta()
        {
            // GetTempFileName creates a real file, so a folder path below it cannot be created.
            string archivo = Path.GetTempFileName();

            // Assert.Throws requires exactly System.Exception, not a subclass.
            Assert.Throws<Exception>(() => ServiceLog.IniciaLog(archivo + Path.DirectorySeparatorChar + "logs" + Path.DirectorySeparatorChar));
        }
    }
}
