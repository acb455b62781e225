/*
 * Tests how LogicUsuario creates, lists and updates users against the real database. Stored rows
 * are read back through UsuarioManager, and audit entries through Datos.LogsDeHoy. Creation is
 * audited under document "1000" and modification under "2000". Validation returns a single
 * message, taken from a fixed order of checks, and saves nothing when it fails. InsertarInactivo
 * writes an inactive user directly, to show that creating a user with an existing document goes
 * through the update path and keeps the stored creator and creation date.
 */
using System;
using System.Linq;
using DBManager;
using DBManager.Usuario;
using Logica.Modulos.Usuario;
using Xunit;

namespace Logica.Tests
{
    public class PruebasUsuario
    {
        private readonly LogicUsuario _logica = new LogicUsuario();

        /// <summary>
        /// Writes an inactive user straight into the table, bypassing LogicUsuario, so no audit
        /// entry is made. The arguments fill $1, $2 and $3 in order. $3 sets the creation and the
        /// modification date to the same fixed day, and the creator is '777'.
        /// </summary>
        private static void InsertarInactivo(TB_Usuarios usuario)
        {
            Datos.Ejecutar("INSERT INTO TB_USUARIOS (ID_DOCUMENTO, NOMBRE, APELLIDO, ROL, EMAIL, NOMBRE_USUARIO, USUARIO_CREACION, FECHA_CREACION, FECHA_MODIFICACION, ACTIVO) " +
                "VALUES ($1, 'Viejo', 'Inactivo', 1, 'viejo@example.com', $2, '777', $3, $3, FALSE)", usuario.ID_DOCUMENTO, usuario.NOMBRE_USUARIO, new DateTime(2020, 1, 1));
        }

        [Fact]
        public void CrearUsuario_GuardaElUsuarioYSuAuditoria()
        {
            var usuario = Datos.NuevoUsuario();

            Assert.Equal("Usuario creado correctamente.", _logica.CrearUsuario(usuario));

            var guardado = new UsuarioManager().ObtenerUsuario(usuario.ID_DOCUMENTO, false);
            // USUARIO_CREACION is expected to be "1000", the document recorded as creator,
            // whatever the object held.
            Assert.Equal((usuario.NOMBRE, usuario.APELLIDO, usuario.ROL, usuario.EMAIL, usuario.NOMBRE_USUARIO, "1000"),
                (guardado.NOMBRE, guardado.APELLIDO, guardado.ROL, guardado.EMAIL, guardado.NOMBRE_USUARIO, guardado.USUARIO_CREACION));
            Assert.Contains(Datos.LogsDeHoy(), l => l.ID_DOCUMENTO == "1000" && l.DESCRIPCION == "Se Creo El usuario: " + usuario.ID_DOCUMENTO);
        }

        [Fact]
        public void ObtenerUsuarios_ListaLosActivosSinLosInactivos()
        {
            var activo = Datos.NuevoUsuario();
            var inactivo = Datos.NuevoUsuario();
            _logica.CrearUsuario(activo);
            InsertarInactivo(inactivo);

            var documentos = _logica.ObtenerUsuarios().Select(u => u.ID_DOCUMENTO).ToList();

            Assert.Contains(activo.ID_DOCUMENTO, documentos);
            Assert.DoesNotContain(inactivo.ID_DOCUMENTO, documentos);
        }

        [Fact]
        public void ActulizarUsuario_ConservaLaCreacionGuardadaYAudita()
        {
            var usuario = Datos.NuevoUsuario();
            _logica.CrearUsuario(usuario);
            var creado = new UsuarioManager().ObtenerUsuario(usuario.ID_DOCUMENTO, false);
            usuario.NOMBRE = "Beatriz";
            // Creator and creation date are changed only on the object, to show that the update
            // ignores them and keeps the stored values.
            usuario.USUARIO_CREACION = "9999";
            usuario.FECHA_CREACION = new DateTime(2001, 1, 1);

            Assert.Equal("Usuario actualizado correctamente.", _logica.ActulizarUsuario(usuario));

            var guardado = new UsuarioManager().ObtenerUsuario(usuario.ID_DOCUMENTO, false);
            Assert.Equal("Beatriz", guardado.NOMBRE);
            Assert.Equal(("1000", creado.FECHA_CREACION), (guardado.USUARIO_CREACION, guardado.FECHA_CREACION));
            // Each update writes a new modification date, so it must be later than the one written
            // at creation.
            Assert.True(guardado.FECHA_MODIFICACION > creado.FECHA_MODIFICACION);
            Assert.Contains(Datos.LogsDeHoy(), l => l.ID_DOCUMENTO == "2000" && l.DESCRIPCION == "Se Modifico El usuario: " + usuario.ID_DOCUMENTO);
        }

