using System.Collections.Generic;

namespace Garnonex.Plugin.Base.InteractionStats
{
    /// <summary>
    /// One usage event: a name and its parameters.
    /// </summary>
    public class InteractionEvent
    {
        public InteractionEvent(string name) : this(name, new KeyValuePair<string, string>[0])
        {
        }

        public InteractionEvent(string name, KeyValuePair<string, string>[] parameters)
        {
            Name = name;
            Parameters = parameters;
        }

        public string Name { get; }

        public KeyValuePair<string, string>[] Parameters { get; }

        /// <summary>
        /// A ribbon button press, named after the button.
        /// </summary>
        public static InteractionEvent CreateRibbonItem(string itemName)
        {
            return new InteractionEvent("RibbonItem", new[] { new KeyValuePair<string, string>("item", itemName) });
        }
    }
}
