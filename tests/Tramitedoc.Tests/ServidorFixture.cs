/*
 * Builds the environment that the server tests share. It makes a unique temporary root holding a
 * server folder, starts ServidorSgd over that folder, points EXPLORER_REGISTRO at a file and puts
 * the stubs/explorer folder first on PATH. It then parses a TraDoc link through Parametros. xUnit
 * creates one instance for the "servidor" collection and calls Dispose once the collection
 * finishes, which stops the server.
 */
using System;
using System.IO;
using SgdServer;
using Tramitedoc.logic.util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tramitedoc.Tests
{
    /// <summary>
    /// The stand-in server on a temporary folder, the program's log started as the program starts it
    /// (Parametros), and the stand-in explorer.exe on PATH, recording into registroExplorer.
    /// </summary>
    public class ServidorFixture : IDisposable
    {
        public readonly string carpetaServidor;
        public readonly string registroExplorer;
        public readonly ServidorSgd servidor;
        public readonly Parametros param = new Parametros();

        public ServidorFixture()
        {
            // The "N" format writes the Guid as 32 hex digits with no hyphens, so each run gets
            // its own root.
            string raiz = Path.Combine(Path.GetTempPath(), "tramitedoc-" + Guid.NewGuid().ToString("N"));
            carpetaServidor = Path.Combine(raiz, "servidor");
            Directory.CreateDirectory(carpetaServidor);
            servidor = new ServidorSgd(carpetaServidor);
            registroExplorer = Path.Combine(raiz, "explorer.txt");
            Environment.SetEnvironmentVariable("EXPLORER_REGISTRO", registroExplorer);
            // BaseDirectory is the test output folder, and the path climbs five levels from there
            // to reach stubs/explorer.
            string explorer = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/explorer"));
            Environment.SetEnvironmentVariable("PATH", explorer + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            // rutaPri goes into the link with each directory separator written as '|'.
            string rutaPri = Path.Combine(raiz, "docs").Replace(Path.DirectorySeparatorChar, '|');
            // After the action, each parameter follows a '?' as name=value.
            param.processParameters(new[] { "tramitedoc:accion=TraDoc?ws=wss://localhost:9443/?urlBase=http://localhost:9080/?rutaPri=" + rutaPri });
        }

        public void Dispose()
        {
            servidor.detener();
        }
    }

    [CollectionDefinition("servidor")]
    public class ServidorCollection : ICollectionFixture<ServidorFixture>
    {
    }
}
