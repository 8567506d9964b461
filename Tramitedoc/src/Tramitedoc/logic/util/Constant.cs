/*
 * Holds compile-time settings: two timing values in milliseconds, fixed string tags, two boolean
 * flags, and the addresses of two trust-service-list XML files and one CRL page.
 */
namespace Tramitedoc.logic.util
{
    static class Constant
    {
        // In milliseconds
        public const long TIME_VERIFICAR_IS_USER_SESSION_ACTIVA = 60000 * 10; // cada 10 minutos
        public const long TIME_HIDE_PROGRESS_BAR = 1000;    // 1 segundo

        public const string REMITE = "APPCLIENT";
        public const string DESTINO = "BROWSER";
        public const bool BORRAR_FILE_TRUE = true;
        public const bool BORRAR_FILE_FALSE = false;
        public const string VERIFCONF = "VerifConf";
        public const string TRADOC = "TraDoc";

        public const string TSL_IDECOPI = "https://iofe.indecopi.gob.pe/TSL/tsl-pe.xml";
        public const string TSL_RENIEC = "http://crl.reniec.gob.pe/tsl/tsl-pe.xml";
        public const string CRL_RENIEC = "http://crl.reniec.gob.pe/crl/link.html";
    }
}
