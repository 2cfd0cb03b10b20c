namespace Garnonex.Plugin.Base
{
    /// <summary>
    /// Identifies a library object placed in the model.
    /// </summary>
    public class SourceIdentification
    {
        public string InstanceId { get; set; }

        public string VariantId { get; set; }

        public string ObjectId { get; set; }

        public string Certification { get; set; }
    }
}
