/*
 * Holds the application's settings as change-notifying properties: connection choice and address,
 * per-axis lists, input and output labels, and a display flag. It also saves and loads them as
 * text. GetPropertiesValueToString uses reflection to write one "Name,value" or "Name,v1,v2,..."
 * line per public property. CreateParametersFile writes that text to a file as UTF-8.
 * ReadParametersFile starts from a default instance and overwrites each property whose name
 * matches a line's first field, parsing the rest by the property's declared type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace ChamonixWPF.Class
{
    /// <summary>
    /// このアプリケーションの設定用クラス
    /// </summary>
    public class ChamonixParameters : INotifyPropertyChanged
    {
        #region ポート番号情報
        /// <summary>
        /// RS232CSelected and TCPIPSelected are separate flags. Nothing in this class keeps one the
        /// opposite of the other.
        /// </summary>
        private bool _rs232CSelected = true;
        public bool RS232CSelected
        {
            get { return this._rs232CSelected; }
            set
            {
                if (this._rs232CSelected != value)
                {
                    this._rs232CSelected = value;
                    OnPropertyChanged(nameof(RS232CSelected));
                }
            }
        }

        private string _portName = "COM1";
        public string PortName
        {
            get
            {
                return this._portName;
            }
            set
            {
                if (this._portName != value)
                {
                    this._portName = value;
                    OnPropertyChanged(nameof(PortName));
                }
            }
        }
        /// <summary>
        /// Port, address and speed settings are kept as strings, so they are saved and read back as
        /// text with no number parsing.
        /// </summary>
        private string _baudRate = "115200";
        public string BaudRate
        {
            get
            {
                return _baudRate;
            }
            set
            {
                if (_baudRate != value)
                {
                    _baudRate = value;
                    OnPropertyChanged(nameof(BaudRate));
                }
            }
        }

        private bool _tcpIPSelected = false;
        public bool TCPIPSelected
        {
            get { return this._tcpIPSelected; }
            set
            {
                if (this._tcpIPSelected != value)
                {
                    this._tcpIPSelected = value;
                    OnPropertyChanged(nameof(TCPIPSelected));
                }
            }
        }

        private string _ipAddress = "192.168.1.120";
        public string IPAddress
        {
            get { return this._ipAddress; }
            set
            {
                if (this._ipAddress != value)
                {
                    this._ipAddress = value;
                    OnPropertyChanged(nameof(IPAddress));
                }
            }
        }

        private string _portNo = "12321";
        public string PortNo
        {
            get { return this._portNo; }
            set
            {
                if (this._portNo != value)
                {
                    this._portNo = value;
                    OnPropertyChanged(nameof(PortNo));
                }
            }
        }
        private bool _ioCommanFlag = false;
        public bool IOCommanFlag
        {
            get { return this._ioCommanFlag; }
            set
            {
                if (this._ioCommanFlag != value)
                {
                    this._ioCommanFlag = value;
                    OnPropertyChanged(nameof(IOCommanFlag));
                }
            }
        }
        #endregion

        /// <summary>
        /// For list properties the setter compares references, so changing items in place raises no
        /// PropertyChanged. Only assigning a new list, as ReadParametersFile does, notifies.
        /// </summary>
        private List<string> _speedTableNoList = new() { "0", "0", "0", "0", "0", "0" };
        public List<string> SpeedTableNoList
        {
            get { return this._speedTableNoList; }
            set
            {
                if (this._speedTableNoList != value)
                {
                    this._speedTableNoList = value;
                    OnPropertyChanged(nameof(SpeedTableNoList));
                }
            }
        }

        private List<string> _absPosition = new() { "0", "0", "0", "0", "0", "0" };
        public List<string> ABSPosition
        {
            get { return this._absPosition; }
            set
            {
                if (this._absPosition != value)
                {
                    this._absPosition = value;
                    OnPropertyChanged(nameof(ABSPosition));
                }
            }
        }

        private List<string> _relPosition = new() { "0", "0", "0", "0", "0", "0" };
        public List<string> RELPosition
        {
            get { return this._relPosition; }
            set
            {
                if (this._relPosition != value)
                {
                    this._relPosition = value;
                    OnPropertyChanged(nameof(RELPosition));
                }
            }
        }

        /// <summary>
        /// When loaded, items that bool.TryParse rejects become false rather than failing the whole
        /// file.
        /// </summary>
        private List<bool> _axisStatusesFlag = new() { false, false, false, false, false, false };
        public List<bool> AxisStatusesFlag
        {
            get { return this._axisStatusesFlag; }
            set
            {
                if (this._axisStatusesFlag != value)
                {
                    this._axisStatusesFlag = value;
                    OnPropertyChanged(nameof(AxisStatusesFlag));
                }
            }
        }

        /// <summary>
        /// The six default numbers set the six-entry length used by the other per-axis lists. When
        /// loaded, items that int.TryParse rejects become 0.
        /// </summary>
        private List<int> _axisNo = new() { 1, 2, 3, 4, 5, 6 };
        public List<int> AxisNo
        {
            get { return this._axisNo; }
            set
            {
                if (this._axisNo != value)
                {
                    this._axisNo = value;
                    OnPropertyChanged(nameof(AxisNo));
                }
            }
        }

        /// <summary>
        /// Saved as "AxisName,,,,,,", which splits into seven parts, so the empty names read back
        /// as a six-item list.
        /// </summary>
        private List<string> _axisName = new() { "", "", "", "", "", "" };
        public List<string> AxisName
        {
            get { return this._axisName; }
            set
            {
                if (this._axisName != value)
                {
                    this._axisName = value;
                    OnPropertyChanged(nameof(AxisName));
                }
            }
        }

        private List<string> _encoderPulseUnit = new() { "pls", "pls", "pls", "pls", "pls", "pls" };
        public List<string> EncoderPulseUnit
        {
            get { return this._encoderPulseUnit; }
            set
            {
                if (this._encoderPulseUnit != value)
                {
                    this._encoderPulseUnit = value;
                    OnPropertyChanged(nameof(EncoderPulseUnit));
                }
            }
        }

        private List<string> _motorPulseUnit = new() { "pls", "pls", "pls", "pls", "pls", "pls" };
        public List<string> MotorPulseUnit
        {
            get { return this._motorPulseUnit; }
            set
            {
                if (this._motorPulseUnit != value)
                {
                    this._motorPulseUnit = value;
                    OnPropertyChanged(nameof(MotorPulseUnit));
                }
            }
        }

        private List<string> _rELSignContent = new() { "+", "+", "+", "+", "+", "+" };
        public List<string> RELSignContent
        {
            get { return this._rELSignContent; }
            set
            {
                if (this._rELSignContent != value)
                {
                    this._rELSignContent = value;
                    OnPropertyChanged(nameof(RELSignContent));
                }
            }
        }

        private List<string> _plusPulseJOGContext = new() { "CW", "CW", "CW", "CW", "CW", "CW" };
        public List<string> PlusPulseJOGContext
        {
            get { return this._plusPulseJOGContext; }
            set
            {
                if (this._plusPulseJOGContext != value)
                {
                    this._plusPulseJOGContext = value;
                    OnPropertyChanged(nameof(PlusPulseJOGContext));
                }
            }
        }

        private List<string> _minusPulseJOGContext = new() { "CCW", "CCW", "CCW", "CCW", "CCW", "CCW" };
        public List<string> MinusPulseJOGContext
        {
            get { return this._minusPulseJOGContext; }
            set
            {
                if (this._minusPulseJOGContext != value)
                {
                    this._minusPulseJOGContext = value;
                    OnPropertyChanged(nameof(MinusPulseJOGContext));
                }
            }
        }

        /// <summary>
        /// Eight entries, unlike the six-entry per-axis lists.
        /// </summary>
        private List<string> _inputContent = new() { "No.0", "No.1", "No.2", "No.3", "No.4", "No.5", "No.6", "No.7" };
        public List<string> InputContent
        {
            get { return this._inputContent; }
            set
            {
                if (this._inputContent != value)
                {
                    this._inputContent = value;
                    OnPropertyChanged(nameof(InputContent));
                }
            }
        }

        private List<string> _outputContent = new() { "No.0", "No.1", "No.2", "No.3", "No.4", "No.5", "No.6", "No.7" };
        public List<string> OutputContent
        {
            get { return this._outputContent; }
            set
            {
                if (this._outputContent != value)
                {
                    this._outputContent = value;
                    OnPropertyChanged(nameof(OutputContent));
                }
            }
        }

        //表示切替
        private bool _encoderPulseDisplayFlag = false; // trueがエンコーダ表示　falseがモータ表示
        public bool EncoderPulseDisplayFlag
        {
            get { return this._encoderPulseDisplayFlag; }
            set
            {
                if (this._encoderPulseDisplayFlag != value)
                {
                    this._encoderPulseDisplayFlag = value;
                    OnPropertyChanged(nameof(EncoderPulseDisplayFlag));
                }
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Used by every setter in this class. The null-conditional call makes it a no-op when
        /// nothing is subscribed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// パラメータファイルを生成するメソッド
        /// </summary>
        /// <param name="parameter">プロパティ値リスト</param>
        /// <param name="fileName">ファイル名</param>
        /// <exception cref="Exception"></exception>
        public static void CreateParametersFile(ChamonixParameters parameter, String fileName)
        {
            // The append flag is false, so an existing file is truncated as soon as it opens. If
            // building the text then throws, the file is left empty.
            StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8);
            try
            {
                // The whole file content is built in memory first and written with a single Write
                // call.
                string textToWrite = ChamonixParameters.GetPropertiesValueToString(parameter);
                writer.Write(textToWrite);
            }
            catch
            {
                throw;
            }
            finally
            {
                // The writer is closed in finally whether or not the write succeeded. The
                // exception is still passed up by the catch.
                writer.Close();
            }
        }

        /// <summary>
        /// パラメータファイルを読み込むメソッド
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>ChamonixParameter型、プロパティ値リスト</returns>
        /// <exception cref="Exception"></exception>
        public static ChamonixParameters ReadParametersFile(String fileName)
        {
            ChamonixParameters parameter = new ChamonixParameters();

            // A missing file is not an error: the caller gets an instance holding all the field
            // defaults.
            if (!File.Exists(fileName))
            {
                return parameter;
            }

            StreamReader reader = new StreamReader(fileName, Encoding.UTF8);
            const int PROPERTY_NAME = 0;
            const int PROPERTY_VALUE = 1;

            try
            {
                // Peek returns -1 at end of stream, so the loop reads every line, including blank
                // ones.
                while (reader.Peek() > -1)
                {

                    string? text = reader.ReadLine();
                    if (text != null)
                    {
                        string[] readData = text.Split(',');

                        // Split always yields at least one element, so index 0 exists. A blank
                        // line gives an empty name, which matches no property.
                        string propertyName = readData[PROPERTY_NAME];
                        string propertyValue = "";
                        List<string> propertyValueList = new List<string>();

                        // Example: "PortName,COM3" gives the single value "COM3", while
                        // "AxisNo,1,2,3,4,5,6" puts six strings in the list. A line with no comma
                        // leaves the value as "".
                        if (readData.Length == 2)
                        {
                            // プロパティ値が 1 つの場合
                            propertyValue = readData[PROPERTY_VALUE];
                        }
                        else if (readData.Length > 2)
                        {
                            // プロパティ値が 2 つ以上の場合
                            for (int i = PROPERTY_VALUE; i < readData.Length; i++)
                            {
                                propertyValueList.Add(readData[i]);
                            }
                        }

                        // プロパティ値をセットする
                        foreach (var propInfo in parameter.GetType().GetProperties())
                        {
                            // プロパティ名称が同じかどうか判定する
                            if (propInfo.Name == propertyName)
                            {
                                //データ型判定、プロパティ値に格納
                                if (propInfo.PropertyType == typeof(int))
                                {
                                    // int.Parse and double.Parse throw on bad text. The exception
                                    // leaves the method after the reader is closed, and the partly
                                    // loaded instance is discarded.
                                    int value = int.Parse(propertyValue);
                                    propInfo.SetValue(parameter, value);
                                }
                                else if (propInfo.PropertyType == typeof(char[]))
                                {
                                    //配列型（char[]）の場合は何もしない
                                }
                                else if (propInfo.PropertyType == typeof(string))
                                {
                                    // Assigning through SetValue runs the property setter, but the
                                    // new instance has no subscribers yet.
                                    propInfo.SetValue(parameter, propertyValue);
                                }
                                else if (propInfo.PropertyType == typeof(double))
                                {
                                    double value = double.Parse(propertyValue);
                                    propInfo.SetValue(parameter, value);
                                }
                                else if (propInfo.PropertyType == typeof(bool))
                                {
                                    // bool.Parse accepts the "True" and "False" text that
                                    // bool.ToString writes when saving.
                                    bool value = bool.Parse(propertyValue);
                                    propInfo.SetValue(parameter, value);
                                }
                                else if (propInfo.PropertyType == typeof(List<string>))
                                {
                                    // The list built from this line is assigned as is, becoming
                                    // the property's own list object.
                                    List<string> value = propertyValueList;
                                    propInfo.SetValue(parameter, value);
                                }
                                else if (propInfo.PropertyType == typeof(List<bool>))
                                {
                                    List<bool> value = propertyValueList.ConvertAll(
                                    delegate (string value)
                                    {
                                        return bool.TryParse(value, out bool result) ? result : false;
                                    });
                                    propInfo.SetValue(parameter, value);
                                }
                                else if (propInfo.PropertyType == typeof(List<int>))
                                {
                                    List<int> value = propertyValueList.ConvertAll(
                                    delegate (string value)
                                    {
                                        return int.TryParse(value, out int result) ? result : 0;
                                    });
                                    propInfo.SetValue(parameter, value);
                                }

                            }
                        }
                    }
                }
            }


            catch
            {
                throw;
            }
            finally
            {
                reader.Close();
            }

            return parameter;
        }
        /// <summary>
        /// プロパティ値をstringで返すメソッド
        /// </summary>
        /// <param name="parameter">プロパティ値リスト</param>
        /// <returns>stringでプロパティ値を返す</returns>
        /// <exception cref="Exception"></exception>
        public static string GetPropertiesValueToString(ChamonixParameters parameter)
        {
            // Reflection yields every public property, so adding a property adds a line to the
            // file with no other change. Properties whose value is null are left out.
            try
            {
                StringBuilder writerData = new StringBuilder();

                var properties = parameter.GetType().GetProperties();

                foreach (var propInfo in properties)
                {
                    object? value = propInfo.GetValue(parameter);
                    if (value != null)
                    {
                        // True only when the value's generic type definition is List<>. Those
                        // values are written as comma-separated items on one line.
                        var isGenericList = (value.GetType().IsGenericType && typeof(List<>).IsAssignableFrom(value.GetType().GetGenericTypeDefinition()));
                        if (isGenericList)
                        {
                            writerData.Append(propInfo.Name + ",");

                            var list = new List<string>();
                            foreach (var item in (System.Collections.IList)value)
                            {
                                // Each item is written with ToString. Bools become "True"/"False"
                                // and ints become digits, which the TryParse calls in
                                // ReadParametersFile accept.
                                list.Add(item.ToString());
                            }

                            string result = string.Join(",", list);

                            // Each line ends in "\r\n", which ReadLine strips when the file is
                            // read back.
                            writerData.Append(result + "\r\n");
                        }
                        else
                        {
                            writerData.Append(propInfo.Name + ",");
                            writerData.Append(value.ToString() + "\r\n");
                        }
                    }

                }

                return writerData.ToString();
            }
            catch
            {
                throw;
            }
        }
    }
}
