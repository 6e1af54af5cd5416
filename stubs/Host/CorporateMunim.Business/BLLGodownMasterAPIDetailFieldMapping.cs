// Stand-in for the host ERP's CorporateMunim.Business: which answer key fills which grid field.
using System.Data;

namespace VellaNo.Business.Logic
{
    public class BLLGodownMasterAPIDetailFieldMapping
    {
        public static DataTable Get(decimal godownMasterAPIDetailId, decimal branchGodownMasterId, string[] sessionDetails)
        {
            return Database.Table("SELECT M.APIDetailFieldName, M.GridFieldName FROM GodownMasterAPIDetailFieldMapping M " +
                " INNER JOIN GodownMasterAPIDetail D ON D.GodownMasterAPIDetailId = M.GodownMasterAPIDetailId " +
                " WHERE M.GodownMasterAPIDetailId = @GodownMasterAPIDetailId AND D.BranchGodownMasterId = @BranchGodownMasterId",
                "@GodownMasterAPIDetailId", godownMasterAPIDetailId, "@BranchGodownMasterId", branchGodownMasterId);
        }
    }
}
