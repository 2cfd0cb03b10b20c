/*
 * Builds the support panel, which holds a Support pulldown with update, about and feedback
 * entries, plus a button that loads tag families. Whether an update exists is read from the
 * versioning service once, at construction. That flag picks the pulldown's icon and sets the
 * update entry's visibility. The pulldown must be added before its children, which the three child
 * methods enforce by throwing InvalidOperationException. Build wraps the panel in a
 * GarnonexSupportPanel.
 */
using System;
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.Ribbon.Enums;
using Garnonex.Plugin.Base.Ribbon.Panels.Builders.Interfaces;
using Garnonex.Plugin.Base.Ribbon.Panels.Interfaces;
using Garnonex.Plugin.Base.Versioning;
using Autodesk.Revit.UI;

namespace Garnonex.Plugin.Base.Ribbon.Panels.Builders;

public class GarnonexSupportPanelBuilder : BasePanelBuilder, IGarnonexSupportPanelBuilder
{
    /// <summary>
    /// Fixed for the builder's lifetime; a newer version published after startup does not change
    /// the icon or the update entry.
    /// </summary>
    private readonly bool _updateAvailable;
    /// <summary>
    /// Null until AddSupportPullDownButton runs; the child methods and AddSeparator all use it.
    /// </summary>
    private PulldownButton _supportPullDownButton;

    public GarnonexSupportPanelBuilder(UIControlledApplication application, string assemblyPath, ILogger logger, PluginSettings settings, IVersioningService versionService, IContextualHelpProvider helpProvider) 
        : base(application, assemblyPath, logger, settings, helpProvider)
    {
        _updateAvailable = !versionService.RunningLatestVersion();
    }

    public IGarnonexSupportPanelBuilder Init()
    {
        AddPanel(QuavovexRibbonPanel.GarnonexSupport, "GarnonexSpec Plugin");
        return this;
    }

    public virtual IGarnonexSupportPanelBuilder AddGarnonexTagsButton()
    {
        AddPushButton(QuavovexRibbonItem.LoadGarnonexTags,
            "Load GarnonexSpec Tags",
            "Garnonex.RevitPlugin.PluginInitialiser.LoadGarnonexTagsCommand",
            "Load GarnonexSpec tag families",
            "",
            "LoadTags.png");

        return this;
    }

    public IGarnonexSupportPanelBuilder AddSupportPullDownButton()
    {
        // For example, when RunningLatestVersion returns false, _updateAvailable is true and the
        // pulldown shows SupportAlert.ico.
        string largeImage = _updateAvailable ? "SupportAlert.ico" : "Support.ico";
        // The pulldown's internal name "Support" must stay a QuavovexRibbonItem member, or wrapping
        // the built panel fails on Enum.Parse.
        PulldownButtonData button = new ("Support", "Support");
        _supportPullDownButton = AddButtonToRibbon<PulldownButton>(button, "Help and support for the GarnonexSpec Revit Plugin.", "", largeImage);
        return this;
    }

    public IGarnonexSupportPanelBuilder AddUpdateButton()
    {
        // AddSupportPullDownButton must run first. The same guard appears in About and Feedback,
        // but not in AddSeparator.
        if (_supportPullDownButton == null) throw new InvalidOperationException();

        PushButtonData button = GetPushButtonData(QuavovexRibbonItem.UpdatePlugin, "A new version is available!", "Garnonex.RevitPlugin.PluginInitialiser.Update");
        PushButton pullDownButton = AddButtonToPullDown(_supportPullDownButton, button, "GarnonexSpec plugin is out of date", "AlertIcon.png");
        // The update entry is always created but is shown only when an update exists;
        // GarnonexSupportPanel does not run the base EnableAllItems, so this hidden state is kept.
        pullDownButton.Visible = _updateAvailable;
        SetContextualHelp(pullDownButton, QuavovexRibbonItem.UpdatePlugin);

        return this;
    }

    public IGarnonexSupportPanelBuilder AddAboutButton()
    {
        if (_supportPullDownButton == null) throw new InvalidOperationException();

        PushButtonData button = GetPushButtonData(QuavovexRibbonItem.About, "About", "Garnonex.RevitPlugin.PluginInitialiser.About");
        PushButton pullDownButton = AddButtonToPullDown(_supportPullDownButton, button, "Find out more information about the GarnonexSpec Plugin.", "");
        SetContextualHelp(pullDownButton, QuavovexRibbonItem.About);
        return this;
    }

    public IGarnonexSupportPanelBuilder AddFeedbackButton()
    {
        if (_supportPullDownButton == null) throw new InvalidOperationException();

        PushButtonData button = GetPushButtonData(QuavovexRibbonItem.Feedback, "Feedback", "Garnonex.RevitPlugin.PluginInitialiser.ViewFeedback");
        PushButton pullDownButton = AddButtonToPullDown(_supportPullDownButton, button, "Feedback and Ideas.", "");
        SetContextualHelp(pullDownButton, QuavovexRibbonItem.Feedback);
        return this;
    }

    public IGarnonexSupportPanelBuilder AddSeparator()
    {
        // The separator goes inside the pulldown, between whichever entries are added before and
        // after it.
        _supportPullDownButton.AddSeparator();
        return this;
    }

    public virtual IGarnonexSupportPanel Build()
    {
        return new GarnonexSupportPanel(base.Build());
    }
}
