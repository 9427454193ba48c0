namespace TalraVan.BoostApi
{
    /// <summary>
    /// What plugin/verify says about the account; shown by the Configure dialog.
    /// </summary>
    public class PlugInInfo
    {
        public string AccountName { get; set; }
        public string UserName { get; set; }
    }
}
