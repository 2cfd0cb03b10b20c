/*
 * Contract for converting objects to and from JSON strings.
 */
namespace Garnonex.Plugin.Base.Application.Helpers
{
    public interface ISerializerWrapper
    {
        T Deserialize<T>(string value);

        string Serialize<T>(T obj);
    }
}
