// Stand-in for the host program's plug-in interface (bpmPlugin.IPlugIn): the real one ships with the
// desktop estimating program. It holds only the members that TalraVan.BoostPlugin implements.
namespace bpmPlugin
{
    public interface IPlugIn
    {
        string FullName { get; }
        string DisplayName { get; }
        void Configure(string xml);
        string GetName(string action);
        string PerformAction(IPlugIn.PlugInAction action, string xml);
        bool SupportsAction(IPlugIn.PlugInAction action);

        public enum PlugInAction
        {
            GetData,
            ExportWorksheet
        }
    }
}
