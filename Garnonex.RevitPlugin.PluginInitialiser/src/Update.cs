/*
 * Handles the Update ribbon command. It asks the versioning service for the latest download
 * address and opens it with the shell's default handler. A failure turns into a Failed result with
 * a message, and the click is recorded either way.
 */
using Garnonex.Plugin.Base.InteractionStats;
using Garnonex.Plugin.Base.Versioning;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;
using System;
using Autodesk.Revit.DB;

namespace Garnonex.RevitPlugin.PluginInitialiser
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class Update : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ServiceProvider serviceProvider = PluginInitialiser.ServiceProvider;

            IVersioningService versioningService = serviceProvider.GetService<IVersioningService>();
            // Starts as Succeeded and is changed only by the catch, so the click is logged on both
            // paths before returning.
            Result result = Result.Succeeded;
            try
            {
                // Open the website using the default web browser
                string url = versioningService.GetDownloadLatestUrl();

                // UseShellExecute hands the address to the shell, which opens it with its
                // associated program instead of trying to run it as an executable.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                // The command still logs the event, then fails with the message, which Revit shows
                // to the user.
                Console.WriteLine("An error occurred: " + ex.Message);
                message = "An error occurred: " + ex.Message;
                result = Result.Failed;
            }

            IInteractionStatLogger statlogger = serviceProvider.GetService<IInteractionStatLogger>();
            statlogger.LogEvent(InteractionEvent.CreateRibbonItem("Update"));
            return result;
        }
    }
}
