using System.Collections.Generic;

namespace Garnonex.Plugin.Base.Filtering
{
    /// <summary>
    /// Names of the categories whose elements can't be associated.
    /// </summary>
    public class ElementTypeFilter
    {
        public List<string> BlackList { get; set; } = new List<string>();
    }
}
