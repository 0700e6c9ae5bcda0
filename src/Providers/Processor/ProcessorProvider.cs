/*
 * Reads processor details from the WMI Win32_Processor class, builds one ProcessorDataClass per
 * returned row and passes the list to the base provider's merge step. A static constructor loads,
 * once per type, the list of BIOS setting names used to recognise the virtualization entry, adding
 * two built-in names when the configuration gives none. The virtualization state comes from the HP
 * BIOS enumeration WMI class when CASL is present, and from the Win32_Processor flag otherwise or
 * when that lookup yields nothing. Field-level failures are logged to the log and the Windows
 * event log and replaced by fallback values instead of stopping the collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using HP.TouchpointAnalyticsClient.Commons;
using HP.TouchpointAnalyticsClient.DataClasses.Processor;
using HP.TouchpointAnalyticsClient.Commons.Interfaces;
using HP.TouchpointAnalyticsClient.Commons.LogWrapper;
using HP.TouchpointAnalyticsClient.Commons.Objects;
using HP.TouchpointAnalyticsClient.Commons.Utils;
using HP.TouchpointAnalyticsClient.Commons.Configuration;
using System.Linq;

namespace HP.TouchpointAnalyticsClient.Providers.Processor
{
    /// <summary>
    /// A provider that generates all processor data
    /// </summary>
    public class ProcessorProvider : Commons.Provider
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(ProcessorProvider));

        /// <summary>
        /// Names compared case-insensitively against each HPBIOS_BIOSEnumeration row's Name to find
        /// the virtualization setting; shared by all instances and filled only in the static
        /// constructor.
        /// </summary>
        private static readonly List<string> _hpVtxSupportedKey = null;
        private static TaConfigurationFile _taConfigurationFile = null;

        // constructor
        static ProcessorProvider()
        {
            _taConfigurationFile = TaConfigurationFile.Instance;

            //Read configs key for virtualization technology
            _hpVtxSupportedKey = _taConfigurationFile.ReadList<string>("providers.Processor.HP.vtxSupportedKey");

            // fallback
            if (_hpVtxSupportedKey == null || _hpVtxSupportedKey.Count == 0)
            {
                LOG.Info("Unable to get 'HPVtxSupportedKey' value from config so using default values");

                // ReadList may give null or an empty list; reuse the empty list if there is one,
                // otherwise create a new one, so the defaults below can be added either way.
                _hpVtxSupportedKey = _hpVtxSupportedKey ?? new List<string>();

                _hpVtxSupportedKey.Add("Virtualization Technology (VTx)");
                _hpVtxSupportedKey.Add("SVM CPU Virtualization keyword");
            }


        }

        public override Type DataClassType { get { return typeof(ProcessorDataClass); } }
        public override WindowsEventCodes DefaultErrorCode { get { return WindowsEventCodes.PROCESSOR_PROVIDER_FAILED; } }

        /// <summary>
        /// name of provider
        /// </summary>
        public override string Name { get { return "Processor"; } }

        /// <summary>
        /// Most provides will inherit this method
        /// </summary>
        /// <returns></returns>
        protected virtual ProviderDataQuery GetWMIQuery() { return new ProviderDataQuery("SELECT * FROM Win32_Processor"); }


        /// <summary>
        /// This function collects all new data classes for this provider 
        /// 
        /// The provider typically has 3 simple steps to finish:
        /// 1. get new data class structure from sensors (sensor like file, registry, WMI)
        /// 2. fill all data into a new data class
        /// 3. merge the new data class with existing one
        /// </summary>
        /// <returns></returns>
        public override void CollectNewDataClasses(ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector)
        {
            var res = new List<ProcessorDataClass>();

            // for each data record need to create new data class
            ProviderDataQuery wmi;
            ProcessorDataClass processorDataClass;
            try
            {
                wmi = GetWMIQuery();
            }
            catch (Exception e)
            {
                var msg = $"Error while fetching values from Processor WMI: {e.Message}";
                LOG.Warn(msg, e);
                EventLogUtils.WriteEntryInEvents(msg, EventLogEntryType.Warning, WindowsEventCodes.PROCESSOR_PROVIDER_WMI_FAILED);
                // Returning here skips MergeAndCollectDataclasses, so nothing is handed to the
                // collector when the query itself cannot be created.
                return;
            }

            // Each MoveNext advances to the next Win32_Processor row, so a machine reporting two
            // sockets yields two data classes; with no rows the empty list is still merged below.
            while (wmi.MoveNext())
            {
                processorDataClass = new ProcessorDataClass();
                processorDataClass.ProcessorId = wmi.ReadString("Processorid");
                processorDataClass.Name = wmi.ReadString("Name");
                processorDataClass.Description = wmi.ReadString("Description");
                // Every collected row gets the same constant detection state.
                processorDataClass.Detected = "detected";
                processorDataClass.DateTime = DateTime.Now;
                processorDataClass.Cores = wmi.ReadInt("NumberOfCores");
                // Only this read is guarded; an exception from any other Read call in this loop
                // propagates out of the method, and no merge happens for that run.
                try
                {
                    processorDataClass.CoresEnabled = wmi.ReadInt("NumberOfEnabledCore");
                }
                catch (Exception e)
                {
                    var msg = "NumberOfEnabledCore field not found in Processor WMI due to un-supported operating system.";
                    LOG.Info(msg);
                    EventLogUtils.WriteEntryInEvents(msg + e.Message, EventLogEntryType.Information,
                        WindowsEventCodes.PROCESSOR_PROVIDER_WMI_FIELD_NOT_FOUND);
                    // -1 marks "could not be read", keeping it apart from a real count of 0
                    // enabled cores.
                    processorDataClass.CoresEnabled = -1;
                }
                processorDataClass.LogicalProcessor = wmi.ReadInt("NumberOfLogicalProcessors");
                processorDataClass.AddressWidth = wmi.ReadInt("AddressWidth");
                processorDataClass.DataWidth = wmi.ReadInt("DataWidth");
                processorDataClass.MaxClockSpeed = wmi.ReadUint("MaxClockSpeed");
                processorDataClass.CPUDeviceID = wmi.ReadString("DeviceID");
                processorDataClass.L2CacheSize = wmi.ReadUint("L2CacheSize");
                processorDataClass.L3CacheSize = wmi.ReadUint("L3CacheSize");
                // Resolved per row, so the CASL check and the HP BIOS query run once for each
                // processor row.
                processorDataClass.VirtualizationFirmwareEnabled=GetVirtualizationData(wmi);

                res.Add(processorDataClass);
                LOG.Debug("Found " + processorDataClass);
            }

            // The merge is done by the base provider using the state file; this method only
            // supplies the freshly read list.
            MergeAndCollectDataclasses(res, providerStateFile, dataClassCollector);
        }




        /// <summary>
        /// Picks the source in order: HP BIOS enumeration when CASL is present, then
        /// Win32_Processor if that returns null or empty; without CASL the HP query is never tried.
        /// </summary>
        protected virtual string GetVirtualizationData(ProviderDataQuery wmi)
        {
            string result;

            //Check CASL installed or not
            if (CheckCaslPresent())
            {
                //Try to get value from class root\\hp\\instrumentedbios
                result = GetHpVirtualizationData();

                // GetHpVirtualizationData returns an empty string both when no matching row or
                // starred value exists and when the query throws, so every one of those cases
                // falls back here.
                if (string.IsNullOrEmpty(result))
                {
                    var msg =
                        $"'root\\hp\\instrumentedbios:HPBIOS_BIOSEnumeration' WMI fails to get VTX value." +
                        $"Fallback to Win32_Processor for HP Devices";

                    LOG.Info(msg);
                    EventLogUtils.WriteEntryInEvents(msg,
                        EventLogEntryType.Information,
                        WindowsEventCodes.PROCESSOR_PROVIDER_HP_WMI_FIELD_OR_VALUE_NOT_FOUND, Name,
                        EventLogEntryType.Error);

                    //reading value from Win32_Processor class by non-hp method
                    result = GetNonHpVirtualizationData(wmi);
                }
            }
            else
            {
                //reading value from Win32_Processor class by non-hp method
                result = GetNonHpVirtualizationData(wmi);
            }

            return result;
        }

        protected virtual bool CheckCaslPresent()
        {
            try
            {
                // An exception while checking CaslPresent is caught below and also treated as "not
                // present", but without the event log entry written here.
                if (!CaslUtils.CaslPresent)
                {
                    var msg = "CASL Not Installed";
                    EventLogUtils.WriteEntryInEvents(msg,
                        EventLogEntryType.Information,
                        WindowsEventCodes.CASL_NOT_INSTALLED, Name,
                        EventLogEntryType.Error);

                    LOG.Info(msg);
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        private string GetNonHpVirtualizationData(ProviderDataQuery wmi)
        {
            // Stays empty when the WMI field cannot be read, so the data class then carries an
            // empty virtualization value.
            var result = string.Empty;
            try
            {
                // Maps the boolean flag to the words "Enable" or "Disable".
                result = (wmi.ReadBool("VirtualizationFirmwareEnabled")) ? "Enable" : "Disable";
            }
            catch (Exception e)
            {
                var msg = $"VirtualizationFirmwareEnabled field not found in Processor WMI for Non-HP devices.";

                LOG.Info(msg);
                EventLogUtils.WriteEntryInEvents(msg + e.Message,
                   EventLogEntryType.Information,
                    WindowsEventCodes.PROCESSOR_PROVIDER_NON_HP_WMI_FIELD_NOT_FOUND, Name,
                    EventLogEntryType.Error);
            }

            return result;
        }

        /// <summary>
        /// Reading VirtualizationFirmwareEnabled  from HPBIOS_BIOSEnumeration 
        /// </summary>
        /// <returns>VirtualizationFirmwareEnabled string</returns>
        private string GetHpVirtualizationData()
        {
            try
            {
                // Queries the HP BIOS namespace rather than the default one used by GetWMIQuery;
                // every BIOS setting row is returned and filtered below.
                var hpquery = new ProviderDataQuery("select Name, Value from HPBIOS_BIOSEnumeration", @"root\hp\instrumentedbios");

                if (hpquery != null)
                {
                    while (hpquery.MoveNext())
                    {
                        // The row name is trimmed and lowercased before comparison, so "
                        // VIRTUALIZATION TECHNOLOGY (VTX) " matches the default key
                        // "Virtualization Technology (VTx)"; a null name never matches.
                        string enumeration = hpquery.ReadString("Name");

                        //Check whether HPVtxSupportedKey found in config
                        // or whether enumeration name matches
                        if (_hpVtxSupportedKey?.Where(
                            item => item.ToLower() == enumeration?.Trim()?.ToLower()
                            )?.ToList().Count > 0)
                        {
                            //Getting the 'HPEnumeration.Value' Value from Query
                            //Format: 'Disable,*Enable'
                            var value = hpquery.ReadString("Value");

                            // A matching row with an empty Value is skipped, and the search
                            // continues with the next row.
                            if (!string.IsNullOrEmpty(value))
                            {
                                //Splitting the string into array
                                //DATA 'Disable','*Enable'
                                var elements = value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                                // The element starting with '*' is the currently selected option
                                // among the listed choices.
                                foreach (var s in elements ?? Enumerable.Empty<string>())
                                {
                                    //Check the string with having '*' , Thats is Curreny value
                                    if (!string.IsNullOrEmpty(s) && s.StartsWith("*"))
                                    {
                                        // Returns at the first starred element of the first
                                        // matching row; for "Disable,*Enable" the split gives
                                        // "Disable" and "*Enable", and removing '*' returns
                                        // "Enable". If no element is starred, later rows are still
                                        // checked.
                                        return s.Replace("*", string.Empty);
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                var msg =
                    $"VirtualizationFirmwareEnabled field not found in HPBIOS_BIOSEnumeration WMI for HP devices.";

                LOG.Info(msg);
                EventLogUtils.WriteEntryInEvents(
                    msg +
                    e.Message,
                    EventLogEntryType.Information,
                    WindowsEventCodes.
                        PROCESSOR_PROVIDER_HP_WMI_FIELD_NOT_FOUND, Name,
                    EventLogEntryType.Error);
            }

            // Reached when no row matched, none had a starred value, or the query failed; the
            // caller treats this empty result as a cue to fall back to Win32_Processor.
            return string.Empty;
        }

    }
}
