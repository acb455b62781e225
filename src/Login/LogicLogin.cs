/*
 * Authenticates a user in two stages: the credentials are first bound against an LDAP directory,
 * and only after that succeeds is the user looked up in a database to build a TB_Usuarios with a
 * role. A parameter row named OIM_restSwitch chooses the source. When its value is "Activo", the
 * user comes from TB_USUARIOS_OIM and roles come from the Operador Logistico, Transportadora and
 * Canales parameters. Otherwise the user comes from the VTAPAP_OIM11_UsuarioS view and roles come
 * from the Perfil_* parameters. Refusals logged through LogicLog.logloginIncorrecto return null,
 * and a success is logged through logloginCorrecto.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Configuration;
using System.Data;

using DBManager;
using DBManager.DBManually;

using Logica.Modulos.Logs;

namespace Logica.Modulos.Login
{
    /// <summary>
    /// Result holder that pairs a validity flag and a message with a user record.
    /// </summary>
    public class IngresoUsuario
    {
        public bool valido { get; set; }
        public string mensaje { get; set; }
        public TB_Usuarios usuario { get; set; }
    }
    public class LogicLogin
    {
        /// <summary>
        /// Holds the name of a connection string entry, not the connection string itself; it is
        /// used for TB_PARAMETROS and TB_USUARIOS_OIM and stays "" when Entorno is not 0, 1 or 2.
        /// </summary>
        public string cadena = "";
        /// <summary>
        /// Read as a field initializer, so it is set before the constructor body runs; a missing
        /// Entorno key makes ToString throw, and the object cannot be built.
        /// </summary>
        String entorno = ConfigurationManager.AppSettings["Entorno"].ToString();
        /// <summary>
        /// Each query below assigns a new dictionary before adding its keys, because adding the
        /// same key twice to one dictionary would throw.
        /// </summary>
        private Dictionary<string, string> dicParameter = new Dictionary<string, string>();

        /// <summary>
        /// Maps Entorno to a connection string name: "0" gives DB_CONNECTION_DEV, "1" gives
        /// DB_CONNECTION_TEST and "2" gives DB_CONNECTION_PROD. Any other value leaves cadena as
        /// "", and the ConnectionStrings lookups in ValidarLogin then return null and throw.
        /// </summary>
        public LogicLogin()
        {
            if (entorno == "0")
                cadena = "DB_CONNECTION_DEV";
            if (entorno == "1")
                cadena = "DB_CONNECTION_TEST";
            if (entorno == "2")
                cadena = "DB_CONNECTION_PROD";
        }
        /// <summary>
        /// Valida que el login contra el directorio activo y busca la info en la base de datos
        /// </summary>
        /// <param name="usuario">Usuario de acceso</param>
        /// <param name="password">Contraseña</param>
        /// <returns>Devuelve el resultado que trae la base de datos TB_USUARIOS</returns>
        public TB_Usuarios ValidarLogin(string usuario, string password)
        {
            // One logger serves the whole attempt; every return path below writes either a failed
            // or a successful login record through it.
            LogicLog _logLogin = new LogicLog();
            try
            {
                // The directory bind is the only password check; the database lookups below use
                // just the login name.
                if (!validarDirectorioActivo(usuario, password))
                {
                    _logLogin.logloginIncorrecto(usuario);
                    return null;
                }
                else
                {
                    VTAPAP_OIM11_UsuarioS vtap = new VTAPAP_OIM11_UsuarioS();
                    // Connection strings are kept encrypted in configuration and are decrypted for
                    // each query object before use.
                    vtap.cadena = EncryptionManager.Decrypt(ConfigurationManager.ConnectionStrings["DB_CONNECTION_SQL_EVOLUCION"].ConnectionString);
                    vtap.querySelect = "WHERE Login_OIM IN (@USUARIO)";
                    dicParameter = new Dictionary<string, string>();
                    dicParameter.Add("@USUARIO", usuario);
                    DataTable dtUsuario = vtap.selectOIM(dicParameter).Tables[0];

                    TB_PARAMETROS _tbParametros = new TB_PARAMETROS();
                    // Uses the environment-specific entry named by cadena, whereas the view query
                    // always uses DB_CONNECTION_SQL_EVOLUCION.
                    _tbParametros.cadena = EncryptionManager.Decrypt(ConfigurationManager.ConnectionStrings[cadena].ToString());
                    _tbParametros.querySelect = "WHERE Nombre_Parametro like @OIM";
                    dicParameter = new Dictionary<string, string>();
                    // The LIKE pattern %OIM% loads every parameter whose name contains OIM, so the
                    // switch row can then be picked from the loaded rows in memory.
                    dicParameter.Add("@OIM", "%OIM%");

                    var dtParametrosSwitch = _tbParametros.select(dicParameter).Tables[0];
                    // DataTable.Select filters the loaded rows. If no OIM_restSwitch row is
                    // present, CopyToDataTable throws InvalidOperationException, which is not an
                    // ApplicationException and so leaves this method without a log entry.
                    var dtSwitch = dtParametrosSwitch.Select("Nombre_Parametro = 'OIM_restSwitch'").CopyToDataTable();
                    var registrosConSwitch = dtSwitch.Rows[0]["Valor_Parametro"].ToString();
                    // Only the exact string "Activo" turns the switch on; any other value,
                    // including a different casing, takes the view path.
                    if (registrosConSwitch == "Activo")
                    {
                        TB_USUARIOS_OIM _tbOim = new TB_USUARIOS_OIM();
                        _tbOim.cadena = EncryptionManager.Decrypt(ConfigurationManager.ConnectionStrings[cadena].ToString());
                        _tbOim.querySelect = "WHERE username = @usuario";
                        dicParameter = new Dictionary<string, string>();
                        dicParameter.Add("@usuario", usuario);
                        // Rows from TB_USUARIOS_OIM are read further down by column name:
                        // profileId, identification, username, names and lastnames.
                        dtUsuario = _tbOim.select(dicParameter).Tables[0];
                    }
                    else
                    {
                        // The view result is read further down by position, with columns 0, 1, 2,
                        // 4 and 6 becoming document, login, name, image and profile.
                        vtap.querySelect = "WHERE Login_OIM IN (@usuario)";
                        dicParameter = new Dictionary<string, string>();
                        dicParameter.Add("@usuario", usuario);
                        dtUsuario = vtap.selectOIM(dicParameter).Tables[0];
                    }

                    // An empty result means the directory accepted the credentials but the
                    // application does not know the user, so the attempt is logged and refused.
                    if (dtUsuario != null && dtUsuario.Rows.Count > 0)
                    {
                        var _usuario = new TB_Usuarios();
                        string idDocumento = string.Empty;
                        string Login_OIM = string.Empty;
                        string NombreUsuario = string.Empty;
                        string imagenUsuario = string.Empty;
                        string perfilbd = string.Empty;

                        if (registrosConSwitch == "Activo")
                        {
                            // Three named parameters hold profile ids for the role mapping; only
                            // Transportadora and Canales are read from the result, and the
                            // logistics-operator profile is fixed at "2".
                            _tbParametros.querySelect = "WHERE Nombre_Parametro IN (@param1, @param2, @param3)";
                            dicParameter = new Dictionary<string, string>();
                            dicParameter.Add("@param1", "Operador Logistico");
                            dicParameter.Add("@param2", "Transportadora");
                            dicParameter.Add("@param3", "Canales");
                            var parametrosPerfil = _tbParametros.select(dicParameter).Tables[0];

                            string perfilOL = "2";
                            // FirstOrDefault yields null when the parameter row is missing, and
                            // null never equals the text from the row's ToString, so that role
                            // simply cannot match.
                            string perfilTrans = parametrosPerfil.Select("Nombre_Parametro = 'Transportadora'").Select(f => f["Valor_Parametro"].ToString()).FirstOrDefault();
                            string perfilCanal = parametrosPerfil.Select("Nombre_Parametro = 'Canales'").Select(f => f["Valor_Parametro"].ToString()).FirstOrDefault();

                            perfilbd = dtUsuario.Rows[0]["profileId"].ToString();
                            idDocumento = dtUsuario.Rows[0]["identification"].ToString();
                            Login_OIM = dtUsuario.Rows[0]["username"].ToString();
                            // The full name is names and lastnames joined by one space.
                            NombreUsuario = dtUsuario.Rows[0]["names"].ToString() + " " + dtUsuario.Rows[0]["lastnames"].ToString();

                            // In this branch, profile "2" becomes ROL 1, and the Transportadora
                            // and Canales profiles use their own parameter value as the role. For
                            // example, a Canales value of "5" matched by profileId "5" gives ROL
                            // 5. Because this test comes first, a Transportadora value of "2"
                            // would also yield ROL 1.
                            if (perfilbd == perfilOL)
                            {
                                _usuario.ID_DOCUMENTO = idDocumento;
                                // Only the uppercase Ñ is replaced; a lowercase ñ is left as is.
                                _usuario.NOMBRE = NombreUsuario.Replace('Ñ', 'N');
                                _usuario.NOMBRE_USUARIO = Login_OIM;
                                _usuario.ROL = 1;
                            }
                            else if (perfilbd == perfilTrans)
                            {
                                _usuario.ID_DOCUMENTO = idDocumento;
                                _usuario.NOMBRE = NombreUsuario.Replace('Ñ', 'N');
                                _usuario.NOMBRE_USUARIO = Login_OIM;
                                // Convert.ToInt32 throws FormatException for a non-numeric
                                // parameter value, and that exception is not caught in this
                                // method.
                                _usuario.ROL = Convert.ToInt32(perfilTrans);
                            }
                            else if (perfilbd == perfilCanal)
                            {
                                _usuario.ID_DOCUMENTO = idDocumento;
                                _usuario.NOMBRE = NombreUsuario.Replace('Ñ', 'N');
                                _usuario.NOMBRE_USUARIO = Login_OIM;
                                _usuario.ROL = Convert.ToInt32(perfilCanal);
                            }
                           
                        }
                        else
                        {
                            #region Validar Por Perfil
                            // Values are read by position, so a change in the view's column order
                            // changes which values become document, login, name, profile and
                            // image.
                            idDocumento = Convert.ToString(dtUsuario.Rows[0][0]);
                            Login_OIM = Convert.ToString(dtUsuario.Rows[0][1]);
                            NombreUsuario = Convert.ToString(dtUsuario.Rows[0][2]);
                            perfilbd = Convert.ToString(dtUsuario.Rows[0][6]);
                            imagenUsuario = Convert.ToString(dtUsuario.Rows[0][4]);
                            _tbParametros = new TB_PARAMETROS();
                            _tbParametros.cadena = EncryptionManager.Decrypt(ConfigurationManager.ConnectionStrings[cadena].ConnectionString);
                            _tbParametros.querySelect = "WHERE Nombre_Parametro = @perfil";
                            dicParameter = new Dictionary<string, string>();
                            dicParameter.Add("@perfil", "Perfil_Operador_Logistico");

                            var parametroPerfil = _tbParametros.select(dicParameter);
                            var valoresParamtro = parametroPerfil.Tables[0];
                            // Rows[0] throws IndexOutOfRangeException when
                            // Perfil_Operador_Logistico is absent; the same holds for the two
                            // parameter reads below.
                            var perfilOL = Convert.ToString(valoresParamtro.Rows[0]["Valor_Parametro"]);

                            _tbParametros.querySelect = "WHERE Nombre_Parametro = @perfil";
                            dicParameter = new Dictionary<string, string>();
                            dicParameter.Add("@perfil", "Perfil_Transportadora");
                            parametroPerfil = _tbParametros.select(dicParameter);
                            valoresParamtro = parametroPerfil.Tables[0];
                            // This value may list several profile ids separated by commas; it is
                            // split further down.
                            var perfilTrans = Convert.ToString(valoresParamtro.Rows[0]["Valor_Parametro"]);

                            _tbParametros.querySelect = "WHERE Valor_Parametro = @perfil";
                            dicParameter = new Dictionary<string, string>();
                            dicParameter.Add("@perfil", "3");
                            parametroPerfil = _tbParametros.select(dicParameter);
                            valoresParamtro = parametroPerfil.Tables[0];

                            _tbParametros.querySelect = "WHERE Nombre_Parametro = @perfil";
                            dicParameter = new Dictionary<string, string>();
                            dicParameter.Add("@perfil", "Perfiles");
                            parametroPerfil = _tbParametros.select(dicParameter);
                            valoresParamtro = parametroPerfil.Tables[0];
                            var perfilesParam = Convert.ToString(valoresParamtro.Rows[0]["Valor_Parametro"]);

                            //CONDICION DE PERFIL OPERADOR LOGISTICO
                            if (perfilbd == perfilOL)
                            {
                                //Rol Operador es 1
                                _usuario.ID_DOCUMENTO = idDocumento;
                                // Reemplazo el carácter Ñ (me da más tranquilidad que lo haga la BD, ya que no se que codificación de caracteres maneja)
                                _usuario.NOMBRE = NombreUsuario.Replace('Ñ', 'N');
                                _usuario.NOMBRE_USUARIO = Login_OIM;
                                // This test runs before the transport list, so a profile id that
                                // appears in both parameters gets ROL 1.
                                _usuario.ROL = 1;
                            }
                            //CONDICION DE PERFIL TRANSPORTADORA
                            else if (perfilTrans.Split(',').Contains(perfilbd))
                            {
                                //Rol Transportadora es 2
                                _usuario.ID_DOCUMENTO = idDocumento;
                                // Reemplazo el carácter Ñ (me da más tranquilidad que lo haga la BD, ya que no se que codificación de caracteres maneja)
                                _usuario.NOMBRE = NombreUsuario.Replace('Ñ', 'N');
                                // A Perfil_Transportadora value of "4,7" splits into "4" and "7",
                                // so profile "7" matches here. The comparison is exact, so "4, 7"
                                // would split into " 7" and not match "7".
                                _usuario.NOMBRE_USUARIO = Login_OIM;
                                _usuario.ROL = 2;
                            }
                            #endregion
                        }                        
                        // No profile matched: the login is refused.
                        if (_usuario.ID_DOCUMENTO == null)
                        {
                            _logLogin.logloginIncorrecto(usuario);
                            return null;
                        }
                        // The success record takes the first column of the user row, which on the
                        // view path is the same value as ID_DOCUMENTO.
                        _logLogin.logloginCorrecto(Convert.ToString(dtUsuario.Rows[0][0]));
                        return _usuario;
                    }
                    else
                    {
                        _logLogin.logloginIncorrecto(usuario);
                        return null;
                    }
                }            
            }
            catch (ApplicationException)
            {
                // Only ApplicationException becomes a logged refusal. Other exceptions, such as
                // those from missing rows or connection strings or from a non-numeric role, reach
                // the caller with no log entry.
                _logLogin.logloginIncorrecto(usuario);
                return null;
            }
        }
        /// <summary>
        /// Valida un usuario y contraseña contra el directorio activo
        /// </summary>
        /// <param name="usuario">Usuario LDAP</param>
        /// <param name="password">Contraseña ldap</param>
        /// <returns>Si el usuario y password es correcto devuelve true, de lo contrario false</returns>
        private Boolean validarDirectorioActivo(string usuario, string password)
        {
            Boolean valido = false;
            // A null user or an empty password returns false without contacting the directory, so
            // an empty password never reaches a bind.
            if (usuario != null && !string.IsNullOrEmpty(password))
            {
                DirectoryEntry dir = null;
                string ldapServer = "directorio.example";
                try
                {
                    dir = new DirectoryEntry("LDAP://" + ldapServer, usuario, password);
                    // Reading NativeObject forces the bind, because creating the DirectoryEntry
                    // alone does not contact the server; a wrong user or password throws here.
                    object nativo = dir.NativeObject;
                    valido = true;
                }
                catch (DirectoryServicesCOMException)
                {
                    //Usuario o password incorrectos.
                    return false;
                }
                catch (Exception)
                {
                    //Otro error....
                    return false;
                }
                finally
                {
                    // Runs on every path, including the returns inside the catch blocks, so the
                    // entry is released whether or not the bind succeeded.
                    dir?.Dispose();
                }
            }
            return valido;
        }
    }
}
