/*
 * Converts text to lowercase pinyin, as full syllables or as initial letters, and keeps any other
 * character as it is. Each character is encoded to gb2312 and its two bytes are read as one code.
 * That code is looked up in a list of (start code, syllable) pairs, which is parsed from Table
 * into the shared syllables field on first use. The matching syllable is the one with the largest
 * start not above the code. OutType only decides whether the whole syllable or its first letter is
 * written.
 */
using System.Collections.Generic;
using System.Text;

namespace CommonHelper
{
    /// <summary>
    /// 拼音输出方式
    /// </summary>
    public enum OutType
    {
        /// <summary>
        /// 全拼
        /// </summary>
        AllPinyin,

        /// <summary>
        /// 首字母
        /// </summary>
        FirstPinyin
    }

    /// <summary>
    /// 汉字转拼音（小写）。GB2312 一级汉字按拼音排列，表中为每个音节的第一个字的区位码；其他字符原样输出
    /// </summary>
    public static class Hz2PyHelper
    {
        /// <summary>
        /// Entries are space-separated syllable:hex pairs in ascending code order. The lookup
        /// depends on this order, because it scans back from the end for the first start not above
        /// the code. The trailing space leaves an empty entry, which the split drops.
        /// </summary>
        private const string Table =
            "a:b0a1 ai:b0a3 an:b0b0 ang:b0b9 ao:b0bc ba:b0c5 bai:b0d7 ban:b0df bang:b0ee bao:b0fa bei:b1ad ben:b1bc "
            + "beng:b1c0 bi:b1c6 bian:b1de biao:b1ea bie:b1ee bin:b1f2 bing:b1f8 bo:b2a3 bu:b2b6 ca:b2c1 cai:b2c2 can:b2cd "
            + "cang:b2d4 cao:b2d9 ce:b2de ceng:b2e3 cha:b2e5 chai:b2f0 chan:b2f3 chang:b2fd chao:b3ac che:b3b5 chen:b3bb "
            + "cheng:b3c5 chi:b3d4 chong:b3e4 chou:b3e9 chu:b3f5 chuai:b4a7 chuan:b4a8 chuang:b4af chui:b4b5 chun:b4ba "
            + "chuo:b4c1 ci:b4c3 cong:b4cf cou:b4d5 cu:b4d6 cuan:b4da cui:b4dd cun:b4e5 cuo:b4e8 da:b4ee dai:b4f4 dan:b5a2 "
            + "dang:b5b1 dao:b5b6 de:b5c2 deng:b5c5 di:b5cc dian:b5df diao:b5ef die:b5f8 ding:b6a1 diu:b6aa dong:b6ab "
            + "dou:b6b5 du:b6bd duan:b6cb dui:b6d1 dun:b6d5 duo:b6de e:b6ea en:b6f7 er:b6f8 fa:b7a2 fan:b7aa fang:b7bb "
            + "fei:b7c6 fen:b7d2 feng:b7e1 fo:b7f0 fou:b7f1 fu:b7f2 ga:b8c1 gai:b8c3 gan:b8c9 gang:b8d4 gao:b8dd ge:b8e7 "
            + "gei:b8f8 gen:b8f9 geng:b8fb gong:b9a4 gou:b9b3 gu:b9bc gua:b9ce guai:b9d4 guan:b9d7 guang:b9e2 gui:b9e5 "
            + "gun:b9f5 guo:b9f8 ha:b9fe hai:baa1 han:baa8 hang:babb hao:babe he:bac7 hei:bad9 hen:badb heng:badf hong:bae4 "
            + "hou:baed hu:baf4 hua:bba8 huai:bbb1 huan:bbb6 huang:bbc4 hui:bbd2 hun:bbe7 huo:bbed ji:bbf7 jia:bcce jian:bcdf "
            + "jiang:bda9 jiao:bdb6 jie:bdd2 jin:bded jing:bea3 jiong:bebc jiu:bebe ju:becf juan:bee8 jue:beef jun:bef9 "
            + "ka:bfa6 kai:bfaa kan:bfaf kang:bfb5 kao:bfbc ke:bfc0 ken:bfcf keng:bfd3 kong:bfd5 kou:bfd9 ku:bfdd kua:bfe4 "
            + "kuai:bfe9 kuan:bfed kuang:bfef kui:bff7 kun:c0a4 kuo:c0a8 la:c0ac lai:c0b3 lan:c0b6 lang:c0c5 lao:c0cc le:c0d5 "
            + "lei:c0d7 leng:c0e2 li:c0e5 lia:c1a9 lian:c1aa liang:c1b8 liao:c1c3 lie:c1d0 lin:c1d5 ling:c1e1 liu:c1ef "
            + "long:c1fa lou:c2a5 lu:c2ab luan:c2cd lun:c2d5 luo:c2dc ma:c2e8 mai:c2f1 man:c2f7 mang:c3a2 mao:c3a8 me:c3b4 "
            + "mei:c3b5 men:c3c5 meng:c3c8 mi:c3d0 mian:c3de miao:c3e7 mie:c3ef min:c3f1 ming:c3f7 miu:c3fd mo:c3fe mou:c4b1 "
            + "mu:c4b4 na:c4c3 nai:c4ca nan:c4cf nang:c4d2 nao:c4d3 ne:c4d8 nei:c4d9 nen:c4db neng:c4dc ni:c4dd nian:c4e8 "
            + "niang:c4ef niao:c4f1 nie:c4f3 nin:c4fa ning:c4fb niu:c5a3 nong:c5a7 nu:c5ab nuan:c5af nuo:c5b2 o:c5b6 ou:c5b7 "
            + "pa:c5be pai:c5c4 pan:c5ca pang:c5d2 pao:c5d7 pei:c5de pen:c5e7 peng:c5e9 pi:c5f7 pian:c6aa piao:c6ae pie:c6b2 "
            + "pin:c6b4 ping:c6b9 po:c6c2 pou:c6ca pu:c6cb qi:c6da qia:c6fe qian:c7a3 qiang:c7b9 qiao:c7c1 qie:c7d0 qin:c7d5 "
            + "qing:c7e0 qiong:c7ed qiu:c7ef qu:c7f7 quan:c8a6 que:c8b1 qun:c8b9 ran:c8bb rang:c8bf rao:c8c4 re:c8c7 ren:c8c9 "
            + "reng:c8d3 ri:c8d5 rong:c8d6 rou:c8e0 ru:c8e3 ruan:c8ed rui:c8ef run:c8f2 ruo:c8f4 sa:c8f6 sai:c8f9 san:c8fd "
            + "sang:c9a3 sao:c9a6 se:c9aa sen:c9ad seng:c9ae sha:c9af shai:c9b8 shan:c9ba shang:c9ca shao:c9d2 she:c9dd "
            + "shen:c9e9 sheng:c9f9 shi:caa6 shou:cad5 shu:cadf shua:cba2 shuai:cba4 shuan:cba8 shuang:cbaa shui:cbad "
            + "shun:cbb1 shuo:cbb5 si:cbb9 song:cbc9 sou:cbd1 su:cbd5 suan:cbe1 sui:cbe4 sun:cbef suo:cbf2 ta:cbfa tai:cca5 "
            + "tan:ccae tang:ccc0 tao:cccd te:ccd8 teng:ccd9 ti:ccdd tian:ccec tiao:ccf4 tie:ccf9 ting:ccfc tong:cda8 "
            + "tou:cdb5 tu:cdb9 tuan:cdc4 tui:cdc6 tun:cdcc tuo:cdcf wa:cdda wai:cde1 wan:cde3 wang:cdf4 wei:cdfe wen:cec1 "
            + "weng:cecb wo:cece wu:ced7 xi:cef4 xia:cfb9 xian:cfc6 xiang:cfe0 xiao:cff4 xie:d0a8 xin:d0bd xing:d0c7 "
            + "xiong:d0d6 xiu:d0dd xu:d0e6 xuan:d0f9 xue:d1a5 xun:d1ab ya:d1b9 yan:d1c9 yang:d1ea yao:d1fb ye:d2ac yi:d2bb "
            + "yin:d2f0 ying:d3a2 yo:d3b4 yong:d3b5 you:d3c4 yu:d3d8 yuan:d4a7 yue:d4bb yun:d4c5 za:d4d1 zai:d4d4 zan:d4db "
            + "zang:d4df zao:d4e2 ze:d4f0 zei:d4f4 zen:d4f5 zeng:d4f6 zha:d4fa zhai:d5aa zhan:d5b0 zhang:d5c1 zhao:d5d0 "
            + "zhe:d5da zhen:d5e4 zheng:d5f4 zhi:d6a5 zhong:d6d0 zhou:d6db zhu:d6e9 zhua:d7a5 zhuai:d7a7 zhuan:d7a8 "
            + "zhuang:d7ae zhui:d7b5 zhun:d7bb zhuo:d7bd zi:d7c8 zong:d7d7 zou:d7de zu:d7e2 zuan:d7ea zui:d7ec zun:d7f0 "
            + "zuo:d7f2 ";

