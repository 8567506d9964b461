/*
 * Checks how Parametros splits a "tramitedoc:" launch URL into accion and "?"-separated key=value
 * pairs, and that a TraDoc launch without ws is rejected.
 */
using Tramitedoc.logic.util;
using Xunit;

namespace Tramitedoc.Tests
{
    public class ParametrosTest
    {
        [Fact]
        public void processParameters_TraDocGuardaWsUrlBaseYRutaPri()
        {
            Parametros param = new Parametros();

            // rutaPri keeps its "|" separators; turning them into local ones happens later, when
            // the main folder is set.
            Assert.True(param.processParameters(new[] { "tramitedoc:accion=TraDoc?ws=wss://localhost:9443/?urlBase=http://localhost:9080/?rutaPri=|tmp|docs" }));
            Assert.Equal("TraDoc", param.getAccion());
            Assert.Equal("wss://localhost:9443/", param.getUrlws());
            Assert.Equal("http://localhost:9080/", param.getUrlBase());
            Assert.Equal("|tmp|docs", param.getRutaPrincipal());

            Parametros conIgual = new Parametros();
            // The value contains "=" in ";jsessionid=A1B2" and is still kept whole, so only the
            // first "=" of each pair separates key from value.
            Assert.True(conIgual.processParameters(new[] { "tramitedoc:accion=TraDoc?ws=wss://localhost:9443/?urlBase=http://localhost:9080/sgd/;jsessionid=A1B2/?rutaPri=|tmp|docs" }));
            Assert.Equal("http://localhost:9080/sgd/;jsessionid=A1B2/", conIgual.getUrlBase());
        }

        [Fact]
        public void processParameters_VerifConfGuardaBrowser()
        {
            Parametros param = new Parametros();

            // The browser value stays percent-encoded ("%20" is not decoded).
            Assert.True(param.processParameters(new[] { "tramitedoc:accion=VerifConf?browser=Chrome%2070?ws=wss://localhost:9443/" }));
            Assert.Equal("VerifConf", param.getAccion());
            Assert.Equal("Chrome%2070", param.getBrowser());
            Assert.Equal("wss://localhost:9443/", param.getUrlws());
        }

        [Fact]
        public void processParameters_TraDocSinWsEsFalso()
        {
            Parametros param = new Parametros();

            // ws is required for TraDoc; the launch returns false and leaves accion null.
            Assert.False(param.processParameters(new[] { "tramitedoc:accion=TraDoc?urlBase=http://localhost:9080/?rutaPri=|tmp|docs" }));
            Assert.Null(param.getAccion());
        }
    }
}
