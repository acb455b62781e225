using System;
using System.Linq;
using Logica.Modulos.Login;
using Xunit;

namespace Logica.Tests
{
    /// <summary>
    /// Usuarios del directorio de prueba (stubs/System.DirectoryServices/usuarios.txt); jperez tiene su
    /// identidad en TB_USUARIOS_OIM con el perfil 2 (stubs/Directorio.sql) y mgomez no tiene.
    /// </summary>
    public class PruebasLogin
    {
        [Fact]
        public void ValidarLogin_DevuelveElUsuarioDeLaIdentidadYAudita()
        {
            var inicio = DateTime.Now;

            var usuario = new LogicLogin().ValidarLogin("jperez", "Clave123");

            Assert.Equal(("1020304050", "JUAN PENA ROJAS", "jperez", 2), (usuario.ID_DOCUMENTO, usuario.NOMBRE, usuario.NOMBRE_USUARIO, usuario.ROL));
            Assert.Contains(Datos.LogsDeHoy(), l => l.FECHA_LOG >= inicio && l.ID_DOCUMENTO == "1020304050" && l.DESCRIPCION == "Ingreso Al Sistema");
        }

        [Theory]
        [InlineData("jperez", "Clave999")]
        [InlineData("mgomez", "Clave456")]
        public void ValidarLogin_SinDirectorioOSinIdentidadDevuelveNullYAuditaElFallo(string nombre, string password)
        {
            var inicio = DateTime.Now;

            Assert.Null(new LogicLogin().ValidarLogin(nombre, password));

            var logs = Datos.LogsDeHoy().Where(l => l.FECHA_LOG >= inicio).ToList();
            Assert.Contains(logs, l => l.ID_DOCUMENTO == "0" && l.DESCRIPCION == "Ingreso Fallido Al Sistema Por Usuario: " + nombre);
            Assert.DoesNotContain(logs, l => l.DESCRIPCION == "Ingreso Al Sistema" && l.ID_DOCUMENTO == "1020304050");
        }
    }
}
