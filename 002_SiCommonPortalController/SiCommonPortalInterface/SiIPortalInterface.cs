/*
 * Declares what a loaded portal client implements: the controller initializes and starts it, sets
 * its visibility and environment and reports case status. The client raises events back to log
 * errors, load a 3D model, set model visibility and deliver a UTC date-time.
 */
using System;
using System.Threading.Tasks;

namespace SiCommonPortalInterface
{
    /// <summary>
    /// What the controller calls on a portal client, and the requests a client sends back.
    /// </summary>
    public interface SiIPortalInterface
    {
        event Action<SiEPortalDateTimeMessage, SiCPortalDateTimeData> SetDateTime;
        /// <summary>
        /// Text, exception (may be null), source, detail and code, in the order OnLogError formats
        /// them.
        /// </summary>
        event Action<string, Exception, string, string, int> LogError;
        event Action<string, string> Load3DModel;
        event Action<SiEPortalVisibilityMode, string> Request3DModelVisibility;

        void Initialize(SiCPortalControlData controlData, SiCPortalEnvironmentData environmentData, Guid portalClientGuid, object guiContainer);
        Task StartAsync(SiCPortalUserLoginData userLoginData, object clientOrder, string orderNumber);
        void SetVisibilityMode(SiEPortalVisibilityMode mode);
        Task SetEnvironmentDataAsync(SiCPortalEnvironmentData environmentData);
        void CaseStatusChanged(SiEPortalCaseStatus status);
    }
}
