/*
 * Declares uploading chosen weeks with progress sent to an UploadSchoolParamInfo callback,
 * cancelling an upload, and fetching server conflicts.
 */
using System;
using System.Collections.Generic;
using RenbeZo.Models;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 上传课表
    /// </summary>
    public interface IUploadSchoolService
    {
        bool UploadSchool(string termId, string userId, List<int> weeks, Action<UploadSchoolParamInfo> action);

        void CancelUpload();

        bool GetServiceConflictCat(string termId, string userId);
    }
}
