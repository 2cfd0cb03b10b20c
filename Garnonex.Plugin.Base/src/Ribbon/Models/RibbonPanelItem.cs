/*
 * Captures a Revit ribbon panel together with a flat list of its items, where each pulldown is
 * followed by its child buttons. The list is built once in the constructor, so it reflects the
 * panel only as it was at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;

namespace Garnonex.Plugin.Base.Ribbon.Models;

public class RibbonPanelItem
{
    public RibbonPanel Panel { get; }

    public IList<RibbonItem> RibbonItems { get; }

    public RibbonPanelItem(RibbonPanel panel)
    {
        Panel = panel;
        RibbonItems = GetRibbonItems(panel);
    }

    private List<RibbonItem> GetRibbonItems(RibbonPanel panel)
    {
        IList<RibbonItem> ribbonItems = panel.GetItems();

        // Only one level is flattened: each pulldown stays in the list and its direct children are
        // appended after all top-level items.
        List<PushButton> stackedRibbonItems = ribbonItems.OfType<PulldownButton>()
            .SelectMany(i => i.GetItems())
            .ToList();

        return ribbonItems.Concat(stackedRibbonItems).ToList();
    }
}
