/*
 * Shows error, information and yes/no messages chosen by MessageTypeEnum. The optional strings
 * default to empty, and ShowYesNo returns the user's answer as a bool.
 */
using System;

namespace Garnonex.Plugin.Base.Services.Errors
{
    public interface IErrorDailogService
    {
        void ShowError(MessageTypeEnum err, string customString = "", string errMessage = "");
        void ShowError(MessageTypeEnum err, Exception ex);
        void ShowInfo(MessageTypeEnum err, string customString = "");
        bool ShowYesNo(MessageTypeEnum err, string customString = "");
    }
}
