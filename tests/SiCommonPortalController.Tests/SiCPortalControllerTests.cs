/*
 * Drives SiCPortalController against the client assembly from the ConnectPortal folder beside the
 * controller assembly. A Trace listener records which calls each client received. Each test gets a
 * GUID-named temp folder holding a client copy and an empty folder. Dispose restores the active
 * client and removes any Rev* update folders a test left behind.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using SiCommonPortalController;
using SiCommonPortalController.OwnStepMenuItems;
using SiCommonPortalInterface;
using Xunit;

namespace SiCommonPortalController.Tests
{
    // One class, so that no two tests change the ConnectPortal folder at once.
    public class SiCPortalControllerTests : IDisposable
    {
        private const string clientFileName = "Evvovik.PortalClient.dll";
        /// <summary>
        /// The controller keeps its active client and its Rev* update folders here; tests delete
        /// and restore the client file in place.
        /// </summary>
        private static readonly string connectPortal = Path.Combine(Path.GetDirectoryName(typeof(SiCPortalController).Assembly.Location), "ConnectPortal");
        private static readonly string activeClient = Path.Combine(connectPortal, clientFileName);

        private readonly string temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string clientFolder;
        private readonly string emptyFolder;
        private readonly StringWriter trace = new StringWriter();
        private readonly TraceListener listener;

        public SiCPortalControllerTests()
        {
            clientFolder = Directory.CreateDirectory(Path.Combine(temp, "client")).FullName;
            emptyFolder = Directory.CreateDirectory(Path.Combine(temp, "empty")).FullName;
            // The copy is taken before any test deletes activeClient; it serves as a client folder
            // and as the source for restoring it.
            File.Copy(activeClient, Path.Combine(clientFolder, clientFileName));
            listener = new TextWriterTraceListener(trace);
            // Trace listeners are process-wide, so this one is removed in Dispose to keep later
            // tests from collecting its lines.
            Trace.Listeners.Add(listener);
        }

        public void Dispose()
        {
            Trace.Listeners.Remove(listener);
            // Runs before the temp folder is deleted, because restoring copies the client back
            // from clientFolder.
            restoreConnectPortal();
            Directory.Delete(temp, true);
        }

        private void restoreConnectPortal()
        {
            // Copies only when a test removed the client; File.Copy without overwrite would throw
            // on an existing file.
            if (!File.Exists(activeClient))
                File.Copy(Path.Combine(clientFolder, clientFileName), activeClient);
            // Also removes Rev* folders that a constructor kept because they held a user log.
            foreach (string revFolder in Directory.GetDirectories(connectPortal, "Rev*"))
                Directory.Delete(revFolder, true);
        }

        private static SiCPortalController newController()
        {
            // Without a context the constructor's continuation is not registered, so no other thread
            // touches the client list while a test runs.
            SynchronizationContext.SetSynchronizationContext(null);
            return new SiCPortalController(new SiCPortalControlData.SiSPortalComProductInfo { m_sProduct = "inLab", m_sVersion = "1" });
        }

        private static SiCPortalControlData controlData(SiCPortalControlData.SiEPortalClientModus modus, string folder, string clientId)
        {
            // m_bUpdateForbidden stays at its default false, so a test can see whether the
            // controller set it.
            SiCPortalControlData data = new SiCPortalControlData { m_sPortalClientId = clientId };
            data.m_infoProduct.m_sProduct = "inLab";
            data.m_infoConfigGui.m_ePortalClientModus = modus;
            data.m_infoConfigGui.m_sDownloadFolderAssembly = folder;
            return data;
        }

        private string[] received(string clientId)
        {
            Trace.Flush();
            // Flush makes buffered output reach the writer first; the filter keeps lines such as
            // "PortalClient Template (first) received SetEnvironmentDataAsync" for id first.
            return trace.ToString().Split('\n').Where(line => line.Contains("(" + clientId + ") received")).Select(line => line.Trim()).ToArray();
        }

        [Fact]
        public void TemplateIsInitializedOnceAndLaterClientsAreToldUpdatesAreForbidden()
        {
            SiCPortalController controller = newController();
            SiCPortalControlData first = controlData(SiCPortalControlData.SiEPortalClientModus.Template, clientFolder, "first");
            SiCPortalControlData second = controlData(SiCPortalControlData.SiEPortalClientModus.Template, clientFolder, "second");
            SiCPortalControlData preview = controlData(SiCPortalControlData.SiEPortalClientModus.Preview, clientFolder, "preview");

            Assert.Equal(SiEPortalControlMessage.PortalClientInitialized, controller.Initialize(first, new SiCPortalEnvironmentData(), null));
            // A second Template initialize still reports success, although the assertions below
            // show no new client took its data.
            Assert.Equal(SiEPortalControlMessage.PortalClientInitialized, controller.Initialize(second, new SiCPortalEnvironmentData(), null));
            Assert.Equal(SiEPortalControlMessage.PortalClientInitialized, controller.Initialize(preview, new SiCPortalEnvironmentData(), null));
            controller.PassEnvironmentDataToClient(new SiCPortalEnvironmentData());

            // The Template client still holds the first control data: the second call reused it.
            Assert.Equal(new[] { "PortalClient Template (first) received SetEnvironmentDataAsync" }, received("first"));
            Assert.Empty(received("second"));
            // Preview is a separate client and receives the environment data once.
            Assert.Single(received("preview"));
            // The first client's data keeps updates allowed, while Preview, initialized after it,
            // is marked update-forbidden.
            Assert.False(first.m_infoConfigGui.m_bUpdateForbidden);
            Assert.True(preview.m_infoConfigGui.m_bUpdateForbidden);
        }

        [Fact]
        public void AFolderWithoutTheClientFailsAfterTheOneRetry()
        {
            // With the ConnectPortal copy gone, only clientFolder can supply the client.
            File.Delete(activeClient);
            SiCPortalController controller = newController();

            // emptyFolder holds no client file, so both the attempt and the one retry fail.
            Assert.Equal(SiEPortalControlMessage.PortalClientNotInitialized,
                controller.Initialize(controlData(SiCPortalControlData.SiEPortalClientModus.Template, emptyFolder, "id"), new SiCPortalEnvironmentData(), null));
            // The first attempt goes to the folder of the last try, the retry to the given one.
            Assert.Equal(SiEPortalControlMessage.PortalClientInitialized,
                controller.Initialize(controlData(SiCPortalControlData.SiEPortalClientModus.Template, clientFolder, "id"), new SiCPortalEnvironmentData(), null));
        }

        [Fact]
        public void SoftwareBoosterLoadsNoClientAndTellsTheTemplateClientTheCaseIsMeasured()
        {
            SiCPortalController controller = newController();
            controller.Initialize(controlData(SiCPortalControlData.SiEPortalClientModus.Template, clientFolder, "template"), new SiCPortalEnvironmentData(), null);

            // SoftwareBooster succeeds even with emptyFolder, since no assembly is loaded for it.
            Assert.Equal(SiEPortalControlMessage.PortalClientInitialized,
                controller.Initialize(controlData(SiCPortalControlData.SiEPortalClientModus.SoftwareBooster, emptyFolder, "booster"), new SiCPortalEnvironmentData(), null));
            controller.PassEnvironmentDataToClient(new SiCPortalEnvironmentData());

            Assert.Empty(received("booster"));
            // The case status reaches the Template client before the environment data, so it is
            // the first line traced for that id.
            Assert.Equal("PortalClient Template (template) received CaseStatusChanged measured", received("template")[0]);
        }

        [Fact]
        public void ModelMessagesGoOnlyToARunningTemplateClient()
        {
            SiCPortalController controller = newController();
            List<string> messages = new List<string>();
            controller.OnSendReceiveOrderMessageResponse += (message, clientId, fileName, orderNumber) =>
                messages.Add(string.Join("|", message, clientId, fileName, orderNumber));

            // No Template client is running yet, so these calls must raise no event.
            controller.OnLoad3DModel("model.stl", "4711");
            controller.OnRequest3DModelVisibility(SiEPortalVisibilityMode.Active, "model.stl");
            Assert.Empty(messages);

            controller.Initialize(controlData(SiCPortalControlData.SiEPortalClientModus.Template, clientFolder, "inlab"), new SiCPortalEnvironmentData(), null);
            controller.OnLoad3DModel("model.stl", "4711");
            controller.OnRequest3DModelVisibility(SiEPortalVisibilityMode.Active, "restore.stl");
            controller.OnRequest3DModelVisibility(SiEPortalVisibilityMode.Background, "restore.stl");

            // Load carries file and order; Active becomes Preview3DModel with empty file and
            // order; Background becomes Restore3DModel with the file only; each carries the client
            // id.
            Assert.Equal(new[] { "LoadModel|inlab|model.stl|4711", "Preview3DModel|inlab||", "Restore3DModel|inlab|restore.stl|" }, messages);
            // Cutting after "received " (9 characters) leaves only the call, e.g.
            // "SetVisibilityMode Active"; the client saw three visibility calls in this order.
            Assert.Equal(new[] { "SetVisibilityMode Active", "SetVisibilityMode Background", "SetVisibilityMode Active" },
                received("inlab").Select(line => line.Substring(line.IndexOf("received ") + 9)));
            // A value outside the enum, here 7, throws ArgumentOutOfRangeException instead of
            // being ignored.
            Assert.Throws<ArgumentOutOfRangeException>(() => controller.OnRequest3DModelVisibility((SiEPortalVisibilityMode)7, "restore.stl"));
        }

        [Fact]
        public void ConstructorKeepsTheNewestUpdateAndInstallsItUnlessItHoldsAUserLog()
        {
            // One pass without and one with a user.log in the newest update folder.
            foreach (bool hasUserLog in new[] { false, true })
            {
                File.Delete(activeClient);
                string older = Directory.CreateDirectory(Path.Combine(connectPortal, "RevA")).FullName;
                // The pause gives RevB a clearly later time than RevA.
                Thread.Sleep(100);
                string newest = Directory.CreateDirectory(Path.Combine(connectPortal, "RevB")).FullName;
                File.Copy(Path.Combine(clientFolder, clientFileName), Path.Combine(newest, clientFileName));
                if (hasUserLog)
                    File.WriteAllText(Path.Combine(newest, "user.log"), "");

                // The constructor alone handles updates; the returned controller is not needed.
                newController();

                // The older update folder is deleted in both passes.
                Assert.False(Directory.Exists(older));
                // Without a user log the newest update is installed as the active client and its
                // folder removed; with one, the folder stays and nothing is installed.
                Assert.Equal(hasUserLog, Directory.Exists(newest));
                Assert.Equal(!hasUserLog, File.Exists(activeClient));
                // Clears any leftover Rev* folder and puts the client back, so the second pass
                // starts like the first.
                restoreConnectPortal();
            }
        }

        [Fact]
        public void TheStepMenuFunctionMakesTheStepMenuClientActive()
        {
            SiCPortalController controller = newController();
            // No host handler is attached to OnOwnStepMenuItemFunction, so the controller's own
            // function is what DoOwnStepMenuItemFunction runs.
            controller.Initialize(controlData(SiCPortalControlData.SiEPortalClientModus.Template, clientFolder, "step"), new SiCPortalEnvironmentData(), null);

            // That function returns an already finished Task.FromResult, so the trace can be
            // checked without awaiting.
            SiCPortalStepMenuManager.DoOwnStepMenuItemFunction();

            Assert.Equal(new[] { "PortalClient Template (step) received SetVisibilityMode Active" }, received("step"));
        }
    }
}
