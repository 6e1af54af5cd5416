// Stand-in for the host ERP's CorporateMunim.Business: SQL on the company database that
// VellaNo.DataAccess's DALDatabaseFunctions.ConnectionString names.
using System.Data;
using System.Data.SqlClient;
using VellaNo.Business.Logic.DataAccess;

namespace VellaNo.Business.Logic
{
    static class Database
    {
        /// <summary>The rows of sql; parameters are name, value pairs.</summary>
        public static DataTable Table(string sql, params object[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(DALDatabaseFunctions.ConnectionString))
            using (SqlCommand command = Command(sql, connection, parameters))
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

        public static object Scalar(string sql, params object[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(DALDatabaseFunctions.ConnectionString))
            using (SqlCommand command = Command(sql, connection, parameters))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        static SqlCommand Command(string sql, SqlConnection connection, object[] parameters)
        {
            SqlCommand command = new SqlCommand(sql, connection);
            for (int i = 0; i < parameters.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? System.DBNull.Value);
            }
            return command;
        }
    }
}
