/*
 * Plain property bag of a term id, version and token.
 */
namespace RenbeZo.Models
{
    public class Request_FindClassInfo
    {
        public string termId { get; set; }
        public string version { get; set; }
        public string token { get; set; }
    }
}
