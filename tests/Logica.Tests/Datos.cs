using System;
using System.Collections.Generic;
using System.Configuration;
using DBManager;
using DBManager.Log;
using Logica.Modulos.Logs;
using Npgsql;

namespace Logica.Tests
{
    internal static class Datos
    {
        /// <summary>
        /// Un usuario válido con un documento y un nombre de usuario que no se repiten.
        /// </summary>
        internal static TB_Usuarios NuevoUsuario()
        {
            string documento = Random.Shared.NextInt64(1_000_000_000, 999_999_999_999_999).ToString();
            return new TB_Usuarios
            {
                ID_DOCUMENTO = documento, NOMBRE = "Ana", APELLIDO = "Ruiz", ROL = 2, EMAIL = "ana.ruiz@example.com",
                NOMBRE_USUARIO = "u" + documento, USUARIO_CREACION = "1000", USUARIO_MODIFICACION = "2000"
            };
        }

        internal static List<ShowLog> LogsDeHoy()
        {
            return new LogicLog().obtenerLogs(DateTime.Today, DateTime.Today);
        }

        /// <summary>
        /// Ejecuta una sentencia directa en la base de pruebas, con $1, $2... como parámetros.
        /// </summary>
        internal static void Ejecutar(string sql, params object[] valores)
        {
            using (var conexion = new NpgsqlConnection(EncryptionManager.Decrypt(ConfigurationManager.ConnectionStrings["DB_CONNECTION_DEV"].ConnectionString)))
            {
                conexion.Open();
                var comando = new NpgsqlCommand(sql, conexion);
                foreach (var valor in valores)
                    comando.Parameters.Add(new NpgsqlParameter { Value = valor });
                comando.ExecuteNonQuery();
            }
        }
    }
}
