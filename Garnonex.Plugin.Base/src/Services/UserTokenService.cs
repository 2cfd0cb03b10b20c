/*
 * Holds user tokens in memory; GetLatestToken returns the chorus token when set, otherwise the
 * source token, otherwise "".
 */
using Garnonex.Plugin.Base.Interfaces;

namespace Garnonex.Plugin.Base.Services
{
    public class UserTokenService:IUserTokenService
    {
        string _chorusToken = "";
        string _sourceToken = "";

        public string GetLatestToken()
        {
            if (string.IsNullOrEmpty(_chorusToken))
            {
                if (string.IsNullOrEmpty(_sourceToken))
                {
                    return "";
                }

                return _sourceToken;
            }
            return _chorusToken;
        }

        public void UpdateChorusUserToken(string token)
        {
            _chorusToken = token;
        }

        /// <summary>
        /// Writes the same field as UpdateChorusUserToken, so either call sets the token
        /// GetLatestToken prefers.
        /// </summary>
        public void UpdateGarnonexUserToken(string token)
        {
            _chorusToken = token;
        }
        public void UpdateSourceUserToken(string token)
        {
            _sourceToken = token;
        }
    }
}
