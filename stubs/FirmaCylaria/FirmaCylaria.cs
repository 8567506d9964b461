// Stand-in for the signing software (FirmaCYLARIA or ReFirma), a host program that can't be had
// here: "signs" the document named by its first argument by appending a line with the signature
// type and the reception values, and exits 1 when that document doesn't exist.
using System;
using System.IO;
using System.Linq;

namespace FirmaCylaria
{
    class FirmaCylaria
    {
        static int Main(string[] args)
        {
            if (args.Length == 0 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("No existe el documento a firmar");
                return 1;
            }
            string tipoFirma = args.Length > 1 ? args[1] : "";
            File.AppendAllText(args[0], Environment.NewLine + "FIRMADO tipoFirma=" + tipoFirma + " recepcion=" + string.Join("|", args.Skip(2)) + Environment.NewLine);
            return 0;
        }
    }
}
