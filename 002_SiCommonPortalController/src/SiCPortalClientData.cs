using SiCommonPortalInterface;

namespace SiCommonPortalController
{
    /// <summary>
    /// One portal client that the controller runs, with the data it was initialized with.
    /// </summary>
    public class SiCPortalClientData
    {
        public SiIPortalInterface PortalClient { get; set; }
        public SiEPortalClientType ClientType { get; set; }
        public string PortalClientId { get; set; }
        public SiCPortalControlData ControlData { get; set; }
        public SiCPortalEnvironmentData EnvironmentData { get; set; }
        public object GuiControl { get; set; }
        public bool IsInBackground { get; set; }
    }

    public class PortalClientUpdate
    {
    }
}
