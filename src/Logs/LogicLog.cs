/*
 * Writes audit records and reads them back through LogsManager. Each write method builds one
 * TB_Log with a document id, a fixed Spanish description and the local time from DateTime.Now,
 * then inserts it with a new LogsManager, so nothing is shared between calls. The two read methods
 * pass a date range to LogsManager and turn any exception into null.
 */
using DBManager;
using DBManager.Log;
using System;
using System.Collections.Generic;

namespace Logica.Modulos.Logs
{
    /// <summary>
    /// Holds no state, so LogicLogin and LogicUsuario create a new instance wherever they need one.
    /// </summary>
    public class LogicLog
    {
        /// <summary>
        /// Guarda un log cd crear usuario
        /// </summary>
        /// <param name="creador">El creador</param>
        /// <param name="creado">El creado</param>
        public void logCrearUsuario(string creador, string creado)
        {
            LogsManager logger = new LogsManager();
            TB_Log log = new TB_Log();
            log.ID_DOCUMENTO = creador;
            log.DESCRIPCION = "Se Creo El usuario: " + creado;
            // The timestamp is local server time from DateTime.Now, not UTC.
            log.FECHA_LOG = DateTime.Now;
            logger.Insertar(log);
        }
        /// <summary>
        /// Guarda un log de modificar usuario
        /// </summary>
        /// <param name="modificador">El modificador</param>
        /// <param name="modificado">El modificado</param>
        public void logModificarUsuario(string modificador, string modificado)
        {
            LogsManager logger = new LogsManager();
            TB_Log log = new TB_Log();
            log.ID_DOCUMENTO = modificador;
            log.DESCRIPCION = "Se Modifico El usuario: " + modificado;
            log.FECHA_LOG = DateTime.Now;
            logger.Insertar(log);
        }
        /// <summary>
        /// Guarda un log de llamada de modulo principal
        /// </summary>
        /// <param name="usuario">El usuario que ingresa</param>
        public void logloginCorrecto(string usuario)
        {
            LogsManager logger = new LogsManager();
            TB_Log log = new TB_Log();
            // Callers pass a document id; LogicLogin passes the first column of the matched user
            // row.
            log.ID_DOCUMENTO = usuario;
            log.DESCRIPCION = "Ingreso Al Sistema";
            log.FECHA_LOG = DateTime.Now;
            logger.Insertar(log);
        }

        public void logOut(string usuario)
        {
            LogsManager logger = new LogsManager();
            TB_Log log = new TB_Log();
            log.ID_DOCUMENTO = usuario;
            log.DESCRIPCION = "Salio Del Sistema";
            log.FECHA_LOG = DateTime.Now;
            logger.Insertar(log);
        }
        public void logloginIncorrecto(string usuario)
        {
            LogsManager logger = new LogsManager();
            TB_Log log = new TB_Log();
            // A refused login has no known document id, so "0" is stored and the attempted login
            // name goes into the description instead.
            log.ID_DOCUMENTO = "0";
            log.DESCRIPCION = "Ingreso Fallido Al Sistema Por Usuario: " + usuario;
            log.FECHA_LOG = DateTime.Now;
            logger.Insertar(log);
        }

        public void logConsutaRealizada(string usuario, string cedula, string fijo, string movil)
        {
            LogsManager logger = new LogsManager();
            TB_Log log = new TB_Log();
            log.ID_DOCUMENTO = usuario;
            // The three query inputs are joined into the description as given; a null input
            // appears as empty text.
            log.DESCRIPCION = "Se Consulto Ofertas Basado En: Cedula = "+ cedula +", Fijo = "+fijo+", Movil = "+movil;
            log.FECHA_LOG = DateTime.Now;
            logger.Insertar(log);
        }

        public List<ShowLog> obtenerLogs(DateTime fechaInicio,DateTime fechaFin)
        {
            try
            {
                LogsManager _log = new LogsManager();
                return _log.ObtenerLogs(fechaInicio, fechaFin);
            }
            catch (Exception)
            {
                // Any failure returns null rather than an empty list, so callers must check for
                // null before using the result.
                return null;
            }
        }
        public List<QuerysByUser> obtenerConsultasUsuarios(DateTime fechaInicio, DateTime fechaFin)
        {
            try
            {
                LogsManager _log = new LogsManager();
                return _log.ObtenerConsultasUsuario(fechaInicio, fechaFin);
            }
            catch (Exception)
            {
                // Follows the same rule as obtenerLogs: null on any failure.
                return null;
            }
        }


    }
}
