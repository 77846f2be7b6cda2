using System.Collections.Generic;

namespace ChamonixWPF.Class
{
    /// <summary>
    /// ロボット設定データ
    /// </summary>
    public class RALNEZOParameter
    {
        /// <summary>
        /// 軸番号
        /// </summary>
        public int AxisNo { set; get; }

        /// <summary>
        /// AxisName starts empty rather than null, like the other strings here. Both lists start
        /// empty, and both resolutions default to 1 with unit "pls", so a new instance already
        /// holds usable defaults before any axis data is assigned.
        /// </summary>
        public string AxisName { set; get; } = string.Empty;

        /// <summary>
        /// MotorResolution
        /// <para>RobotSpecification.pdf参照</para>
        /// <para>KOSMOSinstructionspec.pdf参照</para>
        /// </summary>
        public double MotorResolution { set; get; } = 1;

        /// <summary>
        /// Motor分解能
        /// <para>RobotSpecification.pdf参照</para>
        /// <para>KOSMOSinstructionspec.pdf参照</para>
        /// </summary>
        public int MotorPulseDecimalPlaces { set; get; }

        /// <summary>
        /// <para>pls		.SPECLISTでは1の倍数</para>
        /// <para>dpls		.SPECLISTでは10の倍数</para>
        /// <para>cpls	    .SPECLISTでは100の倍数</para>
        /// <para>mpls		.SPECLISTでは1000の倍数</para>
        /// <para>10-4rev 	.SPECLISTでは10-4の倍数</para>
        /// <para>10-5rev	.SPECLISTでは10-5の倍数</para>
        /// <para>10-6rev	.SPECLISTでは10-6の倍数</para>
        /// <para>10-7rev	.SPECLISTでは10-7の倍数</para>
        /// <para>mdeg	    .SPECLISTでは	1000の倍数</para>
        /// </summary>
        public string MotorPulseUnit { set; get; } = "pls";

        /// <summary>
        /// EncoderMotorResolution
        /// <para>RobotSpecification.pdf参照</para>
        /// <para>KOSMOSinstructionspec.pdf参照</para>
        /// </summary>
        public double EncoderResolution { set; get; } = 1;

        /// <summary>
        /// EncoderMotor分解能
        /// <para>RobotSpecification.pdf参照</para>
        /// <para>KOSMOSinstructionspec.pdf参照</para>
        /// </summary>
        public int EncoderPulseDecimalPlaces { set; get; }

        /// <summary>
        /// <para>pls		.SPECLISTでは1の倍数</para>
        /// <para>dpls		.SPECLISTでは10の倍数</para>
        /// <para>cpls	    .SPECLISTでは100の倍数</para>
        /// <para>mpls		.SPECLISTでは1000の倍数</para>
        /// <para>10-4rev 	.SPECLISTでは10-4の倍数</para>
        /// <para>10-5rev	.SPECLISTでは10-5の倍数</para>
        /// <para>10-6rev	.SPECLISTでは10-6の倍数</para>
        /// <para>10-7rev	.SPECLISTでは10-7の倍数</para>
        /// <para>mdeg	    .SPECLISTでは	1000の倍数</para>
        /// </summary>
        public string EncoderPulseUnit { set; get; } = "pls";

        /// <summary>
        /// 正方向JOG移動方向
        /// </summary>
        public string PlusPulseJOGContext { set; get; } = "CW";

        /// <summary>
        /// 負方向JOG移動方向
        /// </summary>
        public string MinusPulseJOGContext { set; get; } = "CCW";

        /// <summary>
        /// 装置パラメータ
        /// </summary>
        public List<RALNEZOBaseSystemParameter> SystemParameter { set; get; } = new();

        /// <summary>
        /// 速度テーブル
        /// </summary>
        public List<RALNEZOBaseSpeedParameter> SpeedParameter { set; get; } = new();
    }
}
