// Stand-in for the host ERP's VellaNo.DataAccess: the connection that the business classes work on.
using System.Data.SqlClient;

namespace VellaNo.Business.Logic.DataAccess
{
    public class DALDatabaseFunctions
    {
        /// <summary>The company database that the business classes work on.</summary>
        public static string ConnectionString { get; set; }

        /// <summary>Checks that ConnectionString reaches its database; throws when it doesn't.</summary>
        public static void Connect(string[] sessionInfo)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
            }
        }

        /// <summary>The business classes open a connection for each call, so nothing stays open.</summary>
        public static void Disconnect(string[] sessionInfo)
        {
        }
    }
}
