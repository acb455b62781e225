/*
 * Checks the audit entries that LogicLog writes and reads, using the real database. Each test gets
 * a fresh user from Datos.NuevoUsuario, writes entries, then reads them back through
 * Datos.LogsDeHoy or the LogicLog queries. Assertions look only for the test's own rows, so
 * entries left on the same day by other runs do not affect them.
 */
using System;
using System.Linq;
using Logica.Modulos.Logs;
using Logica.Modulos.Usuario;
using Xunit;

namespace Logica.Tests
{
    public class PruebasLog
    {
        private readonly LogicLog _log = new LogicLog();

        [Fact]
        public void logOut_GuardaLaSalidaDelUsuario()
        {
            var usuario = Datos.NuevoUsuario();

            _log.logOut(usuario.ID_DOCUMENTO);

            Assert.Contains(Datos.LogsDeHoy(), l => l.ID_DOCUMENTO == usuario.ID_DOCUMENTO && l.DESCRIPCION == "Salio Del Sistema");
        }

        [Fact]
        public void logConsutaRealizada_GuardaLosCriteriosEnLaDescripcion()
        {
            var usuario = Datos.NuevoUsuario();

            _log.logConsutaRealizada(usuario.ID_DOCUMENTO, "123", "6011234", "3001234567");

            // The three search criteria are joined in order, labelled Cedula, Fijo and Movil, into
            // one description.
            Assert.Contains(Datos.LogsDeHoy(), l => l.ID_DOCUMENTO == usuario.ID_DOCUMENTO
                && l.DESCRIPCION == "Se Consulto Ofertas Basado En: Cedula = 123, Fijo = 6011234, Movil = 3001234567");
        }

        [Fact]
        public void obtenerLogs_TraeLosDiasCompletosDelPeriodoConElNombre()
        {
            var usuario = Datos.NuevoUsuario();
            new LogicUsuario().CrearUsuario(usuario);
            _log.logOut(usuario.ID_DOCUMENTO);
            // This failed login uses a user name that matches no user, so its entry is expected
            // below with an empty NOMBRE.
            _log.logloginIncorrecto("nadie");

            // Desde ahora hasta la medianoche de hoy: el periodo toma el día entero de ambas fechas.
            var logs = _log.obtenerLogs(DateTime.Now, DateTime.Today);

            // The results must already come sorted by FECHA_LOG in ascending order.
            Assert.Equal(logs.OrderBy(l => l.FECHA_LOG).Select(l => l.FECHA_LOG), logs.Select(l => l.FECHA_LOG));
            // The creation entry is stored under the creating document "1000", not under the new
            // user, so the filter needs both conditions. In time order, creation comes before
            // logout, and the logout's NOMBRE comes from the user created above.
            var propios = logs.Where(l => l.ID_DOCUMENTO == "1000" && l.DESCRIPCION == "Se Creo El usuario: " + usuario.ID_DOCUMENTO
                || l.ID_DOCUMENTO == usuario.ID_DOCUMENTO).ToList();
            Assert.Equal(new[] { "Se Creo El usuario: " + usuario.ID_DOCUMENTO, "Salio Del Sistema" }, propios.Select(l => l.DESCRIPCION));
            Assert.Equal("Ana", propios[1].NOMBRE);
            Assert.Equal("", logs.Last(l => l.DESCRIPCION == "Ingreso Fallido Al Sistema Por Usuario: nadie").NOMBRE);
            // A period covering only yesterday must exclude everything written today.
            Assert.DoesNotContain(_log.obtenerLogs(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1)), l => l.ID_DOCUMENTO == usuario.ID_DOCUMENTO);
        }

        [Fact]
        public void obtenerConsultasUsuarios_CuentaSoloLasConsultasDeOfertas()
        {
            var usuario = Datos.NuevoUsuario();
            new LogicUsuario().CrearUsuario(usuario);
            _log.logConsutaRealizada(usuario.ID_DOCUMENTO, "1", "", "");
            _log.logConsutaRealizada(usuario.ID_DOCUMENTO, "2", "", "");
            _log.logOut(usuario.ID_DOCUMENTO);

            // There is one row per user document. The two consultations are counted and the logout
            // is not, which gives 2.
            var consultas = _log.obtenerConsultasUsuarios(DateTime.Today, DateTime.Today).Single(c => c.ID_DOCUMENTO == usuario.ID_DOCUMENTO);

            Assert.Equal(("Ana", 2), (consultas.NOMBRE, consultas.CONSULTAS));
        }
    }
}