        /// <summary>
        /// Null until the first Convert call with non-empty text; after that it holds the parsed
        /// Table for the process, with the hex codes as int keys.
        /// </summary>
        private static List<KeyValuePair<int, string>> syllables;

        public static string Convert(string text, OutType type = OutType.AllPinyin)
        {
            // Null and empty input come back unchanged, before the table is built.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            if (syllables == null)
            {
                var list = new List<KeyValuePair<int, string>>();
                // Each entry splits at ':' into syllable and hex start; for example "ba:b0c5"
                // becomes key 0xB0C5 (45253) with value "ba".
                foreach (string item in Table.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] pair = item.Split(':');
                    list.Add(new KeyValuePair<int, string>(System.Convert.ToInt32(pair[1], 16), pair[0]));
                }
                syllables = list;
            }
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                byte[] bytes = gb2312.GetBytes(c.ToString());
                // The two bytes are combined high byte first, so bytes 0xB0,0xB5 give 0xB0B5
                // (45237). Any single-byte result, such as ASCII, gets code 0, which is below the
                // first key, so the character is kept.
                int code = bytes.Length == 2 ? bytes[0] * 256 + bytes[1] : 0;
                string py = null;
                // Codes below the first start or above 0xD7F9 get no syllable, and the character
                // is appended unchanged.
                if (code >= syllables[0].Key && code <= 0xD7F9)
                {
                    int i = syllables.Count - 1;
                    // Scans down from the last entry. For 0xB0B5 it passes ang (0xB0B9) and stops
                    // at an (0xB0B0), the first start not above the code. The range check above
                    // keeps i from dropping below 0.
                    while (syllables[i].Key > code)
                    {
                        i--;
                    }
                    py = syllables[i].Value;
                }
                if (py == null)
                {
                    sb.Append(c);
                }
                else
                {
                    // FirstPinyin writes only the syllable's first letter, so "zhang" gives "z"
                    // and "ang" gives "a".
                    sb.Append(type == OutType.FirstPinyin ? py.Substring(0, 1) : py);
                }
            }
            return sb.ToString();
        }
    }
}
