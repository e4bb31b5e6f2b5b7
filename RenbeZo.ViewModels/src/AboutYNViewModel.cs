/*
 * Builds the text for the About view. The version label comes from CommonConst.ShowVersion, and
 * the update notes come from UpdateContent.txt in the application's base directory. Both are set
 * once, in the constructor, and each change raises a property-changed notification.
 */
using CommonHelper;
using System;
using System.IO;
using GalaSoft.MvvmLight;

namespace RenbeZo.ViewModels
{
    public class AboutYNViewModel : ViewModelBase
    {
        string UpdateContentFileName = "UpdateContent.txt";
        public AboutYNViewModel()
        {
            EditionNumber = "版本：" + CommonConst.ShowVersion;
            // The update text is read once at construction. The view shows whatever was on disk at
            // that moment and is not refreshed if the file changes later.
            this.UpdateContent = GetUpdateContent();
        }
        private string updateContent;
        /// <summary>
        /// 更新内容
        /// </summary>
        public string UpdateContent
        {
            get { return updateContent; }
            set
            {
                if (updateContent != value)
                {
                    updateContent = value;
                    RaisePropertyChanged("UpdateContent");
                }
            }
        }

        private string editionNumber;

        public string EditionNumber
        {
            get { return editionNumber; }
            set {
                if (value == editionNumber)
                {
                    return;
                }
                editionNumber = value;
                RaisePropertyChanged("EditionNumber");
            }
        }

        /// <summary>
        /// 获取更新内容
        /// </summary>
        public string GetUpdateContent()
        {
            string updatecontent = "";
            try
            {
                // The path is built by appending the file name to AppDomain.BaseDirectory. The
                // text is decoded with the platform default encoding, so the file must be saved in
                // that encoding to read correctly.
                updatecontent = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + this.UpdateContentFileName, System.Text.Encoding.Default);
                  
            }
            catch (Exception ex)
            {
                // Any read failure is logged and swallowed, including a missing file. The method
                // then returns the empty string, so the view shows no update notes and
                // construction does not fail.
                Log.SaveAs(GetType(), "#安装目录下缺失UpdateContent.txt文件#"+ ex.ToString());
            }
            return updatecontent;
        }
    }
}
