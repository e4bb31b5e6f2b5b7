/*
 * Declares two sync calls keyed by term and user id, a last-system-time string, and saving a term
 * id.
 */
namespace RenbeZo.IServices
{
    /// <summary>
    /// 同步教学任务
    /// </summary>
    public interface ISyncTeachTaskService
    {
        bool SyncTeachTask(string termId, string userId);

        bool SynJxrwStartTeach(string termId, string userId);

        string GetLastSystemTime();

        bool SaveAsTermId(string termId);
    }
}
