/*
 * Supplies the shared steps that panel builders use to create a panel on the configured tab and
 * fill it with buttons, images, tooltips and contextual help. A subclass calls AddPanel first,
 * since every Add method works on the panel it stores. The subclass then adds items and finally
 * calls Build, which wraps the panel in a RibbonPanelItem. Item and panel names come from enum
 * ToString, and CustomRibbonPanel later parses those names back into the enums. Images are
 * resolved through RibbonUtils, which can return null.
 */
#region Usings

using System.Collections.Generic;
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.Ribbon.Enums;
using Garnonex.Plugin.Base.Ribbon.Models;
using Autodesk.Revit.UI;

#endregion

namespace Garnonex.Plugin.Base.Ribbon.Panels.Builders;

public abstract class BasePanelBuilder
{
    private readonly IContextualHelpProvider _helpProvider;
    private readonly string _assemblyPath;
    private readonly UIControlledApplication _application;
    private readonly RibbonUtils _ribbonUtils;
    private readonly PluginSettings _settings;
    /// <summary>
    /// Set by AddPanel; every method that adds or stacks items dereferences it, so AddPanel must
    /// run first.
    /// </summary>
    private RibbonPanel _panel;

    protected BasePanelBuilder(UIControlledApplication application, string assemblyPath, ILogger logger, PluginSettings settings, IContextualHelpProvider helpProvider = null)
    {
        _application = application;
        _assemblyPath = assemblyPath;
        _settings = settings;
        _ribbonUtils = new RibbonUtils(settings, logger);
        _helpProvider = helpProvider;
    }

    protected void AddPanel(QuavovexRibbonPanel panel, string title)
    {
        // The tab named by RibbonTabName must already exist, which RibbonBuilder.Init ensures by
        // creating it.
        _panel = _application.CreateRibbonPanel(_settings.RibbonTabName, panel.ToString());
        _panel.Title = title;
    }

    protected PushButton AddPushButton(QuavovexRibbonItem name, string title, string command, string tooltip, string image = "", string largeImage = "")
    {
        PushButtonData buttonData = GetPushButtonData(name, title, command);
        PushButton button = AddButtonToRibbon<PushButton>(buttonData, tooltip, image, largeImage);
        SetContextualHelp(button, name);

        return button;
    }

    /// <summary>
    /// The cast requires the item data to match the button type, for example PulldownButtonData
    /// with PulldownButton; a mismatch throws InvalidCastException.
    /// </summary>
    protected TRibbonButton AddButtonToRibbon<TRibbonButton>(ButtonData buttonData, string tooltip, string image = "", string largeImage = "")
        where TRibbonButton : RibbonButton
    {
        var button = (TRibbonButton)_panel.AddItem(buttonData);
        AddButtonMetaData(button, tooltip, image, largeImage);

        return button;
    }

    /// <summary>
    /// Pulldown children get only a large image, which is what Revit shows in a pulldown's list;
    /// their small image is always cleared.
    /// </summary>
    protected PushButton AddButtonToPullDown(PulldownButton parent, PushButtonData buttonData, string tooltip = "", string image = "")
    {
        var button = parent.AddPushButton(buttonData);
        AddButtonMetaData(button, tooltip, "", image);
        return button;
    }

    protected IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2)
    {
        return _panel.AddStackedItems(item1, item2);
    }

    protected TextBoxData GetTextBoxData(QuavovexRibbonItem name, string tooltip, string icon)
    {
        var button = new TextBoxData(name.ToString());
        button.ToolTip = tooltip;
        // SetImage can return null if neither the embedded resource nor the icon file can be
        // loaded.
        button.Image = _ribbonUtils.SetImage(icon);
        return button;
    }

    protected PushButtonData GetPushButtonData(QuavovexRibbonItem name, string title, string command)
    {
        // The QuavovexRibbonItem name becomes the Revit item name, which CustomRibbonPanel parses back
        // into the enum.
        return new PushButtonData(name.ToString(), title, _assemblyPath, command);
    }

    protected void AddSeparator()
    {
        _panel.AddSeparator();
    }

    private void AddButtonMetaData(RibbonButton button, string tooltip = "", string image = "", string largeImage = "")
    {
        button.ToolTip = tooltip;
        // An empty or null image name leaves that image null rather than calling SetImage.
        button.Image = !string.IsNullOrEmpty(image) ? _ribbonUtils.SetImage(image) : null;
        button.LargeImage = !string.IsNullOrEmpty(largeImage) ? _ribbonUtils.SetImage(largeImage) : null;
    }

    /// <summary>
    /// Delegates to the help provider passed to the constructor; subclasses can override it to
    /// attach help in another way.
    /// </summary>
    protected virtual void SetContextualHelp(RibbonItem button, QuavovexRibbonItem location)
    {
        _helpProvider.SetContextualHelp(button, location);
    }

    /// <summary>
    /// The RibbonPanelItem indexes the items present at this call, so items added afterwards are
    /// not found by FindItem.
    /// </summary>
    protected RibbonPanelItem Build()
    {
        return new RibbonPanelItem(_panel);
    }
}
