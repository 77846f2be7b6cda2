/*
 * Saves and loads grid programs as UTF-8 text, one unit per line: UnitNo, the UnitType name, then
 * the unit's parameters, all comma-separated. Save writes straight over an existing file and asks
 * for a path only when the given one does not exist. Read always asks for a file through an open
 * dialog. Each method ends by showing a message box.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace ChamonixWPF.Class.ProgrammableGrid
{
    /// <summary>
    /// Holds only static methods; the shared encoding field is used for both writing and reading.
    /// </summary>
    public class ProgrammableGridFileIO
    {


		/// <summary>
		/// プログラム保存
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="programmableGridList"></param>
		public static void Save(string fileName, ProgrammableGridList programmableGridList)
        {
            string getFileName;
            // An existing path is overwritten without a prompt. A name that does not exist opens a
            // save dialog starting in My Documents, and cancelling it returns without writing.
            if (File.Exists(fileName))
            {
                getFileName = fileName;
            }
            else
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.FileName = "";
                saveFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments); //マイドキュメントを指定
                saveFileDialog.Filter = Properties.Resources.SaveFileDialog_chap_Filter;
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.Title = Properties.Resources.SaveFileDialog_Title;
                saveFileDialog.RestoreDirectory = true; //ダイアログを開いたときに表示するフォルダをすでに保存したディレクトリにする
                bool result = (bool)saveFileDialog.ShowDialog();
                if (result)
                {
                    getFileName = saveFileDialog.FileName;
                }
                else
                {
                    return;
                }
            }

            // false opens the file for overwriting. The writer is created before the try, so a
            // failure to open the file is not caught here.
            StreamWriter sw = new StreamWriter(getFileName, false, enc);//false: ファイルの上書き
            try
            {
                for (int i = 0; i < programmableGridList.Count; i++)
                {
                    var strParams = string.Join(",", programmableGridList[i].Parameters);
                    // Example: unit 3 of type TimeWait with the single parameter 500 is written as
                    // 3,TimeWait,500. The Start and End rows are written too.
                    var writeStr = programmableGridList[i].UnitNo.ToString() + "," + programmableGridList[i].UnitType.ToString() + "," + strParams;
                    sw.WriteLine(writeStr);
                }
            }
            catch
            {
                // Any write error shows the aborted message and returns before the completed
                // message; finally still closes the file.
                MessageBox.Show(Properties.Resources.Msg_SaveAborted);
                return;
            }
            finally
            {
                sw.Close();
            }

            MessageBox.Show(Properties.Resources.Msg_SaveCompleted);
        }


		/// <summary>
		/// プログラム読込
		/// </summary>
		/// <returns></returns>
		public static ProgrammableGridList Read()
        {
            ProgrammableGridList programmableGridList = new();

            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.FileName = "";
            openFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments); //マイドキュメントを指定
            openFileDialog.Filter = Properties.Resources.ShowOpenFileDialog_chap_Filter;
            openFileDialog.FilterIndex = 1;
            openFileDialog.Title = Properties.Resources.ShowOpenFileDialog_Title;
            openFileDialog.RestoreDirectory = true; //ダイアログを開いたときに表示するフォルダをすでに保存したディレクトリにする
            // Cancelling the dialog returns a fresh list that holds only the Start and End units
            // created by its constructor.
            bool result = (bool)openFileDialog.ShowDialog();
            string path;
            if (result)
            {
                path = openFileDialog.FileName;
            }
            else
            {
                return programmableGridList;
            }


            StreamReader sr = new StreamReader(path, enc);
            try
            {
                int cntUnit = 0;
                int cs_First = 0;
                int cs_Second = 1;
                int cs_Third = 2;
                // Each line becomes one unit: field 0 must parse as an int, field 1 is matched to
                // UnitType ignoring case, and every later field is kept as a string parameter.
                while (sr.Peek() >= 0)
                {
                    string[] unitStr = sr.ReadLine().Split(',');
                    ProgrammableGridUnit unit = new();
                    unit.UnitNo = int.Parse(unitStr[cs_First]);

                    if (Enum.TryParse(unitStr[cs_Second], true, out UnitType unitType))
                    {
                        unit.UnitType = unitType;
                    }

                    for (int i = cs_Third; i < unitStr.Length; i++)
                    {
                        unit.Parameters.Add(unitStr[i]);
                    }

                    // Start and End lines are not inserted because the new list already has its
                    // own Start (1) and End (2). cntUnit still counts them, so for a file with
                    // Start, A, B, End, A is inserted at position 1 and B at 2, both before End.
                    if (unitType != UnitType.Start && unitType != UnitType.End)
                    {
                        programmableGridList.Insert(cntUnit, unit);
                    }
                    cntUnit += 1;
                }
            }
            catch
            {
                // Parse or read errors are passed on after the reader is closed, and no completed
                // message is shown.
                throw;
            }
            finally
            {
                sr.Close();
            }

            MessageBox.Show(Properties.Resources.Msg_ReadCompleted);
            return programmableGridList;
        }

        // エンコーディング
        private static Encoding enc = Encoding.UTF8;

    }
}
