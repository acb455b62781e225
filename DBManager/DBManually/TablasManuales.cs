using System.Collections.Generic;
using System.Data;

namespace DBManager.DBManually
{
    /// <summary>
    /// Consulta de una tabla con la conexión que fija el llamador: trae las filas que deja pasar
    /// querySelect, cuyos @nombres toman los valores del diccionario como parámetros.
    /// </summary>
    public abstract class TablaManual
    {
        public string cadena = "";
        public string querySelect = "";

        protected DataSet Consultar(string tabla, Dictionary<string, string> parametros)
        {
            return Conexion.Consultar(cadena, "SELECT * FROM " + tabla + " " + querySelect, parametros);
        }
    }

    /// <summary>
    /// Parámetros del portal (Nombre_Parametro, Valor_Parametro).
    /// </summary>
    public class TB_PARAMETROS : TablaManual
    {
        public DataSet select(Dictionary<string, string> parametros)
        {
            return Consultar("TB_PARAMETROS", parametros);
        }
    }

    /// <summary>
    /// Identidades que entrega el gestor de identidades (identification, username, names, lastnames, profileId).
    /// </summary>
    public class TB_USUARIOS_OIM : TablaManual
    {
        public DataSet select(Dictionary<string, string> parametros)
        {
            return Consultar("TB_USUARIOS_OIM", parametros);
        }
    }

    /// <summary>
    /// Vista de usuarios del otro sistema (DB_CONNECTION_SQL_EVOLUCION).
    /// </summary>
    public class VTAPAP_OIM11_UsuarioS : TablaManual
    {
        public DataSet selectOIM(Dictionary<string, string> parametros)
        {
            return Consultar("VTAPAP_OIM11_UsuarioS", parametros);
        }
    }
}
