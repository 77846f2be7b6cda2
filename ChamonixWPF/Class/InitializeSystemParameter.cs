/*
 * Builds default system parameter lists for two controller models. Each entry is a number, a name
 * and an integer value made by CreateSystemParameter, and each call returns a new list.
 */
using System.Collections.Generic;

namespace ChamonixWPF.Class
{
    /// <summary>
    /// システムパラメータの初期値クラス
    /// </summary>
    internal class InitializeSystemParameter
    {
        /// <summary>
        /// CruxDシステムパラメータ初期生成用メソッド
        /// </summary>
        /// <returns>生成したシステムパラメータ</returns>
        public static List<RALNEZOBaseSystemParameter> InitializeCRUX()
        {
            try
            {
                // Twelve entries. The numbers are not contiguous (1, 2, 6 to 8, 21 to 23, 61, 66
                // to 68), so entries have to be found by No rather than by list position. Names
                // are stored exactly as written, including spaces and capitals.
                List<RALNEZOBaseSystemParameter> systemParameters = new()
                {
                   // No.  Name            Value
                    CreateSystemParameter(1,"ORG OFFSET",0),
                    CreateSystemParameter(2,"ORG TYPE",4),
                    CreateSystemParameter(6,"PM PRESCALE",0),
                    CreateSystemParameter(7,"PM ROTATE CHANGE",0),
                    CreateSystemParameter(8,"LIMIT SWAP",0),
                    CreateSystemParameter(21,"LIMIT LOGIC",0),
                    CreateSystemParameter(22,"NORG SIGNAL LOGIC",0),
                    CreateSystemParameter(23,"ORG SIGNAL LOGIC",0),
                    CreateSystemParameter(61,"EXCITATION",1),
                    CreateSystemParameter(66,"MICROSTEP SET",2),
                    CreateSystemParameter(67,"CURRENT",0),
                    CreateSystemParameter(68,"Jog Movement amount",2000),
                };
                return systemParameters;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// ARIESシステムパラメータ初期生成用メソッド
        /// </summary>
        /// <returns>生成したシステムパラメータ</returns>
        public static List<RALNEZOBaseSystemParameter> InitializeARIES()
        {
            try
            {
                // Forty entries, again with gaps in the numbering, ending with 99. Numbers shared
                // with the CRUX-D list (1, 2, 6, 7, 8, 21, 22, 23 and 61) carry the same values
                // here. Numbers 66 to 68 appear only in the CRUX-D list, and 3, 9 to 16, 31 to 63,
                // 65 and 99 only in this one.
                List<RALNEZOBaseSystemParameter> systemParameters = new()
                {
                   // No.	Name	Value
                    CreateSystemParameter(1,"ORG OFFSET",0),
                    CreateSystemParameter(2,"ORG TYPE",4),
                    CreateSystemParameter(3,"ORG SCAN SPEED",500),
                    CreateSystemParameter(6,"PM PRESCALE",0),
                    CreateSystemParameter(7,"PM ROTATE CHANGE",0),
                    CreateSystemParameter(8,"LIMIT SWAP",0),
                    CreateSystemParameter(9,"PM CLOCK",2),
                    CreateSystemParameter(10,"PM LOGIC",0),
                    CreateSystemParameter(11,"BACKLUSH PULSE",0),
                    CreateSystemParameter(12,"BACKLUSH TYPE",0),
                    CreateSystemParameter(13,"SOFT LIMIT SET",0),
                    CreateSystemParameter(14,"SOFT LIMIT POSITION+",134217727),
                    CreateSystemParameter(15,"SOFT LIMIT POSITION-",-134217728),
                    CreateSystemParameter(16,"TOP SPEED LIMIT",50000),
                    CreateSystemParameter(21,"LIMIT LOGIC",0),
                    CreateSystemParameter(22,"NORG SIGNAL LOGIC",0),
                    CreateSystemParameter(23,"ORG SIGNAL LOGIC",0),
                    CreateSystemParameter(31,"ENC MULTYPLICITY",4),
                    CreateSystemParameter(32,"ENC PRESCALE",0),
                    CreateSystemParameter(33,"ENC CALC NUM",1),
                    CreateSystemParameter(34,"ENC CALC DEN",1),
                    CreateSystemParameter(35,"ENC ROTATE CHANGE",0),
                    CreateSystemParameter(36,"ENC Z LOGIC",1),
                    CreateSystemParameter(37,"PM&ENC SYNC WRITE",1),
                    CreateSystemParameter(38,"ENC FILTER",0),
                    CreateSystemParameter(41,"FEEDBACK TYPE",0),
                    CreateSystemParameter(42,"PERMIT RANGE",1),
                    CreateSystemParameter(43,"RETRY COUNT",100),
                    CreateSystemParameter(44,"FEEDBACK WAIT TIME",100),
                    CreateSystemParameter(51,"TRIGGER SOURCE",0),
                    CreateSystemParameter(52,"TRIGGER EDGE",0),
                    CreateSystemParameter(53,"TRIGGER PM PITCH",1),
                    CreateSystemParameter(54,"TRIGGER ENC PITCH",1),
                    CreateSystemParameter(55,"TRIGGER PULSE WIDTH",3),
                    CreateSystemParameter(56,"TRIGGER LOGIC",0),
                    CreateSystemParameter(61,"EXCITATION",1),
                    CreateSystemParameter(62,"SERVO USED",0),
                    CreateSystemParameter(63,"ALARM VARID/INVARID",0),
                    CreateSystemParameter(65,"MICROSTEP SELECT",0),
                    CreateSystemParameter(99,"STOP TYPE",1),
                };
                return systemParameters;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// RALNEZOBaseSystemParameterを作成するメソッド
        /// </summary>
        /// <param name="no">パラメータNo</param>
        /// <param name="name">パラメータ名</param>
        /// <param name="value">パラメータ設定値</param>
        /// <returns></returns>
        public static RALNEZOBaseSystemParameter CreateSystemParameter(int no, string name, int value)
        {
            try
            {
                // Does no validation and no duplicate check on No; each call returns a new object.
                RALNEZOBaseSystemParameter systemParameter = new()
                {
                    No = no,
                    Name = name,
                    Value = value,
                };
                return systemParameter;
            }
            catch
            {
                throw;
            }
        }
    }
}
