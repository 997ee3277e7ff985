using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SiCommonPortalController;
using SiCommonPortalInterface;

namespace PortalHost
{
    // Does the host program's part: creates the controller, starts a Template client from the
    // ConnectPortal folder beside it and passes it what the host would.
    // Usage: PortalHost.exe <model file> <order number>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            HostSynchronizationContext hostContext = new HostSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(hostContext);
            Trace.Listeners.Add(new ConsoleTraceListener());

            SiCPortalControlData.SiSPortalComProductInfo productInfo = new SiCPortalControlData.SiSPortalComProductInfo();
            productInfo.m_sProduct = "inLab";
            productInfo.m_sVersion = "1.0";
            SiCPortalController controller = new SiCPortalController(productInfo);
            controller.OnSendReceiveOrderMessageResponse += (message, portalClientId, fileName, orderNumber) =>
                Console.WriteLine("Message {0}: client {1}, file {2}, order {3}", message, portalClientId, fileName, orderNumber);

            SiCPortalEnvironmentData environmentData = new SiCPortalEnvironmentData();
            Console.WriteLine("Initialize Template: " + controller.Initialize(controlData(productInfo, SiCPortalControlData.SiEPortalClientModus.Template), environmentData, null));

            controller.PassEnvironmentDataToClient(environmentData);
            controller.CaseStatusChanged(SiEPortalCaseStatus.measured);
            controller.OnLoad3DModel(args[0], args[1]);
            controller.OnRequest3DModelVisibility(SiEPortalVisibilityMode.Active, args[0]);
            controller.OnRequest3DModelVisibility(SiEPortalVisibilityMode.Background, args[0]);

            Console.WriteLine("Initialize SoftwareBooster: " + controller.Initialize(controlData(productInfo, SiCPortalControlData.SiEPortalClientModus.SoftwareBooster), environmentData, null));
            hostContext.RunPosted();
        }

        /// <summary>
        /// Like a host's UI thread, runs what the controller posts to it on the main thread, once
        /// the host gets to it, so the controller's client list is only touched from there.
        /// </summary>
        private class HostSynchronizationContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();

            public override void Post(SendOrPostCallback callback, object state)
            {
                posted.Enqueue(() => callback(state));
            }

            public void RunPosted()
            {
                Action action;
                while (posted.TryDequeue(out action))
                    action();
            }
        }

        private static SiCPortalControlData controlData(SiCPortalControlData.SiSPortalComProductInfo productInfo, SiCPortalControlData.SiEPortalClientModus modus)
        {
            SiCPortalControlData controlData = new SiCPortalControlData();
            controlData.m_infoProduct = productInfo;
            controlData.m_sPortalClientId = "client-1";
            controlData.m_infoConfigGui.m_ePortalClientModus = modus;
            controlData.m_infoConfigGui.m_sDownloadFolderAssembly = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConnectPortal");
            return controlData;
        }
    }
}
