/*
 * Runs parameterized SQL against PostgreSQL. Cadena picks the connection string for the configured
 * environment and passes it through EncryptionManager.Decrypt. Consultar fills a DataSet from a
 * query, and Ejecutar runs a statement that returns no rows; both build their command through
 * Comando. Each call makes its own connection and disposes it before returning.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using Npgsql;

namespace DBManager
{
    /// <summary>
    /// Ejecuta las sentencias de los managers con sus parámetros sobre PostgreSQL.
    /// </summary>
    internal static class Conexion
    {
        /// <summary>
        /// La cadena del entorno configurado: "Entorno" elige DB_CONNECTION_DEV, _TEST o _PROD, como en LogicLogin.
        /// </summary>
        internal static string Cadena()
        {
            string entorno = ConfigurationManager.AppSettings["Entorno"];
            // Any value other than "0", "1" or "2" leaves the name empty, so no configured entry
            // matches it.
            string nombre = entorno == "0" ? "DB_CONNECTION_DEV" : entorno == "1" ? "DB_CONNECTION_TEST" : entorno == "2" ? "DB_CONNECTION_PROD" : "";
            return EncryptionManager.Decrypt(ConfigurationManager.ConnectionStrings[nombre].ConnectionString);
        }

        internal static DataSet Consultar<T>(string cadena, string sql, IDictionary<string, T> parametros)
        {
            using (var conexion = new NpgsqlConnection(cadena))
            using (var adaptador = new NpgsqlDataAdapter(Comando(conexion, sql, parametros)))
            {
                var resultado = new DataSet();
                // Fill opens the closed connection itself and closes it again, so no Open call is
                // needed here, unlike in Ejecutar.
                adaptador.Fill(resultado);
                return resultado;
            }
        }

        internal static void Ejecutar(string sql, IDictionary<string, object> parametros)
        {
            using (var conexion = new NpgsqlConnection(Cadena()))
            {
                conexion.Open();
                Comando(conexion, sql, parametros).ExecuteNonQuery();
            }
        }

        private static NpgsqlCommand Comando<T>(NpgsqlConnection conexion, string sql, IDictionary<string, T> parametros)
        {
            var comando = new NpgsqlCommand(sql, conexion);
            foreach (var parametro in parametros)
                comando.Parameters.AddWithValue(parametro.Key, (object)parametro.Value ?? System.DBNull.Value);
            return comando;
        }
    }
}
