// Stand-in for the portal client plug-in, which is outside code that can't be had here. It keeps
// what the controller hands it, answers a DateTime start with the current UTC time and writes every
// other call it receives through Trace. It talks to no portal.
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using SiCommonPortalInterface;

namespace Evvovik.PortalClient
{
    public class PortalManagerHub : SiIPortalInterface
    {
        private SiCPortalControlData controlData;

        public event Action<SiEPortalDateTimeMessage, SiCPortalDateTimeData> SetDateTime;
#pragma warning disable CS0067 // raised by the real client only
        public event Action<string, Exception, string, string, int> LogError;
        public event Action<string, string> Load3DModel;
        public event Action<SiEPortalVisibilityMode, string> Request3DModelVisibility;
#pragma warning restore CS0067

        public void Initialize(SiCPortalControlData controlData, SiCPortalEnvironmentData environmentData, Guid portalClientGuid, object guiContainer)
        {
            this.controlData = controlData;
        }

        public Task StartAsync(SiCPortalUserLoginData userLoginData, object clientOrder, string orderNumber)
        {
            if (controlData.m_infoConfigGui.m_ePortalClientModus == SiCPortalControlData.SiEPortalClientModus.DateTime)
            {
                SetDateTime?.Invoke(default(SiEPortalDateTimeMessage), new SiCPortalDateTimeData { dateTimeUTC = DateTime.UtcNow });
            }
            return Task.FromResult(0);
        }

        public void SetVisibilityMode(SiEPortalVisibilityMode mode)
        {
            trace("SetVisibilityMode " + mode);
        }

        public Task SetEnvironmentDataAsync(SiCPortalEnvironmentData environmentData)
        {
            trace("SetEnvironmentDataAsync");
            return Task.FromResult(0);
        }

        public void CaseStatusChanged(SiEPortalCaseStatus status)
        {
            trace("CaseStatusChanged " + status);
        }

        private void trace(string call)
        {
            // The controller may call a client that it is still initializing on another thread.
            Trace.WriteLine(string.Format("PortalClient {0} ({1}) received {2}", controlData?.m_infoConfigGui.m_ePortalClientModus, controlData?.m_sPortalClientId, call));
        }
    }
}
