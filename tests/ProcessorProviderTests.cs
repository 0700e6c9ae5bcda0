/*
 * Drives ProcessorProvider end to end against WMI repositories written as JSON into a fresh
 * temporary folder and pointed to through WMI_REPOSITORY. Machine builds the root\cimv2
 * Win32_Processor rows, WithBios adds the HP BIOS namespace, and Use writes the file before every
 * run. Collect runs the provider straight into a list, while Start goes through Program.Main and
 * captures standard output. Standard error is redirected so that event-log lines can be searched.
 * Runs within one test share the folder's state file, so their order matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HP.TouchpointAnalyticsClient.Commons;
using HP.TouchpointAnalyticsClient.Commons.Interfaces;
using HP.TouchpointAnalyticsClient.Commons.Objects;
using HP.TouchpointAnalyticsClient.DataClasses.Processor;
using HP.TouchpointAnalyticsClient.Providers.Processor;
using Newtonsoft.Json.Linq;
using Xunit;

// WMI_REPOSITORY and the console are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HP.TouchpointAnalyticsClient.Tests
{
    /// <summary>
    /// Runs the processor provider on WMI repositories that each test writes
    /// </summary>
    public class ProcessorProviderTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so state.json and wmi.json never carry over
        /// between tests; Dispose deletes the folder recursively.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private readonly StringWriter _events = new StringWriter();

        public ProcessorProviderTests()
        {
            // Event-log lines go to standard error, so capturing it here lets
            // ErrorsReachTheEventLog search them by severity and code.
            Console.SetError(_events);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string StatePath => Path.Combine(_folder, "state.json");

        /// <summary>
        /// String fields all derive from the id, so id A gives DeviceID CPUA, Name "cpu A" and
        /// ProcessorId A; the numbers are fixed, so two rows differ only by id.
        /// </summary>
        private static JObject Row(string id)
        {
            return JObject.FromObject(new
            {
                DeviceID = "CPU" + id, Name = "cpu " + id, Description = "desc " + id, ProcessorId = id,
                NumberOfCores = 4, NumberOfEnabledCore = 3, NumberOfLogicalProcessors = 8, AddressWidth = 64,
                DataWidth = 32, MaxClockSpeed = 3000, L2CacheSize = 512, L3CacheSize = 8192,
                VirtualizationFirmwareEnabled = false
            });
        }

        private static JObject Machine(params JObject[] rows)
        {
            return new JObject { [@"root\cimv2"] = new JObject { ["Win32_Processor"] = new JArray(rows) } };
        }

        /// <summary>
        /// Adds a Boot Mode entry plus one named setting; in values such as "Disable,*Enable" the
        /// tests expect the starred option to be read back.
        /// </summary>
        private static JObject WithBios(JObject machine, string name, string value)
        {
            machine[@"root\hp\instrumentedbios"] = new JObject
            {
                ["HPBIOS_BIOSEnumeration"] = new JArray(JObject.FromObject(new { Name = "Boot Mode", Value = "*UEFI" }),
                    JObject.FromObject(new { Name = name, Value = value }))
            };
            return machine;
        }

        private void Use(JObject machine)
        {
            var path = Path.Combine(_folder, "wmi.json");
            File.WriteAllText(path, machine.ToString());
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", path);
        }

        /// <summary>
        /// Defaults to state.json, the file StatePath names, so consecutive calls in one test see
        /// the previous run's records; any other name starts from an empty state.
        /// </summary>
        private List<ProcessorDataClass> Collect(JObject machine, string stateName = "state.json")
        {
            Use(machine);
            var collector = new ListCollector();
            new ProcessorProvider().CollectNewDataClasses(new ProviderStateFile(Path.Combine(_folder, stateName)), collector);
            return collector;
        }

        private class ListCollector : List<ProcessorDataClass>, IDataClassCollector
        {
            public void Collect(DataClass dataClass)
            {
                Add((ProcessorDataClass)dataClass);
            }
        }

        /// <summary>
        /// Passes StatePath as args[0], so Program.Main shares its state file with Collect.
        /// </summary>
        private (int ExitCode, string Output) Start(JObject machine)
        {
            Use(machine);
            var output = new StringWriter();
            Console.SetOut(output);
            return (Program.Main(new[] { StatePath }), output.ToString());
        }

        [Fact]
        public void StartPrintsOneRecordPerProcessor()
        {
            var (exitCode, output) = Start(Machine(Row("A"), Row("B")));

            Assert.Equal(0, exitCode);
            // Each line is split once at the first space into the DataClassKey and the JSON body,
            // whose properties "1" to "14" are joined here in order.
            var records = output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line => line.Split(' ', 2)).ToList();
            Assert.Equal(new[] { "7.36", "7.36" }, records.Select(record => record[0]));
            Assert.Equal(new[] { "detected|cpu A|desc A|4|3|8|A|64|32|3000|CPUA|512|8192|Disable", "detected|cpu B|desc B|4|3|8|B|64|32|3000|CPUB|512|8192|Disable" },
                records.Select(record => string.Join("|", Enumerable.Range(1, 14).Select(field => JObject.Parse(record[1])[field.ToString()]))));
        }

        [Fact]
        public void BiosValueOfConfiguredNameGoesToEveryProcessor()
        {
            // The configured name is given in odd case with outer spaces; the expected Enable
            // shows it still matches.
            var records = Collect(WithBios(Machine(Row("A"), Row("B")), "  VIRTUALIZATION technology (vtx) ", "Disable,*Enable"));

            Assert.Equal(new[] { "Enable", "Enable" }, records.Select(record => record.VirtualizationFirmwareEnabled));
        }

        [Fact]
        public void FallsBackToWin32ProcessorThenToEmpty()
        {
            // Row B lacks the virtualization property and the enabled-core count, and there is no
            // BIOS namespace, so "" and -1 are expected while the other fields are still read.
            var bare = Row("B");
            bare.Remove("VirtualizationFirmwareEnabled");
            bare.Remove("NumberOfEnabledCore");
            var records = Collect(Machine(Row("A"), bare));

            Assert.Equal(new[] { "Disable", "" }, records.Select(record => record.VirtualizationFirmwareEnabled));
            Assert.Equal((-1, 8, 8192u), (records[1].CoresEnabled, records[1].LogicalProcessor, records[1].L3CacheSize));

            // The BIOS value here carries no asterisk, and Enable is expected from the Win32 value
            // true; other.json keeps this run apart from the earlier state.
            var enabled = Row("A");
            enabled["VirtualizationFirmwareEnabled"] = true;
            var unmarked = Collect(WithBios(Machine(enabled), "Virtualization Technology (VTx)", "Disable,Enable"), "other.json");
            Assert.Equal("Enable", unmarked.Single().VirtualizationFirmwareEnabled);
        }

        [Fact]
        public void HandsOnOnlyWhatChangedSinceTheLastRun()
        {
            Assert.Equal(2, Collect(Machine(Row("A"), Row("B"))).Count);
            // The same rows again hand on nothing, since each equals a kept record.
            Assert.Empty(Collect(Machine(Row("A"), Row("B"))));

            var faster = Row("B");
            faster["MaxClockSpeed"] = 3100;
            // Only B's clock speed changes, so only B is unequal to its kept copy and handed on.
            Assert.Equal(3100u, Collect(Machine(Row("A"), faster)).Single().MaxClockSpeed);

            // Dropping B hands on the kept B marked removed, after which the state file holds only
            // A.
            var removed = Collect(Machine(Row("A"))).Single();
            Assert.Equal(("B", "removed"), (removed.ProcessorId, removed.Detected));
            Assert.Equal("A", new ProviderStateFile(StatePath).ReadDataClasses<ProcessorDataClass>().Single().ProcessorId);
        }

        [Fact]
        public void ErrorsReachTheEventLog()
        {
            Collect(Machine(Row("A")));
            var state = File.ReadAllText(StatePath);
            // "CASL Not Installed" is Information, below the Error minimum it is written with.
            Assert.DoesNotContain($"Information {(int)WindowsEventCodes.CASL_NOT_INSTALLED}:", _events.ToString());

            // An empty repository lacks root\cimv2, so nothing is handed on, the state file stays
            // as it was and a Warning with the WMI failure code is logged.
            Assert.Empty(Collect(new JObject()));
            Assert.Equal(state, File.ReadAllText(StatePath));
            Assert.Contains($"Warning {(int)WindowsEventCodes.PROCESSOR_PROVIDER_WMI_FAILED}:", _events.ToString());

            // With the namespace present but no Win32_Processor class, Main returns 1 and writes
            // an Error line carrying the PROCESSOR_PROVIDER_FAILED code.
            Assert.Equal(1, Start(new JObject { [@"root\cimv2"] = new JObject() }).ExitCode);
            Assert.Contains($"Error {(int)WindowsEventCodes.PROCESSOR_PROVIDER_FAILED}:", _events.ToString());
        }
    }
}
