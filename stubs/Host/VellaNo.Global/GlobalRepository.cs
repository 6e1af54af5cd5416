// Stand-in for the host ERP's VellaNo.Global library: only the enums that this service uses.
namespace VellaNo.Global
{
    public class GlobalRepository
    {
        public enum GridNames { SalesInquiryDetails }

        public enum Execute { Query }

        public enum UndefineItem { Undefine }

        public enum TransactionMode { Undefine }
    }
}
