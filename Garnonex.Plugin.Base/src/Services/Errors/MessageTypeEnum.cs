namespace Garnonex.Plugin.Base.Services.Errors
{
    /// <summary>
    /// Each member picks a message text. LoadTagsError1 to LoadTagsError4 are separate cases, told
    /// apart only by their number.
    /// </summary>
    public enum MessageTypeEnum
    {
        ParamReadOnlyError,
        NoGarnonexElementsFound,
        InvalidValue,
        MailClientError,
        MissingBlackList,
        ActiveViewNotSelected,
        FailedToEnterFalmily,
        FailedToDownload,
        CouldNotReplaceSymbol,
        NoObjectsToUpdate,
        CantBePlaced,
        CouldntAddBIMStandardProps,
        LoadTagsError1,
        LoadTagsError2,
        LoadTagsError3,
        LoadTagsError4,
        LoadTagsSuccess,
        LoadTagsOverwrite,
        LoadTagsTheSameExists
    }
}
