/*
 * Declares the calls a host makes on the portal controller, and the event through which the
 * controller reports model requests back with the message, client id, file name and order number.
 */
using System;

namespace SiCommonPortalInterface
{
    /// <summary>
    /// What a host program calls on the portal controller.
    /// </summary>
    public interface SiIPortalController
    {
        event Action<SiEPortalReceiveOrderMessage, string, string, string> OnSendReceiveOrderMessageResponse;

        /// <summary>
        /// Returns PortalClientInitialized on success and PortalClientNotInitialized when no client
        /// could be loaded.
        /// </summary>
        SiEPortalControlMessage Initialize(SiCPortalControlData controlData, SiCPortalEnvironmentData environmentData, object guiContainer);
        void PassVisibilityToClient(SiEPortalVisibilityMode mode, SiEPortalClientType clientToInform);
        void PassEnvironmentDataToClient(SiCPortalEnvironmentData environmentData);
        void CaseStatusChanged(SiEPortalCaseStatus status);
        void OnLoad3DModel(string fileName, string orderNumber);
        void OnRequest3DModelVisibility(SiEPortalVisibilityMode visibility, string fileNameRestoration);
    }
}
