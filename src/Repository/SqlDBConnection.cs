namespace CMServiceTradeIndiaMart.Repository
{
    /// <summary>
    /// The repository's connection context; BLLGlobal only constructs it.
    /// </summary>
    public class SqlDBConnection
    {
    }
}
