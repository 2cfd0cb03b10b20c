using System.IO;
using Garnonex.Plugin.Base.Application.Helpers.FileReader;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.Filtering;
using Garnonex.Plugin.Base.Services.Errors;

namespace Garnonex.Plugin.Base.Application.UserSettings
{
    /// <summary>
    /// Reads the element type filter once from the asset folder; a missing file is reported and
    /// leaves an empty blacklist.
    /// </summary>
    public class UserSettings : IUserSettings
    {
        private readonly PluginSettings _settings;
        private readonly IFileParser _fileParser;
        private readonly IErrorDailogService _errorDailogService;
        private ElementTypeFilter _elementTypeFilter;

        public UserSettings(PluginSettings settings, IFileParser fileParser, IErrorDailogService errorDailogService)
        {
            _settings = settings;
            _fileParser = fileParser;
            _errorDailogService = errorDailogService;
        }

        public ElementTypeFilter ElementTypeFilter
        {
            get
            {
                if (_elementTypeFilter == null)
                {
                    string filterPath = Path.Combine(_settings.AssetLocation, "ElementTypeFilter.json");
                    if (File.Exists(filterPath))
                    {
                        _elementTypeFilter = _fileParser.ParseJson<ElementTypeFilter>(filterPath);
                    }
                    else
                    {
                        _errorDailogService.ShowError(MessageTypeEnum.MissingBlackList, filterPath);
                        _elementTypeFilter = new ElementTypeFilter();
                    }
                }
                return _elementTypeFilter;
            }
        }
    }
}
