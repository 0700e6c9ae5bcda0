using System;
using System.Diagnostics;
using System.Reflection;
using HP.TouchpointAnalyticsClient.Commons;
using HP.TouchpointAnalyticsClient.Commons.Interfaces;
using HP.TouchpointAnalyticsClient.Commons.Objects;
using HP.TouchpointAnalyticsClient.Commons.Objects.Attributes;
using HP.TouchpointAnalyticsClient.Commons.Utils;
using HP.TouchpointAnalyticsClient.Providers.Processor;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Newtonsoft.Json;

namespace HP.TouchpointAnalyticsClient
{
    /// <summary>
    /// Runs the processor provider once and prints what it hands on
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// args[0] is the state file; by default one named after the provider in the working directory
        /// </summary>
        public static int Main(string[] args)
        {
            BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(Program).Assembly),
                new ConsoleAppender { Target = ConsoleAppender.ConsoleError, Layout = new PatternLayout("%-5level %logger - %message%newline") });

            var provider = new ProcessorProvider();
            var providerStateFile = new ProviderStateFile(args.Length > 0 ? args[0] : provider.Name + ".json");
            try
            {
                provider.CollectNewDataClasses(providerStateFile, new ConsoleDataClassCollector());
                return 0;
            }
            catch (Exception e)
            {
                EventLogUtils.WriteEntryInEvents($"{provider.Name} provider failed: {e.Message}",
                    EventLogEntryType.Error, provider.DefaultErrorCode);
                return 1;
            }
        }

        /// <summary>
        /// Prints each record as one line of JSON, labelled with its DataClassKey
        /// </summary>
        private class ConsoleDataClassCollector : IDataClassCollector
        {
            public void Collect(DataClass dataClass)
            {
                var key = dataClass.GetType().GetCustomAttribute<DataClassKeyAttribute>()?.Key;
                Console.WriteLine($"{key} {JsonConvert.SerializeObject(dataClass)}");
            }
        }
    }
}
