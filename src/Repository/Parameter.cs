namespace CMServiceTradeIndiaMart.Repository
{
    public class Parameter
    {
        /// <summary>
        /// Folder of munimconfig.xml: set by BLLGlobal.SetMunimConfigPath, read by
        /// BLLGlobal.GetServerConnectionDetails.
        /// </summary>
        public static string MunimConfigurationPath = string.Empty;
    }
}
