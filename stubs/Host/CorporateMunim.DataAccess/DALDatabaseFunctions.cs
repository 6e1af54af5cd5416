// Stand-in for the host ERP's CorporateMunim.DataAccess: the request sessions of the business calls.
using System.Collections.Concurrent;

namespace CorporateMunim.Business.Logic.DataAccess
{
    public class DALDatabaseFunctions
    {
        // Session id (sessionDetails[0]) -> the stored procedure that its request runs.
        static readonly ConcurrentDictionary<string, string> Sessions = new ConcurrentDictionary<string, string>();

        public static void SetStoredProcedureName(string storedProcedureName, int index, string[] sessionDetails)
        {
            Sessions[sessionDetails[0]] = storedProcedureName;
        }

        public static void ReleaseCMRequestSession(string[] sessionDetails)
        {
            Sessions.TryRemove(sessionDetails[0], out _);
        }
    }
}
