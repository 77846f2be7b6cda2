/*
 * Draws a grid program as unit buttons and arrow glyphs on a WPF Grid, lets the user select
 * blocks, read and save the program, and run it through ProcessingFunction over the main window's
 * communication loop. While a run is awaited, a 100 ms DispatcherTimer polls the running unit
 * number and highlights the matching button. A non-null _cancellationTokenSource marks a run in
 * progress. Stop and closing cancel it, and the end of RunButton_Click clears it.
 */
using ChamonixWPF.Class;
using ChamonixWPF.Class.ProgrammableGrid;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace ChamonixWPF
{
    /// <summary>
    /// ProgrammableGridWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgrammableGridWindow : Window
    {
        private ChamonixDirectory chamonixDirectory = new();
        private ProgrammableGridList _programmableGridList = new();
        /// <summary>
        /// Rebuilt by ShowProgram together with the grid. Selection and run highlighting both go
        /// through this list and match buttons by UnitNo.
        /// </summary>
        private List<UnitButton> _unitButtons = [];
        /// <summary>
        /// A new instance is made for each run and is kept after the run ends. Pause and the timer
        /// refer to the latest one.
        /// </summary>
        private ProcessingFunction? _processingFunction;
        private CancellationTokenSource? _cancellationTokenSource;
        /// <summary>
        /// Ticks run on the UI thread, so the handler can set button properties directly. The
        /// interval sets how quickly the highlight follows the running unit.
        /// </summary>
        private DispatcherTimer _processTimer = new() { Interval = TimeSpan.FromMilliseconds(100) };

        public ProgrammableGridWindow(List<RALNEZOParameter> parameters, CommunicationLoop communicationLoop, ObservableCollection<AxisNoColor> noColors)
        {
            InitializeComponent();
            _communicationLoop = communicationLoop;
            _ralneZoParameters = parameters;
            _noColors = noColors;
            // ウィンドウサイズ設定ファイルを読み込む
            if (File.Exists(chamonixDirectory.GetProgrammableGridWindowSizeFilePath))
            {
                WindowSizeSettings? currentSize = WindowSizeSettings.LoadWindowSettings(chamonixDirectory.GetProgrammableGridWindowSizeFilePath);
                if (currentSize != null)
                {
                    this.Top = currentSize.Top;
                    this.Left = currentSize.Left;
                    this.Width = currentSize.Width;
                    this.Height = currentSize.Height;
                }
            }
            // Subscribed once here. Start and Stop in RunButton_Click decide when ticks happen.
            _processTimer.Tick += ProcessTimer_Tick;
            ShowProgram();
        }
        private CommunicationLoop _communicationLoop { get; set; }
        private List<RALNEZOParameter> _ralneZoParameters { get; set; }
        private ObservableCollection<AxisNoColor> _noColors { get; set; }

        /// <summary>
        /// プログラムのユニットと矢印をグリッドに描画する
        /// </summary>
        private void ShowProgram()
        {
            UnitsDisplay unitsDisplay = new();
            unitsDisplay.CalculationPositions(_programmableGridList);
            // Unit and arrow positions are merged only to size the grid. The largest Row and
            // Column give the counts: for example, a maximum row of 5 gives six Auto rows. Max
            // throws if both lists are empty.
            List<UnitDisplayPosition> positions = unitsDisplay.UnitDisplayPositions.Concat(unitsDisplay.ArrowDisplayPositions).ToList();
            // Children and definitions are cleared first, so redrawing after a read leaves no old
            // buttons.
            UnitGrid.Children.Clear();
            UnitGrid.RowDefinitions.Clear();
            UnitGrid.ColumnDefinitions.Clear();
            for (int row = 0; row <= positions.Max(x => x.Row); row++)
            {
                UnitGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            }
            for (int column = 0; column <= positions.Max(x => x.Column); column++)
            {
                UnitGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            }

            _unitButtons.Clear();
            foreach (UnitDisplayPosition position in unitsDisplay.UnitDisplayPositions)
            {
                // ListNo indexes the program list, while UnitNo identifies the unit for selection
                // and highlighting.
                ProgrammableGridUnit unit = _programmableGridList[position.ListNo];
                // The text is the unit type followed by its parameters, separated by spaces. For
                // example, APS with parameters 1 and 500 gives "APS 1 500".
                UnitButton button = new() { UnitNo = unit.UnitNo, Content = string.Join(" ", unit.Parameters.Prepend(unit.UnitType.ToString())) };
                // 軸を持つユニットは軸の色で表示する
                if (unit.UnitType is UnitType.APS or UnitType.RPS or UnitType.ORG or UnitType.STP or UnitType.BUSYWait)
                {
                    // Only these five types carry an axis. The first colour entry with the same
                    // number is used, and with no entry the default foreground stays.
                    AxisNoColor? noColor = _noColors.FirstOrDefault(x => x.AxisNumber == unit.GetAxisNo());
                    if (noColor != null)
                    {
                        button.Foreground = new SolidColorBrush(noColor.Color);
                    }
                }
                button.Click += UnitButton_Click;
                _unitButtons.Add(button);
                AddToGrid(button, position);
            }
            foreach (UnitDisplayPosition position in unitsDisplay.ArrowDisplayPositions)
            {
                AddToGrid(new TextBlock() { Text = GetArrowText(position), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }, position);
            }
        }

        private void AddToGrid(UIElement element, UnitDisplayPosition position)
        {
            Grid.SetRow(element, position.Row);
            Grid.SetColumn(element, position.Column);
            UnitGrid.Children.Add(element);
        }

        /// <summary>
        /// 矢印の文字 (IsArrowの位置に矢じり)
        /// </summary>
        private static string GetArrowText(UnitDisplayPosition position)
        {
            switch (position.UnitType)
            {
                case UnitType.DownArrow:
                    // IsArrow marks the cell that carries the head. For example, a down-arrow cell
                    // shows ↓ when it is set and │ otherwise.
                    return position.IsArrow ? "↓" : "│";
                case UnitType.RightArrow:
                    return position.IsArrow ? "→" : "─";
                case UnitType.UpArrow:
                    return position.IsArrow ? "↑" : "│";
                case UnitType.LShapeUpArrow:
                    // This type ignores IsArrow and always draws the corner. Types not listed
                    // below give an empty text block.
                    return "└─";
                case UnitType.LshapeLightArrow:
                    return position.IsArrow ? "┌→" : "┌─";
                default:
                    return string.Empty;
            }
        }

        // クリックしたユニットのブロックを選択する
        private void UnitButton_Click(object sender, RoutedEventArgs e)
        {
            // MultiSelect decides which unit numbers form the block. Every button is set, so the
            // previous selection is cleared.
            List<int> selectList = MultiSelect.GetSelectList(((UnitButton)sender).UnitNo, _programmableGridList);
            foreach (UnitButton button in _unitButtons)
            {
                button.IsSelected = selectList.Contains(button.UnitNo);
            }
        }

        private void ReadButton_Click(object sender, RoutedEventArgs e)
        {
            // The list object is replaced before redrawing. A run already started keeps the list
            // that was passed to MainProcessAsync.
            _programmableGridList = ProgrammableGridFileIO.Read();
            ShowProgram();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            ProgrammableGridFileIO.Save(string.Empty, _programmableGridList);
        }

        /// <summary>
        /// プログラムを実行する
        /// </summary>
        private async void RunButton_Click(object sender, RoutedEventArgs e)
        {
            // 実行中
            if (_cancellationTokenSource != null)
            {
                // A second click during a run is ignored, because the source is cleared only after
                // the run ends.
                return;
            }
            _cancellationTokenSource = new CancellationTokenSource();
            // A new ProcessingFunction for each run, so pause state and errors of an earlier run
            // stay on the old object.
            _processingFunction = new ProcessingFunction(_ralneZoParameters, _communicationLoop);
            _processTimer.Start();
            try
            {
                // Awaiting keeps the window responsive. Any exception is shown, and the cleanup
                // below still runs.
                await _processingFunction.MainProcessAsync(_programmableGridList, _cancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // Polling stops first, so no later tick can highlight a button again after IsProcess
            // is cleared.
            _processTimer.Stop();
            _cancellationTokenSource = null;
            foreach (UnitButton button in _unitButtons)
            {
                button.IsProcess = false;
            }
            if (_processingFunction.ErrorList.Count > 0)
            {
                // The collected errors are joined with no separator and shown once, after the run.
                MessageBox.Show(string.Concat(_processingFunction.ErrorList));
            }
        }

        // 実行中のユニットを表示する
        private void ProcessTimer_Tick(object? sender, EventArgs e)
        {
            foreach (UnitButton button in _unitButtons)
            {
                // Only the button whose UnitNo equals the running unit is highlighted. When
                // _processingFunction is null, the lifted comparison is false for every button.
                button.IsProcess = button.UnitNo == _processingFunction?.ProcessingUnitNo;
            }
        }

        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            if (_processingFunction != null)
            {
                // Each click toggles the flag. After a run the flag stays on the finished object,
                // and the next run uses a new one.
                _processingFunction.PauseFlag = !_processingFunction.PauseFlag;
            }
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no run is active.
            _cancellationTokenSource?.Cancel();
        }

        // ウィンドウを閉じる時は実行中のプログラムを止める
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancel only requests the stop, so the window closes without waiting for the run to
            // end.
            _cancellationTokenSource?.Cancel();
            WindowSizeSettings.SaveWindowSettings(chamonixDirectory.GetProgrammableGridWindowSizeFilePath, this);
        }
    }
}
