/*
 * Plain data carriers a host fills in for the portal controller and its clients: product and
 * version, GUI modus, download folder, update flag and client id, plus a UTC time for date-time
 * answers. The environment and login classes carry no members.
 */
using System;

namespace SiCommonPortalInterface
{
    public class SiCPortalControlData
    {
        /// <summary>
        /// Each value except DateTime and SoftwareBooster needs a SiEPortalClientType of the same
        /// name, or the Enum.Parse in ConvertClientModeToType throws.
        /// </summary>
        public enum SiEPortalClientModus { DateTime, SoftwareBooster, Configuration, Preview, Planner, Template }

        public struct SiSPortalComProductInfo
        {
            public string m_sProduct;
            public string m_sVersion;
        }

        public struct SiSPortalGuiConfigurationInfo
        {
            public SiEPortalClientModus m_ePortalClientModus;
            public string m_sDownloadFolderAssembly;
            public bool m_bUpdateForbidden;
        }

        public SiSPortalComProductInfo m_infoProduct;
        public SiSPortalGuiConfigurationInfo m_infoConfigGui;
        public string m_sPortalClientId;
    }

    public class SiCPortalEnvironmentData
    {
    }

    public class SiCPortalDateTimeData
    {
        public DateTime dateTimeUTC;
    }

    public class SiCPortalUserLoginData
    {
    }
}
