/*
 * Creates and updates users after validating their fields, and lists them. Each validator returns
 * the string "-1" when the value passes and an error message otherwise. Any exception inside a
 * validator, including one caused by a null argument, also becomes its message. CrearUsuario and
 * ActulizarUsuario run all validators first, then throw the first failing message in a fixed order
 * and return it. Callers therefore get either UsuarioManager's result or an error text in the same
 * string. Successful writes are audited through LogicLog.
 */
using DBManager;
using DBManager.Log;
using DBManager.Usuario;
using Logica.Modulos.Logs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Logica.Modulos.Usuario
{
    public class LogicUsuario
    {
        public List<TB_Usuarios> ObtenerUsuarios()
        {
            return new UsuarioManager().ObtenerUsuarios(false);
        }

        /// <summary>
        /// Returns UsuarioManager's insert or update result on success and a validation or
        /// exception message otherwise; the two can only be told apart by their content.
        /// </summary>
        public string CrearUsuario(TB_Usuarios _usuario)
        {
            try
            {
                //VALIDAR DOCUMENTO
                var valDocumento = ValidarDocumentoCreacion(_usuario.ID_DOCUMENTO);
                var valNombre = ValidarNombre(_usuario.NOMBRE);
                var valApellido = ValidarApellido(_usuario.APELLIDO);
                var valRol = ValidarRol(_usuario.ROL);
                var valEmail = ValidarEmail(_usuario.EMAIL);
                var valNombreUsuario = ValidarCreacionNombreUsuario(_usuario.NOMBRE_USUARIO);
                var valUsuarioCrea = ValidarNombreUsuarioCrea(_usuario.USUARIO_CREACION);

                // Every validator has already run by this point; only the first message other than
                // "-1", in this order, is thrown.
                if (!valDocumento.Equals("-1"))
                    throw new Exception(valDocumento);
                if (!valNombre.Equals("-1"))
                    throw new Exception(valNombre);
                if (!valApellido.Equals("-1"))
                    throw new Exception(valApellido);
                if (!valRol.Equals("-1"))
                    throw new Exception(valRol);
                if (!valEmail.Equals("-1"))
                    throw new Exception(valEmail);
                if (!valNombreUsuario.Equals("-1"))
                    throw new Exception(valNombreUsuario);
                if (!valUsuarioCrea.Equals("-1"))
                    throw new Exception(valUsuarioCrea);

                UsuarioManager _managerUsuario = new UsuarioManager();
                // Both timestamps start out equal on creation; the update path replaces
                // FECHA_CREACION with the stored value.
                _usuario.FECHA_CREACION = DateTime.Now;
                _usuario.FECHA_MODIFICACION = DateTime.Now;

 
                string resultado = "";
                // This lookup passes true where ValidarDocumentoCreacion passed false. A record
                // found only by this call sends the request to ActulizarUsuario, which revalidates
                // with the modification rules and logs a modification instead of a creation.
                var usuario = _managerUsuario.ObtenerUsuario(_usuario.ID_DOCUMENTO, true);
                LogicLog _log = new LogicLog();
                if (usuario != null)
                {
                    resultado = ActulizarUsuario(_usuario);
                }
                else
                {
                    //INSERT SI NO EXISTE
                    resultado = _managerUsuario.Insertar(_usuario);
                    _log.logCrearUsuario(_usuario.USUARIO_CREACION, _usuario.ID_DOCUMENTO);
                }
                return resultado;
            }
            catch (Exception ex)
            {
                // Validation messages and database exceptions both end up as the returned string,
                // so no exception leaves this method.
                return ex.Message;
            }
        }

        /// <summary>
        /// Follows the same validate-then-write pattern as CrearUsuario, but with modification
        /// rules: the document must already exist, and the login name is only length-checked.
        /// </summary>
        public string ActulizarUsuario(TB_Usuarios _usuario)
        {
            try
            {
                //VALIDAR DOCUMENTO
                var valDocumento = ValidarDocumentoModificacion(_usuario.ID_DOCUMENTO);
                var valNombre = ValidarNombre(_usuario.NOMBRE);
                var valApellido = ValidarApellido(_usuario.APELLIDO);
                var valRol = ValidarRol(_usuario.ROL);
                var valEmail = ValidarEmail(_usuario.EMAIL);
                var valNombreUsuario = ValidarNombreUsuarioModifica(_usuario.NOMBRE_USUARIO);
                var valUsuarioModifica = ValidarUsuarioModifica(_usuario.USUARIO_MODIFICACION);

                if (!valDocumento.Equals("-1"))
                    throw new Exception(valDocumento);
                if (!valNombre.Equals("-1"))
                    throw new Exception(valNombre);
                if (!valApellido.Equals("-1"))
                    throw new Exception(valApellido);
                if (!valRol.Equals("-1"))
                    throw new Exception(valRol);
                if (!valEmail.Equals("-1"))
                    throw new Exception(valEmail);
                if (!valNombreUsuario.Equals("-1"))
                    throw new Exception(valNombreUsuario);
                if (!valUsuarioModifica.Equals("-1"))
                    throw new Exception(valUsuarioModifica);

                UsuarioManager _managerUsuario = new UsuarioManager();
                // ValidarDocumentoModificacion has already confirmed that this same lookup finds a
                // record, so usuarioGuardado is not null here.
                var usuarioGuardado = _managerUsuario.ObtenerUsuario(_usuario.ID_DOCUMENTO, true);
                // The creation date and creator are copied from the stored record, so an update
                // keeps them whatever the caller sent.
                _usuario.FECHA_CREACION = usuarioGuardado.FECHA_CREACION;
                _usuario.USUARIO_CREACION = usuarioGuardado.USUARIO_CREACION;
                _usuario.FECHA_MODIFICACION = DateTime.Now;
                LogicLog _log = new LogicLog();
                string resultado =  _managerUsuario.Actualizar(_usuario);
                // The modification is logged after Actualizar returns, whatever text Actualizar
                // returned.
                _log.logModificarUsuario(_usuario.USUARIO_MODIFICACION, _usuario.ID_DOCUMENTO);
                return resultado;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        #region Validaciones
        /// <summary>
        /// Checks length only; a null name makes Count() throw ArgumentNullException, and that
        /// exception's message is returned as the validation error.
        /// </summary>
        private string ValidarUsuarioModifica(string usuarioModificador)
        {
            try
            {
                if (usuarioModificador.Count() > 50)
                    throw new Exception("El nombre del Usuario Modificador no debe superar los 50 caracteres.");
                return "-1";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        /// <summary>
        /// A creator name longer than 50 characters is refused, and a null one returns the
        /// ArgumentNullException message.
        /// </summary>
        private string ValidarNombreUsuarioCrea(string usuarioCreacion)
        {
            try
            {
                if (usuarioCreacion.Count() > 50)
                    throw new Exception("El nombre del Usuario Creador no debe superar los 50 caracteres.");
                return "-1";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        private string ValidarCreacionNombreUsuario(string nombreUsuario)
        {
            try
            {
                if (nombreUsuario.Count() > 50)
                    throw new Exception("El nombre del Usuario no debe superar los 50 caracteres.");

                UsuarioManager _managerUsuario = new UsuarioManager();
                // Rejects a login name that UsuarioManager already finds, so creation needs a
                // NOMBRE_USUARIO that UsuarioManager does not find; the modification variant skips
                // this check.
                var usuarioExiste = _managerUsuario.ObtenerUsuarioPorNombreUsuario(nombreUsuario, false);
                if (usuarioExiste != null)
                    throw new Exception("El usuario ya existe en el sistema.");

                return "-1";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        private string ValidarNombreUsuarioModifica(string nombreUsuario)
        {
            try
            {
                if (nombreUsuario.Count() > 50)
                    throw new Exception("El nombre del Usuario no debe superar los 50 caracteres.");

                return "-1";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        private string ValidarEmail(string email)
        {
            try
            {
                // Fewer than three characters is rejected before the pattern check; a null email
                // throws inside Count(), and that message is returned.
                if (email.Count() < 3)
                    throw new Exception("El correo debe ser mayor a tres caracteres.");
                if (!Email_bien_escrito(email))
                    throw new Exception("El formato del correo ingresado es erróneo.");
                return "-1";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        private bool Email_bien_escrito(string email)
        {
            string expresion;
            expresion = "\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*";
            if (Regex.IsMatch(email, expresion))
            {
                if (Regex.Replace(email, expresion, String.Empty).Length == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        private string ValidarRol(int rol)
        {
            try
            {
                // A role of 0 is rejected outright; any other value goes on to the digit check.
                if (rol == 0)
                    throw new Exception("Rol inválido.");
                // Positive ints always pass. A negative value fails because its text has a minus
                // sign: -3 gives "-3", and '-' is not a number.
                if (rol.ToString().Any(x => !Char.IsNumber(x)))
                    throw new Exception("El rol debe ser numérico.");
                return "-1";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        private string ValidarApellido(string apellido)
        {
            try
            {
                if (apellido.Count() > 50)
                    throw new Exception("El apellido del usuario no debe superar los 50 caracteres.");
                return "-1";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        private string ValidarNombre(string nombre)
        {
            try
            {
                if (nombre.Count() > 50)
                    throw new Exception("El nombre del usuario no debe superar los 50 caracteres.");
                return "-1";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        private string ValidarDocumentoCreacion(string idDocumento)
        {
            try
            {
                // Null, empty and whitespace-only ids are rejected first, which also keeps the
                // later Count() from receiving null.
                if (string.IsNullOrWhiteSpace(idDocumento))
                    throw new Exception("El ID del documento no puede ser nulo o vacío.");
                if (idDocumento.Count() > 15)
                    throw new Exception("El ID del documento no puede ser mayor a 15.");
                // Char.IsNumber accepts any Unicode numeric character, not only the digits 0 to 9.
                if (idDocumento.Any(x => !Char.IsNumber(x)))
                    throw new Exception("El ID del documento debe ser numérico.");
                UsuarioManager _managerUsuario = new UsuarioManager();
                // An existing record under this document id rejects the creation.
                var usuario = _managerUsuario.ObtenerUsuario(idDocumento, false);
                if (usuario != null)
                    throw new Exception("El usuario ya existe en el sistema.");
                return "-1";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        private string ValidarDocumentoModificacion(string idDocumento)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(idDocumento))
                    throw new Exception("El ID del documento no puede ser nulo o vacío.");
                if (idDocumento.Count() > 15)
                    throw new Exception("El ID del documento no puede ser mayor a 15.");
                if (idDocumento.Any(x => !Char.IsNumber(x)))
                    throw new Exception("El ID del documento debe ser numérico.");
                UsuarioManager _managerUsuario = new UsuarioManager();
                // Uses the same arguments as ActulizarUsuario's later read of the stored creation
                // data, so passing here guarantees that read finds a record.
                var usuario = _managerUsuario.ObtenerUsuario(idDocumento,true);
                if (usuario == null)
                    throw new Exception("El ID Documento: " + idDocumento +" no existe en la BD.");
                return "-1";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        #endregion
    }
}
