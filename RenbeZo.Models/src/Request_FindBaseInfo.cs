/*
 * Plain property bag of a version string and a token string.
 */
namespace RenbeZo.Models
{
    public class Request_FindBaseInfo
    {
        public string version { get; set; }
        public string token { get; set; }
    }
}
