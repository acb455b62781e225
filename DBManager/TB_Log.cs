using System;

namespace DBManager
{
    /// <summary>
    /// Una fila de auditoría de TB_LOG, guardada con el documento de quien la origina.
    /// </summary>
    public class TB_Log
    {
        public string ID_DOCUMENTO { get; set; }
        public string DESCRIPCION { get; set; }
        public DateTime FECHA_LOG { get; set; }
    }
}
