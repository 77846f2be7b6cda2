/*
 * Holds a window's top, left, width and height and moves these four values to and from a JSON file
 * with System.Text.Json. The two static methods are the only way in: MainWindow and
 * ProgrammableGridWindow load the file when they are built and save it when they close.
 */
using System.IO;
using System.Text.Json;
using System.Windows;

namespace ChamonixWPF.Class
{
    /// <summary>
    /// ウィンドウの位置とサイズの設定
    /// </summary>
    public class WindowSizeSettings
    {
        /// <summary>
        /// 上端位置
        /// </summary>
        public double Top { get; set; }

        /// <summary>
        /// 左端位置
        /// </summary>
        public double Left { get; set; }

        /// <summary>
        /// 幅
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// 高さ
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// ウィンドウサイズ設定ファイルを読み込むメソッド
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>ウィンドウサイズ設定</returns>
        public static WindowSizeSettings? LoadWindowSettings(string fileName)
        {
            try
            {
                // ReadAllText throws if the file is missing, and Deserialize gives null for the
                // JSON text null. The catch rethrows unchanged, so every read or parse failure
                // reaches the caller.
                return JsonSerializer.Deserialize<WindowSizeSettings>(File.ReadAllText(fileName));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// ウィンドウサイズ設定ファイルを保存するメソッド
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <param name="window">保存するウィンドウ</param>
        public static void SaveWindowSettings(string fileName, Window window)
        {
            try
            {
                // Only the four position and size values are copied from the window, so a
                // maximized or minimized state is not kept. WriteAllText replaces any existing
                // file.
                WindowSizeSettings settings = new()
                {
                    Top = window.Top,
                    Left = window.Left,
                    Width = window.Width,
                    Height = window.Height,
                };
                File.WriteAllText(fileName, JsonSerializer.Serialize(settings));
            }
            catch
            {
                throw;
            }
        }
    }
}
