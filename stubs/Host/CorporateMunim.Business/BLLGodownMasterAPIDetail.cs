// Stand-in for the host ERP's CorporateMunim.Business: a branch's portal API details.
using System.Data;

namespace VellaNo.Business.Logic
{
    public class BLLGodownMasterAPIDetail
    {
        public static DataTable Get(decimal branchGodownMasterId, string[] sessionDetails)
        {
            return Database.Table("SELECT GodownMasterAPIDetailId, APIURL FROM GodownMasterAPIDetail WHERE BranchGodownMasterId = @BranchGodownMasterId",
                "@BranchGodownMasterId", branchGodownMasterId);
        }
    }
}
