// Excel の相互運用型のスタンドイン (stand-in)。
// Microsoft.Office.Interop.Excel は NuGet で配布されていないため、ChamonixWPF が as キャストで使う
// Worksheet と Range だけを、Excel と同じ ID の COM インターフェースとして宣言する。
// それ以外の操作はすべて dynamic 経由で Excel 本体 (Windows の COM サーバー) に渡る。
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// ワークシート (_Worksheet)
    /// </summary>
    [ComImport]
    [Guid("000208D8-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Worksheet
    {
    }

    /// <summary>
    /// セル範囲 (Range)
    /// </summary>
    [ComImport]
    [Guid("00020846-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Range
    {
    }
}
