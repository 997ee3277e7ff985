using System;
using System.IO;
using System.Threading.Tasks;
using SiCommonPortalController.OwnStepMenuItems;
using SiCommonPortalInterface;

namespace SiCommonPortalController
{
    public partial class SiCPortalController
    {
        /// <summary>
        /// The host's own handler for the portal's step menu item. While it is set, the
        /// controller does not register its own.
        /// </summary>
        public event SiCPortalStepMenuManager.OwnStepMenuItemFunction OnOwnStepMenuItemFunction;

        /// <summary>
        /// DateTime and SoftwareBooster have client types of their own, every other modus maps to
        /// the type of the same name.
        /// </summary>
        private static SiEPortalClientType ConvertClientModeToType(SiCPortalControlData.SiEPortalClientModus modus)
        {
            switch (modus)
            {
                case SiCPortalControlData.SiEPortalClientModus.DateTime:
                    return SiEPortalClientType.DateTimeInterface;
                case SiCPortalControlData.SiEPortalClientModus.SoftwareBooster:
                    return SiEPortalClientType.TemplatePlanner;
                default:
                    return (SiEPortalClientType)Enum.Parse(typeof(SiEPortalClientType), modus.ToString());
            }
        }

        private static void InstallClientUpdate(string source, string target)
        {
            File.Copy(source, target, true);
        }

        private void OnLogError(string text, Exception exception, string source, string detail, int code)
        {
            SiCPortalLogger.Instance.Error(string.Format("{0} (source: {1}, detail: {2}, code: {3})", text, source, detail, code));
            if (exception != null)
            {
                SiCPortalLogger.Instance.Error(exception);
            }
        }

        /// <summary>
        /// Makes the step menu client active.
        /// </summary>
        private Task onOwnStepMenuItemFunctionAsync()
        {
            if (stepMenuClient != null)
            {
                PassVisibilityToClient(SiEPortalVisibilityMode.Active, stepMenuClient.ClientType);
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// Passes the client's requests on to the host.
        /// </summary>
        private void AddEventHandlers(SiIPortalInterface portalClient)
        {
            portalClient.LogError += OnLogError;
            portalClient.Load3DModel += OnLoad3DModel;
            portalClient.Request3DModelVisibility += OnRequest3DModelVisibility;
        }
    }
}
