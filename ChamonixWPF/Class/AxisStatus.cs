/*
 * Holds the live state of one motion axis for WPF binding: raw motor and encoder pulse counts, six
 * status flags, and for each counter a scale factor, an offset and a number of decimal places.
 * Every setter stores and raises PropertyChanged only when the new value differs. It also raises
 * the event for each computed property that reads the changed value, so bound formatted text
 * refreshes with it. SetAxisStatus splits a tab-separated reply line into fields. It chooses the
 * fields to update from the first field and the text of the second. The copy constructor replays
 * another instance's values through the same setters.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace ChamonixWPF.Class
{
    public class AxisStatus : INotifyPropertyChanged
    {

        private int _axisNo;
        private string _axisName = string.Empty;
        /// <summary>
        /// This field is public, so assigning it directly changes MotorPulse without raising any
        /// PropertyChanged event. Only the MotorPulse setter notifies.
        /// </summary>
        public double _motorPulse;
        private double _encoderPulse;
        private bool _busy;
        private bool _emergency;
        private bool _norg;
        private bool _org;
        private bool _cwLimit;
        private bool _ccwLimit;    
        /// <summary>
        /// A default of 1 makes MotorPulseWithResolution equal the raw pulse count until a scale is
        /// set.
        /// </summary>
        private double _motorResolution = 1;
        /// <summary>
        /// Used as the precision of the "F" format string, so 3 gives text such as "12.500".
        /// </summary>
        private int _motorPulseDecimalPlaces = 3;
        private double _encoderResolution = 1;
        private int _encoderPulseDecimalPlaces = 3;
        /// <summary>
        /// Public like _motorPulse: writing it directly skips the notification that
        /// MotorPulseOffset raises for the formatted text.
        /// </summary>
        public double _motorPulseOffset;
        private double _encoderPulseOffset;
        public int AxisNo
        {
            get { return _axisNo; }
            set
            {
                if (_axisNo != value)
                {
                    _axisNo = value;
                    OnPropertyChanged(nameof(AxisNo));
                }
            }
        }
        public string AxisName
        {
            get
            {
                return _axisName;
            }
            set
            {
                if (_axisName != value)
                {
                    _axisName = value;
                    OnPropertyChanged(nameof(AxisName));
                }
            }
        }
        public double MotorPulse
        {
            get { return _motorPulse; }
            set
            {
                // Doubles are compared exactly, so any change, however small, notifies. Repeated
                // writes of the same reading notify nothing.
                if (_motorPulse != value)
                {
                    _motorPulse = value;
                    OnPropertyChanged(nameof(MotorPulse));
                    // Both computed properties read _motorPulse, so bindings to them need their
                    // own change events.
                    OnPropertyChanged(nameof(MotorPulseWithResolution));
                    OnPropertyChanged(nameof(MotorPulseWithResolutionFormatted));
                }
            }
        }

        public double EncoderPulse
        {
            get { return _encoderPulse; }
            set
            {
                if (_encoderPulse != value)
                {
                    _encoderPulse = value;
                    OnPropertyChanged(nameof(EncoderPulse));
                    OnPropertyChanged(nameof(EncoderPulseWithResolution));
                    OnPropertyChanged(nameof(EncoderPulseWithResolutionFormatted));
                }
            }
        }

        public bool BUSY
        {
            get { return _busy; }
            set
            {
                if (_busy != value)
                {
                    _busy = value;
                    OnPropertyChanged(nameof(BUSY));
                }
            }
        }

        public bool EMERGENCY
        {
            get { return _emergency; }
            set
            {
                if (_emergency != value)
                {
                    _emergency = value;
                    OnPropertyChanged(nameof(EMERGENCY));
                }
            }
        }

        public bool NORG
        {
            get { return _norg; }
            set
            {
                if (_norg != value)
                {
                    _norg = value;
                    OnPropertyChanged(nameof(NORG));
                }
            }
        }

        public bool ORG
        {
            get { return _org; }
            set
            {
                if (_org != value)
                {
                    _org = value;
                    OnPropertyChanged(nameof(ORG));
                }
            }
        }

        public bool CWLimit
        {
            get { return _cwLimit; }
            set
            {
                if (_cwLimit != value)
                {
                    _cwLimit = value;
                    OnPropertyChanged(nameof(CWLimit));
                }
            }
        }

        public bool CCWLimit
        {
            get { return _ccwLimit; }
            set
            {
                if (_ccwLimit != value)
                {
                    _ccwLimit = value;
                    OnPropertyChanged(nameof(CCWLimit));
                }
            }
        }

        /// <summary>
        /// Changing the scale alters the scaled and formatted values, so both are announced along
        /// with the property itself.
        /// </summary>
        public double MotorResolution
        {
            get { return _motorResolution; }
            set
            {
                if (_motorResolution != value)
                {
                    _motorResolution = value;
                    OnPropertyChanged(nameof(MotorResolution));
                    OnPropertyChanged(nameof(MotorPulseWithResolution));
                    OnPropertyChanged(nameof(MotorPulseWithResolutionFormatted));
                }
            }
        }

        /// <summary>
        /// Example: 1000 pulses at resolution 0.01 gives 10. The offset is not included here, only
        /// in the formatted text.
        /// </summary>
        public double MotorPulseWithResolution
        {
            get
            {
                return _motorPulse * _motorResolution;
            }
        }

        public int MotorPulseDecimalPlaces
        {
            get { return _motorPulseDecimalPlaces; }
            set
            {
                if (_motorPulseDecimalPlaces != value)
                {
                    _motorPulseDecimalPlaces = value;
                    OnPropertyChanged(nameof(MotorPulseDecimalPlaces));
                    OnPropertyChanged(nameof(MotorPulseWithResolutionFormatted));
                }
            }
        }

        /// <summary>
        /// The offset is added after scaling, so it is in scaled units. Example: 1000 × 0.01 + 2.5
        /// with 3 places gives "12.500".
        /// </summary>
        public string MotorPulseWithResolutionFormatted
        {
            get
            {
                return (MotorPulseWithResolution + MotorPulseOffset).ToString($"F{MotorPulseDecimalPlaces}");
            }
        }

        public double EncoderResolution
        {
            get { return _encoderResolution; }
            set
            {
                if (_encoderResolution != value)
                {
                    _encoderResolution = value;
                    OnPropertyChanged(nameof(EncoderResolution));
                    OnPropertyChanged(nameof(EncoderPulseWithResolution));
                    OnPropertyChanged(nameof(EncoderPulseWithResolutionFormatted));
                }
            }
        }

        public double EncoderPulseWithResolution
        {
            get
            {
                return _encoderPulse * _encoderResolution;
            }
        }

        public int EncoderPulseDecimalPlaces
        {
            get { return _encoderPulseDecimalPlaces; }
            set
            {
                if (_encoderPulseDecimalPlaces != value)
                {
                    _encoderPulseDecimalPlaces = value;
                    OnPropertyChanged(nameof(EncoderPulseDecimalPlaces));
                    OnPropertyChanged(nameof(EncoderPulseWithResolutionFormatted));
                }
            }
        }

        /// <summary>
        /// Same scheme as the motor text: (encoder pulses × EncoderResolution + EncoderPulseOffset)
        /// with EncoderPulseDecimalPlaces digits.
        /// </summary>
        public string EncoderPulseWithResolutionFormatted
        {
            get
            {
                return (EncoderPulseWithResolution + EncoderPulseOffset).ToString($"F{EncoderPulseDecimalPlaces}");
            }
        }

        /// <summary>
        /// Only the formatted text includes the offset, so MotorPulseWithResolution is not
        /// re-announced here.
        /// </summary>
        public double MotorPulseOffset
        {
            get { return _motorPulseOffset; }
            set
            {
                if (_motorPulseOffset != value)
                {
                    _motorPulseOffset = value;
                    OnPropertyChanged(nameof(MotorPulseOffset));
                    OnPropertyChanged(nameof(MotorPulseWithResolutionFormatted));
                }
            }
        }
        public double EncoderPulseOffset
        {
            get { return _encoderPulseOffset; }
            set
            {
                if (_encoderPulseOffset != value)
                {
                    _encoderPulseOffset = value;
                    OnPropertyChanged(nameof(EncoderPulseOffset));
                    OnPropertyChanged(nameof(EncoderPulseWithResolutionFormatted));
                }
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// With no subscribers the null-conditional call does nothing, so setters work before any
        /// binding attaches.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region その他
        public AxisStatus()
        {
        }

        /// <summary>
        /// Values pass through the setters, but the new object has no subscribers yet, so those
        /// notifications reach no one.
        /// </summary>
        public AxisStatus(AxisStatus status)
        {
           this.AxisNo = status.AxisNo;
           this.AxisName = status.AxisName;
           this.MotorPulse = status.MotorPulse;
           this.EncoderPulse = status.EncoderPulse;
           this.BUSY = status.BUSY;
           this.NORG = status.NORG;
           this.ORG = status.ORG;
           this.CWLimit = status.CWLimit;
           this.CCWLimit = status.CCWLimit;
           this.EMERGENCY = status.EMERGENCY;
           this.MotorResolution = status.MotorResolution;
           this.MotorPulseDecimalPlaces = status.MotorPulseDecimalPlaces;
           this.MotorPulseOffset = status.MotorPulseOffset;
           this.EncoderResolution = status.EncoderResolution;
           this.EncoderPulseDecimalPlaces = status.EncoderPulseDecimalPlaces;
           this.EncoderPulseOffset = status.EncoderPulseOffset;
        }

        /// <summary>
        /// True only for exactly "1". Text such as "01", " 1" or "true" gives false, and null also
        /// gives false rather than throwing.
        /// </summary>
        private static bool ConvertBoolStatus(string status)
        {
            try
            {
                if (status == "1")
                {
                    return true;
                }
                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Non-numeric text makes int.Parse throw FormatException, which the catch rethrows. Codes
        /// 1 and 2 count as busy; 0 and 3 do not.
        /// </summary>
        private static bool ConvertBUSYForARIES(string text)
        {
            try
            {
                return (int.Parse(text) == 1 || int.Parse(text) == 2);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The same field also feeds ConvertNORGForARIES. Together they read it as two flags: 3
        /// sets both, 2 sets only ORG, 1 sets only NORG, 0 sets neither.
        /// </summary>
        private static bool ConvertORGForARIES(string text)
        {
            try
            {
                return (int.Parse(text) == 3 || int.Parse(text) == 2);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Counterpart of ConvertORGForARIES: true for 3 or 1. For example, "1" gives NORG true and
        /// ORG false.
        /// </summary>
        private static bool ConvertNORGForARIES(string text)
        {
            try
            {
                return (int.Parse(text) == 3 || int.Parse(text) == 1);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same code table as the ORG flag: 3 or 2 means true. ConvertCCWForARIES reads
        /// the same field with 3 or 1.
        /// </summary>
        private static bool ConvertCWForARIES(string text)
        {
            try
            {
                return (int.Parse(text) == 3 || int.Parse(text) == 2);
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Example: "1" gives CCWLimit true and CWLimit false; "3" sets both limits.
        /// </summary>
        private static bool ConvertCCWForARIES(string text)
        {
            try
            {
                return (int.Parse(text) == 3 || int.Parse(text) == 1);
            }
            catch
            {
                throw;
            }
        }
        public void SetAxisStatus(string text)
        {
            try
            {
                // Every "\r\n" pair is removed before splitting, but a lone "\r" or "\n" stays
                // inside the last field. Example: "C\tRDP\t1500\r\n" becomes ["C", "RDP", "1500"].
                var textArray = text.Replace("\r\n", "").Split("\t");
                SetAxisStatus(textArray);
                return;
            }
            catch
            {
                throw;
            }


        }

        /// <summary>
        /// A first field of "C" with fewer than two fields throws IndexOutOfRangeException, which
        /// is rethrown. Fields that fail to parse leave the current values unchanged, except in the
        /// ARIES converters, which throw.
        /// </summary>
        public void SetAxisStatus(string[] strings)
        {
            try
            {
                switch (strings[0])
                {
                    case "C":
                        // Any second field containing "STR" is a status reply. The field count
                        // then selects the layout.
                        if (strings[1].Contains("STR"))
                        {
                            switch (strings.Length)
                            {
                                // Fields 2 to 5 are read. Field 3 is a plain "1" flag, field 4
                                // yields both ORG and NORG, and field 5 yields both limits.
                                // EMERGENCY comes only from this layout or the 4-field one.
                                case 8: //ステータス30種（ステータスを要求すると15種と同じ表示となる）
                                    BUSY = ConvertBUSYForARIES(strings[2]);
                                    EMERGENCY = ConvertBoolStatus(strings[3]);
                                    ORG = ConvertORGForARIES(strings[4]);
                                    NORG = ConvertNORGForARIES(strings[4]);
                                    CWLimit = ConvertCWForARIES(strings[5]);
                                    CCWLimit = ConvertCCWForARIES(strings[5]);
                                    break;
                                case 7: //ステータス15種
                                    // Each flag has its own "1"/"0" field. Note the order: field 5
                                    // is CCWLimit and field 6 is CWLimit.
                                    BUSY = ConvertBoolStatus(strings[2]);
                                    ORG = ConvertBoolStatus(strings[3]);
                                    NORG = ConvertBoolStatus(strings[4]);
                                    CCWLimit = ConvertBoolStatus(strings[5]);
                                    CWLimit = ConvertBoolStatus(strings[6]);
                                    break;
                                // Only EMERGENCY is updated, from field 2. Any other field count
                                // changes nothing.
                                case 4:
                                    EMERGENCY = ConvertBoolStatus(strings[2]);
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            // "RDP" is tested before "RDE", so a second field containing both
                            // updates the motor count only.
                            if (strings[1].Contains("RDP"))
                            {
                                // TryParse failure leaves MotorPulse unchanged instead of
                                // throwing.
                                if (double.TryParse(strings[2], out var motorPulse))
                                {
                                    MotorPulse = motorPulse;
                                }
                            }
                            else
                            {
                                if (strings[1].Contains("RDE") && double.TryParse(strings[2], out var encoderPulse))
                                {
                                    EncoderPulse = encoderPulse;
                                }
                            }
                        }

                        break;
                    // Replies whose first field is "E", "W" or anything else leave all state
                    // unchanged.
                    case "E":
                        break;

                    case "W":
                        break;


                    default:
                        break;

                }
                return;
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
