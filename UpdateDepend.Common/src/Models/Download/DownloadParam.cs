/*
 * Plain holder for one downloaded segment: Offset and Length as longs and Data as bytes, with
 * nothing here tying Length to Data.
 */
namespace UpdateDepend.Models.Download
{
    /// <summary>
    /// 下载的一段数据
    /// </summary>
    public class DownloadParam
    {
        public long Offset { get; set; }

        public long Length { get; set; }

        public byte[] Data { get; set; }
    }
}
