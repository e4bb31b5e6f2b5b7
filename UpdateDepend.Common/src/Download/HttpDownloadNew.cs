/*
 * Downloads one HTTP resource straight to disk on a single background task. Download waits for an
 * asynchronous response while honouring cancel and pause, then reads up to 51 200 bytes at a time
 * and appends each chunk to a file whose path is resolved on the first successful read. The
 * running total in downloadSize is shared with an optional Progress task that reports size, speed
 * and time once a second. Each exit path of Download raises DownloadCompleted through
 * OnDownloadCompleted, which also sets isExit to stop Progress.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using UpdateDepend.Models.Download;

namespace UpdateDepend.Common.Download
{
    public class HttpDownloadNew : IDownloadHelper
    {
        #region Property
        /// <summary>
        /// 是否取消下载
        /// </summary>
        public bool IsCancelDownload
        {
            get;
            set;
        }

        /// <summary>
        /// 是否暂停下载
        /// </summary>
        public bool IsPauseDownload
        {
            get;
            set;
        }

        #endregion

        #region Event

        public event DownloadCompletedHandel DownloadCompleted;

        public event DownloadProgressHandel DownloadProgress;

        #endregion

        #region Var

        private string url;
        private string fileName;
        private long fileSize;
        /// <summary>
        /// 是否退出，停止显示
        /// </summary>
        private bool isExit = false;


        /// <summary>
        /// 下载大小
        /// </summary>
        private long downloadSize = 0L;

        #endregion
        /// <summary>
        /// 构造
        /// </summary>
        public HttpDownloadNew()
        {
            IsCancelDownload = false;
            IsPauseDownload = false;
        }

        /// <summary>
        /// Only records the arguments and starts Download on the thread pool, returning before any
        /// request is made. fileSize bounds the reads and must match the real length for Success.
        /// </summary>
        public void StartDownload(string address, string fileName, long fileSize)
        {
            url = address;
            this.fileName = fileName;
            this.fileSize = fileSize;
            Task.Factory.StartNew(Download);
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        private void Download()
        {
            // Reads are capped at 51 200 bytes, or at fileSize when that is smaller. A fileSize of
            // 0 skips the read loop, creates no file and ends in Success.
            long bufferSize = 51200;
            byte[] buffer;
            long currentDownloadSize = 0;
            long fileSize = this.fileSize;
            if (fileSize < bufferSize)
            {
                bufferSize = fileSize;
            }
            //显示进度
            if (DownloadProgress != null)
            {
                // Progress runs only if a handler is attached before the download begins.
                Task.Factory.StartNew(Progress);
            }
          
            FileStream fs = null;
            Stream stream = null;
            HttpWebRequest request = null;
            WebResponse response = null;
            try
            {
                try
                {
                    //反复读取服务器的响应信息(为了版本更新程序，不占用过多的内存空间，所以循环读取)
                    GC.Collect();
                    // Raises the process-wide connection limit for every ServicePoint created
                    // afterwards, not just for this request.
                    ServicePointManager.DefaultConnectionLimit = 512;
                    request = WebRequest.Create(url) as HttpWebRequest;
                    // Timeout (60 s) applies to synchronous calls, so it does not bound the
                    // asynchronous BeginGetResponse below. ReadWriteTimeout (5 minutes) bounds
                    // each stream read.
                    request.Timeout = 1000 * 60;
                    request.ReadWriteTimeout = 1000 * 60 * 5;
                    bool isResponse = false;
                    bool isError = false;
                    // The callback runs on another thread and only sets response and the two
                    // flags. The loop below polls them every 50 ms, so a cancel is honoured while
                    // the server has not yet answered. isError is set before isResponse, so a
                    // failed response ends in Fail.
                    request.BeginGetResponse((IAsyncResult ar) =>
                    {
                        try
                        {
                              response = request.EndGetResponse(ar);
                        }
                        catch(Exception ex)
                        {
                            LogHelper.ErrorLog(GetType(), "获取response出错:",ex);
                            isError = true;
                           
                        }
                        isResponse = true;
                    }, null);
                    int j = 0;
                    while (true)
                    {
                        if (this.IsCancelDownload)
                        {
                            //执行取消下载操作
                            OnDownloadCompleted(DownloadStatus.CancelDownload);                           
                            return;
                        }

                        if (isError)
                        {
                            OnDownloadCompleted(DownloadStatus.Fail);
                            return;
                        }

                        //暂停下载
                        if (this.IsPauseDownload)
                        {
                            // While paused, the wait goes on even if the response has already
                            // arrived.
                            Thread.Sleep(50);
                        }
                        else
                        {
                            if (isResponse)
                            {
                                break;
                            }
                            else
                            {
                                Thread.Sleep(50);
                            }
                        }
                        j++;
                    }
                    
                    // Reached only after the callback set isResponse. If it failed after isError
                    // was checked, response is null and the outer catch raises Fail.
                    stream = response.GetResponseStream();
                    int readLen = 0;
                    // The loop ends when bufferSize reaches 0, which happens once downloadSize
                    // reaches fileSize.
                    while (bufferSize > 0)
                    {
                        if (this.IsCancelDownload)
                        {
                            //执行取消下载操作
                            OnDownloadCompleted(DownloadStatus.CancelDownload);                           
                            return;
                        }
                        
                        //暂停下载
                        if (this.IsPauseDownload)
                        {
                            // Reads that are paused poll every 500 ms.
                            Thread.Sleep(500);
                        }
                        else
                        {
                            try
                            {
                                buffer = new byte[bufferSize];
                                readLen = stream.Read(buffer, 0, (int)bufferSize);
                                // A zero read means the stream ended before fileSize bytes
                                // arrived, for example after 30 000 of 50 000, and the download
                                // ends in Fail.
                                if (readLen <= 0)
                                {
                                    //要进行失败操作
                                    OnDownloadCompleted(DownloadStatus.Fail);
                                    return;
                                }
                                
                                //截取真正的数据
                                byte[] b = new byte[readLen];
                                Array.Copy(buffer, 0, b, 0, readLen);


                                //创建文件
                                if (fs == null)
                                {
                                    try
                                    {
                                        this.fileName = UpdateHelper.GetUpdateFullFileName(AppDomain.CurrentDomain.BaseDirectory, this.fileName);
                                        fs = new FileStream(this.fileName, FileMode.Create, FileAccess.Write, FileShare.None);
                                    }
                                    catch (Exception ex)
                                    {
                                        OnDownloadCompleted(DownloadStatus.CreateFail, ex.ToString());
                                        LogHelper.ErrorLog(GetType(), "创建文件失败：", ex);
                                        return;
                                    }
                                }
                                
                                //执行写文件操作
                                fs.Write(b, 0, readLen);
                                Thread.Sleep(1);
                            }
                            catch (Exception ex)
                            {
                                // Read and write failures are logged with the URL and end in Fail,
                                // carrying the exception text.
                                LogHelper.ErrorLog(GetType(), "#文件下载发生异常197# url=" + url, ex);                      
                                //要进行失败操作
                                OnDownloadCompleted(DownloadStatus.Fail,ex.ToString());
                                return;
                            }

                            downloadSize += readLen;
                            //当前下载完成的大小
                            currentDownloadSize += readLen;
                            //避免造成无限循环
                            if (fileSize > downloadSize)
                            {
                                // For example, a fileSize of 120 000 after 102 400 bytes leaves 17
                                // 600, which becomes the next request size.
                                bufferSize = fileSize - downloadSize > bufferSize ? bufferSize : fileSize - downloadSize;
                            }
                            else
                            {
                                bufferSize = 0;
                            }
                        }
                        
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures outside the read loop's own handler, such as an invalid
                    // URL, a null response or errors from GetResponseStream, and logs both sizes.
                    LogHelper.ErrorLog(GetType(), "#文件下载发生异常214# url=" + url+" ,downloadSize="+downloadSize+",fileSize="+fileSize, ex);
                    //要进行失败操作
                    OnDownloadCompleted(DownloadStatus.Fail, ex.ToString());
                    return;
                }
            }
            finally
            {
                // finally runs after the early returns above have already raised
                // DownloadCompleted, so Cancel and Fail handlers run while the file and response
                // are still open. On the normal path everything is closed before the final event.
                try
                {
                    if (fs != null)
                    {
                        fs.Dispose();
                        fs = null;
                    }
                    if (stream != null)
                    {
                        stream.Dispose();
                        stream = null;
                    }

                    if (response != null)
                    {
                        response.Close();
                    }
                    if (request != null)
                    {
                        request = null;
                    }
                }
                catch (Exception)
                {
                    GC.Collect();
                }
               
            }
            
            // Success requires the appended total to equal fileSize exactly.
            if (downloadSize != this.fileSize)
            {
                OnDownloadCompleted(DownloadStatus.Fail);
            }
            else
            {
                OnDownloadCompleted(DownloadStatus.Success);
            }
        }

        /// <summary>
        /// 公布下载进度
        /// </summary>
        private void Progress()
        {
            // Samples downloadSize once a second. This loop does not check IsPauseDownload, so
            // during a pause it keeps publishing zero speed and the 100-day estimate.
            DownloadProgressEventArgs arg = new DownloadProgressEventArgs();
            arg.FileSize = this.fileSize;
            arg.FileSizeStr = HttpHelper.GetByteSizeStr(fileSize);
            long currentSize=0;
            long speed;
            long tmp = 0;
            Stopwatch watch = new Stopwatch();
            watch.Restart();
            while (true)
            {
                if (this.IsCancelDownload)  //判断是否开始取消下载
                    return;
                //判断是否退出进度显示，避免死循环
                if (isExit)
                    return;

                tmp = downloadSize;
                arg.DownloadSize = tmp;
                arg.DownloadSizeStr = HttpHelper.GetByteSizeStr(tmp);

                speed = tmp - currentSize;
                currentSize = tmp;
                arg.DownloadSpeed = string.Format("{0}/s", HttpHelper.GetByteSizeStr(speed));
                ////当前下载时长
                TimeSpan downloadTimeSpan = watch.Elapsed;
                arg.DownloadTime = Convert.ToInt64(downloadTimeSpan.TotalSeconds);
                arg.DownloadTimeStr = HttpHelper.GetTimeStr(downloadTimeSpan);
                //需要下载的大小
                long needSize = this.fileSize - tmp;
                // The download is done when nothing remains. Otherwise the percentage uses integer
                // division; for example, 30 000 of 120 000 bytes gives 25.
                if (needSize <= 0)
                {
                    arg.DownloadPercent = 100;
                    arg.RemainTime = 0;
                    arg.TotalTime = arg.DownloadTime;
                }
                else
                {
                    //完成下载百分比
                    arg.DownloadPercent = (int)(tmp * 100 / this.fileSize);

                    //下载速度未知
                    if (speed == 0)
                    {
                        //预估100天
                        long time = 60 * 60 * 24 * 100;
                        // 100 days is 8 640 000 seconds; GetTimeStr renders anything over 3 days
                        // as fixed text.
                        arg.RemainTime = time;
                        arg.TotalTime = time + arg.DownloadTime;
                    }
                    else //速度已知
                    {
                        //计算剩余大小需要的时间
                        long time = needSize / speed;
                        // For example, 2 000 000 bytes left at 100 000 bytes per sample gives 20
                        // seconds; integer division rounds down.
                        arg.RemainTime = time;
                        arg.TotalTime = time + arg.DownloadTime;
                    }
                }
                arg.RemainTimeStr = HttpHelper.GetTimeStr(TimeSpan.FromSeconds(arg.RemainTime));
                arg.TotalTimeStr = HttpHelper.GetTimeStr(TimeSpan.FromSeconds(arg.TotalTime));
                if (DownloadProgress != null)
                {
                    // Called on the Progress task's thread, with the same args object updated in
                    // place each time.
                    DownloadProgress(this, arg);
                }

                if (needSize <= 0)
                {
                    break;
                }
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// 触发完成下载事件
        /// </summary>
        /// <param name="status"></param>
        /// <param name="hint"></param>
        private void OnDownloadCompleted(DownloadStatus status, string hint = null)
        {
            //结束进度条显示
            isExit = true;
            // isExit is set even with no listener, so Progress stops. FileName is the resolved
            // path once the file exists, and otherwise the name given to StartDownload.
            if (DownloadCompleted != null)
            {
                DownloadCompletedEventArgs arg = new DownloadCompletedEventArgs();
                arg.Status = status;
                arg.Hint = hint;
                arg.FileName = fileName;
                DownloadCompleted(this, arg);
            }
        }

    }
}
