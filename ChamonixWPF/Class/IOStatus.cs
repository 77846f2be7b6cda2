/*
 * Holds eight input and eight output bits and raises PropertyChanged whenever one of them changes
 * value. SetIOStatus parses a tab-separated RIN or ROT reply and sets the matching eight bits. The
 * copy constructor lets a caller take a snapshot, fill it from replies and copy the bits back, so
 * events on the original fire only for bits that actually changed.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace ChamonixWPF.Class
{
    /// <summary>
    /// IO情報クラス
    /// </summary>
    public class IOStatus : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the sixteen bits; all start false.
        /// </summary>
        private bool _input0 = false;
        private bool _input1 = false;
        private bool _input2 = false;
        private bool _input3 = false;
        private bool _input4 = false;
        private bool _input5 = false;
        private bool _input6 = false;
        private bool _input7 = false;
        private bool _output0 = false;
        private bool _output1 = false;
        private bool _output2 = false;
        private bool _output3 = false;
        private bool _output4 = false;
        private bool _output5 = false;
        private bool _output6 = false;
        private bool _output7 = false;

        /// <summary>
        /// Input0ステータス
        /// </summary>
        public bool Input0
        {
            get
            {
                return _input0;
            }
            // Set from field 2 of a RIN reply and by the copy constructor. The guard below skips
            // the event when the value is unchanged, so repeated polling of the same state raises
            // nothing.
            set
            {
                if (_input0 != value)
                {
                    _input0 = value;
                    OnPropertyChanged(nameof(Input0)); // PropertyChanged イベントを発生させる
                }
            }
        }
        /// <summary>
        /// Input１ステータス
        /// </summary>
        public bool Input1
        {
            get
            {
                return _input1;
            }
            // Set from field 3 of a RIN reply.
            set
            {
                if (_input1 != value)
                {
                    _input1 = value;
                    OnPropertyChanged(nameof(Input1)); // PropertyChanged イベントを発生させる
                }
            }
        }
        /// <summary>
        /// Input2ステータス
        /// </summary>
        public bool Input2
        {
            get
            {
                return _input2;
            }
            // Set from field 4 of a RIN reply.
            set
            {
                if (_input2 != value)
                {
                    _input2 = value;
                    OnPropertyChanged(nameof(Input2)); // PropertyChanged イベントを発生させる
                }
            }
        }
        /// <summary>
        /// Input3ステータス
        /// </summary>
        public bool Input3
        {
            get
            {
                return _input3;
            }
            // Set from field 5 of a RIN reply.
            set
            {
                if (_input3 != value)
                {
                    _input3 = value;
                    OnPropertyChanged(nameof(Input3)); // PropertyChanged イベントを発生させる
                }
            }
        }

        /// <summary>
        /// Input4ステータス
        /// </summary>
        public bool Input4
        {
            get
            {
                return _input4;
            }
            // Set from field 6 of a RIN reply.
            set
            {
                if (_input4 != value)
                {
                    _input4 = value;
                    OnPropertyChanged(nameof(Input4)); // PropertyChanged イベントを発生させる
                }
            }
        }
        /// <summary>
        /// Input5ステータス
        /// </summary>
        public bool Input5
        {
            get
            {
                return _input5;
            }
            // Set from field 7 of a RIN reply.
            set
            {
                if (_input5 != value)
                {
                    _input5 = value;
                    OnPropertyChanged(nameof(Input5)); // PropertyChanged イベントを発生させる
                }
            }
        }
        /// <summary>
        /// Input6ステータス
        /// </summary>
        public bool Input6
        {
            get
            {
                return _input6;
            }
            // Set from field 8 of a RIN reply.
            set
            {
                if (_input6 != value)
                {
                    _input6 = value;
                    OnPropertyChanged(nameof(Input6)); // PropertyChanged イベントを発生させる
                }
            }
        }

        /// <summary>
        /// Input7ステータス
        /// </summary>
        public bool Input7
        {
            get
            {
                return _input7;
            }
            // Set from field 9 of a RIN reply, the last field that parser reads.
            set
            {
                if (_input7 != value)
                {
                    _input7 = value;
                    OnPropertyChanged(nameof(Input7)); // PropertyChanged イベントを発生させる
                }
            }
        }

        /// <summary>
        /// Output0ステータス
        /// </summary>
        public bool Output0
        {
            get
            {
                return _output0;
            }
            // Set from field 2 of a ROT reply, using the same change guard as the inputs.
            set
            {
                if (_output0 != value)
                {
                    _output0 = value;
                    OnPropertyChanged(nameof(Output0)); // PropertyChanged イベントを発生させる
                }
            }
        }
        /// <summary>
        /// Output1ステータス
        /// </summary>
        public bool Output1
        {
            get
            {
                return _output1;
            }
            // Set from field 3 of a ROT reply.
            set
            {
                if (_output1 != value)
                {
                    _output1 = value;
                    OnPropertyChanged(nameof(Output1)); // PropertyChanged イベントを発生させる
                }
            }
        }
        /// <summary>
        /// Output2ステータス
        /// </summary>
        public bool Output2
        {
            get
            {
                return _output2;
            }
            // Set from field 4 of a ROT reply.
            set
            {
                if (_output2 != value)
                {
                    _output2 = value;
                    OnPropertyChanged(nameof(Output2)); // PropertyChanged イベントを発生させる
                }
            }
        }
        /// <summary>
        /// Output3ステータス
        /// </summary>
        public bool Output3
        {
            get
            {
                return _output3;
            }
            // Set from field 5 of a ROT reply.
            set
            {
                if (_output3 != value)
                {
                    _output3 = value;
                    OnPropertyChanged(nameof(Output3)); // PropertyChanged イベントを発生させる
                }
            }
        }

        /// <summary>
        /// Output4ステータス
        /// </summary>
        public bool Output4
        {
            get
            {
                return _output4;
            }
            // Set from field 6 of a ROT reply.
            set
            {
                if (_output4 != value)
                {
                    _output4 = value;
                    OnPropertyChanged(nameof(Output4)); // PropertyChanged イベントを発生させる
                }
            }
        }
        /// <summary>
        /// Output5ステータス
        /// </summary>
        public bool Output5
        {
            get
            {
                return _output5;
            }
            // Set from field 7 of a ROT reply.
            set
            {
                if (_output5 != value)
                {
                    _output5 = value;
                    OnPropertyChanged(nameof(Output5)); // PropertyChanged イベントを発生させる
                }
            }
        }
        /// <summary>
        /// Output6ステータス
        /// </summary>
        public bool Output6
        {
            get
            {
                return _output6;
            }
            // Set from field 8 of a ROT reply.
            set
            {
                if (_output6 != value)
                {
                    _output6 = value;
                    OnPropertyChanged(nameof(Output6)); // PropertyChanged イベントを発生させる
                }
            }
        }

        /// <summary>
        /// Output7ステータス
        /// </summary>
        public bool Output7
        {
            get
            {
                return _output7;
            }
            // Set from field 9 of a ROT reply.
            set
            {
                if (_output7 != value)
                {
                    _output7 = value;
                    OnPropertyChanged(nameof(Output7)); // PropertyChanged イベントを発生させる
                }
            }
        }

        /// <summary>
        /// Leaves all sixteen bits false and raises no events.
        /// </summary>
        public IOStatus()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="iOStatus">コピー要素</param>
        public IOStatus(IOStatus iOStatus)
        {
            // Copies through the setters. No handler can be attached while the object is still
            // being constructed, so the copy raises no events. A null argument throws here.
            Input0 = iOStatus.Input0;
            Input1 = iOStatus.Input1;
            Input2 = iOStatus.Input2;
            Input3 = iOStatus.Input3;
            Input4 = iOStatus.Input4;
            Input5 = iOStatus.Input5;
            Input6 = iOStatus.Input6;
            Input7 = iOStatus.Input7;
            Output0 = iOStatus.Output0;
            Output1 = iOStatus.Output1;
            Output2 = iOStatus.Output2;
            Output3 = iOStatus.Output3;
            Output4 = iOStatus.Output4;
            Output5 = iOStatus.Output5;
            Output6 = iOStatus.Output6;
            Output7 = iOStatus.Output7;
        }

        /// <summary>
        /// INotifyPropertyChanged インターフェイスの実装
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// PropertyChanged イベントを発生させるメソッド
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Events are raised on whichever thread sets the property; for the polling loop that
            // is its worker thread. With no subscribers nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 受け取った文字列をboolに変えるメソッド
        /// </summary>
        /// <param name="status">コントローラから受け取った"0"か"1"</param>
        /// <returns>boolに変換した内容</returns>
        private static bool ConvertBoolStatus(string status)
        {
            try
            {
                // Only the exact text "1" maps to true. Any other text, including "0" or " 1" with
                // a leading space, gives false.
                if (status == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// IOの状態を確認するメソッド
        /// </summary>
        public void SetIOStatus(string text)
        {
            try
            {
                // Uses the same layout as the other parsers: result code, echoed command, then one
                // field per bit from 0 to 7. Example: C, RIN, 1, 0, 0, 0, 0, 0, 0, 1 sets Input0
                // and Input7 true and the others false. A reply with fewer than ten fields throws
                // after the earlier bits in that branch have already been set.
                string[] result = text.Replace("\r\n", "").Split("\t");
                switch (result[0])
                {
                    //コマンド正常終了
                    case "C":
                        //RIN	.IN状態確認
                        if (result[1].Contains("RIN"))
                        {
                            Input0 = ConvertBoolStatus(result[2]);
                            Input1 = ConvertBoolStatus(result[3]);
                            Input2 = ConvertBoolStatus(result[4]);
                            Input3 = ConvertBoolStatus(result[5]);
                            Input4 = ConvertBoolStatus(result[6]);
                            Input5 = ConvertBoolStatus(result[7]);
                            Input6 = ConvertBoolStatus(result[8]);
                            Input7 = ConvertBoolStatus(result[9]);
                        }//ROT	.OUT状態確認
                        else if (result[1].Contains("ROT"))
                        {
                            Output0 = ConvertBoolStatus(result[2]);
                            Output1 = ConvertBoolStatus(result[3]);
                            Output2 = ConvertBoolStatus(result[4]);
                            Output3 = ConvertBoolStatus(result[5]);
                            Output4 = ConvertBoolStatus(result[6]);
                            Output5 = ConvertBoolStatus(result[7]);
                            Output6 = ConvertBoolStatus(result[8]);
                            Output7 = ConvertBoolStatus(result[9]);
                        }
                        break;
                    //コマンド異常終了
                    case "E":
                        // Error and unconfirmed replies leave every bit as it was.
                        break;
                    //未確認応答
                    case "W":
                        break;
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
