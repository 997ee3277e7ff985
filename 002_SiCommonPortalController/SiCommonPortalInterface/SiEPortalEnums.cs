namespace SiCommonPortalInterface
{
    public enum SiEPortalControlMessage { PortalClientInitialized, PortalClientVersionMissmatch, PortalClientNotFound, PortalClientNotInitialized }

    public enum SiEPortalCaseStatus { x_open, measured }

    public enum SiEPortalOrderStatus { }

    public enum SiEPortalVisibilityMode { Active, Background }

    public enum SiEPortalReceiveOrderMessage { LoadModel, Preview3DModel, Restore3DModel }

    public enum SiEPortalDateTimeMessage { }

    /// <summary>
    /// One type for each SiCPortalControlData.SiEPortalClientModus. DateTime and SoftwareBooster
    /// map to DateTimeInterface and TemplatePlanner, the others to the type of the same name.
    /// </summary>
    public enum SiEPortalClientType { DateTimeInterface, TemplatePlanner, Configuration, Preview, Planner, Template }
}
