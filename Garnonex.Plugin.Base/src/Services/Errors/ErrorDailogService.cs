/*
 * Builds and shows Revit TaskDialogs for the plugin's errors, notices and questions. Each public
 * entry point creates a new dialog with its own caption, icon and buttons, passes it to SetInfo to
 * fill in the text for the message type, and then shows it. No state is kept between calls.
 * Because SetInfo runs after the defaults are set, its text wins over anything set in the
 * initializer, except ExpandedContent, which SetInfo never touches. A failure while showing a
 * dialog is caught, so reporting something never throws to the caller.
 */
using Autodesk.Revit.UI;

using System;

namespace Garnonex.Plugin.Base.Services.Errors
{
    /// <summary>
    /// Shows the message that fits each error, information or question met while the plugin runs.
    /// </summary>
    public class ErrorDailogService : IErrorDailogService
    {
        /// <summary>
        /// Only the exception message is shown, in the expanded section; the stack trace is
        /// dropped.
        /// </summary>
        public void ShowError(MessageTypeEnum err, Exception ex)
        {
            // customString is empty here, so a message type whose text inserts a name gets an
            // empty one. For example, CantBePlaced gives the instruction "Unable to automatically
            // place ."
            ShowError(err, "", ex.Message);
        }

        /// <summary>
        /// SetInfo runs after the defaults are set, so its title and texts replace the "Error"
        /// caption; types it does not list keep the defaults.
        /// </summary>
        public void ShowError(MessageTypeEnum err, string customString = "", string errMessage = "")
        {
            // TitleAutoPrefix is false, so Revit does not put the add-in name in front of the
            // title. "Error" stays the title only when SetInfo has no case for the type; in that
            // case nothing sets the main instruction or main content either.
            TaskDialog dialog = new TaskDialog("Error")
            {
                TitleAutoPrefix = false,
                MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                CommonButtons = TaskDialogCommonButtons.Close,
                DefaultButton = TaskDialogResult.Close,
            };

            // The technical message goes into the collapsible section, away from the main text
            // that SetInfo sets.
            if (!string.IsNullOrEmpty(errMessage))
            {
                // When no message is given, ExpandedContent stays unset and the dialog shows no
                // expander.
                dialog.ExpandedContent = errMessage;

            }
            // This call must come after the initializer. Otherwise the initializer's "Error" title
            // would replace the type-specific title that SetInfo sets.
            SetInfo(dialog, err, customString);

            // A failure to show the dialog is swallowed, so reporting an error never throws to the
            // caller.
            try
            {
                // The Close button is the only choice, so the result of Show is ignored.
                dialog.Show();
            }
            catch (Exception ex)
            {
                // do nothing
            }
        }

        /// <summary>
        /// MainContent starts as customString, but SetInfo overwrites it for any message type it
        /// handles.
        /// </summary>
        public void ShowInfo(MessageTypeEnum err, string customString = "")
        {
            // Uses the information icon and a single Close button. The call is otherwise the same
            // as ShowError, but it has no expanded section.
            TaskDialog dialog = new TaskDialog("Info")
            {
                TitleAutoPrefix = false,
                MainIcon = TaskDialogIcon.TaskDialogIconInformation,
                CommonButtons = TaskDialogCommonButtons.Close,
                DefaultButton = TaskDialogResult.Close,
                MainContent = customString
            };
            // For a type that SetInfo does not list, customString stays as the main content and no
            // main instruction is set.
            SetInfo(dialog, err, customString);

            try
            {
                // The result is ignored because Close is the only button.
                dialog.Show();
            }
            catch (Exception ex)
            {
                // do nothing
            }
        }

