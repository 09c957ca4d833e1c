/*
 * Runs the migrator's one supported command. For "serviceInstall" it installs the registered
 * startup services, starts them all, turns the outcome into an exit code and then stops them
 * whatever happened. Every other command ends with exit code 1.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.Diagnostics;
using Oblatix.ManicTime.Shared.StartupServices;
using ManicTime.Client.Win.Migrator.CommandLineParsing;

namespace ManicTime.Client.Win.Migrator
{
   public class ApplicationController
   {
      private readonly StartupServiceController startupServiceController;
      private readonly CommandLineParserResult commandLineParserResult;
      private readonly IStartupServiceRegistry startupServiceRegistry;

      public ApplicationController(StartupServiceController startupServiceController, CommandLineParserResult commandLineParserResult, IStartupServiceRegistry startupServiceRegistry)
      {
         this.startupServiceController = startupServiceController;
         this.commandLineParserResult = commandLineParserResult;
         this.startupServiceRegistry = startupServiceRegistry;
      }

      public async Task<int> RunAsync(CancellationToken cancellationToken)
      {
         // Only the exact, case-sensitive "serviceInstall" command goes on. Anything else is
         // traced and returns 1 without starting or stopping any startup service.
         if (commandLineParserResult.Command == "serviceInstall")
         {
            startupServiceRegistry.Install();
         }
         else
         {
            TraceTool.Info("Running ManicTime Client Migration. Version: {0}", commandLineParserResult.Command);
            return 1;
         }

         try
         {
            StartupServiceStartResult result = await startupServiceController.StartAllAsync(cancellationToken).ConfigureAwait(false);
            // A Success result gives 0 and any other start result gives 1.
            return result == StartupServiceStartResult.Success ? 0 : 1;
         }
         finally
         {
            // Stopping runs even when starting threw or was cancelled. A stop failure is traced
            // and swallowed, so it never replaces the return value or an exception from the start.
            try
            {
               await startupServiceController.StopAllAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
               TraceTool.Error(e);
            }
         }
      }
   }
}
