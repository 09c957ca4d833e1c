/*
 * Bootstraps the migrator. StartApp turns command-line options into folder, logging and database
 * settings, builds an Autofac container through a fluent ApplicationConfigurator, and runs the
 * resolved ApplicationController. The configurator first collects assemblies and ready-made
 * instances. Configure then registers the instances under their service types, a self-referencing
 * container, the SQLite provider, and every type and module from the assemblies, and marks itself
 * configured. After that, WithAssembly and any further Configure call throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Builder;
using ManicTime.Client.Win.Migrator.CommandLineParsing;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using Oblatix.ManicTime.Client.Win.Logging;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.Ioc;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage.Sqlite;

namespace ManicTime.Client.Win.Migrator.Infrastructure
{
   public class ApplicationConfigurator
   {
      private readonly List<Assembly> applicationAssemblies = new List<Assembly>();
      /// <summary>
      /// Keyed by the instance itself, so adding an instance equal to one already present appends
      /// service types to that entry instead of registering it twice.
      /// </summary>
      private readonly Dictionary<object, List<Type>> instancesWithTypes = new Dictionary<object, List<Type>>();
      /// <summary>
      /// Set only at the end of Configure. WithAssembly and Configure check it.
      /// </summary>
      private bool isConfigured;

      /// <summary>
      /// Parses the arguments, builds the global settings from the options, configures the
      /// container and runs the command. No arguments give exit code 1.
      /// </summary>
      public static async Task<int> StartApp(string[] args, CancellationToken cancellationToken)
      {
         // A null parse result ends the app with 1 before logging or settings are set up.
         var commandLineParserResult = CommandLineParser.Parse(args, CommandLineParameters.All);
         if (commandLineParserResult == null)
            return 1;

         var parameters = commandLineParserResult.Parameters;
         // The data folder defaults to the current directory, while temp and logs default to Temp
         // and Logs inside it. For example, data dir D:\m gives D:\m\Temp and D:\m\Logs. Paths
         // that are given are made absolute.
         var dataFolder = Path.GetFullPath(parameters.TryGetValue(CommandLineParameters.DataDir.Name, out var dataDir) ? dataDir : Environment.CurrentDirectory);
         var tempFolder = parameters.TryGetValue(CommandLineParameters.TempDir.Name, out var tempDir) ? Path.GetFullPath(tempDir) : Path.Combine(dataFolder, "Temp");
         var logsFolder = parameters.TryGetValue(CommandLineParameters.LogsDir.Name, out var logsDir) ? Path.GetFullPath(logsDir) : Path.Combine(dataFolder, "Logs");
         // Profiler is a flag: its presence alone turns it on, whatever value it carries.
         var profiler = parameters.ContainsKey(CommandLineParameters.Profiler.Name);
         // Password and source database file stay null when their options are absent, and that
         // null is what goes into the settings.
         parameters.TryGetValue(CommandLineParameters.Password.Name, out var password);
         parameters.TryGetValue(CommandLineParameters.SourceDatabaseFile.Name, out var sourceDatabaseFile);

         Logger.Configure(logsFolder, profiler);

         var settings = new DynamicSettings()
            .Set(ManicTimeConstants.LocalDataFolderPropertyName, dataFolder)
            .Set(ManicTimeConstants.TempDataFolderPropertyName, tempFolder)
            .Set(ManicTimeConstants.LogsFolderPropertyName, logsFolder)
            .Set(ManicTimeConstants.ProfilerPropertyName, profiler)
            .Set(ManicTimeConstants.DatabasePasswordPropertyName, password)
            .Set(ManicTimeConstants.DatabaseFileNamePropertyName, sourceDatabaseFile);
         // The same source is passed as both arguments of GlobalAppSettings below.
         var settingsSource = new MigratorSettingsSource(settings);

         // The startup service registry is exposed only as IStartupServiceRegistry. The parse
         // result and GlobalAppSettings are exposed under their runtime types.
         var serviceLocator = new ApplicationConfigurator()
            .WithAssembly(typeof(ApplicationConfigurator).Assembly)
            .WithInstance(commandLineParserResult)
            .WithInstance(new GlobalAppSettings(settingsSource, settingsSource))
            .WithInstance<IStartupServiceRegistry>(new StartupServiceRegistry().AddMigrateCommandStartupServices())
            .Configure();

         // StartApp returns the controller's result unchanged.
         return await serviceLocator.Resolve<ApplicationController>().RunAsync(cancellationToken).ConfigureAwait(false);
      }

      public ApplicationConfigurator WithAssembly(Assembly assembly)
      {
         // Adding an assembly after Configure throws; one already in the list is not added again.
         if (isConfigured)
            throw new InvalidOperationException(string.Format("Application is already configured, please add Assemblies and Instances before calling Configure in the ApplicationConfigurator", assembly));
         if (!applicationAssemblies.Contains(assembly))
            applicationAssemblies.Add(assembly);
         return this;
      }

      public ApplicationConfigurator WithInstance(object instance)
      {
         // Exposes the instance under its runtime type only, not its interfaces or base types.
         return WithInstance(instance, instance.GetType());
      }

      public ApplicationConfigurator WithInstance<TService>(object instance)
      {
         return WithInstance(instance, typeof(TService));
      }

      public ApplicationConfigurator WithInstance(object instance, params Type[] serviceTypes)
      {
         if (instance == null)
            throw new ArgumentException("Instance cannot be null");
         if (!instancesWithTypes.TryGetValue(instance, out List<Type> output))
         {
            output = new List<Type>();
            instancesWithTypes.Add(instance, output);
         }
         output.AddRange(serviceTypes);
         return this;
      }

      public IServiceLocator Configure()
      {
         if (isConfigured)
            throw new InvalidOperationException("Application is already configured. Cannot configure more than once");
         IContainer container = null;
         var containerBuilder = new ContainerBuilder();
         // Each collected instance is registered once and exposed as every service type gathered
         // for it.
         instancesWithTypes.Each(x => containerBuilder.RegisterInstance(x.Key).As(x.Value.ToArray()));
         // The lambda reads the local variable, which is assigned after Build, so resolving
         // IContainer yields the finished container. ExternallyOwned stops the container from
         // disposing itself.
         containerBuilder.Register<IContainer>(context => container).As<IContainer>().ExternallyOwned().SingleInstance();
         // One shared provider, reachable both as itself and through ISqliteDatabaseProvider.
         containerBuilder.RegisterType<SqliteDatabaseProvider>().AsSelf().As<ISqliteDatabaseProvider>().SingleInstance();
         RegisterApplicationAssemblies(containerBuilder);
         container = containerBuilder.Build();

         // Set only after Build succeeds, so a failed Build leaves the configurator open for
         // another Configure call.
         isConfigured = true;
         return new AutofacServiceLocator(container);
      }

      private void RegisterApplicationAssemblies(ContainerBuilder containerBuilder)
      {
         foreach (var applicationAssembly in applicationAssemblies)
         {
            // Registers every type in the assembly under its own type, keeping the instances
            // registered before as the defaults, then the assembly's modules.
            containerBuilder.RegisterAssemblyTypes(applicationAssembly).PreserveExistingDefaults();
            containerBuilder.RegisterAssemblyModules(applicationAssembly);
         }
      }
   }
}
