/*
 * Main window that loads the saved parameters and window size, then connects to the controller
 * over RS-232C or TCP/IP and starts a background communication loop. A non-null _communicationLoop
 * means connected. ConnectButton_Click sets it, Disconnect cancels the loop and clears it, and the
 * command and program windows open only while it is set. The axis status array, the IO status and
 * the flag list are the same instances in the window, its data grids and the loop. The parameter
 * list is shared by reference with child windows and is refilled on connect or from Excel. Closing
 * disconnects first, then saves the parameters and the window size.
 */
using ChamonixWPF.Class;
using Microsoft.Win32;
using ObviTia;
using ObviTia.Communications;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace ChamonixWPF
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        private ChamonixDirectory chamonixDirectory = new();
        private ChamonixParameters _chamonixParameters;
        /// <summary>
        /// One status per configured axis, in AxisNo order. The same array instance is given to the
        /// data grid and to the communication loop.
        /// </summary>
        private AxisStatus[] _axisStatuses;
        private IOStatus _ioStatus = new();
        private EquipmentStatus _equipmentStatus = new();
        /// <summary>
        /// This list is always refilled in place (Clear then Add/AddRange) and never replaced, so a
        /// list already handed to a child window stays the same instance.
        /// </summary>
        private List<RALNEZOParameter> _ralneZoParameters = new();
        /// <summary>
        /// A single instance for the main window's whole life. Its NoColors collection is passed to
        /// every ProgrammableGridWindow.
        /// </summary>
        private AxisNoColorList _axisNoColorList;
        /// <summary>
        /// Non-null only between a successful connect and Disconnect. The connect guard and the
        /// child-window buttons test it.
        /// </summary>
        private CommunicationLoop? _communicationLoop;
        private CancellationTokenSource? _cancellationTokenSource;
        private Task<bool>? _communicationTask;

        public MainWindow()
        {
            InitializeComponent();
            _axisNoColorList = new();
            chamonixDirectory.CreateSettingFolder();
            // This must run before the axis loop below, because the size of AxisNo decides how
            // many statuses and checkboxes are made. AxisName is indexed by the same i, so it
            // needs at least as many entries.
            _chamonixParameters = ChamonixParameters.ReadParametersFile(chamonixDirectory.GetPreChamonixParametersFilePath);
            DataContext = _chamonixParameters;
            // ウィンドウサイズ設定ファイルを読み込む
            if (File.Exists(chamonixDirectory.GetMainWindowSizeFilePath))
            {
                // LoadWindowSettings rethrows read and parse errors, so an unreadable size file
                // throws out of this constructor.
                WindowSizeSettings? currentSize = WindowSizeSettings.LoadWindowSettings(chamonixDirectory.GetMainWindowSizeFilePath);
                if (currentSize != null)
                {
                    this.Top = currentSize.Top;
                    this.Left = currentSize.Left;
                    this.Width = currentSize.Width;
                    this.Height = currentSize.Height;
                }
            }
            PortNameComboBox.ItemsSource = SerialPortCommunication.GetPortNames();
            // 軸ごとのステータスと更新チェックボックス
            _axisStatuses = new AxisStatus[_chamonixParameters.AxisNo.Count];
            for (int i = 0; i < _axisStatuses.Length; i++)
            {
                _axisStatuses[i] = new AxisStatus() { AxisNo = _chamonixParameters.AxisNo[i], AxisName = _chamonixParameters.AxisName[i] };
                CheckBox checkBox = new() { Content = _chamonixParameters.AxisNo[i].ToString() };
                // Each checkbox binds by index path to the DataContext. For example, i = 2 binds
                // to AxisStatusesFlag[2]. The same flag list is later given to the communication
                // loop.
                checkBox.SetBinding(CheckBox.IsCheckedProperty, "AxisStatusesFlag[" + i + "]");
                AxisFlagPanel.Children.Add(checkBox);
            }
            AxisStatusDataGrid.ItemsSource = _axisStatuses;
            // ItemsSource needs a collection, so the single IO status is wrapped in a one-element
            // array.
            IOStatusDataGrid.ItemsSource = new[] { _ioStatus };
            // 軸色一覧は閉じずに隠して同じインスタンスを使い続ける
            _axisNoColorList.Closing += (s, e) =>
            {
                // Cancelling the close keeps the instance alive, so a later Show in
                // AxisColorButton_Click reopens the same window with its colours.
                e.Cancel = true;
                _axisNoColorList.Hide();
            };
        }

        /// <summary>
        /// 接続してコントローラーとの通信ループを開始する
        /// </summary>
        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            // A second click while connected does nothing.
            if (_communicationLoop != null)
            {
                return;
            }
            ObviTia.ObviTia obviTia = new(_chamonixParameters.RS232CSelected ? CommunicationType.SerialPort : CommunicationType.TCPIP);
            try
            {
                if (_chamonixParameters.RS232CSelected)
                {
                    obviTia.PortName = _chamonixParameters.PortName;
                    // int.Parse throws for non-numeric text. Because it is inside the try, the
                    // error is shown in a message box, obviTia is closed and no loop starts.
                    obviTia.BaudRate = int.Parse(_chamonixParameters.BaudRate);
                }
                else
                {
                    obviTia.IPAddress = _chamonixParameters.IPAddress;
                    obviTia.PortNo = int.Parse(_chamonixParameters.PortNo);
                }
                obviTia.Open();
                // TCP/IP接続時にコントローラーが返すIDを読み捨てる
                obviTia.DummyRead();
                // The IDN reply fills Name and Version, which are used below. A failure in Open,
                // DummyRead or this exchange leaves _communicationLoop null.
                _equipmentStatus.SetEquipmentStatus(obviTia.SendAndReceive("IDN"));
            }
            catch (Exception ex)
            {
                obviTia.Close();
                MessageBox.Show(ex.Message);
                return;
            }
            EquipmentTextBlock.Text = _equipmentStatus.Name + " " + _equipmentStatus.Version;

            // 装置に合わせた軸パラメータを作成する
            bool isCRUX = _equipmentStatus.Name == EquipmentName.CRUX_D;
            // Parameters are rebuilt on every connect: CRUX_D gets the CRUX defaults, and any
            // other equipment name gets the ARIES defaults. Values read from Excel before
            // connecting are therefore replaced.
            _ralneZoParameters.Clear();
            for (int i = 0; i < _chamonixParameters.AxisNo.Count; i++)
            {
                _ralneZoParameters.Add(new RALNEZOParameter()
                {
                    AxisNo = _chamonixParameters.AxisNo[i],
                    AxisName = _chamonixParameters.AxisName[i],
                    SystemParameter = isCRUX ? InitializeSystemParameter.InitializeCRUX() : InitializeSystemParameter.InitializeARIES(),
                    SpeedParameter = isCRUX ? InitializeSpeedParameter.InitializeCRUX() : InitializeSpeedParameter.InitializeARIES(),
                });
            }
            // Copies resolutions and decimal places into the statuses before the loop is created.
            SetAxisStatusParameters();

            _cancellationTokenSource = new CancellationTokenSource();
            // The loop receives the same flag list, status array and IO status object that the
            // window holds. IOCommanFlag is assigned here and again by IOCheckBox_Click on each
            // click.
            _communicationLoop = new CommunicationLoop(obviTia, _chamonixParameters.AxisStatusesFlag, _axisStatuses, _ioStatus)
            {
                IOCommanFlag = _chamonixParameters.IOCommanFlag,
                CancellationToken = _cancellationTokenSource.Token,
            };
            // The task is not awaited, so the click handler returns at once. It is kept so that
            // Disconnect can pass it to CancelCheck.
            _communicationTask = _communicationLoop.MainProcessAsync();
        }

        /// <summary>
        /// 軸パラメータを同じ軸番号の軸ステータスへ反映する
        /// </summary>
        private void SetAxisStatusParameters()
        {
            foreach (RALNEZOParameter parameter in _ralneZoParameters)
            {
                // Matching is by AxisNo, not by position. For example, a parameter for axis 9 when
                // only axes 1 to 4 are configured finds no status and is skipped.
                AxisStatus? axisStatus = Array.Find(_axisStatuses, x => x.AxisNo == parameter.AxisNo);
                if (axisStatus == null)
                {
                    continue;
                }
                axisStatus.AxisName = parameter.AxisName;
                axisStatus.MotorResolution = parameter.MotorResolution;
                axisStatus.MotorPulseDecimalPlaces = parameter.MotorPulseDecimalPlaces;
                axisStatus.EncoderResolution = parameter.EncoderResolution;
                axisStatus.EncoderPulseDecimalPlaces = parameter.EncoderPulseDecimalPlaces;
            }
        }

        /// <summary>
        /// 通信ループを止めて切断する
        /// </summary>
        private void Disconnect()
        {
            // If any of the three is null, the window never connected. Closing without connecting
            // therefore skips this step.
            if (_communicationLoop == null || _cancellationTokenSource == null || _communicationTask == null)
            {
                return;
            }
            // Cancellation goes through CancelCheck first, and the connection is closed after it.
            CommunicationLoop.CancelCheck(_cancellationTokenSource, _communicationTask);
            _communicationLoop.ObviTia?.Close();
            // Clearing the loop lets ConnectButton_Click connect again. The token source and task
            // keep their old values until the next connect replaces them.
            _communicationLoop = null;
        }

        private void DisconnectButton_Click(object sender, RoutedEventArgs e)
        {
            Disconnect();
        }

        // I/O更新フラグを通信ループへ反映する
        private void IOCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (_communicationLoop != null)
            {
                _communicationLoop.IOCommanFlag = _chamonixParameters.IOCommanFlag;
            }
        }

        private void CommandButton_Click(object sender, RoutedEventArgs e)
        {
            if (_communicationLoop != null)
            {
                // Each click opens a new, non-modal window that shares the same parameter list and
                // loop.
                new CommandWindow(_ralneZoParameters, _communicationLoop).Show();
            }
        }

        private void ProgramButton_Click(object sender, RoutedEventArgs e)
        {
            if (_communicationLoop != null)
            {
                new ProgrammableGridWindow(_ralneZoParameters, _communicationLoop, _axisNoColorList.NoColors).Show();
            }
        }

        private void AxisColorButton_Click(object sender, RoutedEventArgs e)
        {
            _axisNoColorList.Show();
            _axisNoColorList.Activate();
        }

        /// <summary>
        /// Excelの設定表から軸パラメータを読み込む
        /// </summary>
        private void ExcelReadButton_Click(object sender, RoutedEventArgs e)
        {
            // If the dialog is cancelled, nothing changes. The ARIES table reader is used
            // whichever equipment is connected.
            OpenFileDialog openFileDialog = new() { Filter = "Excel (*.xls;*.xlsx)|*.xls;*.xlsx" };
            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }
            List<RALNEZOParameter> list;
            try
            {
                list = RALNEZOParameterExcel.ReadFromExcel_ARIES(openFileDialog.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            // An empty result leaves the current parameters as they are. Otherwise they are
            // replaced in place, and the axis statuses are updated from them.
            if (list.Count > 0)
            {
                _ralneZoParameters.Clear();
                _ralneZoParameters.AddRange(list);
                SetAxisStatusParameters();
            }
        }

        /// <summary>
        /// 軸パラメータをExcelの設定表へ書き出す
        /// </summary>
        private void ExcelWriteButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the .xls format is offered. Write errors are shown in a message box and not
            // rethrown.
            SaveFileDialog saveFileDialog = new() { Filter = "Excel (*.xls)|*.xls" };
            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    RALNEZOParameterExcel.WriteToExcel_ARIES(_ralneZoParameters, saveFileDialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        // 主ウィンドウを閉じる時の処理
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The loop is stopped before anything is saved. SaveWindowSettings rethrows file
            // errors, and they escape this Closing handler.
            Disconnect();
            ChamonixParameters.CreateParametersFile(_chamonixParameters, chamonixDirectory.GetPreChamonixParametersFilePath);
            WindowSizeSettings.SaveWindowSettings(chamonixDirectory.GetMainWindowSizeFilePath, this);
        }
    }
}
