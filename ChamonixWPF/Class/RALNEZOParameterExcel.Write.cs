/*
 * Fills a copy of an Excel template with per-axis motion parameters through late-bound COM
 * automation and saves it under a caller-supplied name. WriteToExcel_ARIES opens the template from
 * the settings folder and duplicates its second worksheet so that each group of four axes gets its
 * own sheet. It then writes each parameter set into one column of its group's sheet. The finally
 * block releases the COM references and quits Excel on every exit path once the variables are set,
 * including the early returns.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace ChamonixWPF.Class
{
    public partial class RALNEZOParameterExcel
    {
        /// <summary>
        /// Each entry of parameters fills one column, and every four entries fill one sheet, so the
        /// sheet layout covers up to 32 entries (eight sheets). If the template file or Excel is
        /// missing, the method returns without writing anything and without signalling an error.
        /// </summary>
        public static void WriteToExcel_ARIES(List<RALNEZOParameter> parameters, string saveFileName)
        {
            string excelFormatPath = new ChamonixDirectory().SettingFolder + @"\ARIES_Format.xls";

            if (!System.IO.File.Exists(excelFormatPath))
                return;
            // The ProgID lookup yields null when Excel is not registered on the machine, which
            // makes the method a silent no-op.
            Type objExcelApp = Type.GetTypeFromProgID("Excel.Application");
            if (objExcelApp == null)
                return;

            dynamic excelApp = null, workbooks = null, workbook = null, worksheets = null, worksheet = null;
            dynamic cells = null, cellA = null;
            try
            {
                excelApp = System.Activator.CreateInstance(objExcelApp);
                if (excelApp == null)
                    return;

                // With alerts off, prompts such as overwrite confirmations during SaveAs do not
                // block the unattended automation session; the setting is restored before
                // quitting.
                excelApp.DisplayAlerts = false;

                workbooks = excelApp.Workbooks;

                workbook = workbooks.Open(System.IO.Path.GetFullPath(excelFormatPath));

                worksheets = workbook.Worksheets;
                // The Excel Worksheets collection is 1-based, so index 2 is the template's second
                // sheet; the as cast gives null for anything that is not a Worksheet.
                worksheet = worksheets[2] as Worksheet;

                if (worksheet == null)
                    return;

                int num = parameters.Count;
                // The number of copies is ceil(num / 4) - 1; for example, 10 parameters fall in
                // the 8–12 branch, so two copies give three data sheets. Copy(Missing, worksheet)
                // places each copy directly after the template sheet. All copies are made before
                // any cell is written, so each one is a blank template.
                if (num <= 4)
                {
                }
                else if (num > 4 && num <= 8)
                {
                    worksheet.Copy(Type.Missing, worksheet);
                }
                else if (num > 8 && num <= 12)
                {
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                }
                else if (num > 12 && num <= 16)
                {
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                }
                else if (num > 16 && num <= 20)
                {
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                }
                else if (num > 20 && num <= 24)
                {
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                }
                else if (num > 24 && num <= 28)
                {
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                }
                else if (num > 28 && num <= 32)
                {
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                    worksheet.Copy(Type.Missing, worksheet);
                }

                // Speed blocks start at row 72, and the axis number goes one row above them at 71;
                // system parameters start at row 19.
                int topRow = 72;
                int ax_topRow = 19;

                for (int i = 0; i < parameters.Count; i++)
                {
                    // dataSheetAdd equals i / 4 here; for example, i = 9 gives 2, which selects
                    // worksheets[4], the second copy after the template.
                    int dataSheetAdd = 0;
                    if (i < 4)
                    {
                        dataSheetAdd = 0;
                    }
                    else if (i >= 4 && i < 8)
                    {
                        dataSheetAdd = 1;
                    }
                    else if (i >= 8 && i < 12)
                    {
                        dataSheetAdd = 2;
                    }
                    else if (i >= 12 && i < 16)
                    {
                        dataSheetAdd = 3;
                    }
                    else if (i >= 16 && i < 20)
                    {
                        dataSheetAdd = 4;
                    }
                    else if (i >= 20 && i < 24)
                    {
                        dataSheetAdd = 5;
                    }
                    else if (i >= 24 && i < 28)
                    {
                        dataSheetAdd = 6;
                    }
                    else if (i >= 28 && i < 32)
                    {
                        dataSheetAdd = 7;
                    }
                    worksheet = worksheets[dataSheetAdd + 2] as Worksheet;
                    if (worksheet == null)
                        return;

                    cells = worksheet.Cells;

                    // Names are set on every iteration, so a copy ends up named with the index of
                    // its last axis; for i = 4..7 the suffix is 7. The differing suffixes keep
                    // sheet names unique, which Excel requires.
                    if (dataSheetAdd == 0)
                        worksheet.Name = "ARIES設定表ﾌｫｰﾏｯﾄ";
                    else if (dataSheetAdd > 0)
                    {
                        worksheet.Name = "LYNX設定表ﾌｫｰﾏｯﾄ_" + i.ToString();

                        // Only the copies get the text LYNX in E5 and E67, which marks them apart
                        // from the first sheet.
                        cellA = cells[5, 5] as Microsoft.Office.Interop.Excel.Range;
                        if (cellA != null)
                        {
                            cellA.FormulaLocal = "LYNX";
                        }
                        cellA = cells[67, 5] as Microsoft.Office.Interop.Excel.Range;
                        if (cellA != null)
                        {
                            cellA.FormulaLocal = "LYNX";
                        }
                    }

                    // Columns E to H (5 to 8) hold the four axes of a sheet; for example, i = 6
                    // writes to column 5 + 2 = 7 (G), row 71.
                    cellA = cells[topRow - 1, 5 + i % 4] as Microsoft.Office.Interop.Excel.Range;
                    if (cellA != null)
                    {
                        cellA.FormulaLocal = parameters[i].AxisNo;
                    }

                    cellA = cells[7, 5 + i % 4] as Microsoft.Office.Interop.Excel.Range;
                    if (cellA != null)
                    {
                        cellA.FormulaLocal = parameters[i].AxisName;
                    }

                    // AxisNo is written twice, here at row 10 and above the speed block at row
                    // topRow - 1.
                    cellA = cells[10, 5 + i % 4] as Microsoft.Office.Interop.Excel.Range;
                    if (cellA != null)
                    {
                        cellA.FormulaLocal = parameters[i].AxisNo;
                    }

                    cellA = cells[11, 5 + i % 4] as Microsoft.Office.Interop.Excel.Range;
                    if (cellA != null)
                    {
                        cellA.FormulaLocal = parameters[i].MotorResolution;
                    }

                    cellA = cells[14, 5 + i % 4] as Microsoft.Office.Interop.Excel.Range;
                    if (cellA != null)
                    {
                        cellA.FormulaLocal = parameters[i].EncoderResolution;
                    }

                    // System parameters run down consecutive rows from 19, so entry j = 3 lands on
                    // row 22.
                    for (int j = 0; j < parameters[i].SystemParameter.Count; j++)
                    {
                        cellA = cells[ax_topRow + j, 5 + i % 4] as Microsoft.Office.Interop.Excel.Range;
                        if (cellA != null)
                        {
                            cellA.FormulaLocal = parameters[i].SystemParameter[j].Value;
                        }

                    }

                    // Each speed entry takes five rows in the order start, top, ACC, DEC, type;
                    // for example, j = 2 covers rows 82 to 86.
                    for (int j = 0; j < parameters[i].SpeedParameter.Count; j++)
                    {
                        cellA = cells[topRow + j * 5, 5 + i % 4] as Microsoft.Office.Interop.Excel.Range;
                        if (cellA != null)
                        {
                            cellA.FormulaLocal = parameters[i].SpeedParameter[j].StartSpeed;
                        }
                        cellA = cells[topRow + j * 5 + 1, 5 + i % 4] as Microsoft.Office.Interop.Excel.Range;
                        if (cellA != null)
                        {
                            cellA.FormulaLocal = parameters[i].SpeedParameter[j].TopSpeed;
                        }
                        cellA = cells[topRow + j * 5 + 2, 5 + i % 4] as Microsoft.Office.Interop.Excel.Range;
                        if (cellA != null)
                        {
                            cellA.FormulaLocal = parameters[i].SpeedParameter[j].ACCTime;
                        }
                        cellA = cells[topRow + j * 5 + 3, 5 + i % 4] as Microsoft.Office.Interop.Excel.Range;
                        if (cellA != null)
                        {
                            cellA.FormulaLocal = parameters[i].SpeedParameter[j].DECTime;
                        }
                        cellA = cells[topRow + j * 5 + 4, 5 + i % 4] as Microsoft.Office.Interop.Excel.Range;
                        if (cellA != null)
                        {
                            cellA.FormulaLocal = parameters[i].SpeedParameter[j].ACCDECType;
                        }
                    }
                }

                // The workbook is saved only under the new name, so the template file on disk
                // keeps its blank content for the next call.
                workbook.SaveAs(saveFileName);
            }

            catch
            {
                // The exception is rethrown unchanged, so callers see the original error after the
                // finally block has run.
                throw;
            }
            finally
            {
                // References are released from the innermost object outward; only the cellA and
                // worksheet objects held last are released here.
                if (cellA != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cellA);
                if (cells != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
                if (worksheet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(worksheet);
                if (worksheets != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(worksheets);
                if (workbook != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(workbook);
                if (workbooks != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(workbooks);

                if(excelApp != null)
                {
                    // Quit is called before the application object is released so that the Excel
                    // process ends instead of lingering in the background.
                    excelApp.Quit();
                    excelApp.DisplayAlerts = true;
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
                }
            }
        }
    }
}
