/*
 * Exposes the user's element-type filter setting as a read-only property.
 */
using Garnonex.Plugin.Base.Filtering;

namespace Garnonex.Plugin.Base.Application.UserSettings
{
    public interface IUserSettings
    {
        ElementTypeFilter ElementTypeFilter { get; }
    }
}
