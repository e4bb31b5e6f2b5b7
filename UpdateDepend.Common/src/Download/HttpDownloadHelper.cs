/*
 * Downloads one HTTP resource to a local file through a producer-consumer pipeline. Download reads
 * the response in chunks of up to 51 200 bytes and queues offset-tagged copies, WriteFile dequeues
 * them and writes each one at its offset, and an optional Progress loop samples the written total
 * once a second. The three run as separate thread-pool tasks started from StartDownload and
 * coordinate only through shared fields and the cancel and pause properties. The outcome is raised
 * after the writer task ends, by comparing the bytes written with the expected size.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using UpdateDepend.Models.Download;

namespace UpdateDepend.Common.Download
{
    public class HttpDownloadHelper : IDownloadHelper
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
        private string fileName;
        private long fileSize;
        /// <summary>
        /// Set only after the reader finishes successfully. It lets WriteFile treat an empty queue
        /// as the end of the data instead of a gap between reads.
        /// </summary>
        private bool isDownloadCompleted;
        /// <summary>
        /// 是否下载成功
        /// </summary>
        private bool isSuccessDownload=true;


        /// <summary>
        /// 文件路径
        /// </summary>
        private string url = string.Empty;

        /// <summary>
        /// 是否写入文件成功
        /// </summary>
        private bool isSuccessWriteFile = true;

        /// <summary>
        /// 写入文件任务，是否继续写入
        /// </summary>
        private bool isWriteFile = true;

        /// <summary>
        /// 下载和写入数据的队列
        /// </summary>
        private ConcurrentQueue<DownloadParam> queueDownloadArg;

        /// <summary>
        /// Set by OnDownloadCompleted so that Progress stops even when the written total never
        /// reaches fileSize.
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
        public HttpDownloadHelper()
        {
            IsCancelDownload = false;
            IsPauseDownload = false;
        }

        /// <summary>
        /// Returns at once; the request, the writes and both events run on thread-pool tasks, so
        /// handlers are called off the caller's thread. fileSize must be the exact byte count,
        /// because reading stops after that many bytes and Success needs exactly that many written.
        /// </summary>
        public void StartDownload(string address, string fileName, long fileSize)
        {
            url = address;
            this.fileName = fileName;
            this.fileSize = fileSize;
            Task.Factory.StartNew(DownloadNew);
        }

        private void DownloadNew()
        {
            // Without a URL, Fail is raised with no file name and no worker starts.
            if (string.IsNullOrEmpty(url))
            {
                OnDownloadCompleted(DownloadStatus.Fail);
                return;
            }

            // Progress is started only if a handler is attached at this point.
            if (DownloadProgress != null)
            {
                Task.Factory.StartNew(Progress);
            }
            queueDownloadArg = new ConcurrentQueue<DownloadParam>();
            DownloadParam param = new DownloadParam() { Offset = 0, Length = fileSize };
            // A successful reader lets the writer drain the queue and stop. A failed reader clears
            // isWriteFile, so the writer stops at its next loop check even if chunks are still
            // queued. Cancellation leaves isSuccessDownload true and takes the first branch.
            Task.Factory.StartNew(Download, param).ContinueWith((task) =>
            {
                if (isSuccessDownload)
                {
                    isDownloadCompleted = true;
                }
                else
                {
                    isWriteFile = false;
                }
            });
            // Cancellation wins. Otherwise the result is Success only when downloadSize equals
            // fileSize; for example, a stream that ends after 40 000 of 50 000 bytes gives Fail,
            // with the file name as Hint.
            Task.Factory.StartNew(WriteFile).ContinueWith((task) =>
            {
                if (!IsCancelDownload)
                {
                    if (downloadSize != fileSize)
                    {
                        OnDownloadCompleted(DownloadStatus.Fail,fileName);
                    }
                    else
                    {
                        OnDownloadCompleted(DownloadStatus.Success,fileName);
                    }
                }
                else
                {
                    OnDownloadCompleted(DownloadStatus.CancelDownload);
                }
            });

        }


        /// <summary>
        /// The producer reads the response from its beginning and queues each chunk with its
        /// running offset. It stops after param.Length bytes, on cancel, on a write failure, or
        /// when a read returns nothing or throws; the last two cases clear isSuccessDownload.
        /// </summary>
        private void Download(object obj)
        {
            DownloadParam param = obj as DownloadParam;
            if (param == null)
            {
                return;
            }
            long bufferSize = 51200;
            byte[] buffer;
            long offset = param.Offset;
            long length = param.Length;
            long currentDownloadSize = 0;
            if (length < bufferSize)
            {
                bufferSize = length;
            }
                // An exception while creating the request or getting the response ends the task
                // with isSuccessDownload still true. The continuation then marks the download
                // complete, and the size check raises Fail for any non-zero fileSize.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                int readLen = 0;
                while (bufferSize > 0)
                {
                    if (IsCancelDownload)
                    {
                        //执行取消下载操作
                        return;
                    }

                    if (!isSuccessWriteFile)
                    {
                        //执行写入失败操作
                        return;
                    }

                    if (!isSuccessDownload)
                    {
                        return;
                    }

                    //暂停下载
                    if (IsPauseDownload)
                    {
                        // While paused, the loop polls every 50 ms without reading and keeps the
                        // response open.
                        Thread.Sleep(50);
                        continue;
                    }


                    try
                    {
                        buffer = new byte[bufferSize];
                        readLen = stream.Read(buffer, 0, (int)bufferSize);
                        // A zero read before length bytes have arrived means the stream ended
                        // early, and this counts as failure.
                        if (readLen <= 0)
                        {
                            isSuccessDownload = false;
                            //要进行失败操作
                            break;
                        }
                        DownloadParam param1 = new DownloadParam();
                        // Copying into an array of size readLen lets the writer write Data.Length
                        // bytes without tracking short reads.
                        byte[] buffer1 = new byte[readLen];
                        Array.Copy(buffer, 0, buffer1, 0, readLen);
                        param1.Data = buffer1;
                        // Offset is where this chunk's first byte goes in the file. For example,
                        // after chunks of 51 200 and 30 000 bytes, the next chunk starts at 81
                        // 200.
                        param1.Offset = offset;
                        param1.Length = readLen;
                        queueDownloadArg.Enqueue(param1);
                        Thread.Sleep(1);
                    }
                    catch (Exception)
                    {
                        isSuccessDownload = false;
                        break;
                    }

                    currentDownloadSize += readLen;

                    offset = offset + readLen;
                    if (length > currentDownloadSize)
                    {
                        // The next request is capped at what remains. With a length of 120 000
                        // after 102 400 bytes, bufferSize becomes 17 600, and it becomes 0 once
                        // length bytes have been read.
                        bufferSize = length - currentDownloadSize > bufferSize ? bufferSize : length - currentDownloadSize;
                    }
                    else
                    {
                        bufferSize = 0;
                    }
                }
                }
        }

        /// <summary>
        /// The consumer creates or truncates the target and sizes it to fileSize. It then writes
        /// dequeued chunks at their offsets and adds their lengths to downloadSize, which Progress
        /// and the final check read.
        /// </summary>
        private void WriteFile()
        {
            FileStream downloadFile = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            // Because the file already holds fileSize bytes from the start, success is judged by
            // downloadSize and not by the file's length.
            downloadFile.SetLength(fileSize);
            while (isWriteFile)
            {
                Console.WriteLine(queueDownloadArg.Count);
                if (queueDownloadArg == null)
                {
                    Thread.Sleep(10);
                    continue;
                }

                DownloadParam arg;
                var result = queueDownloadArg.TryDequeue(out arg);
                  
                // An empty queue ends the loop only once the reader has finished successfully;
                // until then the writer polls every 10 ms.
                if (!result)
                {
                    if (isDownloadCompleted)
                    {
                        break;
                    }
                    Thread.Sleep(10);
                    continue;
                }

                //处理数据
                try
                {
                    downloadFile.Seek(arg.Offset, SeekOrigin.Begin);
                    downloadFile.Write(arg.Data, 0, arg.Data.Length);
                    downloadSize += arg.Length;
                }
                catch (Exception)
                {
                    // Clearing isSuccessWriteFile makes the reader stop at its next check.
                    isSuccessWriteFile = false;
                    break;
                }
                Thread.Sleep(1);
            }

            // Reached on every loop exit, including after a write failure, so the file is closed
            // before the completion continuation runs.
            downloadFile.Flush();
            downloadFile.Close();
        }

        /// <summary>
        /// 公布下载进度
        /// </summary>
        private void Progress()
        {
            // Samples downloadSize once a second, so speed is the number of bytes gained since the
            // previous sample. The loop stops on cancel, on isExit, or right after publishing a
            // sample that reaches fileSize.
            DownloadProgressEventArgs arg = new DownloadProgressEventArgs();
            arg.FileSize = this.fileSize;
            arg.FileSizeStr = HttpHelper.GetByteSizeStr(fileSize);
            long currentSize = 0;
            long speed;
            long tmp = 0;
            Stopwatch watch = new Stopwatch();
            watch.Start();
            while (true)
            {
                if (this.IsCancelDownload)  //判断是否开始取消下载
                    return;
                //判断是否退出进度显示，避免死循环
                if (isExit)
                    return;
                //暂停显示下载进度
                if (this.IsPauseDownload)
                {
                    Thread.Sleep(50);
                    continue;
                }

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
                        // When no bytes were gained in the last second, the remaining time is set
                        // to 100 days, which GetTimeStr shows as its more-than-3-days text.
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
            // isExit is set even when nobody listens, so Progress still stops.
            if (DownloadCompleted != null)
            {
                DownloadCompletedEventArgs arg = new DownloadCompletedEventArgs();
                arg.Status = status;
                arg.Hint = hint;
                DownloadCompleted(this, arg);
            }
        }

    }
}
