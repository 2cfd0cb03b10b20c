/*
 * Contract for reading a file as raw text or as deserialized JSON.
 */
namespace Garnonex.Plugin.Base.Application.Helpers.FileReader
{
    public interface IFileParser
    {
        T ParseJson<T>(string filePath);

        string ReadFile(string filePath);
    }
}
