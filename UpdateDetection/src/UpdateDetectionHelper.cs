/*
 * Runs the update check on a background task and reports the outcome in one of two modes.
 * GetDependProVersionCode clears the config, records isLogin and starts CheckUpdate. CheckUpdate
 * gets a token, then the dependent service version, then the update info from the server, and acts
 * on its status. When isLogin is true, results go only to the UpdateDetectionCompleted event as
 * UpdateArgs. Otherwise they are also shown through the WinUpdate window, which ShowUpdateWindow
 * creates once on the UI dispatcher and reuses. UpdateDetectionHint carries the URLs and raw
 * responses of each request, for diagnostics. dependVersionCode is filled in during the check and
 * later read by StartUpdateExe.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using UpdateDetection.Model;
using UpdateDetection.Common;
using System.Windows;
using System.Diagnostics;
using UpdateDetection.View;
using System.Threading;
using UpdateDetection.Enum;

namespace UpdateDetection
{
    /// <summary>
    /// 升级完成句柄
    /// </summary>
    /// <param name="sender">保留参数</param>
    /// <param name="args">返回参数</param>
    public delegate void UpdateDetectionCompletedHandel(object sender, UpdateArgs args);
    /// <summary>
    /// 升级提示句柄
    /// </summary>
    /// <param name="sender">保留参数</param>
    /// <param name="message">提示信息</param>
    public delegate void UpdateDetectionHintHandel(object sender, string message);

    public class UpdateDetectionHelper
    {
        #region event

        /// <summary>
        /// 升级完成事件
        /// </summary>
        public event UpdateDetectionCompletedHandel UpdateDetectionCompleted;
        /// <summary>
        /// 升级提示
        /// </summary>
        public event UpdateDetectionHintHandel UpdateDetectionHint;

        #endregion

        #region 私有

        /// <summary>
        /// 是否登录状态
        /// </summary>
        private bool isLogin = true;

        /// <summary>
        /// 公用服务版本
        /// </summary>
        private string dependVersionCode = string.Empty;

        /// <summary>
        /// 升级显示窗口
        /// </summary>
        private WinUpdate updateWindow = null;

        #endregion

        /// <summary>
        /// 升级完成通知
        /// </summary>
        /// <param name="status">升级状态</param>
        /// <param name="message">返回信息</param>
        internal void OnUpdateDetectionCompleted(UpdateStatus status, string message = null)
        {
            //如果是登录状态，则静默升级
            if (isLogin)
            {
                // In silent mode with no subscriber the outcome is dropped, and nothing is shown.
                if (UpdateDetectionCompleted == null)
                {
                    return;
                }
                // IsRun tells the host whether it may keep running and IsExit whether it should
                // quit. Any status without a case keeps IsRun and IsExit false and has no
                // StatusMessage.
                UpdateArgs args = new UpdateArgs();
                args.Status = status;
                args.ErrorMessage = message ?? string.Empty;
                args.IsRun = false;
                args.IsExit = false;
                switch (status)
                {
                    case UpdateStatus.NoRefresh:
                        args.IsRun = true;
                        break;
                    case UpdateStatus.ReminUpdate:
                        args.IsRun = true;
                        break;
                    case UpdateStatus.GetDependVersionError:
                        args.IsRun = false;
                        args.StatusMessage = "获取依赖版本信息失败";
                        break;
                    case UpdateStatus.GetVersionError:
                        args.IsRun = false;
                        args.StatusMessage = "获取更新版本信息失败";
                        break;
                    case UpdateStatus.GetUpdateErrorLogin:
                        args.IsRun = true;
                        break;
                    case UpdateStatus.GetUpdateErrorUnLogin:
                        args.IsRun = false;
                        args.StatusMessage = "获取更新版本失败，当前版本不可用";
                        break;
                    case UpdateStatus.CancelUpdateLogin:
                        args.IsRun = true;
                        break;
                    case UpdateStatus.CancelUpdateExit:
                        args.IsRun = false;
                        args.IsExit = true;
                        break;
                    case UpdateStatus.VersionUnExist:
                        args.IsRun = false;
                        args.StatusMessage = "当前版本不可用，请安装正确版本";
                        break;
                    case UpdateStatus.VersionHigh:
                        args.IsRun = false;
                        // For VersionHigh, message carries the newest version code from the
                        // server, formatted for display.
                        args.StatusMessage = "当前版本高于服务器版本，请安装正确版本:" + CommonHelper.GetShowVersion(message);
                        break;
                    case UpdateStatus.StartUpdateError:
                        args.IsRun = false;
                        args.IsExit = true;
                        break;
                }
                UpdateDetectionCompleted(this, args);
                return;
            }
            //否则启动升级弹出框

            UpdateArgs uiargs = new UpdateArgs();
            uiargs.Status = status;
            uiargs.IsRun = true;
            uiargs.IsExit = false;
            uiargs.ErrorMessage = message ?? string.Empty;
            switch (status)
            {
                case UpdateStatus.NoRefresh:
                    updateWindow.ShowNoRefresh();
                    break;
                case UpdateStatus.GetDependVersionError:
                    updateWindow.ShowMessage("获取依赖版本号失败", "错误");
                    break;
                case UpdateStatus.GetVersionError:
                    updateWindow.ShowMessage("获取版本失败，请稍后再试！", "错误");
                    break;
                case UpdateStatus.GetUpdateErrorLogin:
                case UpdateStatus.GetUpdateErrorUnLogin:
                    updateWindow.ShowMessage("获取版本失败，请稍后再试！", "错误");
                    break;
                case UpdateStatus.CancelUpdateExit:
                    uiargs.IsExit = true;
                    break;
                case UpdateStatus.VersionHigh:
                    updateWindow.ShowMessage("当前版本高于服务器版本，请重新安装正确的版本:" + CommonHelper.GetShowVersion(message), "错误");
                    uiargs.IsExit = true;
                    break;
                case UpdateStatus.VersionUnExist:
                    updateWindow.ShowMessage("当前版本没有检测到，请重新安装正确的版本", "错误");
                    uiargs.IsExit = true;
                    break;
                case UpdateStatus.StartUpdateError:
                    updateWindow.ShowMessage("启动下载程序失败", "错误");
                    uiargs.IsExit = true;
                    break;
            }
            // The window is updated before the subscriber check, so the UI still reacts when no
            // one listens to the event.
            if (UpdateDetectionCompleted == null)
            {
                return;
            }
            UpdateDetectionCompleted(this, uiargs);
        }

        /// <summary>
        /// 启动Update
        /// </summary>
        /// <param name="result">升级版本信息</param>
        internal void StartUpdateExe(JsonUpdateResult result)
        {
            try
            {
                // Packs the download details into JSON as the command-line argument for
                // Update.exe.
                DownloadArg arg = new DownloadArg();
                arg.FileSize = result.FileSize;
                // StartName is the full path of the running executable.
                arg.StartName = Process.GetCurrentProcess().MainModule.FileName;
                arg.DownloadUrl = UrlHelper.GetDownloadFileUrl(UpdateConfig.Instance.Config.Address, result.AttachmentId);
                arg.ProductCode = UpdateConfig.Instance.Config.ProductCode;
                arg.ProVersionCode = result.NewesProVersionCode;
                arg.DependProductCode = UpdateConfig.Instance.Config.DependProductCode;
                // dependVersionCode is only set once CheckUpdate has read the server's dependent
                // version. Until then it is empty.
                arg.DependProVersionCode = dependVersionCode;
                string jsonStr = SerializeHelper.JsonSerialize(arg);
                // Double quotes and spaces are replaced with fixed marker sequences, so the
                // argument contains neither. The receiving program has to reverse these exact
                // substitutions.
                jsonStr = jsonStr.Replace("\"", "!~&$#");
                jsonStr = jsonStr.Replace(" ", "*^&%");


                // The path comes from the current working directory, not from the directory of the
                // executable.
                string fileName = string.Format("{0}\\{1}", Environment.CurrentDirectory, "Update.exe");
                //启动新的文件
                Process.Start(new ProcessStartInfo()
                {
                    UseShellExecute = true,
                    WorkingDirectory = Environment.CurrentDirectory,
                    FileName = fileName,
                    Verb = "runas",
                    Arguments = jsonStr
                });
            }
            catch (Exception ex)
            {
                // Any failure to start the process, such as a missing file or a declined elevation
                // prompt under the "runas" verb, lands here and is reported as StartUpdateError.
                updateWindow.ShowMessage("启动下载程序失败", "错误");
                OnUpdateDetectionCompleted(UpdateStatus.StartUpdateError, ex.ToString());
            }
        }

        #region public

        /// <summary>
        /// 获取依赖配置中的版本信息
        /// </summary>
        /// <param name="isLogin">是否登录</param>
        public void GetDependProVersionCode(string url, bool isLogin = false)
        {
            // isLogin is stored before the task starts because OnUpdateDetectionCompleted reads
            // the field from the background thread.
            UpdateConfig.Instance.Clear();
            this.isLogin = isLogin;
            Task.Factory.StartNew(() =>
            {
                CheckUpdate(url, isLogin);
            });
            if (!isLogin)
            {
                // The window is queued on the dispatcher while the check is already running, so
                // the two proceed in parallel.
                ShowUpdateWindow();
            }
        }

        /// <summary>
        /// 当前产品的版本
        /// </summary>
        public string ProduceVersion
        {
            get
            {
                // Reads the version from the loaded config and returns it in display form.
                string version = UpdateConfig.Instance.Config.ProVersionCode;
                return CommonHelper.GetShowVersion(version);
            }
        }

        /// <summary>
        /// 激活升级窗口
        /// </summary>
        public void ShowUpdateActiveWindow()
        {
            if (updateWindow == null)
            {
                return;
            }
            // BeginInvoke returns at once, and any exception from Activate is swallowed on the UI
            // thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    updateWindow.Activate();
                }
                catch (Exception)
                {
                }
            }));
        }

        #endregion

        #region 获取版本

        /// <summary>
        /// 检测升级
        /// </summary>
        private void CheckUpdate(string url, bool isLogin)
        {
            //如果不是登录界面,则隔一秒
            if (!isLogin)
            {
                // In window mode the check waits one second first, which gives the dispatcher time
                // to run the callback that creates updateWindow.
                Thread.Sleep(1000);
            }
            bool isSuccess = false;
            string publicString = string.Empty;
            string fullUrl = string.Empty;
            string retutnStr = string.Empty;
            string tokenID = string.Empty;
            try
            {
                // fullUrl is passed by reference down to QueryStrGetWebService, which writes it
                // before the GET. If the request throws, the hint below still shows the attempted
                // URL while retutnStr stays empty.
                tokenID = GetTokenInfo(url, out fullUrl, out retutnStr);
                isSuccess = true;
            }
            catch (Exception ex)
            {
                isSuccess = false;
                OnUpdateDetectionHint("获取token错误：" + ex);
            }
            this.OnUpdateDetectionHint("请求获取Token Url：\r\n" + fullUrl);
            this.OnUpdateDetectionHint("返回获取token值：\r\n" + retutnStr);
            if (!isSuccess)
            {
                // Failing to get the token is reported the same way as failing to get the
                // dependent version.
                OnUpdateDetectionCompleted(UpdateStatus.GetDependVersionError, null);
                return;
            }

            try
            {
                // GetVersion returns false when the server status is not 1, and that case takes
                // the same GetDependVersionError path as an exception.
                isSuccess = GetVersion(url, tokenID, out publicString, out fullUrl, out retutnStr);
            }
            catch (Exception ex)
            {
                isSuccess = false;
                OnUpdateDetectionHint("获取依赖版本号异常：" + ex);
                ex.ToString();
            }
            this.OnUpdateDetectionHint("请求获取依赖版本url：\r\n" + fullUrl);
            this.OnUpdateDetectionHint("返回依赖版本值：\r\n" + retutnStr);
            if (!isSuccess)
            {
                OnUpdateDetectionCompleted(UpdateStatus.GetDependVersionError, null);
                return;
            }
            try
            {
                // Stored before the update query so that a later StartUpdateExe can pass the
                // server's dependent version to the updater.
                this.dependVersionCode = publicString;
                // GetUpdateUrl turns network and parse errors into a NoRefresh result, so this
                // block mostly fails through CheckUpdate returning false for a status it has no
                // case for.
                JsonUpdateStatusInfo result = GetUpdateUrl(publicString, UpdateConfig.Instance.Config.DependProVersionCode);
                //检测升级
                isSuccess = CheckUpdate(result);
            }
            catch (Exception ex)
            {
                isSuccess = false;
                OnUpdateDetectionHint("从云平台获取升级信息异常：" + ex);
                ex.ToString();
            }
            if (!isSuccess)
            {
                //服务获取出错时,如果是登录状态，则表明这个暂时不能登录;如果是静默状态，则要退出系统
                isSuccess = CheckIsLogin(UpdateConfig.Instance.Config.DependProVersionCode, publicString);
                //true 登录表明客户端版本太低 false 表明云平台版本太低
                if (isSuccess)
                {
                    OnUpdateDetectionCompleted(UpdateStatus.GetUpdateErrorLogin, null);
                }
                else
                {
                    OnUpdateDetectionCompleted(UpdateStatus.GetUpdateErrorUnLogin, null);
                }
            }
        }

        /// <summary>
        /// 升级提示 
        /// </summary>
        /// <param name="fullUrl">提示信息</param>
        private void OnUpdateDetectionHint(string fullUrl)
        {
            if (this.UpdateDetectionHint != null)
            {
                this.UpdateDetectionHint(this, fullUrl);
            }
        }

        /// <summary>
        /// 检测是否应该登录
        /// </summary>
        /// <param name="localVersion">本地依赖版本</param>
        /// <param name="serverVersion">服务器依赖版本</param>
        /// <returns>本地版本不高于服务器版本时为true</returns>
        private bool CheckIsLogin(string localVersion, string serverVersion)
        {

            int localVersionNumber = 0;
            int serverVersionNumber = 0;
            int.TryParse(localVersion, out localVersionNumber);
            int.TryParse(serverVersion, out serverVersionNumber);
            // Versions are compared as whole integers, and unparsable text counts as 0. Example:
            // "12" against "15" gives true, "20" against "15" gives false, and "abc" against "3"
            // gives true.
            return localVersionNumber <= serverVersionNumber;
        }

        /// <summary>
        /// 根据依赖的服务获取升级信息
        /// </summary>
        /// <param name="dependProVersionCode">依赖服务的版本</param>
        /// <param name="localDependProVersionCode">本地依赖服务的版本</param>
        /// <returns>升级信息</returns>
        private JsonUpdateStatusInfo GetUpdateUrl(string dependProVersionCode, string localDependProVersionCode)
        {
            JsonUpdateStatusInfo result = null;
            try
            {
                UpdateConfigInfo config = UpdateConfig.Instance.Config;
                string fullUrl = UrlHelper.GetUpdateInfoUrl(config.Address, config.ProductCode, config.ProVersionCode, config.DependProductCode, dependProVersionCode, localDependProVersionCode);
                OnUpdateDetectionHint("获取云平台升级url：\r\n" + fullUrl);
                string returnResult = WebRequestHelper.HttpGet(fullUrl);
                OnUpdateDetectionHint("返回云平台升级结果：\r\n" + returnResult);
                result = SerializeHelper.JsonDeserialize<JsonUpdateStatusInfo>(returnResult);
            }
            catch (Exception)
            {
                // Any failure here, including an unreachable server, is reported downstream as "no
                // refresh" rather than as an error.
                result = new JsonUpdateStatusInfo();

                result.Status = JsonUpdateStatus.NoRefresh;
                result.Message = "没有最新版本信息！";
                OnUpdateDetectionHint("云平台返回结果出错了！你有可能未打开网络！");
            }
            return result;
        }

        /// <summary>
        /// 云平台检查更新
        /// </summary>
        /// <param name="result">升级信息</param>
        /// <returns>是否处理成功</returns>
        private bool CheckUpdate(JsonUpdateStatusInfo result)
        {
            bool isSuccess = false;
            // Every handled status returns true, even the error statuses, because each one has
            // already reported its outcome. Only a status without a case returns false.
            switch (result.Status)
            {
                case JsonUpdateStatus.NoRefresh:
                    OnUpdateDetectionCompleted(UpdateStatus.NoRefresh, null);
                    isSuccess = true;
                    break;
                case JsonUpdateStatus.Error://取升级版本失败
                case JsonUpdateStatus.RedisError:
                    OnUpdateDetectionCompleted(UpdateStatus.GetVersionError, null);
                    isSuccess = true;
                    break;
                case JsonUpdateStatus.Success://检测出升级版本需要升级
                    // This calls the JsonUpdateResult overload, which either opens the window or
                    // reports ReminUpdate.
                    CheckUpdate(result.Result);
                    isSuccess = true;
                    break;
                case JsonUpdateStatus.VersionUnExists:
                    OnUpdateDetectionCompleted(UpdateStatus.VersionUnExist, null);
                    isSuccess = true;
                    break;
                case JsonUpdateStatus.VersionHigh:
                    string message = string.Empty;
                    // Result may be absent for VersionHigh, and then the message is empty.
                    if (result.Result != null)
                    {
                        message = result.Result.NewesProVersionCode;
                    }
                    OnUpdateDetectionCompleted(UpdateStatus.VersionHigh, message);
                    isSuccess = true;
                    break;
            }
            return isSuccess;
        }

        /// <summary>
        /// 处理需要升级的版本
        /// </summary>
        /// <param name="result">升级版本信息</param>
        private void CheckUpdate(JsonUpdateResult result)
        {
            // A mandatory update, or any update in window mode, always opens the window. Only
            // optional updates in silent mode can be skipped by the reminder settings.
            if (result.IsMustUpdate || !isLogin)
            {
                ShowUpdateWindow(result);
                return;
            }
            else
            {

                UpdateConfigInfo config = UpdateConfig.Instance.Config;
                // Example: with RemineVersion "105", a newest version "105" is reported as
                // ReminUpdate without a window, while "106" opens the window. IsRemine "TRUE"
                // suppresses the window for every version.
                if (config.IsRemine.ToLower() == "true" || config.RemineVersion == result.NewesProVersionCode)
                {
                    OnUpdateDetectionCompleted(UpdateStatus.ReminUpdate, null);
                    return;
                }
                else
                {
                    ShowUpdateWindow(result);
                    return;
                }
            }
        }

        /// <summary>
        /// 启动升级窗口
        /// </summary>
        private void ShowUpdateWindow(JsonUpdateResult result = null)
        {
            // WinUpdate is a WPF window, so it is created and shown only on the dispatcher thread.
            // This call returns before that happens.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (updateWindow == null)
                {
                    updateWindow = new WinUpdate();
                    // The window gets a reference to this helper, and through it the internal
                    // members StartUpdateExe and OnUpdateDetectionCompleted.
                    updateWindow.Helper = this;
                }
                updateWindow.ShowWindow(result);
            }));
        }
        #endregion

        #region 智检获取更新信息

        /// <summary>
        /// 获取令牌信息
        /// </summary>
        /// <param name="url">更新接口URL</param>
        /// <param name="fullUrl">调用接口的url</param>
        /// <param name="returnStr">接口返回值</param>
        /// <returns>令牌</returns>
        private string GetTokenInfo(string url, out string fullUrl, out string returnStr)
        {
            Hashtable hashTable = new Hashtable();
            hashTable["client_id"] = "YOUR_CLIENT_ID";
            hashTable["client_secret"] = "YOUR_CLIENT_SECRET";
            hashTable["grant_type"] = "password";
            string action = "oauth/token.htm";
            // The last argument keeps this URL off the console. It still reaches the hint event
            // through fullUrl.
            string str = WebRequestHelper.QueryStrGetWebService(url, action, out fullUrl, hashTable, false, false);
            returnStr = str;
            JsonAccessTokenInfo info = SerializeHelper.JsonDeserialize<JsonAccessTokenInfo>(str);
            // Throws if the response cannot be deserialized into a token object, and CheckUpdate
            // catches that as a token error.
            return info.TokenValue;
        }

        /// <summary>
        /// 获取智检版本号
        /// </summary>
        /// <param name="url">更新接口URL</param>
        /// <param name="token">令牌</param>
        /// <param name="version">返回公共服务的版本号</param>
        /// <param name="fullUrl">调用接口的URL</param>
        /// <param name="returnStr">接口返回值</param>
        /// <returns>true:调用成功；false:调用失败</returns>
        private bool GetVersion(string url, string token, out string version, out string fullUrl, out string returnStr)
        {
            Hashtable hashTable = new Hashtable();
            // The empty value is still sent, as "version=".
            hashTable["version"] = string.Empty;
            hashTable["access_token"] = token;
            string action = "third/version/getCurrentVersion.htm";
            fullUrl = "";
            string str = WebRequestHelper.QueryStrGetWebService(url, action, out fullUrl, hashTable, false, true);
            returnStr = str;
            JsonVersionInfo info = SerializeHelper.JsonDeserialize<JsonVersionInfo>(str);
            version = info.Version;
            // version is assigned even when the status is not 1, but CheckUpdate only uses it
            // after a true result.
            return info.Status == 1;

        }

        #endregion
    }
}