        /// <summary>
        /// Each row sets one property to a value that breaks a single rule, together with the
        /// message expected back. The values are: a blank document, 16 digits against a limit of
        /// 15, a letter inside the document, 51 characters against a limit of 50, role 0, a
        /// two-character email, and a double at sign.
        /// </summary>
        public static TheoryData<string, object, string> Invalidos => new TheoryData<string, object, string>
        {
            { "ID_DOCUMENTO", " ", "El ID del documento no puede ser nulo o vacío." },
            { "ID_DOCUMENTO", "1234567890123456", "El ID del documento no puede ser mayor a 15." },
            { "ID_DOCUMENTO", "12A45", "El ID del documento debe ser numérico." },
            { "NOMBRE", new string('n', 51), "El nombre del usuario no debe superar los 50 caracteres." },
            { "APELLIDO", new string('a', 51), "El apellido del usuario no debe superar los 50 caracteres." },
            { "NOMBRE_USUARIO", new string('u', 51), "El nombre del Usuario no debe superar los 50 caracteres." },
            { "ROL", 0, "Rol inválido." },
            { "EMAIL", "a@", "El correo debe ser mayor a tres caracteres." },
            { "EMAIL", "ana.ruiz@@example", "El formato del correo ingresado es erróneo." },
        };

        [Theory]
        [MemberData(nameof(Invalidos))]
        public void CrearUsuario_DevuelveElMensajeDelValidadorSinGuardar(string campo, object valor, string mensaje)
        {
            var usuario = Datos.NuevoUsuario();
            // Reflection sets the property by name, so the field name in each row must match a
            // TB_Usuarios property exactly.
            typeof(TB_Usuarios).GetProperty(campo).SetValue(usuario, valor);

            Assert.Equal(mensaje, _logica.CrearUsuario(usuario));
            // No user may be found with this user name, which shows that a failed validation
            // writes nothing.
            Assert.Null(new UsuarioManager().ObtenerUsuarioPorNombreUsuario(usuario.NOMBRE_USUARIO, true));
        }

        [Fact]
        public void CrearUsuario_DevuelveSoloElPrimerErrorEnElOrdenFijo()
        {
            var usuario = Datos.NuevoUsuario();
            usuario.EMAIL = "x";
            usuario.ROL = 0;

            // Both the email and the role are invalid, but only the role message comes back, so
            // the role is checked before the email.
            Assert.Equal("Rol inválido.", _logica.CrearUsuario(usuario));
        }

        [Fact]
        public void CrearUsuario_RechazaDocumentoONombreDeUsuarioDeUnUsuarioActivo()
        {
            var existente = Datos.NuevoUsuario();
            _logica.CrearUsuario(existente);
            var mismoNombre = Datos.NuevoUsuario();
            mismoNombre.NOMBRE_USUARIO = existente.NOMBRE_USUARIO;

            // A second create with the same document is rejected. A new document that reuses an
            // active user's NOMBRE_USUARIO is rejected too.
            Assert.Equal("El usuario ya existe en el sistema.", _logica.CrearUsuario(existente));
            Assert.Equal("El usuario ya existe en el sistema.", _logica.CrearUsuario(mismoNombre));
        }

        [Fact]
        public void CrearUsuario_DeUnDocumentoInactivoPasaPorLaActualizacion()
        {
            var usuario = Datos.NuevoUsuario();
            InsertarInactivo(usuario);

            Assert.Equal("Usuario actualizado correctamente.", _logica.CrearUsuario(usuario));

            var guardado = new UsuarioManager().ObtenerUsuario(usuario.ID_DOCUMENTO, true);
            // The name comes from the new object ("Ana"), while the creator and creation date keep
            // the values written by InsertarInactivo.
            Assert.Equal(("Ana", "777", new DateTime(2020, 1, 1)), (guardado.NOMBRE, guardado.USUARIO_CREACION, guardado.FECHA_CREACION));
            var logs = Datos.LogsDeHoy();
            Assert.Contains(logs, l => l.ID_DOCUMENTO == "2000" && l.DESCRIPCION == "Se Modifico El usuario: " + usuario.ID_DOCUMENTO);
            // This reuse is audited only as a modification and never as a creation.
            Assert.DoesNotContain(logs, l => l.DESCRIPCION == "Se Creo El usuario: " + usuario.ID_DOCUMENTO);
        }

        [Fact]
        public void ActulizarUsuario_RechazaUnDocumentoQueNoExiste()
        {
            var usuario = Datos.NuevoUsuario();

            // The expected message includes the missing document number.
            Assert.Equal("El ID Documento: " + usuario.ID_DOCUMENTO + " no existe en la BD.", _logica.ActulizarUsuario(usuario));
        }
    }
}
