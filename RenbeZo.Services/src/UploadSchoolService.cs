/*
 * Uploads the current user's timetable for chosen weeks and reports progress through a
 * caller-supplied callback. UploadSchool starts a background task that syncs schedule results and
 * reads the user's rows through GetThisUserPKResult. It serialises them to a JSON text file with
 * InsertTxtByDataTable and EscapeJson, sends that file once, then polls the server until a final
 * status, a failure or a cancel. The isUploadCompleted and isCancelUpload flags and the stored
 * callback are shared between the caller's thread and that task. ActionResult is where every
 * status is reported and where the service is re-opened for the next upload. GetServiceConflictCat
 * and GetUploadStatus query the server separately.
 */
using CommonHelper;
using System;
using RenbeZo.Models.Enums;
using RenbeZo.Dao;
using System.Data;
using System.IO;
using System.Text;
using RenbeZo.Models;
using RenbeZo.Models.JsonData;
using RenbeZo.ServiceClient;
using RenbeZo.IServices;
using GalaSoft.MvvmLight.Messaging;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace RenbeZo.Services
{
    /// <summary>
    /// 上传课表服务
    /// </summary>
    public class UploadSchoolService : IUploadSchoolService
    {
        /// <summary>
        /// 是否上课完毕。上课后，再次上课失败的情况，需要重置此值为true。
        /// 如果不重置的话，将导致页面无法进入编辑状态，无法进行任何其他操作。
        /// </summary>
        bool isUploadCompleted = true;
        /// <summary>
        /// Callback for the running upload, replaced on each accepted UploadSchool call and invoked
        /// only through ActionResult, on the background task's thread.
        /// </summary>
        Action<UploadSchoolParamInfo> action;
        /// <summary>标识是否客户端取消了上传，避免客户端取消了上传，后台还在循环进行上课的操作</summary>
        bool isCancelUpload;
        /// <summary>
        /// 上传课表的入口
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="userId"></param>
        /// <param name="weeks"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public bool UploadSchool(string termId, string userId, List<int> weeks, Action<UploadSchoolParamInfo> action)
        {
            // The returned true only means the upload was accepted and started; the real outcome
            // arrives later through the callback.
            bool result = true;
            // Guard against overlapping uploads: it stays false from here until ActionResult
            // reports a final status, so a second call in that window returns false without
            // starting anything.
            if (!isUploadCompleted)
            {
                return false;
            }
            else
            {
                isUploadCompleted = false;
            }
            // Reset so that a cancel left over from an earlier upload does not stop this one at
            // its first loop pass.
            isCancelUpload = false;
            this.action = action;
            // Filled by InsertTxtByDataTable inside the task and then handed to UploadRequest.
            var url = string.Empty;
            // 返回是否上课成功
            Task.Factory.StartNew(() =>
            {
                //每一次上课都会生成课表结果，标识每一次上课的结果，使之不会相同
                var resultId = Guid.NewGuid().ToString();
                //初始状态值：上课失败
                var upResult = new UploadSchoolParamInfo();
                upResult.Status = UploadSchoolStatus.上课失败;
                // One ServiceV8 instance serves the file upload, every status poll and the cancel
                // request, all tagged with the same resultId.
                ServiceV8 serviceV8 = new ServiceV8();
                try
                {
                    //上课开始的时候 和上课结束的时候都进行一次排课同步
                    ShellService shellServe = new ShellService();
                    shellServe.SyncUploadScheduleResult(userId);

                    //生成TXT文件
                    var table = GetThisUserPKResult(weeks);
                    // A null or empty table ends the task with 无数据, and no upload is attempted
                    // after the initial sync.
                    if (table != null && table.Rows.Count > 0)
                    {
                        var isSucc = InsertTxtByDataTable(table, out url);
                        if (isSucc)
                        {
                            // time counts loop passes: only pass 0 uploads the file, and every
                            // later pass only polls.
                            var isLoop = true;
                            var time = 0;
                            while (isLoop)
                            {
                                var progress = new UploadSchoolParamInfo(); 
                                // Cancel is checked at the top of each pass, so CancelUpload takes
                                // effect after the current sleep and poll. The server is then
                                // called with op code 2 and this resultId, and the callback gets
                                // 用户取消上课.
                                if (isCancelUpload)
                                {
                                    progress = new UploadSchoolParamInfo();
                                    progress.Status = UploadSchoolStatus.用户取消上课;
                                    ActionResult(progress);
                                    //取消上课需要清除服务器端对应的排课结果数据
                                    serviceV8.UploadScheduleResults(termId, userId, 2, resultId);
                                    return;
                                }
                                Json_UploadScheduleResultInfo uploadResult = null;
                                if (time == 0)
                                {
                                    // Null means the file upload itself threw or failed, and a
                                    // status of "-1" means the server refused it; both end the
                                    // task as 上课失败.
                                    uploadResult = serviceV8.UploadRequest(url, resultId, weeks);
                                    if (uploadResult == null)
                                    {
                                        progress = new UploadSchoolParamInfo();
                                        progress.Status = UploadSchoolStatus.上课失败;
                                        ActionResult(progress);
                                        Log.SaveAs(GetType(),
                                            string.Format("#97 v8返回：上传课表失败,出现异常，上传文件异常！"));
                                        return;
                                    }
                                    if (uploadResult.Status == "-1")
                                    {
                                        progress = new UploadSchoolParamInfo();
                                        progress.Status = UploadSchoolStatus.上课失败;
                                        ActionResult(progress);
                                        return;
                                    }
                                    // Extra pause after the upload before the first status poll,
                                    // giving 700 ms before the poll on pass 0 and 200 ms on later
                                    // passes.
                                    System.Threading.Thread.Sleep(500);
                                }
                                System.Threading.Thread.Sleep(200);
                                // Op code 1 asks for the status of this resultId; code 2 is the
                                // cancel request above.
                                uploadResult = serviceV8.UploadScheduleResults(termId, userId, 1, resultId);
                                if (uploadResult == null)
                                {
                                    progress = new UploadSchoolParamInfo();
                                    progress.Status = UploadSchoolStatus.上课失败;
                                    //仅在上课失败的时候获取信息存储在日志中
                                    ActionResult(progress);
                                    Log.SaveAs(GetType(),
                                        string.Format("#122 v8返回：上传课表失败,获取上传状态异常！"));
                                    return;
                                }
                                // Statuses 0 and 1 report progress with isCompleted false and keep
                                // looping, while -1, 3 and 4 are final and return. Any other
                                // status sends nothing, and the loop polls again.
                                switch (uploadResult.Status.Trim())
                                {
                                    case "0"://排队中
                                        try
                                        {
                                            progress = new UploadSchoolParamInfo();
                                            // The queue count is the text before the first slash
                                            // of Message, e.g. "4/12" gives 还有4人在排队. A null
                                            // Message throws here, and the rethrow reaches the
                                            // outer catch as a failure.
                                            progress.Message = string.Format("还有{0}人在排队，请稍后...", uploadResult.Message.Split('/')[0]);
                                            progress.Status = UploadSchoolStatus.准备上课;
                                            ActionResult(progress, false);
                                        }
                                        catch (Exception ex)
                                        {
                                            throw ex;
                                        }
                                        break;
                                    case "-1":
                                        progress = new UploadSchoolParamInfo();
                                        progress.Status = UploadSchoolStatus.上课失败;
                                        ActionResult(progress);
                                        Log.SaveAs(GetType(),
                                            string.Format("#111 v8返回：上传课表失败"));
                                        return;
                                    case "1":
                                        progress = new UploadSchoolParamInfo();
                                        progress.Message = "正在验证冲突...";
                                        progress.Status = UploadSchoolStatus.验证冲突;
                                        ActionResult(progress, false);
                                        break;
                                    case "3":
                                        progress = new UploadSchoolParamInfo();
                                        progress.Status = UploadSchoolStatus.输出结果;
                                        ActionResult(progress);
                                        return;
                                    case "4":
                                        progress = new UploadSchoolParamInfo();
                                        progress.Status = UploadSchoolStatus.上课完毕;
                                        // ServiceConflictsDao.ClearUploadConflict runs before the
                                        // completion callback, so it has finished by the time
                                        // listeners are told.
                                        ServiceConflictsDao.ClearUploadConflict();
                                        ActionResult(progress);
                                        return;
                                }
                                time++;
                            }
                        }
                        else
                        {
                            // Writing the file failed; InsertTxtByDataTable has already logged the
                            // cause.
                            upResult.Status = UploadSchoolStatus.上课失败;
                            ActionResult(upResult);
                        }
                    }
                    else
                    {
                        upResult.Status = UploadSchoolStatus.无数据;
                        upResult.Message = "没有需要上传的数据！";
                        ActionResult(upResult);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the task, including the rethrow from the queue case, ends
                    // as 上课失败 and resets the guard through ActionResult.
                    upResult.Status = UploadSchoolStatus.上课失败;
                    ActionResult(upResult);
                    Log.SaveAs(GetType(), "上传课表接口调用失败", ex);
                }
            });
            return result;
        }

        /// <summary>
        /// 将DataTable 数据插入到TXT中
        /// </summary>
        /// <param name="tbs"></param>
        /// <returns></returns>
        public bool InsertTxtByDataTable(DataTable tbs, out string fileUrl)
        {
            bool result = false;
            // Fixed file under the application base directory. An earlier file is deleted first so
            // each upload writes fresh content, and fileUrl is set even when writing later fails.
            fileUrl = AppDomain.CurrentDomain.BaseDirectory + "\\CourseResult.txt";
            if (File.Exists(fileUrl))
            {
                File.Delete(fileUrl);
            }

            try
            {
                using (StreamWriter strWriter = new StreamWriter(fileUrl, false))
                {
                    // The output is a JSON array with one object per line. Column names and string
                    // values are escaped so quotes, backslashes and line breaks stay valid JSON.
                    StringBuilder jsonStr = new StringBuilder();
                    {
                        jsonStr.Append("[");
                        // Each row is written on its own line, and the opening "[" shares the
                        // first row's line. "]" is written after the loop without a newline, so an
                        // empty table yields just [].
                        for (int i = 0; i < tbs.Rows.Count; i++)
                        {
                            jsonStr.Append("{");
                            var hasField = false;
                            for (int j = 0; j < tbs.Columns.Count; j++)
                            {

                                // Cells whose text is empty are left out entirely, so a DBNull or
                                // empty string produces no key. hasField puts commas only between
                                // written fields.
                                if (string.IsNullOrEmpty(tbs.Rows[i][j].ToString()))
                                {
                                    continue;
                                }
                                if (hasField)
                                {
                                    jsonStr.Append(",");
                                }
                                hasField = true;
                                jsonStr.Append("\"" + EscapeJson(tbs.Columns[j].ColumnName) + "\":");
                                // byte columns are written as bare numbers, while every other
                                // type, including other numeric types, becomes a quoted string.
                                // Example: Id "a", Week byte 3 and an empty Name give
                                // {"Id":"a","Week":3}.
                                if (tbs.Columns[j].DataType == typeof(byte))
                                {
                                    jsonStr.Append(tbs.Rows[i][j].ToString());
                                }
                                else
                                {
                                    jsonStr.Append("\"" + EscapeJson(tbs.Rows[i][j].ToString()) + "\"");
                                }
                            }

                            jsonStr.Append("}");
                            // Comma between objects, left off after the last row.
                            if (i < tbs.Rows.Count - 1)
                            {
                                jsonStr.Append(",");
                            }
                            strWriter.WriteLine(jsonStr.ToString());
                            // Builder cleared so that each line holds only its own row.
                            jsonStr.Remove(0, jsonStr.Length);
                        }
                        jsonStr.Append("]");
                        strWriter.Write(jsonStr.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // On any write error the cause is logged and false is returned, which may leave a
                // partial file at fileUrl.
                Log.SaveAs(GetType(), "写入TXT文件出现异常。行：224，异常信息：" + ex.Message);
                return result;
            }
            return result = true;
        }

        private static string EscapeJson(string value)
        {
            var sb = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u" + ((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads rows for the global CommonConst.TermId and for CommonConst.AdminDomainTeachClassId
        /// joined by DataHelper.ConcatListSQLData, restricted to the given weeks.
        /// </summary>
        public DataTable GetThisUserPKResult(List<int> weeks)
        {
            return PkConditionDao.GetThisUserPKResult(CommonConst.TermId,
                CommonHelper.DataHelper.ConcatListSQLData(CommonConst.AdminDomainTeachClassId),
                weeks);
        }

        /// <summary>
        /// Only sets a flag: a running task notices it at its next loop pass, and it has no effect
        /// when no upload is running.
        /// </summary>
        public void CancelUpload()
        {
            isCancelUpload = true;
        }

        /// <summary>
        /// 发送通知到主程序更新上课状态
        /// </summary>
        /// <param name="status"></param>
        /// <param name="isCompleted"></param>
        void ActionResult(UploadSchoolParamInfo status, bool isCompleted = true)
        {
            // The guard is set before the callback runs, so a callback that starts a new upload
            // after a final status is accepted.
            this.isUploadCompleted = isCompleted;
            if (action != null)
            {
                action(status);
            }
        }

        /// <summary>
        /// 获取是否存在服务端冲突
        /// </summary>
        /// <returns></returns>
        public bool GetServiceConflictCat(string termId, string userId)
        {
            // Returns true only when the server gives a non-empty conflict collection; null and
            // empty both count as none.
            ServiceV8 serviceV8 = new ServiceV8();
            var result = serviceV8.FindServiceConflict(termId, userId, CommonConst.Version, null);
            if (result != null && result.Any())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Polls FindMessageByUpload once a second until it gets a status it reports. 0 records the
        /// occupying user's id and name, 1 is tolerated four times and fails on the fifth, and 2
        /// keeps waiting with no limit. 3 and 4 are final, anything else gives 未知状态, and any
        /// exception gives 上课失败.
        /// </summary>
        UploadSchoolParamInfo GetUploadStatus(string obj)
        {
            var param = obj;
            ServiceV8 serviceV8 = new ServiceV8();
            UploadSchoolParamInfo upResult = new UploadSchoolParamInfo();
            int flagTime = 0;
            while (true)
            {
                System.Threading.Thread.Sleep(1000);
                try
                {
                    var id = string.Empty;
                    System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                    sw.Start();
                    var result = serviceV8.FindMessageByUpload(param, CommonConst.Version, ref id);
                    sw.Stop();
                    string.Format("状态:{0} 时间：{1} id：{2}", result, sw.ElapsedMilliseconds, id);
                    switch (result)
                    {
                        case "0"://被占用
                            upResult.Status = UploadSchoolStatus.被占用;
                            upResult.OccuptUserName = CommonDataHelper.GetTeacherName(id);
                            upResult.OccuptUserId = id;
                            break;
                        case "1":
                            flagTime++;
                            if (flagTime >= 5)
                            {
                                Log.SaveAs(GetType(), "上传失败，返回状态为：1");
                                upResult.Status = UploadSchoolStatus.上课失败;
                                break;
                            }
                            // continue inside the switch skips the break below and starts the next
                            // poll.
                            continue;
                        case "2"://上课中
                            continue;
                        case "3"://上课完成
                            upResult.Status = UploadSchoolStatus.输出结果;
                            break;
                        case "4":
                            upResult.Status = UploadSchoolStatus.上课完毕;
                            ServiceConflictsDao.ClearUploadConflict();
                            break;
                        default:
                            upResult.Status = UploadSchoolStatus.未知状态;
                            break;
                    }
                    // Reached by every case that used break, ending the polling loop.
                    break;
                }
                catch (Exception ex)
                {
                    Log.SaveAs(GetType(), "获取上传课表状态失败", ex);
                    upResult.Status = UploadSchoolStatus.上课失败;
                    break;
                }
            }
            return upResult;
        }
    }
}
