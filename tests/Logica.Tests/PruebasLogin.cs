using System;
using System.Linq;
using DBManager;
using Logica.Modulos.Login;
using Xunit;

namespace Logica.Tests
{
    /// <summary>
    /// Usuarios del directorio de prueba (stubs/System.DirectoryServices/usuarios.txt); jperez tiene su
    /// identidad en TB_USUARIOS_OIM con el perfil 2, operador logístico (stubs/Directorio.sql), y mgomez no.
    /// </summary>
    public class PruebasLogin
    {
        [Fact]
        public void ValidarLogin_DevuelveElUsuarioDeLaIdentidadYAudita()
        {
            var inicio = DateTime.Now;

            var usuario = new LogicLogin().ValidarLogin("jperez", "Clave123");

            Assert.Equal(("1020304050", "JUAN PENA ROJAS", "jperez", 1), (usuario.ID_DOCUMENTO, usuario.NOMBRE, usuario.NOMBRE_USUARIO, usuario.ROL));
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

        /// <summary>
        /// Con el switch Activo el perfil sale de TB_USUARIOS_OIM y el parámetro Transportadora (3); apagado, de la
        /// vista y los parámetros Perfil_Operador_Logistico (7) y Perfil_Transportadora (12). Sin perfil que
        /// coincida no hay ingreso.
        /// </summary>
        [Theory]
        [InlineData("Activo", 3, "2", 3)]
        [InlineData("Activo", null, "2", null)]
        [InlineData("Inactivo", 2, "12", 2)]
        [InlineData("Inactivo", 2, "1", null)]
        public void ValidarLogin_ElPerfilDaElRol(string switchOim, int? perfilOim, string perfilVista, int? rolEsperado)
        {
            var inicio = DateTime.Now;

            var usuario = Ingresar(switchOim, perfilOim, perfilVista);

            Assert.Equal(rolEsperado, usuario?.ROL);
            string descripcion = usuario == null ? "Ingreso Fallido Al Sistema Por Usuario: jperez" : "Ingreso Al Sistema";
            Assert.Contains(Datos.LogsDeHoy(), l => l.FECHA_LOG >= inicio && l.DESCRIPCION == descripcion);
        }

        /// <summary>
        /// Entra como jperez con el switch y los perfiles dados, y deja después los datos de stubs/Directorio.sql.
        /// </summary>
        private static TB_Usuarios Ingresar(string switchOim, int? perfilOim, string perfilVista)
        {
            Datos.Ejecutar("INSERT INTO TB_PARAMETROS VALUES ('Transportadora', '3'), ('Perfil_Operador_Logistico', '7'), ('Perfil_Transportadora', '12'), ('Perfiles', '7,12') ON CONFLICT DO NOTHING");
            Datos.Ejecutar("UPDATE TB_PARAMETROS SET Valor_Parametro = $1 WHERE Nombre_Parametro = 'OIM_restSwitch'", switchOim);
            Datos.Ejecutar("UPDATE TB_USUARIOS_OIM SET profileId = $1 WHERE username = 'jperez'", (object)perfilOim ?? DBNull.Value);
            Datos.Ejecutar("UPDATE VTAPAP_OIM11_UsuarioS SET Perfil = $1 WHERE Login_OIM = 'jperez'", perfilVista);
            try
            {
                return new LogicLogin().ValidarLogin("jperez", "Clave123");
            }
            finally
            {
                Datos.Ejecutar("UPDATE TB_PARAMETROS SET Valor_Parametro = 'Activo' WHERE Nombre_Parametro = 'OIM_restSwitch'");
                Datos.Ejecutar("UPDATE TB_USUARIOS_OIM SET profileId = 2 WHERE username = 'jperez'");
                Datos.Ejecutar("UPDATE VTAPAP_OIM11_UsuarioS SET Perfil = '2' WHERE Login_OIM = 'jperez'");
            }
        }
    }
}
