/*
 * Holds the attached panels keyed by panel enum and forwards each mode change to every panel, in
 * the dictionary's enumeration order.
 */
using System;
using System.Collections.Generic;
using Garnonex.Plugin.Base.Ribbon.Enums;
using Garnonex.Plugin.Base.Ribbon.Panels.Interfaces;
using Autodesk.Revit.UI;

namespace Garnonex.Plugin.Base.Ribbon;

/// <summary>
/// Holds one panel per QuavovexRibbonPanel key and applies mode changes to every attached panel.
/// </summary>
public class RibbonPanelVisitor
{
    private readonly Dictionary<QuavovexRibbonPanel, ICustomRibbonPanel> _panelMap;

    public RibbonPanelVisitor()
    {
        _panelMap = new Dictionary<QuavovexRibbonPanel, ICustomRibbonPanel>();
    }

    public void Attach<TPanel>(TPanel panel) where TPanel : ICustomRibbonPanel
    {
        // Dictionary.Add throws ArgumentException if a panel with the same key is already
        // attached.
        _panelMap.Add(panel.Key, panel);
    }

    public void SetFeatureMode(Panels.SpecificationFeaturesModeEnum featureMode)
    {
        Visit(p => p.SetFeatureMode(featureMode));
    }

    public void DisablePanels(string reason)
    {
        Visit(p => p.Disable(reason));
    }

    public void SetFamilyDocumentMode()
    {
        Visit(panel => panel.SetFamilyDocumentMode());
    }

    public RibbonItem FindItem(QuavovexRibbonPanel panelKey, QuavovexRibbonItem itemKey)
    {
        // The indexer throws KeyNotFoundException if the panel was never attached, for example
        // when its Enable setting is false; an item missing from the panel returns null.
        return _panelMap[panelKey]
            .FindItem(itemKey);
    }

    private void Visit(Action<ICustomRibbonPanel> visitAction)
    {
        foreach (ICustomRibbonPanel panel in _panelMap.Values)
        {
            visitAction.Invoke(panel);
        }
    }
}
