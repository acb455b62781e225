using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DBManager.Usuario
{
    /// <summary>
    /// Lee y guarda los usuarios del portal en TB_USUARIOS. En las búsquedas, incluirInactivos en false
    /// trae solo los usuarios activos y en true trae cualquiera.
    /// </summary>
    public class UsuarioManager
    {
        public List<TB_Usuarios> ObtenerUsuarios(bool incluirInactivos)
        {
            return Consultar("", null, incluirInactivos);
        }

        /// <summary>
        /// Devuelve el usuario con ese documento, o null si no hay ninguno.
        /// </summary>
        public TB_Usuarios ObtenerUsuario(string idDocumento, bool incluirInactivos)
        {
            return Consultar("ID_DOCUMENTO", idDocumento, incluirInactivos).FirstOrDefault();
        }

        /// <summary>
        /// Devuelve el usuario con ese nombre de usuario, o null si no hay ninguno.
        /// </summary>
        public TB_Usuarios ObtenerUsuarioPorNombreUsuario(string nombreUsuario, bool incluirInactivos)
        {
            return Consultar("NOMBRE_USUARIO", nombreUsuario, incluirInactivos).FirstOrDefault();
        }

        public string Insertar(TB_Usuarios usuario)
        {
            Conexion.Ejecutar("INSERT INTO TB_USUARIOS (ID_DOCUMENTO, NOMBRE, APELLIDO, ROL, EMAIL, NOMBRE_USUARIO, USUARIO_CREACION, FECHA_CREACION, USUARIO_MODIFICACION, FECHA_MODIFICACION) " +
                "VALUES (@ID_DOCUMENTO, @NOMBRE, @APELLIDO, @ROL, @EMAIL, @NOMBRE_USUARIO, @USUARIO_CREACION, @FECHA_CREACION, @USUARIO_MODIFICACION, @FECHA_MODIFICACION)", Parametros(usuario));
            return "Usuario creado correctamente.";
        }

        public string Actualizar(TB_Usuarios usuario)
        {
            Conexion.Ejecutar("UPDATE TB_USUARIOS SET NOMBRE = @NOMBRE, APELLIDO = @APELLIDO, ROL = @ROL, EMAIL = @EMAIL, NOMBRE_USUARIO = @NOMBRE_USUARIO, " +
                "USUARIO_CREACION = @USUARIO_CREACION, FECHA_CREACION = @FECHA_CREACION, USUARIO_MODIFICACION = @USUARIO_MODIFICACION, FECHA_MODIFICACION = @FECHA_MODIFICACION " +
                "WHERE ID_DOCUMENTO = @ID_DOCUMENTO", Parametros(usuario));
            return "Usuario actualizado correctamente.";
        }

        private static Dictionary<string, object> Parametros(TB_Usuarios usuario)
        {
            return typeof(TB_Usuarios).GetProperties().ToDictionary(p => "@" + p.Name, p => p.GetValue(usuario));
        }

        /// <summary>
        /// Usuarios cuya columna es igual al valor; sin columna, todos.
        /// </summary>
        private static List<TB_Usuarios> Consultar(string columna, string valor, bool incluirInactivos)
        {
            string sql = "SELECT * FROM TB_USUARIOS WHERE (ACTIVO OR @INCLUIR_INACTIVOS)" + (columna == "" ? "" : " AND " + columna + " = @VALOR") + " ORDER BY ID_DOCUMENTO";
            var parametros = new Dictionary<string, object> { { "@INCLUIR_INACTIVOS", incluirInactivos }, { "@VALOR", valor } };
            return Conexion.Consultar(Conexion.Cadena(), sql, parametros).Tables[0].AsEnumerable().Select(fila => new TB_Usuarios
            {
                ID_DOCUMENTO = fila["ID_DOCUMENTO"] as string,
                NOMBRE = fila["NOMBRE"] as string,
                APELLIDO = fila["APELLIDO"] as string,
                ROL = (int)fila["ROL"],
                EMAIL = fila["EMAIL"] as string,
                NOMBRE_USUARIO = fila["NOMBRE_USUARIO"] as string,
                USUARIO_CREACION = fila["USUARIO_CREACION"] as string,
                FECHA_CREACION = (DateTime)fila["FECHA_CREACION"],
                USUARIO_MODIFICACION = fila["USUARIO_MODIFICACION"] as string,
                FECHA_MODIFICACION = (DateTime)fila["FECHA_MODIFICACION"]
            }).ToList();
        }
    }
}
