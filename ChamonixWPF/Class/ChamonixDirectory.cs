/*
 * Builds the paths of the settings, window-size, colour-list and log files inside a "Chamonix"
 * folder under the user's Documents folder. It also creates that folder and its log subfolder.
 * Every name is a settable property. The path getters join the pieces with backslashes each time
 * they are read, so a changed name affects every later path.
 */
using System;

namespace ChamonixWPF.Class
{
    public class ChamonixDirectory
    {
        public string SettingFolder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\Chamonix";
        /// <summary>
        /// This name carries its own leading backslash, so it is appended to SettingFolder without
        /// a separator.
        /// </summary>
        public string LogFolderName { get; set; } = "\\Log";
        public string PreRALNEZOParameterFileName { get; set; } = "PreRALNEZOParameter.kpf";
        public string PreChamonixParametersFileName { get; set; } = "PreChamonixParameters.cpf";
        public string MainWindowSizeFileName { get; set; } = "MainWindowSize.json";
        public string AxisSettingWindowSizeFileName { get; set; } = "AxisSettingWindowSize.json";
        public string ProgrammableGridWindowSizeFileName { get; set; } = "ProgrammableGridWindowSize.json";
        public string CommandWindowSizeFileName { get; set; } = "CommandWindowSize.json";

        public string CommunicationLogFileName { get; set; } = "CommunicationLog.txt";

        public string AxisNoColorListFileName { get; set; } = "AxisNoColorList.xml";

        public string GetPreRALNEZOParameterFilePath
        {
            get
            {
                // Example: SettingFolder + "\\" + "PreRALNEZOParameter.kpf" gives
                // "...\Documents\Chamonix\PreRALNEZOParameter.kpf".
                return this.SettingFolder + "\\" + this.PreRALNEZOParameterFileName;
            }
        }
        public string GetPreChamonixParametersFilePath
        {
            get
            {
                return SettingFolder + "\\" + this.PreChamonixParametersFileName;
            }
        }
        public string GetMainWindowSizeFilePath
        {
            get
            {
                return SettingFolder + "\\" + this.MainWindowSizeFileName;
            }
        }
        public string GetAxisSettingWindowSizeFilePath
        {
            get
            {
                return SettingFolder + "\\" + this.AxisSettingWindowSizeFileName;
            }
        }
        public string GetProgrammableGridWindowSizeFilePath
        {
            get
            {
                return SettingFolder + "\\" + this.ProgrammableGridWindowSizeFileName;
            }
        }
        public string GetCommandWindowSizeFilePath
        {
            get
            {
                return SettingFolder + "\\" + this.CommandWindowSizeFileName;
            }
        }
        public string GetAxisNoColorListFilePath
        {
            get
            {
                return SettingFolder + "\\" + this.AxisNoColorListFileName;
            }
        }

        #region ログファイルのパスを取得する
        public string GetCommunicationLogFilePath
        {
            get
            {
                // Example: "...\Chamonix" + "\\Log" + "\\" + "CommunicationLog.txt" gives
                // "...\Chamonix\Log\CommunicationLog.txt". Writing there needs the Log folder,
                // which CreateSettingFolder makes.
                return SettingFolder + this.LogFolderName + "\\" + this.CommunicationLogFileName;
            }
        }
        #endregion

        #region 設定フォルダを作成する
        /// <summary>
        /// The parent folder is created first, then the log subfolder. Each is created only when
        /// Directory.Exists reports it missing, so repeated calls are harmless.
        /// </summary>
        public void CreateSettingFolder()
        {
            //ディレクトリが無い場合、ディレクトリ作成
            if (System.IO.Directory.Exists(this.SettingFolder) == false)
            {
                System.IO.Directory.CreateDirectory(this.SettingFolder);
            }
            if (System.IO.Directory.Exists(this.SettingFolder + this.LogFolderName) == false)
            {
                System.IO.Directory.CreateDirectory(this.SettingFolder + this.LogFolderName);
            }
        }
        #endregion
    }

}
