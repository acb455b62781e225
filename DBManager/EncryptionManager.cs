using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace DBManager
{
    /// <summary>
    /// Descifra las cadenas de conexión del archivo de configuración. Cada valor es el Base64 del IV de
    /// 16 bytes seguido del texto cifrado con AES (CBC, PKCS7); la clave, en hexadecimal, es el
    /// appSetting "ClaveCifrado".
    /// </summary>
    public static class EncryptionManager
    {
        public static string Decrypt(string valor)
        {
            byte[] datos = Convert.FromBase64String(valor);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Convert.FromHexString(ConfigurationManager.AppSettings["ClaveCifrado"]);
                byte[] texto = aes.DecryptCbc(datos.AsSpan(16), datos.AsSpan(0, 16));
                return Encoding.UTF8.GetString(texto);
            }
        }
    }
}
