namespace belreTec.Model
{
    /// <summary>Named by RptLedger's usings; the ledger uses no member of it.</summary>
    public static class Account_LINQ { }
}
