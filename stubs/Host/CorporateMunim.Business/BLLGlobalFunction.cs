// Stand-in for the host ERP's CorporateMunim.Business: generic queries, the grid schema and the
// saving of a sales inquiry.
using System;
using System.Data;
using System.Linq;
using VellaNo.Global;

namespace VellaNo.Business.Logic
{
    public class BLLGlobalFunction
    {
        static readonly string[] DetailColumns = { "SerialNo", "ItemCode", "ItemName", "Quantity", "Remarks", "APIUniqueId", "GodownMasterAPIDetailId" };

        /// <summary>The scalar of SELECT [DISTINCT] fields FROM from WHERE where, as the caller writes them.</summary>
        public static object GetFieldValue(string fields, string from, string where, bool isDistinct, string[] sessionDetails)
        {
            return Database.Scalar("SELECT " + (isDistinct ? "DISTINCT " : "") + fields + " FROM " + from + " WHERE " + where);
        }

        /// <summary>For Query, the scalar of sql as text, or null when it gives no row.</summary>
        public static string ExecuteQuery(string sql, GlobalRepository.Execute execute, string[] sessionDetails)
        {
            object value = Database.Scalar(sql);
            return value == null || value == DBNull.Value ? null : value.ToString();
        }

        /// <summary>The schema rows of every grid of the caption set; the service asks with gridId 0.</summary>
        public static DataTable GetGridSchemaDetailsAll(short captionSetId, short gridId, string[] sessionDetails)
        {
            return Database.Table("SELECT TableName, FieldName, FieldType, Precision, Mandatory FROM GridSchemaDetails WHERE CaptionSetId = @CaptionSetId",
                "@CaptionSetId", captionSetId);
        }

        /// <summary>
        /// Three tables as the host gives them; this stand-in fills only the third, the grid's
        /// columns (FieldName, FieldType) with its UDF_ fields, which is the one that the service reads.
        /// </summary>
        public static DataSet GetGridSchemaDetails(short captionSetId, string tableName, bool isUDF, string[] sessionDetails)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(new DataTable("Captions"));
            ds.Tables.Add(new DataTable("Settings"));
            DataTable columns = Database.Table("SELECT FieldName, FieldType FROM GridSchemaDetails WHERE CaptionSetId = @CaptionSetId AND TableName = @TableName",
                "@CaptionSetId", captionSetId, "@TableName", tableName);
            columns.TableName = "Columns";
            ds.Tables.Add(columns);
            return ds;
        }

        /// <summary>
        /// Saves one sales inquiry: a SalesInquiry header from the setup row, and for each detail row a
        /// SalesInquiryDetails row and a SalesInquiryDetailsUDF row with its UDF_ columns. Returns
        /// DocumentId and DocumentNo.
        /// </summary>
        public static DataTable ServiceSalesInquiryInsertUpdate(DataRow setup, DataTable details, string[] sessionDetails)
        {
            decimal salesInquiryId = NextId("SalesInquiryId", "SalesInquiry");
            string documentNo = "SI/" + salesInquiryId;
            Database.Scalar("INSERT INTO SalesInquiry (SalesInquiryId, DocumentNo, DocumentDate, CompanyMasterid, BranchGodownMasterId, DivisionMasterId, CategoryMasterId, PartyAccountMasterId) " +
                " VALUES (@SalesInquiryId, @DocumentNo, @DocumentDate, @CompanyMasterid, @BranchGodownMasterId, @DivisionMasterId, @CategoryMasterId, @PartyAccountMasterId)",
                "@SalesInquiryId", salesInquiryId, "@DocumentNo", documentNo, "@DocumentDate", DateTime.Now,
                "@CompanyMasterid", setup["CompanyMasterid"], "@BranchGodownMasterId", setup["BranchGodownMasterId"], "@DivisionMasterId", setup["DivisionMasterId"],
                "@CategoryMasterId", setup["CategoryMasterId"], "@PartyAccountMasterId", setup["PartyAccountMasterId"]);

            string[] udfColumns = details.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(n => n.StartsWith("UDF_", StringComparison.OrdinalIgnoreCase)).ToArray();
            foreach (DataRow detail in details.Rows)
            {
                decimal detailsId = NextId("SalesInquiryDetailsId", "SalesInquiryDetails");
                Insert("SalesInquiryDetails", detail, DetailColumns.Where(details.Columns.Contains).ToArray(),
                    "SalesInquiryDetailsId", detailsId, "SalesInquiryId", salesInquiryId);
                Insert("SalesInquiryDetailsUDF", detail, udfColumns, "SalesInquiryDetailsId", detailsId);
            }

            DataTable result = new DataTable();
            result.Columns.Add("DocumentId", typeof(decimal));
            result.Columns.Add("DocumentNo", typeof(string));
            result.Rows.Add(salesInquiryId, documentNo);
            return result;
        }

        static decimal NextId(string idColumn, string table)
        {
            return Convert.ToDecimal(Database.Scalar("SELECT ISNULL(MAX(" + idColumn + "), 0) + 1 FROM " + table));
        }

        /// <summary>Inserts the row's values of columns, after the given name, value pairs.</summary>
        static void Insert(string table, DataRow row, string[] columns, params object[] fixedValues)
        {
            object[] parameters = fixedValues.Concat(columns.SelectMany(c => new[] { c, row[c] })).ToArray();
            string[] names = Enumerable.Range(0, parameters.Length / 2).Select(i => (string)parameters[2 * i]).ToArray();
            for (int i = 0; i < parameters.Length; i += 2)
            {
                parameters[i] = "@p" + i / 2;
            }
            Database.Scalar("INSERT INTO " + table + " (" + string.Join(", ", names) + ") VALUES (" + string.Join(", ", names.Select((n, i) => "@p" + i)) + ")", parameters);
        }
    }
}
