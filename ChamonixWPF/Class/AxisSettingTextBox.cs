/*
 * A TextBox subclass that only adds two integer indexes and a property type name for callers to
 * set and read.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ChamonixWPF.Class
{
    public class AxisSettingTextBox : TextBox
    {
        //独自プロパティ
        public int Index { get; set; }
        public int SubIndex { get; set; }
        
        //パラメータ値保持プロパティ
        public string PropertyTypeName { get; set; } = string.Empty;
    }
}
