/*
 * Builds the default speed tables for two controller models as new lists of
 * RALNEZOBaseSpeedParameter. Each row is made by CreateSpeedParameter from a table number, start
 * and top speed, two ramp values and a type.
 */
using System;
using System.Collections.Generic;

namespace ChamonixWPF.Class
{
    /// <summary>
    /// Holds no state. Every call returns a new list, so a caller can edit its table without
    /// affecting one returned by another call.
    /// </summary>
    internal class InitializeSpeedParameter
    {
        /// <summary>
        /// CruxD速度データ初期生成用メソッド
        /// </summary>
        /// <returns>生成した速度テーブルデータ</returns>
        public static List<RALNEZOBaseSpeedParameter> InitializeCRUX()
        {
            try
            {
                // Ten rows numbered 0 to 9, so SpeedTableNo equals the list index. Row 0 uses type
                // 1 with equal start and top speeds. Rows 1 to 9 raise the top speed by 1000 and
                // both ramp values by 4 per row; for example, row 3 is 4000 with ramps of 28.
                List<RALNEZOBaseSpeedParameter> speedParameters = new()
                {
                    //	No.	StartSpeed	TopSpeed	ACC	DEC	Type
                    CreateSpeedParameter(0, 500, 500, 1, 1, 1),//外部ターゲット専用
                    CreateSpeedParameter(1, 500, 2000, 20, 20, 2),
                    CreateSpeedParameter(2, 500, 3000, 24, 24, 2),
                    CreateSpeedParameter(3, 500, 4000, 28, 28, 2),
                    CreateSpeedParameter(4, 500, 5000, 32, 32, 2),
                    CreateSpeedParameter(5, 500, 6000, 36, 36, 2),
                    CreateSpeedParameter(6, 500, 7000, 40, 40, 2),
                    CreateSpeedParameter(7, 500, 8000, 44, 44, 2),
                    CreateSpeedParameter(8, 500, 9000, 48, 48, 2),
                    CreateSpeedParameter(9, 500, 10000, 52, 52, 2),
                };
                return speedParameters;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// ARIES初期速度データ生成用メソッド
        /// </summary>
        /// <returns>生成した速度テーブルデータ</returns>
        public static List<RALNEZOBaseSpeedParameter> InitializeARIES()
        {
            try
            {
                // Twelve rows, again with SpeedTableNo equal to the index. Rows 1 to 9 match the
                // CRUX-D table, and row 0 differs from it. Rows 10 and 11 use type 3 with low
                // start speeds and acceleration values larger than deceleration values.
                List<RALNEZOBaseSpeedParameter> speedParameters = new()
                {
                    //No.	StartSpeed	TopSpeed	ACC	DEC	Type
                    CreateSpeedParameter(0, 500, 1000, 16, 16, 2),//外部ターゲット専用
                    CreateSpeedParameter(1, 500, 2000, 20, 20, 2),
                    CreateSpeedParameter(2, 500, 3000, 24, 24, 2),
                    CreateSpeedParameter(3, 500, 4000, 28, 28, 2),
                    CreateSpeedParameter(4, 500, 5000, 32, 32, 2),
                    CreateSpeedParameter(5, 500, 6000, 36, 36, 2),
                    CreateSpeedParameter(6, 500, 7000, 40, 40, 2),
                    CreateSpeedParameter(7, 500, 8000, 44, 44, 2),
                    CreateSpeedParameter(8, 500, 9000, 48, 48, 2),
                    CreateSpeedParameter(9, 500, 10000, 52, 52, 2),
                    CreateSpeedParameter(10, 10, 8000, 50, 15, 3),
                    CreateSpeedParameter(11, 5, 4000, 25, 10, 3),
                };
                return speedParameters;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// RALNEZOBaseSpeedParameterを作成するメソッド
        /// </summary>
        /// <param name="speedTableNo">テーブル番号</param>
        /// <param name="startSpeed">開始速度</param>
        /// <param name="topSpeed">最高速度</param>
        /// <param name="accTime">加速度</param>
        /// <param name="decTime">減速度</param>
        /// <param name="accDecType">移動タイプ</param>
        /// <returns></returns>
        public static RALNEZOBaseSpeedParameter CreateSpeedParameter(int speedTableNo, int startSpeed, int topSpeed, int accTime, int decTime, int accDecType)
        {
            try
            {
                // Maps the arguments to properties unchanged, with no range or ordering checks; a
                // start speed above the top speed is stored as given.
                RALNEZOBaseSpeedParameter speedParameter = new()
                {
                    SpeedTableNo = speedTableNo,
                    StartSpeed = startSpeed,
                    TopSpeed = topSpeed,
                    ACCTime = accTime,
                    DECTime = decTime,
                    ACCDECType = accDecType,
                };
                return speedParameter;
            }
            catch
            {
                throw;
            }
        }
    }
}
