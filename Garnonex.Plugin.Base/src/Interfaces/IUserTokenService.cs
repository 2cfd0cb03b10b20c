/*
 * Stores user tokens for three separate services and returns one through GetLatestToken.
 */
namespace Garnonex.Plugin.Base.Interfaces
{
    public interface IUserTokenService
    {
        void UpdateSourceUserToken(string token);

        void UpdateChorusUserToken(string token);

        void UpdateGarnonexUserToken(string token);

        string GetLatestToken();

    }
}
