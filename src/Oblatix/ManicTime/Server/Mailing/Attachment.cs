/*
 * Holds the metadata of one mail attachment; it carries no file content itself.
 */
namespace Oblatix.ManicTime.Server.Mailing
{
    public class Attachment
    {
        public string ContentId { get; set; }
        public string ContentType { get; set; }
        public string FileName { get; set; }
        public bool IsInline { get; set; }
    }
}
