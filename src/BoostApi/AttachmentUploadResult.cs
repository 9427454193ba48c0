/*
 * Holds one settable string, Id, the field that an attachment upload reply carries.
 */
namespace TalraVan.BoostApi
{
    public class AttachmentUploadResult
    {
        public string Id { get; set; }
    }
}
