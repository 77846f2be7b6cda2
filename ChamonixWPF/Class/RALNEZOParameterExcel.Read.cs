/*
 * Reads motor axis parameters from an Excel workbook through late-bound COM automation and returns
 * them as a list of RALNEZOParameter objects. Every worksheet after the first is scanned, and each
 * sheet holds up to four axis columns (5 to 8). A column becomes an entry only when its row-10
 * cell parses as a nonzero integer. For each such axis the code reads the name, axis number and
 * resolutions from fixed rows, forty system parameters from rows 19 to 58, and twelve five-row
 * speed tables from row 72 onward. The finally block releases the COM objects and quits Excel
 * whether reading succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;

namespace ChamonixWPF.Class
{
    public partial class RALNEZOParameterExcel
    {
        /// <summary>
        /// Returns an empty list when the file is missing, Excel is not registered, the instance
        /// cannot be created, or the workbook has one sheet or fewer. Exceptions raised by Excel
        /// reach the caller only after cleanup.
        /// </summary>
        public static List<RALNEZOParameter> ReadFromExcel_ARIES(string fileName)
        {
            // These parse targets are shared by every TryParse below. When a parse fails, the
            // assignment is skipped, so the property keeps its default value.
            int checkAxisNo = 0;
            int axisNo = 0;
            double motorResolution = 0.0;
            double encoderResolution = 0.0;
            int no = 0;
            int value = 0;
            int startSpeed = 0;
            int topSpeed = 0;
            int aCCTime = 0;
            int dECTime = 0;
            int aCCDECType = 0;
            var list = new List<RALNEZOParameter>();
            if (!File.Exists(fileName))
            {
                return list;
            }
            // Resolves Excel by ProgID. A null type means no Excel is registered, and the method
            // returns before any COM object is created.
            var excelType = Type.GetTypeFromProgID("Excel.Application");
            dynamic excelApp = null;
            dynamic workbooks = null;
            dynamic workbook = null;
            dynamic worksheets = null;
            dynamic worksheet = null;
            dynamic cells = null;
            dynamic cell = null;
            if (excelType == null)
            {
                return list;
            }
            try
            {
                excelApp = Activator.CreateInstance(excelType);
                if (excelApp == null)
                {
                    return list;
                }
                // Suppresses Excel dialogs so that the automated Open and Quit cannot block
                // waiting for user input. The setting is restored just before the application is
                // released.
                excelApp.DisplayAlerts = false;
                workbooks = excelApp.Workbooks;
                workbook = workbooks.Open(Path.GetFullPath(fileName));
                worksheets = workbook.Worksheets;
                dynamic sheetCount = worksheets.Count;
                // The first sheet never holds axis data, so a workbook with a single sheet yields
                // nothing.
                if (sheetCount <= 1)
                {
                    return list;
                }

                // Worksheet indexes start at 1 and the first sheet is skipped, so k runs from 0 to
                // Count-2 and reads sheets 2 to Count. For example, with 3 sheets, k = 0 and 1
                // read sheets 2 and 3.
                for (int k = 0; k < sheetCount - 1; k++)
                {
                    worksheet = worksheets[k + 2] as Excel.Worksheet;
                    cells = worksheet.Cells;
                    for (int axis = 0; axis < 4; axis++)
                    {
                        cell = cells[10, axis + 5] as Excel.Range;
                        // Row 10 holds the axis number. A column is skipped when that cell is
                        // blank, non-numeric or 0, but a null cell does not skip it.
                        if (cell != null && (!int.TryParse(cell.FormulaLocal, out checkAxisNo) || checkAxisNo == 0))
                        {
                            continue;
                        }
                        // The entry just added is always at list.Count - 1, which every assignment
                        // below indexes into.
                        list.Add(new RALNEZOParameter());
                        cell = cells[7, axis + 5] as Excel.Range;
                        if (cell != null)
                        {
                            list[list.Count - 1].AxisName = cell.FormulaLocal;
                        }
                        cell = cells[10, axis + 5] as Excel.Range;
                        if (cell != null && int.TryParse(cell.FormulaLocal, out axisNo))
                        {
                            list[list.Count - 1].AxisNo = axisNo;
                        }
                        cell = cells[11, axis + 5] as Excel.Range;
                        if (cell != null && double.TryParse(cell.FormulaLocal, out motorResolution))
                        {
                            list[list.Count - 1].MotorResolution = motorResolution;
                        }
                        cell = cells[14, axis + 5] as Excel.Range;
                        if (cell != null && double.TryParse(cell.FormulaLocal, out encoderResolution))
                        {
                            list[list.Count - 1].EncoderResolution = encoderResolution;
                        }
                        // Columns 3 and 4 hold the parameter number and name for rows 19 to 58.
                        // Only the value comes from the axis column, so every axis on a sheet gets
                        // the same numbers and names.
                        for (int j = 0; j < 40; j++)
                        {
                            list[list.Count - 1].SystemParameter.Add(new RALNEZOBaseSystemParameter());
                            cell = cells[19 + j, 3] as Excel.Range;
                            if (cell != null && int.TryParse(cell.FormulaLocal, out no))
                            {
                                list[list.Count - 1].SystemParameter[list[list.Count - 1].SystemParameter.Count - 1].No = no;
                            }
                            cell = cells[19 + j, 4] as Excel.Range;
                            if (cell != null)
                            {
                                list[list.Count - 1].SystemParameter[list[list.Count - 1].SystemParameter.Count - 1].Name = cell.FormulaLocal;
                            }
                            cell = cells[19 + j, 5 + axis] as Excel.Range;
                            if (cell != null && int.TryParse(cell.FormulaLocal, out value))
                            {
                                list[list.Count - 1].SystemParameter[list[list.Count - 1].SystemParameter.Count - 1].Value = value;
                            }
                        }
                        // Each of the 12 speed tables spans five consecutive rows starting at 72 +
                        // i*5: start speed, top speed, acceleration time, deceleration time and
                        // acc/dec type. For example, table 2 uses rows 82 to 86.
                        for (int i = 0; i < 12; i++)
                        {
                            list[list.Count - 1].SpeedParameter.Add(new RALNEZOBaseSpeedParameter());
                            // The table number is the loop index, 0 to 11, and is not read from
                            // the sheet.
                            list[list.Count - 1].SpeedParameter[list[list.Count - 1].SpeedParameter.Count - 1].SpeedTableNo = i;
                            cell = cells[72 + i * 5, 5 + axis] as Excel.Range;
                            if (cell != null && int.TryParse(cell.FormulaLocal, out startSpeed))
                            {
                                list[list.Count - 1].SpeedParameter[list[list.Count - 1].SpeedParameter.Count - 1].StartSpeed = startSpeed;
                            }
                            cell = cells[73 + i * 5, 5 + axis] as Excel.Range;
                            if (cell != null && int.TryParse(cell.FormulaLocal, out topSpeed))
                            {
                                list[list.Count - 1].SpeedParameter[list[list.Count - 1].SpeedParameter.Count - 1].TopSpeed = topSpeed;
                            }
                            cell = cells[74 + i * 5, 5 + axis] as Excel.Range;
                            if (cell != null && int.TryParse(cell.FormulaLocal, out aCCTime))
                            {
                                list[list.Count - 1].SpeedParameter[list[list.Count - 1].SpeedParameter.Count - 1].ACCTime = aCCTime;
                            }
                            cell = cells[75 + i * 5, 5 + axis] as Excel.Range;
                            if (cell != null && int.TryParse(cell.FormulaLocal, out dECTime))
                            {
                                list[list.Count - 1].SpeedParameter[list[list.Count - 1].SpeedParameter.Count - 1].DECTime = dECTime;
                            }
                            cell = cells[76 + i * 5, 5 + axis] as Excel.Range;
                            if (cell != null && int.TryParse(cell.FormulaLocal, out aCCDECType))
                            {
                                list[list.Count - 1].SpeedParameter[list[list.Count - 1].SpeedParameter.Count - 1].ACCDECType = aCCDECType;
                            }
                        }
                    }
                }
                return list;
            }
            catch
            {
                // The rethrow keeps the original stack trace, and the finally block still releases
                // Excel before the exception propagates.
                throw;
            }
            finally
            {
                // Objects are released from the innermost (cell) out to the application. Each
                // release is null-guarded because an early return or an exception can occur before
                // that variable is assigned.
                if (cell != null)
                {
                    Marshal.ReleaseComObject(cell);
                }
                if (cells != null)
                {
                    Marshal.ReleaseComObject(cells);
                }
                if (worksheet != null)
                {
                    Marshal.ReleaseComObject(worksheet);
                }
                if (worksheets != null)
                {
                    Marshal.ReleaseComObject(worksheets);
                }
                if (workbook != null)
                {
                    Marshal.ReleaseComObject(workbook);
                }
                if (workbooks != null)
                {
                    Marshal.ReleaseComObject(workbooks);
                }
                if (excelApp != null)
                {
                    // Quit runs while alerts are still off, so no prompt can block it. The
                    // application object is released last, after every object obtained from it.
                    excelApp.Quit();
                    excelApp.DisplayAlerts = true;
                    Marshal.ReleaseComObject(excelApp);
                }
            }
        }
    }
}
