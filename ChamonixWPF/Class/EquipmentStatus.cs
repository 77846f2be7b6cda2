/*
 * Parses a controller's tab-separated identification reply into an equipment name and a version
 * string.
 */
using System;
using System.Linq;

namespace ChamonixWPF.Class
{
    /// <summary>
    /// 装置情報
    /// </summary>
    public class EquipmentStatus
    {
        /// <summary>
        /// 装置名
        /// </summary>
        public EquipmentName Name { set; get; }
        /// <summary>
        /// バージョン情報
        /// </summary>
        public string Version { set; get; } = string.Empty;

        /// <summary>
        /// 装置情報確認メソッド　装置情報を確認して更新する
        /// </summary>
        /// <param name="text">コントローラーから受け取った文字列</param>
        public void SetEquipmentStatus(string text)
        {
            try
            {
                // Field 0 is the result code, field 1 the echoed command, and the later fields the
                // payload. Only a C reply whose command field contains IDN changes anything; E, W
                // and any other code leave Name and Version as they were.
                string[] result = text.Replace("\r\n", "").Split("\t");
                switch (result[0])
                {
                    //コマンド正常終了
                    case "C":
                        //IDN確認
                        if (result[1].Contains("IDN"))
                        {
                            switch (result[2])
                            {
                                //ARIES
                                case "ARIES":
                                    Name = EquipmentName.ARIES;
                                    // Fields 3 to 5 are joined without separators; for example,
                                    // the fields 1, 2 and 3 give 123. A reply with too few fields
                                    // throws, and the exception is passed on to the caller.
                                    Version = result[3] + result[4] + result[5];
                                    break;
                                //CRUXD
                                case "CRUX-D":
                                    Name = EquipmentName.CRUX_D;
                                    Version = result[3];
                                    break;
                                default:
                                    // Any other model sets Unknown with version "0".
                                    Name = EquipmentName.Unknown;
                                    Version = "0";
                                    break;
                            }
                        }
                        break;
                    //コマンド異常終了
                    case "E":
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
