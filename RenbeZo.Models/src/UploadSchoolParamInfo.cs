using RenbeZo.Models.Enums;

namespace RenbeZo.Models
{
    /// <summary>
    /// Result of a school-parameter upload, with the current occupying user and a message.
    /// </summary>
    public class UploadSchoolParamInfo
    {
        public UploadSchoolStatus Status { get; set; }

        /// <summary>
        /// 使用人Id
        /// </summary>
        public string OccuptUserId { get; set; }

        /// <summary>
        /// 使用人姓名
        /// </summary>
        public string OccuptUserName { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; set; }
    }
}
