/*
 * Plain property bag of term id, user id, version and token.
 */
namespace RenbeZo.Models
{
    public class Request_FindTeachPlan
    {
        public string termId { get; set; }
        public string userId { get; set; }
        public string version { get; set; }
        public string token { get; set; }
    }
}
