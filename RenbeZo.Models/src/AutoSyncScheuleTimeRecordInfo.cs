/*
 * Plain record that pairs a term and a user with a sync time kept as text.
 */
namespace RenbeZo.Models
{
    public class AutoSyncScheuleTimeRecordInfo
    {
        public string Id { set; get; }

        public string TermId { set; get; }

        public string UserId { set; get; }

        public string SyncTime { set; get; }
    }
}
