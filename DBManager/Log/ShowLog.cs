using System;

namespace DBManager.Log
{
    /// <summary>
    /// Una fila de auditoría con el nombre del usuario cuyo documento la identifica (vacío si ninguno lo tiene).
    /// </summary>
    public class ShowLog
    {
        public string ID_DOCUMENTO { get; set; }
        public string NOMBRE { get; set; }
        public string DESCRIPCION { get; set; }
        public DateTime FECHA_LOG { get; set; }
    }
}
