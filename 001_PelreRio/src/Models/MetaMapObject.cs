/*
 * MetaMapObject bundles the FrontId, RearId and LifeProof strings with a Metadata block holding
 * the user id, full name, ISO code and document type. MetaMapResult reports a bool outcome
 * together with a MetaMapError that has a code and a message.
 */
namespace PelreRio.Models
{
    public class Metadata
    {
        public string UserId { get; set; }
        public string Fullname { get; set; }
        public string ISOCode { get; set; }
        public string DocumentType { get; set; }
    }

    public class MetaMapError
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }

    public class MetaMapObject
    {
        public string FrontId { get; set; }
        public string RearId { get; set; }
        public string LifeProof { get; set; }
        public Metadata Metadata { get; set; }
    }

    public class MetaMapResult
    {
        public bool Result { get; set; }
        public MetaMapError Error { get; set; }
    }
}
