/*
 * Extends the WPF Button with two bool dependency properties, IsSelected and IsProcess, both false
 * by default, so styles, triggers and bindings can react to them, plus a plain UnitNo property.
 */
using System.Windows.Controls;
using System.Windows;

#nullable disable

namespace ChamonixWPF.Class.ProgrammableGrid
{
    public class UnitButton : Button
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(
                "IsSelected",
                typeof(bool),
                typeof(UnitButton),
                new PropertyMetadata(false));

        // IsSelectedプロパティ
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public static readonly DependencyProperty IsProcessProperty =
            DependencyProperty.Register(
                "IsProcess",
                typeof(bool),
                typeof(UnitButton),
                new PropertyMetadata(false));
        // IsProcessプロパティ
        public bool IsProcess
        {
            get => (bool)GetValue(IsProcessProperty);
            set => SetValue(IsProcessProperty, value);
        }

        /// <summary>
        /// UnitNo is an ordinary property, so changing it raises no change notification and it
        /// cannot be a binding target.
        /// </summary>
        public int UnitNo { get; set; }
    }
}
