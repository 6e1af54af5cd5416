using System.Data;
using System.Data.SqlClient;

namespace CMServiceTradeIndiaMart.Repository.Service
{
    public class RP_Global
    {
        /// <summary>
        /// For "Reader", runs the given SQL on connectionString and returns its rows as a
        /// DataTable. Callers use no other executeType; it gives null.
        /// </summary>
        public object ExecuteQuery(string sql, string executeType, string connectionString)
        {
            if (executeType != "Reader")
            {
                return null;
            }
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                connection.Open();
                DataTable dt = new DataTable();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    dt.Load(reader);
                }
                return dt;
            }
        }
    }
}
