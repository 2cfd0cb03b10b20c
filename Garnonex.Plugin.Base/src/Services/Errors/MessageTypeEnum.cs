/*
 * Lists message kinds with no explicit values, so members number from zero in listed order;
 * ParamReadOnlyError is 0 and LoadTags is 12.
 */
namespace Garnonex.Plugin.Base.Services.Errors
{
    /// <summary>
    /// Each member picks a message text.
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
        LoadTags,
        LoadTagsNoTagsInFamily,
        LoadTagsNoFolder,
        LoadTagsImport,
        LoadTagsSuccess,
        LoadTagsOverwrite,
        /// <summary>
        /// Inserting a member above this one shifts the number of every member after it.
        /// </summary>
        LoadTagsTheSameExists
    }
}
