// Stand-in de System.DirectoryServices para fuera de Windows: el directorio activo de la empresa es un
// servicio de ingreso que no se reconstruye. Solo tiene lo que llama LogicLogin; valida contra usuarios.txt.
using System.IO;

namespace System.DirectoryServices
{
    /// <summary>
    /// Entrada del directorio. NativeObject valida el usuario y la contraseña contra usuarios.txt, junto a
    /// este ensamblado, que tiene una línea usuario:contraseña por usuario (las que empiezan por # no cuentan).
    /// </summary>
    public class DirectoryEntry : IDisposable
    {
        private readonly string _usuario;
        private readonly string _password;

        public DirectoryEntry(string path, string username, string password)
        {
            _usuario = username;
            _password = password;
        }

        /// <summary>
        /// Lanza DirectoryServicesCOMException cuando el usuario o la contraseña no coinciden.
        /// </summary>
        public object NativeObject
        {
            get
            {
                string archivo = Path.Combine(Path.GetDirectoryName(typeof(DirectoryEntry).Assembly.Location), "usuarios.txt");
                foreach (string linea in File.ReadLines(archivo))
                {
                    int separador = linea.IndexOf(':');
                    if (!linea.StartsWith('#') && separador > 0 && string.Equals(linea.Substring(0, separador), _usuario, StringComparison.OrdinalIgnoreCase)
                        && linea.Substring(separador + 1) == _password)
                        return this;
                }
                throw new DirectoryServicesCOMException("El usuario o la contraseña son incorrectos.");
            }
        }

        /// <summary>
        /// El stand-in no tiene nada que liberar.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class DirectoryServicesCOMException : Exception
    {
        public DirectoryServicesCOMException(string message) : base(message)
        {
        }
    }
}
