/*
 * Carries one TB_USUARIOS row; UsuarioManager sends every public property as an @Name parameter,
 * so each new property needs a matching SQL placeholder.
 */
using System;

namespace DBManager
{
    /// <summary>
    /// Un usuario del portal, tal como se guarda en TB_USUARIOS.
    /// </summary>
    public class TB_Usuarios
    {
        /// <summary>
        /// The UPDATE matches on this and list results are ordered by it.
        /// </summary>
        public string ID_DOCUMENTO { get; set; }
        public string NOMBRE { get; set; }
        public string APELLIDO { get; set; }
        /// <summary>
        /// Read with an int cast, so a null column fails the read.
        /// </summary>
        public int ROL { get; set; }
        public string EMAIL { get; set; }
        public string NOMBRE_USUARIO { get; set; }
        public string USUARIO_CREACION { get; set; }
        public DateTime FECHA_CREACION { get; set; }
        public string USUARIO_MODIFICACION { get; set; }
        public DateTime FECHA_MODIFICACION { get; set; }
    }
}
