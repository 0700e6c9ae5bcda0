namespace HP.TouchpointAnalyticsClient.Commons
{
    /// <summary>
    /// Event ids written to the Windows event log
    /// </summary>
    public enum WindowsEventCodes
    {
        PROCESSOR_PROVIDER_FAILED = 1,
        PROCESSOR_PROVIDER_WMI_FAILED,
        PROCESSOR_PROVIDER_WMI_FIELD_NOT_FOUND,
        PROCESSOR_PROVIDER_NON_HP_WMI_FIELD_NOT_FOUND,
        PROCESSOR_PROVIDER_HP_WMI_FIELD_NOT_FOUND,
        PROCESSOR_PROVIDER_HP_WMI_FIELD_OR_VALUE_NOT_FOUND,
        CASL_NOT_INSTALLED
    }
}
