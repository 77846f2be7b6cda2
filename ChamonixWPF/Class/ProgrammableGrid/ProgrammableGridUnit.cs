/*
 * Describes one unit of a grid program as a UnitType plus a list of string parameters whose
 * meaning depends on that type. Each typed getter reads one fixed parameter slot, but only for the
 * unit types that use it, and parses the text there, so the caller must already know the unit's
 * type. Every getter throws a bare Exception when called on a type it does not handle or when the
 * list is too short. int.Parse or double.Parse throw when the text is not a number in the current
 * culture. SetValue overwrites all three members from another unit and gives this instance its own
 * copy of the parameter list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChamonixWPF.Class.ProgrammableGrid
{
    /// <summary>
    /// No getter in this file reads the 700-range arrow values; the layout code assigns them to
    /// drawing cells.
    /// </summary>
    public enum UnitType
    {
        None = 0,
        Start = 100,
        End = 101,
        ForStart = 102,
        ForEnd = 103,
        IfStart = 104,
        IfEnd = 105,
        IfIOStart = 106,
        IfIOEnd = 107,
        TimeWait = 108,
        IOWait = 109,
        Jump = 110,
        CondWait = 111,
        IfElseStart = 112,
        IfElseEnd = 113,
        IfIOElseStart = 114,
        IfIOElseEnd = 115,
        MessageBoxWait = 120,
        APS = 500,
        RPS = 501,
        ORG = 502,
        STP = 503,
        BUSYWait = 504,
        WOT = 505,
        TFR = 506,
        AnyCommand = 600,
        DownArrow = 700,
        LeftArrow = 701,
        RightArrow = 702,
        UpArrow = 703,
        LShapeUpArrow = 720,
        LshapeLightArrow = 721,
    }

    public class ProgrammableGridUnit
    {
        public int UnitNo {  get; set; }

        public UnitType UnitType { get; set; }

        /// <summary>
        /// The new List copies the entries, so a later Add or Remove on either unit's list does not
        /// affect the other; a null unit, or a null Parameters on it, throws.
        /// </summary>
        public void SetValue(ProgrammableGridUnit unit)
        {
            UnitNo = unit.UnitNo;
            UnitType = unit.UnitType;
            this.Parameters = new List<string>(unit.Parameters);
        }

        #region For文(ForStart,ForEnd)

        /// <summary>
        /// Returns slot 0 for all ten paired block types (For, If, IfElse, IfIO and IfIOElse, start
        /// and end alike); the layout code turns this number into a list index with GetListNo. Any
        /// other type throws, including the None placeholder.
        /// </summary>
        public int GetStartUnitNo()
        {
            switch (UnitType)
            {
                case UnitType.ForStart:
                case UnitType.ForEnd:

                case UnitType.IfStart:
                case UnitType.IfEnd:

                case UnitType.IfElseStart:
                case UnitType.IfElseEnd:

                case UnitType.IfIOStart:
                case UnitType.IfIOEnd:

                case UnitType.IfIOElseStart:
                case UnitType.IfIOElseEnd:
                    if (Parameters.Count <= 0)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[0]);
            }
            throw new Exception();
        }

        /// <summary>
        /// Covers the same ten types as GetStartUnitNo but reads slot 1, so the unit needs at least
        /// two parameters.
        /// </summary>
        public int GetEndUnitNo()
        {
            switch (UnitType)
            {
                case UnitType.ForStart:
                case UnitType.ForEnd:

                case UnitType.IfStart:
                case UnitType.IfEnd:

                case UnitType.IfElseStart:
                case UnitType.IfElseEnd:

                case UnitType.IfIOStart:
                case UnitType.IfIOEnd:

                case UnitType.IfIOElseStart:
                case UnitType.IfIOElseEnd:
                    if (Parameters.Count <= 1)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[1]);
            }
            throw new Exception();
        }

        /// <summary>
        /// Only For start and end units are accepted; slot 2 needs at least three entries, for
        /// example ["5", "9", "3"] returns 3.
        /// </summary>
        public int GetTimes()
        {
            switch (UnitType)
            {
                case UnitType.ForStart:
                case UnitType.ForEnd:
                    if (Parameters.Count <= 2)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[2]);
            }
            throw new Exception();
        }

        #endregion

        #region If文(IfStart,IfElseStart,IfEnd,IfElseEnd)
        /// <summary>
        /// Reads slot 2 for plain If and IfElse units. The IO variants keep GetIONo in this same
        /// slot, so asking an IO unit for this value throws rather than returning a number of
        /// another meaning.
        /// </summary>
        public int GetValue1()
        {
            switch (UnitType)
            {
                case UnitType.IfStart:
                case UnitType.IfEnd:
                case UnitType.IfElseStart:
                case UnitType.IfElseEnd:
                    if (Parameters.Count <= 2)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[2]);
            }
            throw new Exception();
        }

        /// <summary>
        /// Reads slot 3 and needs four entries; for the IO variants GetCompValue reads this slot
        /// instead.
        /// </summary>
        public int GetValue2()
        {
            switch (UnitType)
            {
                case UnitType.IfStart:
                case UnitType.IfEnd:
                case UnitType.IfElseStart:
                case UnitType.IfElseEnd:
                    if (Parameters.Count <= 3)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[3]);
            }
            throw new Exception();
        }

        #endregion

        #region If IO文(IfIOStart,IfIOElseStart,IfIOEnd,IfIOElseEnd)

        /// <summary>
        /// Reads slot 2 for the four IO block types only.
        /// </summary>
        public int GetIONo()
        {
            switch (UnitType)
            {
                case UnitType.IfIOStart:
                case UnitType.IfIOEnd:
                case UnitType.IfIOElseStart:
                case UnitType.IfIOElseEnd:
                    if (Parameters.Count <= 2)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[2]);
            }
            throw new Exception();
        }

        /// <summary>
        /// Reads slot 3 for the IO block types and needs four entries.
        /// </summary>
        public int GetCompValue()
        {
            switch (UnitType)
            {
                case UnitType.IfIOStart:
                case UnitType.IfIOEnd:
                case UnitType.IfIOElseStart:
                case UnitType.IfIOElseEnd:
                    if (Parameters.Count <= 3)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[3]);
            }
            throw new Exception();
        }
        #endregion

        #region Wait文(TimeWait,IOWait,CondWait)

        /// <summary>
        /// TimeWait keeps its single value in slot 0.
        /// </summary>
        public int GetmSec()
        {
            switch (UnitType)
            {
                case UnitType.TimeWait:
                    if (Parameters.Count <= 0)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[0]);
            }
            throw new Exception();
        }

        /// <summary>
        /// IOWait keeps the IO number in slot 0 and the second value, read by GetWaitIOValue, in
        /// slot 1.
        /// </summary>
        public int GetWaitIONo()
        {
            switch (UnitType)
            {
                case UnitType.IOWait:
                    if (Parameters.Count <= 0)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[0]);
            }

            throw new Exception();
        }
        public int GetWaitIOValue()
        {
            switch (UnitType)
            {
                case UnitType.IOWait:
                    if (Parameters.Count <= 1)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[1]);
            }

            throw new Exception();
        }

        /// <summary>
        /// Returns slot 0 of a Jump unit as stored; nothing here checks that such a unit number
        /// exists.
        /// </summary>
        public int GetJumpUnitNo()
        {
            switch (UnitType)
            {
                case UnitType.Jump:
                    if (Parameters.Count <= 0)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[0]);
            }
            throw new Exception();
        }

        /// <summary>
        /// CondWait holds two values, slot 0 read here and slot 1 read by GetWaitValue2.
        /// </summary>
        public int GetWaitValue1()
        {
            switch (UnitType)
            {
                case UnitType.CondWait:
                    if (Parameters.Count <= 0)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[0]);
            }

            throw new Exception();
        }

        public int GetWaitValue2()
        {
            switch (UnitType)
            {
                case UnitType.CondWait:
                    if (Parameters.Count <= 1)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[1]);
            }

            throw new Exception();
        }

        #endregion

        #region XYZ移動文(APS,RPS,STP,ORG,BUSYWait)

        /// <summary>
        /// Reads slot 0 for all five motion types; for STP and BUSYWait no getter here reads any
        /// further slot.
        /// </summary>
        public int GetAxisNo()
        {
            switch (UnitType)
            {
                case UnitType.APS:
                case UnitType.RPS:
                case UnitType.STP:
                case UnitType.ORG:
                case UnitType.BUSYWait:
                    if (Parameters.Count <= 0)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[0]);
            }

            throw new Exception();
        }

        /// <summary>
        /// Reads slot 1 for APS, RPS and ORG only.
        /// </summary>
        public int GetSpeedTableNo()
        {
            switch (UnitType)
            {
                case UnitType.APS:
                case UnitType.RPS:
                case UnitType.ORG:
                    if (Parameters.Count <= 1)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[1]);
            }
            throw new Exception();
        }

        /// <summary>
        /// Slot 2 is parsed as a double, so its decimal separator follows the current culture. ORG
        /// is excluded here, but GetCompletedWait still reads ORG's slot 3, so an ORG unit needs
        /// four entries and its slot 2 is not read by any getter here.
        /// </summary>
        public double GetPosition()
        {
            switch (UnitType)
            {
                case UnitType.APS:
                case UnitType.RPS:
                    if (Parameters.Count <= 2)
                    {
                        throw new Exception();
                    }
                    return double.Parse(Parameters[2]);
            }
            throw new Exception();
        }

        /// <summary>
        /// Reads slot 3 for APS, RPS and ORG, so the unit needs four entries.
        /// </summary>
        public int GetCompletedWait()
        {
            switch (UnitType)
            {
                case UnitType.APS:
                case UnitType.RPS:
                case UnitType.ORG:
                    if (Parameters.Count <= 3)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[3]);
            }
            throw new Exception();
        }
        #endregion

        #region I/O文(WOT,TFR)

        /// <summary>
        /// WOT keeps the output number in slot 0 and, for GetOutValue, the value in slot 1.
        /// </summary>
        public int GetOutIONo()
        {
            switch (UnitType)
            {
                case UnitType.WOT:
                    if (Parameters.Count <= 0)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[0]);
            }
            throw new Exception();
        }

        public int GetOutValue()
        {
            switch (UnitType)
            {
                case UnitType.WOT:
                    if (Parameters.Count <= 1)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[1]);
            }
            throw new Exception();
        }

        /// <summary>
        /// TFR has a single slot, slot 0.
        /// </summary>
        public int GetTriggerPulseWidth()
        {
            switch (UnitType)
            {
                case UnitType.TFR:
                    if (Parameters.Count <= 0)
                    {
                        throw new Exception();
                    }
                    return int.Parse(Parameters[0]);
            }
            throw new Exception();
        }
        #endregion

        #region Any文
        /// <summary>
        /// Returns slot 0 as raw text without parsing, so no number format is enforced.
        /// </summary>
        public string GetAnyCommand()
        {
            switch (UnitType)
            {
                case UnitType.AnyCommand:
                    if (Parameters.Count <= 0)
                    {
                        throw new Exception();
                    }
                    return Parameters[0];
            }
            throw new Exception();
        }
        #endregion
        /// <summary>
        /// Starts empty, so every getter throws until parameters are added.
        /// </summary>
        public List<string> Parameters { get; set; } = new List<string>();
    }
}
