namespace DBManager.Log
{
    /// <summary>
    /// Cuántas consultas de ofertas hizo un usuario en un periodo.
    /// </summary>
    public class QuerysByUser
    {
        public string ID_DOCUMENTO { get; set; }
        public string NOMBRE { get; set; }
        public int CONSULTAS { get; set; }
    }
}
