/*
 * Implements Revit's drop handler by passing only the dropped modelInfo to the callback given at
 * construction; the callback's boolean result is discarded.
 */
using Garnonex.Plugin.Base.Application.Logging;
using Autodesk.Revit.UI;
using System;

namespace Garnonex.Plugin.Base.RevitOverrides
{
    public class DropHandler : IDropHandler
    {
        private readonly ILogger _logger;
        private readonly Func<object, bool> _onDropCallback;

        public DropHandler(ILogger logger, Func<object, bool> onDropCallback)
        {
            _logger = logger;
            _onDropCallback = onDropCallback;
        }

        public void Execute(UIDocument document, object modelInfo)
        {
            _onDropCallback.Invoke(modelInfo);
        }
    }
}
