/*
 * Window listing axis numbers paired with colors, bound to itself so XAML can reach NoColors;
 * three defaults are seeded when the list is empty.
 */
using ChamonixWPF.Class.ProgrammableGrid;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;


namespace ChamonixWPF
{
    /// <summary>
    /// AxisNoColorList.xaml の相互作用ロジック
    /// </summary>
    public partial class AxisNoColorList : Window
    {
        public ObservableCollection<AxisNoColor> NoColors { get; set; }

        public AxisNoColorList()
        {
            InitializeComponent();
            // Only fills the list when nothing has assigned NoColors yet.
            if (NoColors == null) { 
                NoColors = new ObservableCollection<AxisNoColor>
                {
                    new AxisNoColor { AxisNumber = 1,Color = Colors.Red },
                    new AxisNoColor { AxisNumber = 2,Color = Colors.Green },
                    new AxisNoColor { AxisNumber = 3,Color = Colors.Blue }
                };
            }
            
            // Set last, after NoColors exists; replacing NoColors later won't refresh bindings, as
            // its setter raises no change notice.
            DataContext = this;
        }
    }
}
