#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using Garnonex.Plugin.Base.Ribbon.Enums;
using Garnonex.Plugin.Base.Ribbon.Models;
using Garnonex.Plugin.Base.Ribbon.Panels.Interfaces;
using Autodesk.Revit.UI;

#endregion

namespace Garnonex.Plugin.Base.Ribbon.Panels;

/// <summary>
/// Wraps a built Revit panel and indexes its items by QuavovexRibbonItem.
/// </summary>
public abstract class CustomRibbonPanel : ICustomRibbonPanel
{
    protected readonly RibbonPanel Panel;
    protected readonly Dictionary<QuavovexRibbonItem, RibbonItem> PanelItems;


    protected CustomRibbonPanel(RibbonPanelItem context)
    {
        // Enum.Parse throws ArgumentException if the panel's internal name is not a
        // QuavovexRibbonPanel member.
        Key = Enum.Parse<QuavovexRibbonPanel>(context.Panel.Name);
        Panel = context.Panel;
        // ToDictionary throws if two items parse to the same key, and Enum.Parse throws on any
        // item name outside QuavovexRibbonItem, such as an unnamed separator.
        PanelItems = context.RibbonItems.ToDictionary(
            ri => Enum.Parse<QuavovexRibbonItem>(ri.Name),
            ri => ri);
    }


    public QuavovexRibbonPanel Key { get; }

    /// <summary>
    /// The base version ignores featureMode and makes the panel and every indexed item visible and
    /// enabled.
    /// </summary>
    public virtual void SetFeatureMode(SpecificationFeaturesModeEnum featureMode)
    {
        Panel.Visible = true;
        Panel.Enabled = true;
        EnableAllItems();
    }

    public virtual void SetFamilyDocumentMode()
    {
        Panel.Visible = false;
    }

    public virtual void Disable(string tooltip)
    {
        Panel.Enabled = false;
        // Only the panel is disabled and each item's tooltip is overwritten; the tooltips are not
        // restored by SetFeatureMode.
        VisitItems(item => item.ToolTip = tooltip);
    }

    public virtual RibbonItem FindItem(QuavovexRibbonItem item)
    {
        // Returns null when the item is not indexed in this panel.
        PanelItems.TryGetValue(item, out RibbonItem context);
        return context;
    }

    protected void EnableAllItems()
    {
        VisitItems(i =>
        {
            i.Enabled = true;
            i.Visible = true;
        });
    }

    protected void VisitItems(Action<RibbonItem> visitItemAction)
    {
        foreach (RibbonItem item in PanelItems.Values)
        {
            visitItemAction.Invoke(item);
        }
    }
}
