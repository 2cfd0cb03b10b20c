/*
 * Loads tag family files chosen by the user from the plugin's asset tags folder into the open
 * project. It refuses family documents and a missing folder with an error dialog. It then lets the
 * user pick one or more .rfa files and loads them inside a single Revit transaction through the
 * family service, reporting the messages the service collects. The click is recorded only when the
 * user confirms the file dialog.
 */
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.Services.Errors;
using Garnonex.Plugin.Base.Interfaces;
using Garnonex.Plugin.Base.InteractionStats;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using Microsoft.Extensions.DependencyInjection;
using System.IO;
using System.Windows.Forms;
namespace Garnonex.RevitPlugin.PluginInitialiser
{

    /// <summary>
    /// Command class for loading tag family files into the current Revit document.
    /// Implements Revit's IExternalCommand interface.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    public class LoadGarnonexTagsCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            ServiceProvider serviceProvider = PluginInitialiser.ServiceProvider;
            IErrorDailogService errorDailogService = serviceProvider.GetService<IErrorDailogService>();
            IFamilyService familyService = serviceProvider.GetService<IFamilyService>();
            PluginSettings pluginSettings = serviceProvider.GetService<PluginSettings>();

            UIDocument uiDoc = revit.Application.ActiveUIDocument;
            Document doc = uiDoc.Document;

            // Tags are loaded into projects, so a family document is refused and the command
            // returns Cancelled without recording the click.
            if (doc.IsFamilyDocument)
            {
                errorDailogService.ShowError(MessageTypeEnum.LoadTagsNoTagsInFamily, "", "");

                return Result.Cancelled;
            }

            string tagfolderPath = Path.Combine(pluginSettings.AssetLocation, "tags");
            if (!Directory.Exists(tagfolderPath))
            {
                errorDailogService.ShowError(MessageTypeEnum.LoadTagsNoFolder, tagfolderPath, "");
                return Result.Cancelled;
            }

            OpenFileDialog dlg = new OpenFileDialog
            {
                InitialDirectory = tagfolderPath,
                Filter = "Revit Family Files (*.rfa)|*.rfa",
                Title = "Select Tag Families",
                Multiselect = true
            };

            // Closing or cancelling the dialog returns Cancelled before any transaction is opened.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                string[] importFiles = dlg.FileNames;

                // One transaction wraps all the selected files, so they are committed or rolled
                // back together.
                using (Transaction t = new Transaction(doc, "Load Archicad Tag Families"))
                {
                    t.Start();

                    try
                    {
                        // Filled through the out argument with messages gathered across all the
                        // selected files.
                        string allErrors = "";
                        if (familyService.LoadFamiliesIntoModelInteractive(errorDailogService, uiDoc, importFiles, out allErrors))
                        {
                            // On success, the messages are shown as information only when there
                            // are some; an empty string means a silent success.
                            if (!string.IsNullOrEmpty(allErrors))
                            {
                                errorDailogService.ShowInfo(MessageTypeEnum.LoadTagsSuccess, allErrors);
                            }
                        }
                        else
                        {
                            errorDailogService.ShowError(MessageTypeEnum.LoadTags, allErrors, "");
                        }
                        // The transaction is committed whether the service reports success or
                        // failure; only an exception rolls it back.
                        t.Commit();
                    }
                    catch (Exception)
                    {
                        // After a rollback the error is shown and execution falls through, so the
                        // command still records the click and returns Succeeded.
                        t.RollBack();
                        errorDailogService.ShowError(MessageTypeEnum.LoadTagsImport, "", "");
                    }
                }
            }
            else
            {
                return Result.Cancelled;
            }



            IInteractionStatLogger statlogger = serviceProvider.GetService<IInteractionStatLogger>();
            statlogger.LogEvent(InteractionEvent.CreateRibbonItem("Load GarnonexSpec Tags"));
            return Result.Succeeded;
        }
    }
}
