/*
 * Loads a portal client from a dynamically loaded assembly, keeps client entries in a shared list
 * looked up by client type, and routes host calls and order messages to those entries. At
 * construction, the newest update folder under the client folder is installed and the registry
 * base path is chosen by probing for a service URL. Without an attached debugger, a date-time
 * client is then started on a background task and removed from the list afterwards. Initialize
 * resolves or creates an entry through getOrCreatePortalClient, which creates the assembly manager
 * on first use and instantiates the client from the loaded assembly. The static registry base path
 * is overwritten by the constructor, by initialization and by client creation, so whichever ran
 * last decides it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using SiCommonPortalController.OwnStepMenuItems;
using SiCommonPortalInterface;

namespace SiCommonPortalController
{
    public partial class SiCPortalController : SiIPortalController
    {
        #region constants
        /// <summary>
        /// Marker file inside an update folder; when it exists, that folder's assembly is not
        /// installed and the folder is kept.
        /// </summary>
        private const string updateLogFileName = "user.log";
        /// <summary>
        /// Used as the install target, as the file the assembly manager loads, and as the file
        /// Initialize deletes before its retry.
        /// </summary>
        private const string portalClientAssemblyName = "Evvovik.PortalClient.dll";
        /// <summary>
        /// Subfolder next to the executing assembly that holds the installed client assembly and
        /// any update subfolders.
        /// </summary>
        private const string portalClientAssemblyFolder = "ConnectPortal";
        /// <summary>
        /// Only subfolders whose names start with this prefix are treated as update candidates.
        /// </summary>
        private const string updatePrefix = "Rev";
        private const string registryConnectPath = "ConnectPortal";
        #endregion

        /// <summary>
        /// Set only when a new entry of type Planner, Preview or Template is created; reusing an
        /// existing entry leaves it unchanged.
        /// </summary>
        private SiCPortalClientData stepMenuClient;
        /// <summary>
        /// Created lazily with the download folder of the first control data that needs it, so
        /// later calls load from that same folder until Initialize clears it before a retry.
        /// </summary>
        private SiCPortalAssemblyManager AssemblyController { get; set; }
        /// <summary>
        /// Lookups take the first entry of a client type, and both creation paths add an entry only
        /// after finding none of that type.
        /// </summary>
        private readonly List<SiCPortalClientData> portalClientList = new List<SiCPortalClientData>();

        private SiCommonPortalInterface.SiCPortalUserLoginData userLoginData = null;
        private readonly List<Uri> addedResources = new List<Uri>();

        /// <summary>
        /// Once true, every later initialization sets m_bUpdateForbidden. It becomes true after the
        /// first client Initialize completes, on the no-update retry, or in DateTime mode, and
        /// nothing here resets it.
        /// </summary>
        private bool isUpdateForbiddenByHost;
        private object currentClientOrder;
        private SiEPortalOrderStatus orderStatus;

        public string OrderNumber { get; set; }

        /// <summary>
        /// Holds the last status passed to CaseStatusChanged, starting as open.
        /// </summary>
        private SiEPortalCaseStatus caseStatus = SiEPortalCaseStatus.x_open;

        public List<PortalClientUpdate> PortalClientUpdates = new List<PortalClientUpdate>();

        public SiCPortalController(SiCommonPortalInterface.SiCPortalControlData.SiSPortalComProductInfo productInfo)
        {
            // Any failure is logged as a warning, so construction completes even when no client
            // could be loaded.
            try
            {
                string baseFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), portalClientAssemblyFolder);
                                
                // Runs before anything loads the client assembly, so a pending update replaces the
                // installed file first.
                checkForClientUpdate(baseFolder);

                SiCPortalRegistryHelper.basePath = @"Software/EVVOVIK Dental Systems/CADCAM/Cerec Connect/Settings/";

                // The URL is read under the first base path only to test which settings key
                // exists.
                string url = SiCPortalRegistryHelper.GetConfigString(SiCPortalRegistryHelper.SiERegistryScope.System, registryConnectPath, "WebServiceURL");
                // A missing or empty URL switches the base path to the other settings key.
                if(string.IsNullOrEmpty(url))
                {
                    SiCPortalRegistryHelper.basePath = @"Software/EVVOVIK Dental Systems/CADCAM/InLab/Settings/";
                }

                // Under a debugger no date-time client is started.
                if (!Debugger.IsAttached)
                {
                    SiCPortalLogger.Instance.Debug("PortalClient will be loaded");
                    startDateTimeClient(productInfo);
                }
            }
            catch (Exception ex)
            {
                SiCPortalLogger.Instance.Warn("Initialization failed", ex);
            }
        }

        /// <summary>
        /// Builds control data in DateTime mode with the host's product name and version, gets or
        /// creates the entry for that mode, and calls the service on a pool thread. When that call
        /// returns, a continuation removes the date-time entry from the list.
        /// </summary>
        private void startDateTimeClient(SiCommonPortalInterface.SiCPortalControlData.SiSPortalComProductInfo productInfo)
        {
            try
            {
                SiCPortalControlData controlData = new SiCPortalControlData();
                // A fresh GUI configuration is assigned before its fields are set.
                controlData.m_infoConfigGui = new SiCPortalControlData.SiSPortalGuiConfigurationInfo();
                controlData.m_infoConfigGui.m_ePortalClientModus = SiCPortalControlData.SiEPortalClientModus.DateTime;
                controlData.m_infoProduct.m_sProduct = productInfo.m_sProduct;
                controlData.m_infoProduct.m_sVersion = productInfo.m_sVersion;
                // Same folder the constructor updated, so the assembly manager loads the freshly
                // installed client.
                controlData.m_infoConfigGui.m_sDownloadFolderAssembly = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), portalClientAssemblyFolder);

                SiCPortalEnvironmentData envData = new SiCPortalEnvironmentData();

                SiCPortalClientData clientData = getOrCreatePortalClient(controlData);

                Task task = Task.Factory.StartNew(() => callDateTimeService(clientData.PortalClient, controlData, envData));
                // The continuation runs on the synchronization context captured here, after
                // callDateTimeService has returned.
                task.ContinueWith(_ => removeDateTimeClientFromClientList(), TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                SiCPortalLogger.Instance.Warn("Could not load PortalClient at startup", ex);
            }
        }

        /// <summary>
        /// Initializes the client with an empty Guid and no GUI container, then starts it. Any
        /// exception is logged instead of faulting the pool task.
        /// </summary>
        private void callDateTimeService(SiCommonPortalInterface.SiIPortalInterface portalClient, SiCPortalControlData controlData, SiCPortalEnvironmentData environmentData)
        {
            try
            {
                portalClient.Initialize(controlData, environmentData, Guid.Empty, null);
                // The handler is attached after Initialize and before StartAsync, so a time
                // message raised during start is logged.
                portalClient.SetDateTime += (SiCommonPortalInterface.SiEPortalDateTimeMessage message, SiCPortalDateTimeData data) =>
                {
                    SiCPortalLogger.Instance.Info(string.Format("DateTime service client started at {0} (UTC)", data.dateTimeUTC));
                };
                portalClient.StartAsync(null, null, null);
            }
            catch (Exception ex)
            {
                SiCPortalLogger.Instance.Warn("Calling DateTime service failed", ex);
            }
        }

        private void removeDateTimeClientFromClientList()
        {
            // Removes only the first DateTimeInterface entry; other entries stay untouched.
            SiCPortalClientData dateTimeClient = portalClientList.FirstOrDefault(clientData => clientData.ClientType == SiEPortalClientType.DateTimeInterface);
            if (dateTimeClient != null)
            {
                portalClientList.Remove(dateTimeClient);
            }
        }

        /// <summary>
        /// On a version mismatch, a missing client or a failed initialization, the assembly manager
        /// and the failed client entry are dropped and the downloaded assembly file is deleted. A
        /// second attempt then runs with checkForUpdate false, which forces m_bUpdateForbidden, so
        /// there is one retry at most.
        /// </summary>
        public SiEPortalControlMessage Initialize(SiCPortalControlData controlData, SiCPortalEnvironmentData environmentData, object guiContainer)
        {
            // The first attempt allows an update check; the retry below passes false.
            SiEPortalControlMessage returnValue = initializePortalClientAssembly(controlData, environmentData, guiContainer, true);

            if ((returnValue == SiCommonPortalInterface.SiEPortalControlMessage.PortalClientVersionMissmatch)||
                (returnValue == SiCommonPortalInterface.SiEPortalControlMessage.PortalClientNotFound)||
                (returnValue == SiCommonPortalInterface.SiEPortalControlMessage.PortalClientNotInitialized))
            {
                if (AssemblyController != null)
                {
                    AssemblyController.UsedAssembly = null;
                    AssemblyController = null;
                }
                // An entry that never finished its Initialize is dropped, so the retry loads the client again.
                portalClientList.RemoveAll(clientData => clientData.ControlData == null && clientData.ClientType == ConvertClientModeToType(controlData.m_infoConfigGui.m_ePortalClientModus));

                if (File.Exists(controlData.m_infoConfigGui.m_sDownloadFolderAssembly + "\\" + portalClientAssemblyName))
                { 
                    File.Delete(controlData.m_infoConfigGui.m_sDownloadFolderAssembly + "\\" + portalClientAssemblyName);
                }
                returnValue = initializePortalClientAssembly(controlData, environmentData, guiContainer, false);
            }
            return returnValue;
        }

        private SiCommonPortalInterface.SiEPortalControlMessage initializePortalClientAssembly(SiCommonPortalInterface.SiCPortalControlData controlData, SiCommonPortalInterface.SiCPortalEnvironmentData environmentData, object guiContainer, bool checkForUpdate)
        {
            SiCommonPortalInterface.SiEPortalControlMessage returnValue = SiCommonPortalInterface.SiEPortalControlMessage.PortalClientInitialized;
            // In SoftwareBooster mode no assembly is loaded. A TemplatePlanner entry without a
            // client object is registered or reused, and its id is refreshed.
            if (controlData.m_infoConfigGui.m_ePortalClientModus == SiCommonPortalInterface.SiCPortalControlData.SiEPortalClientModus.SoftwareBooster)
            {
                SiCPortalClientData templatePlannerClient = getRunningPortalClient(SiEPortalClientType.TemplatePlanner);
                if (templatePlannerClient == null)
                {
                    templatePlannerClient = new SiCPortalClientData();
                    templatePlannerClient.ClientType = SiEPortalClientType.TemplatePlanner;
                    portalClientList.Add(templatePlannerClient);
                }
                templatePlannerClient.PortalClientId = controlData.m_sPortalClientId;
                // Marks the case measured, which also notifies a running Template client.
                CaseStatusChanged(SiEPortalCaseStatus.measured);
                returnValue = SiEPortalControlMessage.PortalClientInitialized;
            }
            else
            {
                // Product names containing neither substring leave the base path as it was. A null
                // product name throws and is only logged.
                try
                {
                    if (controlData.m_infoProduct.m_sProduct.ToLower().Contains("cerec"))
                    {
                        SiCPortalRegistryHelper.basePath = @"Software/EVVOVIK Dental Systems/CADCAM/Cerec Connect/Settings/";
                    }
                    else if (controlData.m_infoProduct.m_sProduct.ToLower().Contains("inlab"))
                    {
                        SiCPortalRegistryHelper.basePath = @"Software/EVVOVIK Dental Systems/CADCAM/InLab/Settings/";
                    }
                }
                catch
                {
                    SiCPortalLogger.Instance.Warn("unhandled exception occured");
                }

                SiCPortalLogger.Instance.EnterCall("Start Initialize");
                try
                {
                    // For a newly created client, getOrCreatePortalClient can still overwrite the
                    // base path chosen above according to the client type.
                    SiCPortalClientData portalClientData = getOrCreatePortalClient(controlData);
                    // A failed load returns an entry without a client, which Initialize treats as
                    // a retry case. A null entry throws here and also ends as
                    // PortalClientNotInitialized through the catch below.
                    if (portalClientData.PortalClient == null)
                    {
                        returnValue = SiCommonPortalInterface.SiEPortalControlMessage.PortalClientNotInitialized;
                    }
                    else
                    {
                        // Updates are forbidden on the retry, after any earlier client
                        // initialization, and always in DateTime mode.
                        if ((!checkForUpdate)||
                            (isUpdateForbiddenByHost)||
                            (controlData.m_infoConfigGui.m_ePortalClientModus == SiCPortalControlData.SiEPortalClientModus.DateTime))
                        {
                            controlData.m_infoConfigGui.m_bUpdateForbidden = true;
                            isUpdateForbiddenByHost = true;
                        }
                        // Null ControlData means the client's Initialize has not run yet. For a
                        // reused, already initialized entry, a repeated call only clears the
                        // background flag.
                        if (portalClientData.ControlData == null)
                        {
                            portalClientData.PortalClient.Initialize(controlData, environmentData, Guid.Empty, guiContainer);
                            portalClientData.EnvironmentData = environmentData;
                            portalClientData.ControlData = controlData;
                            portalClientData.GuiControl = guiContainer;
                            // After the first successful client Initialize, all later
                            // initializations run with updates forbidden.
                            isUpdateForbiddenByHost = true;
                        }
                    }
                    portalClientData.IsInBackground = false;
                }
                catch (Exception exception)
                {
                    SiCPortalLogger.Instance.Error("Error unknown Initializing PortalClient Assemblies");
                    SiCPortalLogger.Instance.Error(exception);
                    SiCPortalLogger.Instance.LeaveCall("Start Initialize");
                    returnValue = SiEPortalControlMessage.PortalClientNotInitialized;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the first entry of the given type, or null when none is listed.
        /// </summary>
        private SiCPortalClientData getRunningPortalClient(SiEPortalClientType type)
        {
            return portalClientList.FirstOrDefault(c => c.ClientType == type);
        }

        /// <summary>
        /// Returns an existing entry of the mode's type with a refreshed id, or a new entry. When
        /// the assembly fails to load, the new entry has no client and is not added to the list.
        /// The method returns null when CreateInstance yields null. When an exception occurs after
        /// the entry was added, the partly filled entry is returned and stays in the list.
        /// </summary>
        private SiCPortalClientData getOrCreatePortalClient(SiCPortalControlData controlData)
        {
            SiCPortalControlData.SiEPortalClientModus type = controlData.m_infoConfigGui.m_ePortalClientModus;
            SiCPortalClientData result = null;
            SiEPortalClientType clientType = ConvertClientModeToType(type);
            try
            {
                bool alreadyRunning = false;
                // Reusing an entry skips assembly loading entirely.
                result = portalClientList.FirstOrDefault(c => c.ClientType == clientType);
                if (result != null)
                {
                    result.PortalClientId = controlData.m_sPortalClientId;
                    alreadyRunning = true;
                    SiCPortalLogger.Instance.Debug("running Client found in List of Clients");
                }
                if (!alreadyRunning)
                {
                    result = new SiCPortalClientData();
                    if (AssemblyController == null)
                    {
                        SiCPortalLogger.Instance.Debug("Create AssemblyController");
                        AssemblyController = new SiCPortalAssemblyManager(controlData.m_infoConfigGui.m_sDownloadFolderAssembly, portalClientAssemblyName);
                    }
                    SiCPortalLogger.Instance.Debug("Load Assembly");
                    var ret = AssemblyController.LoadAssembly();
                    if (ret == SiCPortalAssemblyManager.LoadAssemblyStates.Ok)
                    {
                        SiCPortalLogger.Instance.Debug("Load Assembly successful");
                        try
                        {
                            SiCPortalLogger.Instance.Info("Create PortalClient Instance");
                            // The client is created by the type name the assembly manager exposes.
                            var assemblyInstance = AssemblyController.UsedAssembly.CreateInstance(SiCPortalAssemblyManager.PortalManagerHubName);
                            if (assemblyInstance == null)
                            {
                                OnLogError("could not instanciate PortalClient", null, GetType().ToString(), AssemblyController.ToString(), 0);
                                return null;
                            }
                            result.PortalClient = assemblyInstance as SiCommonPortalInterface.SiIPortalInterface;
                            // The entry is listed before the handlers are attached and before its
                            // type and id are set.
                            portalClientList.Add(result);
                            AddEventHandlers(result.PortalClient);
                            result.ClientType = clientType;
                            result.PortalClientId = controlData.m_sPortalClientId;

                            SiCPortalLogger.Instance.Info("Create PortalClient Instance successful");
                        }
                        catch (Exception exception)
                        {
                            SiCPortalLogger.Instance.Warn(string.Format("Error unknown in Get PortalClient Assembly: {0}", exception));
                            SiCPortalLogger.Instance.LeaveCall("Start Initialize");
                            return result;
                        }
                        // The base path follows the client type of the newly created entry,
                        // overriding the product-based choice made in
                        // initializePortalClientAssembly.
                        if (clientType == SiEPortalClientType.Preview || clientType == SiEPortalClientType.Planner)
                        {
                            SiCPortalRegistryHelper.basePath = @"Software/EVVOVIK Dental Systems/CADCAM/Cerec Connect/Settings/";
                        }
                        else if (clientType == SiEPortalClientType.Template)
                        {
                            SiCPortalRegistryHelper.basePath = @"Software/EVVOVIK Dental Systems/CADCAM/InLab/Settings/";
                        }
                    }
                    else
                    {
                        // Every non-Ok load state returns the new entry without a client; only the
                        // logged message differs.
                        if (ret == SiCPortalAssemblyManager.LoadAssemblyStates.ErrorUnknown)
                        {
                            SiCPortalLogger.Instance.Error("Error unknown");
                            SiCPortalLogger.Instance.LeaveCall("Start Initialize");
                            return result;
                        }
                        else if (ret == SiCPortalAssemblyManager.LoadAssemblyStates.ErrorFileNotFound)
                        {
                            SiCPortalLogger.Instance.Error("Error File not found");
                            SiCPortalLogger.Instance.LeaveCall("Start Initialize");
                            return result;
                        }
                        SiCPortalLogger.Instance.Error("Error unknown");
                        SiCPortalLogger.Instance.LeaveCall("Start Initialize");
                        return result;
                    }
                    if (clientType == SiEPortalClientType.Planner || clientType == SiEPortalClientType.Preview || clientType == SiEPortalClientType.Template)
                    {
                        stepMenuClient = result;
                    }
                }
                // Outside Configuration mode, the step menu manager's static callback is set
                // whenever no OnOwnStepMenuItemFunction handler is attached.
                if (SiCPortalControlData.SiEPortalClientModus.Configuration != controlData.m_infoConfigGui.m_ePortalClientModus)
                {
                    if (OnOwnStepMenuItemFunction == null)
                    {
                        SiCPortalStepMenuManager.DoOwnStepMenuItemFunction = onOwnStepMenuItemFunctionAsync;
                    }
                }
            }
            catch (Exception ex)
            {
                SiCPortalLogger.Instance.Error("Error unknown");
                SiCPortalLogger.Instance.Error(ex);
                SiCPortalLogger.Instance.LeaveCall("Start Initialize");
            }

            return result;
        }

        /// <summary>
        /// Keeps only the newest update folder by creation time and deletes the others, then
        /// installs its assembly unless the marker file exists. Example: with Rev1 created before
        /// Rev2, Rev1 is kept first, and then Rev2 replaces it and Rev1 is deleted. With equal
        /// creation times, the folder met later is deleted.
        /// </summary>
        private void checkForClientUpdate(string baseFolder)
        {
            if (Directory.Exists(baseFolder))
            {
                DirectoryInfo lastUpdateFolder = null;
                string[] updateDirectories = Directory.GetDirectories(baseFolder);
                foreach (string actualDirectory in updateDirectories)
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(actualDirectory);
                    string dirName = directoryInfo.Name;
                    if (dirName.StartsWith(updatePrefix))
                    {
                        if (lastUpdateFolder == null)
                        {
                            lastUpdateFolder = directoryInfo;
                        }
                        else
                        {
                            try
                            {
                                DirectoryInfo currentDir = new DirectoryInfo(actualDirectory);
                                DateTime currentDirCreationTime = currentDir.CreationTime;
                                DateTime lastDirCreationTime = lastUpdateFolder.CreationTime;
                                if (currentDirCreationTime > lastDirCreationTime)
                                {
                                    // The older kept folder is deleted before the newer one takes
                                    // its place.
                                    Directory.Delete(lastUpdateFolder.FullName, true);
                                    lastUpdateFolder = new DirectoryInfo(actualDirectory);
                                }
                                else
                                {
                                    Directory.Delete(actualDirectory, true);
                                }
                            }
                            catch (Exception exc)
                            {
                                // When a delete fails, the kept folder is unchanged and the other
                                // folder stays on disk.
                                SiCPortalLogger.Instance.Warn("Error while parsing Version number", exc);
                            }
                        }
                    }
                }
                if (lastUpdateFolder != null)
                {
                    string logFileName = Path.Combine(lastUpdateFolder.FullName, updateLogFileName);
                    // With the marker present, the folder is neither installed nor deleted.
                    if (!File.Exists(logFileName))
                    {
                        try
                        {
                            InstallClientUpdate(Path.Combine(lastUpdateFolder.FullName, portalClientAssemblyName), Path.Combine(baseFolder, portalClientAssemblyName));
                            // The update folder is removed only after the install call returned
                            // without an exception.
                            Directory.Delete(lastUpdateFolder.FullName, true);
                        }
                        catch (Exception exc)
                        {
                            SiCPortalLogger.Instance.Warn("Error while accessing Assembly-Files", exc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Informs every listed entry of the given type that has a client; entries without one,
        /// such as a SoftwareBooster TemplatePlanner, are skipped.
        /// </summary>
        public void PassVisibilityToClient(SiEPortalVisibilityMode mode, SiEPortalClientType clientToInform)
        {
            foreach (SiCPortalClientData clientData in portalClientList)
            {
                if ((clientData.ClientType == clientToInform) &&
                    (clientData.PortalClient != null))
                {
                    clientData.PortalClient.SetVisibilityMode(mode);
                }
            }
        }

        /// <summary>
        /// Starts one pool task per entry with a client and blocks the caller until all of them
        /// complete. A faulted task makes WaitAll throw.
        /// </summary>
        public void PassEnvironmentDataToClient(SiCommonPortalInterface.SiCPortalEnvironmentData environmentData)
        {
            List<Task> setEnvironmentTasks = new List<Task>();
            foreach (SiCPortalClientData clientData in portalClientList)
            {
                if (clientData.PortalClient != null)
                {
                    setEnvironmentTasks.Add(Task.Factory.StartNew(() => clientData.PortalClient.SetEnvironmentDataAsync(environmentData)));
                }
            }
            Task.WaitAll(setEnvironmentTasks.ToArray());
        }

        /// <summary>
        /// The Template client is notified only if one is listed, while the status is stored in
        /// every case.
        /// </summary>
        public void CaseStatusChanged(SiEPortalCaseStatus status)
        {
            SiCPortalClientData templateClient = getRunningPortalClient(SiEPortalClientType.Template);
            if (templateClient != null)
            {
                templateClient.PortalClient.CaseStatusChanged(status);
            }      
            caseStatus = status;
        }
        #region events

        /// <summary>
        /// Arguments are the message, the portal client id, the file name and the order number.
        /// </summary>
        public event Action<SiEPortalReceiveOrderMessage, string, string, string> OnSendReceiveOrderMessageResponse;

        /// <summary>
        /// Forwards to all subscribers between the enter and leave log calls; without subscribers,
        /// only the log calls happen.
        /// </summary>
        public void DoSendReceiveOrderMessage(SiEPortalReceiveOrderMessage message, string portalClientId, string fileName, string orderNumber = null)
        {
            SiCPortalLogger.Instance.EnterCall("Start to Core: ReceiveOrderMessage " + message.ToString() + " " + fileName);
            OnSendReceiveOrderMessageResponse?.Invoke(message, portalClientId, fileName, orderNumber);
            SiCPortalLogger.Instance.LeaveCall("Start to Core: ReceiveOrderMessage " + message.ToString() + " " + fileName);
        }       

        /// <summary>
        /// Works only while a Template entry is listed: its id goes with the LoadModel message, and
        /// that client is then made active.
        /// </summary>
        public void OnLoad3DModel(string fileName, string orderNumber)
        {
            SiCPortalClientData inlabClient = getRunningPortalClient(SiEPortalClientType.Template);
            if (inlabClient != null)
            {
                DoSendReceiveOrderMessage(SiEPortalReceiveOrderMessage.LoadModel, inlabClient.PortalClientId, fileName, orderNumber);
                PassVisibilityToClient(SiEPortalVisibilityMode.Active, SiEPortalClientType.Template);
            }
            else
            {
                SiCPortalLogger.Instance.Error("No inlabClient started to Load ReceiveOrder");
            }
        }
        /// <summary>
        /// Toggles the Template client. An Active request moves it to the background and sends
        /// Preview3DModel with an empty file name. A Background request reactivates it and sends
        /// Restore3DModel with the restoration file.
        /// </summary>
        public void OnRequest3DModelVisibility(SiCommonPortalInterface.SiEPortalVisibilityMode visibility, string fileNameRestoration)
        {
            SiCPortalLogger.Instance.EnterCall("Start to Core: ReceiveOrderMessage Preview3DModel  " + fileNameRestoration);
            
            SiCPortalClientData inlabClient = getRunningPortalClient(SiEPortalClientType.Template);
            if (inlabClient != null)
            {
                switch (visibility)
                {
                    case SiCommonPortalInterface.SiEPortalVisibilityMode.Active:
                        PassVisibilityToClient(SiEPortalVisibilityMode.Background, SiEPortalClientType.Template);
                        DoSendReceiveOrderMessage(SiEPortalReceiveOrderMessage.Preview3DModel, inlabClient.PortalClientId, string.Empty);
                        break;
                    case SiCommonPortalInterface.SiEPortalVisibilityMode.Background:
                        PassVisibilityToClient(SiEPortalVisibilityMode.Active, SiEPortalClientType.Template);
                        DoSendReceiveOrderMessage(SiEPortalReceiveOrderMessage.Restore3DModel, inlabClient.PortalClientId, fileNameRestoration);
                        break;
                    default:
                        // This throws only when a Template entry exists, and the leave log call
                        // below is then skipped.
                        throw new ArgumentOutOfRangeException(nameof(visibility));
                }
            }
            else
            {
                // Without a Template entry, the request is only logged, whatever the visibility
                // value.
                SiCPortalLogger.Instance.Error("OnRequest3DModel called from non-inLab-Client");
            }
            SiCPortalLogger.Instance.LeaveCall("Start to Core: ReceiveOrderMessage Preview3DModel  " + fileNameRestoration);
        }
        #endregion
    }
}