        /// <summary>
        /// No is the default button, and any exception while showing the dialog also counts as No,
        /// so a failed prompt never confirms an action.
        /// </summary>
        public bool ShowYesNo(MessageTypeEnum err, string customString = "")
        {
            // The Yes and No flags are combined into one CommonButtons value. The warning icon is
            // used for every question.
            TaskDialog yesNoDialog = new TaskDialog("Decision")
            {
                TitleAutoPrefix = false,
                MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                DefaultButton = TaskDialogResult.No,
                MainContent = customString
            };

            // For LoadTagsOverwrite, customString is the family name that appears in the question.
            SetInfo(yesNoDialog, err, customString);

            try
            {
                // Only the Yes result gives true. Any other way of closing the dialog returns
                // false.
                return yesNoDialog.Show() == TaskDialogResult.Yes;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the title, main instruction and main content for each message type; customString
        /// fills in a file, type or family name where the text needs one.
        /// </summary>
        private void SetInfo(TaskDialog dialog, MessageTypeEnum err, string customString = "")
        {
            // Message types without a case here fall through without any change. The caller's
            // title, content and icon then stay as they were set.
            switch (err)
            {
                case MessageTypeEnum.ParamReadOnlyError:
                    {
                        dialog.Title = "Revit Plug-in";
                        dialog.MainInstruction = "Selected object has read-only GarnonexSpec Parameters";
                        dialog.MainContent = "The object you selected has read only GarnonexSpec parameters. This object cannot have new GarnonexSpec parameters associated with it";
                    }
                    break;

              
                // The content is fixed text, and customString is ignored for this type, as it is
                // for most cases that do not format it in.
                case MessageTypeEnum.NoGarnonexElementsFound:
                    {
                        dialog.Title = "Specification Generation";
                        dialog.MainInstruction = "GarnonexSpec Plugin could not detect any GarnonexSpec elements to create a specification.";
                        dialog.MainContent = $"Please check there is at least one association.";
                    }
                    break;

                case MessageTypeEnum.InvalidValue:
                    {
                        dialog.Title = "Parameter Error";
                        dialog.MainInstruction = "The value for this parameter is invalid.";
                        dialog.MainContent = "Unable to set the value for this parameter.";
                    }
                    break;

                case MessageTypeEnum.MailClientError:
                {
                    dialog.Title = "No Default Mail Client";
                    dialog.MainInstruction = "GarnonexSpec Plugin could not detect a default mail client on your machine";
                    dialog.MainContent = $"Please set a default mail client and continue.";
                }
                    break;

                case MessageTypeEnum.MissingBlackList:
                    {
                        dialog.Title = "Revit Plug-in";
                        dialog.MainInstruction = "Cannot find file";
                        // The file name is quoted into the text. For example, a customString of
                        // "a.txt" gives "The file \"a.txt\" may have been changed...".
                        dialog.MainContent = string.Format("The file \"{0}\" may have been changed. Please reinstall the plug-in or contact GarnonexSpec", customString);
                    }
                    break;

                case MessageTypeEnum.ActiveViewNotSelected:
                    {
                        dialog.Title = "Load Family";
                        dialog.MainInstruction = "Valid view not selected.";
                        dialog.MainContent = "Please select the drawing window to complete action.";
                    }
                    break;

                case MessageTypeEnum.FailedToEnterFalmily:
                    {
                        dialog.Title = "Download BIM object";
                        dialog.MainInstruction = "Can’t download BIM object.";
                        // string.Format is given no arguments and the text has no placeholder, so
                        // the text comes back unchanged.
                        dialog.MainContent = string.Format("Please download the object from the GarnonexSpec website and add to your model manually.");
                    }
                    break;

                case MessageTypeEnum.FailedToDownload:
                    {
                        dialog.Title = "Failed to download from GarnonexSpec";
                        dialog.MainInstruction = "Could not download file from GarnonexSpec";
                        dialog.MainContent = "This could be due to not accepting the terms and conditions, please ensure you have done this on the main site.";
                    }
                    break;

                case MessageTypeEnum.CouldNotReplaceSymbol:
                    {
                        dialog.Title = "Failed to load symbol";
                        dialog.MainInstruction = "Could not replace family symbol.";
                        dialog.MainContent = "It was not possible to load family symbol, this could be due to a symbol name miss match in the corresponding family text file.";
                    }
                    break;

                case MessageTypeEnum.NoObjectsToUpdate:
                    {
                        dialog.Title = "Could find not update objects.";
                        dialog.MainInstruction = "Unable to find any objects to update.";
                        dialog.MainContent = "Please add some objects from the GarnonexSpec Library into your model and re-run the report.";
                    }
                    break;

                case MessageTypeEnum.CantBePlaced:
                    {
                        dialog.Title = "Could not place family";
                        // The type name is used twice. For example, "Door A" gives the instruction
                        // "Unable to automatically place Door A." and the content "The type Door A
                        // has been loaded...".
                        dialog.MainInstruction = "Unable to automatically place " + customString + ".";
                        dialog.MainContent = string.Format("The type {0} has been loaded, but could not be automatically placed. Please place this manually.", customString);
                    }
                    break;

                case MessageTypeEnum.CouldntAddBIMStandardProps:
                    {
                        dialog.Title = "GarnonexSpec BIM Object Standard";
                        dialog.MainInstruction = "Could not add GarnonexSpec BIM Objects Standard properties.";
                        dialog.MainContent = "It was not possible to add GarnonexSpec BIM Object Standard properties.";
                    }
                    break;

                case MessageTypeEnum.LoadTags:
                    {
                        dialog.Title = "Tag Loading Failed";
                        dialog.MainInstruction = "GarnonexSpec tags could not be loaded.";
                        // customString is inserted as given, so a caller reporting several tags
                        // must join them itself, for example as "TagA, TagB".
                        dialog.MainContent = $"The following tags failed to load: {customString}. Please check the file paths or file integrity and try again.";
                    }
                    break;

                case MessageTypeEnum.LoadTagsNoTagsInFamily:
                    {
                        dialog.Title = "Tag Loading Failed";
                        dialog.MainInstruction = $"This command cannot be run in a family document.";
                        // The content is empty, so the dialog shows only the instruction.
                        dialog.MainContent = "";
                    }
                    break;

                case MessageTypeEnum.LoadTagsNoFolder:
                {
                    dialog.Title = "Tag Loading Failed";
                    dialog.MainInstruction = $"Missing folder.";
                    // customString is the folder path, shown in single quotes.
                    dialog.MainContent = $"The folder '{customString}' does not exist.";
                }
                    break;

                case MessageTypeEnum.LoadTagsImport:
                {
                    dialog.Title = "Tag Loading Failed";
                    dialog.MainInstruction = $"Error loading tags.";
                    // The content is empty. When this type comes through ShowError, any error
                    // detail appears only in the expanded section.
                    dialog.MainContent = $"";
                }
                    break;

                case MessageTypeEnum.LoadTagsSuccess:
                    {
                        dialog.Title = "Tags Loaded Successfully";
                        dialog.MainInstruction = "GarnonexSpec tags have been successfully loaded.";
                        // customString lists the loaded tag families, joined by the caller.
                        dialog.MainContent = $"The following tag families are now available for use: {customString}.";
                    }
                    break;

                case MessageTypeEnum.LoadTagsOverwrite:
                    {
                        dialog.Title = "Tag Exists";
                        // The content is phrased as a question, which matches the Yes and No
                        // buttons of ShowYesNo, where Yes returns true.
                        dialog.MainInstruction = $"You are trying to load the family {customString} which already exists in this project.";
                        dialog.MainContent = $"Do you want to overwrite the existing version ?";
                    }
                    break;

                case MessageTypeEnum.LoadTagsTheSameExists:
                    {
                        dialog.Title = "Tag Exists";
                        dialog.MainInstruction = $"The family {customString} already exists in this project.";
                        // This tells the user the family is already present and identical, without
                        // offering a choice.
                        dialog.MainContent = $"The family is the same as the one existing in the project.";
                    }
                    break;

            }
        }
    }
}
