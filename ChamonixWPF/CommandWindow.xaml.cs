/*
 * A command console window that sends typed text through a shared CommunicationLoop and logs each
 * command with its reply. The constructor restores saved window position and size from a settings
 * file, and Window_Closing writes them back to the same path. On Enter, the text is upper-cased,
 * recorded in _commandHistory, passed to ProcessCommand, and both lines are appended to
 * LogListBox. Up and Down then move _historyIndex through that history.
 */
using ChamonixWPF.Class;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace ChamonixWPF
{
    /// <summary>
    /// CommandWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CommandWindow : Window
    {
        private List<string> _commandHistory = [];
        /// <summary>
        /// Starts at -1; after each recorded command it equals Count, one past the last entry,
        /// which stands for an empty input line.
        /// </summary>
        private int _historyIndex = -1;
        private ChamonixDirectory chamonixDirectory = new();
        public CommandWindow(List<RALNEZOParameter> parameters, CommunicationLoop communicationLoop)
        {
            InitializeComponent();
            _communicationLoop = communicationLoop;
            _ralneZoParameters = parameters;
            // 讀取窗口大小設定文件
            if (File.Exists(chamonixDirectory.GetCommandWindowSizeFilePath))
            {
                // A null result leaves the size and position from the window's own definition in
                // place.
                WindowSizeSettings? currentSize = WindowSizeSettings.LoadWindowSettings(chamonixDirectory.GetCommandWindowSizeFilePath);
                if (currentSize != null)
                {
                    this.Top = currentSize.Top;
                    this.Left = currentSize.Left;
                    this.Width = currentSize.Width;
                    this.Height = currentSize.Height;
                }
            }
        }
        private CommunicationLoop _communicationLoop { get; set; }
        private List<RALNEZOParameter> _ralneZoParameters { get; set; }

        // 處理按鍵事件，當使用者按下 Enter 鍵時送出指令
        private void CommandTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter does nothing unless the loop exists and its ObviTia is open, so the typed
                // text stays in the box.
                if (_communicationLoop == null)
                    return;
                if (_communicationLoop.ObviTia == null)
                    return;
                if (!_communicationLoop.ObviTia.IsOpen)
                    return;
                if (CommandTextBox.Text == null)
                    return;
                string userCarriedCommand = CommandTextBox.Text.ToUpper();
                // 添加到歷史記錄
                if (!string.IsNullOrWhiteSpace(userCarriedCommand))
                {
                    _commandHistory.Add(userCarriedCommand);
                    _historyIndex = _commandHistory.Count;
                }
                string result = ProcessCommand(userCarriedCommand);
                LogListBox.Items.Add("> " + userCarriedCommand);
                LogListBox.Items.Add(result);
                CommandTextBox.Clear();
                // 安全獲取 Border
                if (VisualTreeHelper.GetChild(LogListBox, 0) is Border border)
                {
                    // 安全獲取 ScrollViewer
                    if (VisualTreeHelper.GetChild(border, 0) is ScrollViewer scrollViewer)
                    {
                        scrollViewer.ScrollToEnd();
                    }
                }
            }
        }

        // 送出指令並回傳接收到的回應
        string ProcessCommand(string input)
        {
            CommunicationLoop.SetOptionalCommand(_communicationLoop, input);
            // Reads ReceiveCommand as soon as SetOptionalCommand returns, so the reply is whatever
            // that property holds at that moment.
            return _communicationLoop.ReceiveCommand;
        }

        private void CommandTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up) // 向上鍵
            {
                // Example: history [A, B] with index 2; Up gives B (1), Up gives A (0), and a
                // further Up changes nothing.
                if (_commandHistory.Count > 0 && _historyIndex > 0)
                {
                    _historyIndex--;
                    CommandTextBox.Text = _commandHistory[_historyIndex];
                    CommandTextBox.CaretIndex = CommandTextBox.Text.Length; // 游標移到末尾
                }
                e.Handled = true; // 阻止事件繼續處理
            }
            else if (e.Key == Key.Down) // 向下鍵
            {
                if (_commandHistory.Count > 0 && _historyIndex < _commandHistory.Count - 1)
                {
                    _historyIndex++;
                    CommandTextBox.Text = _commandHistory[_historyIndex];
                    CommandTextBox.CaretIndex = CommandTextBox.Text.Length; // 游標移到末尾
                }
                else if (_historyIndex == _commandHistory.Count - 1)
                {
                    _historyIndex++;
                    CommandTextBox.Text = string.Empty; // 清空輸入框
                }
                e.Handled = true; // 阻止事件繼續處理
            }
        }
        // 主窗體關閉時處理
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Saves to the path the constructor reads, so the next window opens with this
            // geometry.
            WindowSizeSettings.SaveWindowSettings(chamonixDirectory.GetCommandWindowSizeFilePath, this);
        }
    }
}
