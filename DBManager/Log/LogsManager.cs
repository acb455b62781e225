using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DBManager.Log
{
    /// <summary>
    /// Guarda y lee la auditoría de TB_LOG. Un periodo va del inicio del día de la primera fecha al
    /// final del día de la última.
    /// </summary>
    public class LogsManager
    {
        public void Insertar(TB_Log log)
        {
            Conexion.Ejecutar("INSERT INTO TB_LOG (ID_DOCUMENTO, DESCRIPCION, FECHA_LOG) VALUES (@ID_DOCUMENTO, @DESCRIPCION, @FECHA_LOG)",
                new Dictionary<string, object> { { "@ID_DOCUMENTO", log.ID_DOCUMENTO }, { "@DESCRIPCION", log.DESCRIPCION }, { "@FECHA_LOG", log.FECHA_LOG } });
        }

        /// <summary>
        /// Las filas del periodo, de la más antigua a la más reciente.
        /// </summary>
        public List<ShowLog> ObtenerLogs(DateTime fechaInicio, DateTime fechaFin)
        {
            var filas = Consultar("SELECT L.ID_DOCUMENTO, COALESCE(U.NOMBRE, '') AS NOMBRE, L.DESCRIPCION, L.FECHA_LOG FROM TB_LOG L " +
                "LEFT JOIN TB_USUARIOS U ON U.ID_DOCUMENTO = L.ID_DOCUMENTO WHERE L.FECHA_LOG >= @INICIO AND L.FECHA_LOG < @FIN ORDER BY L.FECHA_LOG, L.ID_LOG", fechaInicio, fechaFin);
            return filas.Select(fila => new ShowLog
            {
                ID_DOCUMENTO = (string)fila["ID_DOCUMENTO"],
                NOMBRE = (string)fila["NOMBRE"],
                DESCRIPCION = (string)fila["DESCRIPCION"],
                FECHA_LOG = (DateTime)fila["FECHA_LOG"]
            }).ToList();
        }

        /// <summary>
        /// Por usuario, cuántas filas "Se Consulto Ofertas" tiene en el periodo.
        /// </summary>
        public List<QuerysByUser> ObtenerConsultasUsuario(DateTime fechaInicio, DateTime fechaFin)
        {
            var filas = Consultar("SELECT L.ID_DOCUMENTO, COALESCE(U.NOMBRE, '') AS NOMBRE, COUNT(*) AS CONSULTAS FROM TB_LOG L " +
                "LEFT JOIN TB_USUARIOS U ON U.ID_DOCUMENTO = L.ID_DOCUMENTO WHERE L.FECHA_LOG >= @INICIO AND L.FECHA_LOG < @FIN AND L.DESCRIPCION LIKE @CONSULTA " +
                "GROUP BY L.ID_DOCUMENTO, U.NOMBRE ORDER BY L.ID_DOCUMENTO", fechaInicio, fechaFin);
            return filas.Select(fila => new QuerysByUser
            {
                ID_DOCUMENTO = (string)fila["ID_DOCUMENTO"],
                NOMBRE = (string)fila["NOMBRE"],
                CONSULTAS = Convert.ToInt32(fila["CONSULTAS"])
            }).ToList();
        }

        private static IEnumerable<DataRow> Consultar(string sql, DateTime fechaInicio, DateTime fechaFin)
        {
            var parametros = new Dictionary<string, object> { { "@INICIO", fechaInicio.Date }, { "@FIN", fechaFin.Date.AddDays(1) }, { "@CONSULTA", "Se Consulto Ofertas%" } };
            return Conexion.Consultar(Conexion.Cadena(), sql, parametros).Tables[0].AsEnumerable();
        }
    }
}
