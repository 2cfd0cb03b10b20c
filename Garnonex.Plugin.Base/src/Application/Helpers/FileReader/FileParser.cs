/*
 * Reads a whole text file and returns either its raw contents or, through a new SerializerWrapper,
 * that text deserialized as JSON into a caller-chosen type.
 */
using System.IO;

namespace Garnonex.Plugin.Base.Application.Helpers.FileReader
{
    public class FileParser : IFileParser
    {
        public T ParseJson<T>(string filePath)
        {
            var fileContent = File.ReadAllText(filePath);
            var serializerWrapper = new SerializerWrapper();
            return serializerWrapper.Deserialize<T>(fileContent);
        }

        public string ReadFile(string filePath)
        {
            var fileContent = File.ReadAllText(filePath);
            return fileContent;
        }
    }
}
