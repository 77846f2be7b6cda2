/*
 * Runs a ProgrammableGridList as a small program, one unit per row, and drives the stage
 * controller through CommunicationLoop. MainProcess walks the rows by list position. It keeps
 * parallel lists as stacks for For loops and the three kinds of If blocks. For motion and I/O rows
 * it builds a text command, passes it to SetOptionalCommand and then reads ReceiveCommand. A
 * cancel, the emergency flag, a cancelled message box or an error reply during BUSYWait sends an
 * all-axis stop through CancelStopProc and ends the run with false; other error replies are only
 * added to ErrorList and the run goes on.
 */
using ChamonixWPF.Class;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace ChamonixWPF.Class.ProgrammableGrid
{
	/// <summary>
	/// 処理（関数）
	/// </summary>
	public class ProcessingFunction
	{
		/// <summary>
		/// 実行中の処理番
		/// </summary>
		public int ProcessingUnitNo { get; private set; }

		/// <summary>
		/// 処理実行中フラグ
		/// </summary>
		public bool IsRunning { get; private set; }

		/// <summary>
		/// ポーズフラグ
		/// </summary>
		public bool PauseFlag { get; set; }

		/// <summary>
		/// 「条件待ち」「I/O待ち」処理の待ち時間
		/// </summary>
		public int WaitLoopTime { get; set; } = 100;

		/// <summary>
		/// 内部の通信ループ
		/// </summary>
		private CommunicationLoop _communicationLoop { get; set; }

		/// <summary>
		/// パラメータ
		/// </summary>
		private List<RALNEZOParameter> _ralneZoParameters { get; set; }

		/// <summary>
		/// エラーリスト
		/// </summary>
		public List<string> ErrorList { get; private set; } = new();

		/// <summary>
		/// Both the parameter list and the loop are kept by reference, not copied, so changes a
		/// caller makes to the list are seen by later runs.
		/// </summary>
		public ProcessingFunction(List<RALNEZOParameter> parameters, CommunicationLoop communicationLoop)
		{
			_ralneZoParameters = parameters;
			_communicationLoop = communicationLoop;
		}

		/// <summary>
		/// 処理継続判定
		/// </summary>
		/// <returns></returns>
		public async Task<bool> MainProcessAsync(ProgrammableGridList programmableGridList, System.Threading.CancellationToken ct)
			=> await Task.Run(() => MainProcess(programmableGridList, ct)).ConfigureAwait(false);

		/// <summary>
		/// 処理継続判定
		/// </summary>
		/// <returns></returns>
		public bool MainProcess(ProgrammableGridList programmableGridList, System.Threading.CancellationToken ct)
		{
			// With no communication loop or no axis parameters there is nothing to send to, so the
			// run is treated as finished and true is returned; IsRunning and ErrorList are left
			// untouched.
			if (_communicationLoop == null)
				return true;

			if (_ralneZoParameters == null)
				return true;

			// The row count is read once. cnt holds list positions, while jumps, If ends and the
			// UI use UnitNo, so the two are mapped with GetListNo or a scan.
			int len = programmableGridList.Count;   //!< プログラムの行数
			int cnt = 0;                            //!< 処理時の行カウンタ

			// The three For lists work as one stack: each ForStart pushes one entry to all three,
			// and ForEnd or Jump pops all three together.
			List<int> StackForUnitNo = new();   //!< Forを呼び出した処理番
			List<int> StackForDoTimes = new();  //!< 何回くり返すか
			List<int> StackForNow = new();      //!< 現在処理回数
			// StackForIfChk and StackIfToEnd also move together: every If-type start pushes one
			// entry to each, and every matching end pops one from each.
			List<bool> StackForIfChk = new();   //!< Ifの判定結果

			List<int> StackIfToEnd = new();     //!< Ifの終点の処理番
			// StackIfDoValue and StackIfElseEnd hold the value tested by an IfStart and the UnitNo
			// of the last end in its ELSE chain, so every IfElseStart in that chain compares the
			// same stored value.
			List<int> StackIfDoValue = new();   //!< If文の判断
			List<int> StackIfElseEnd = new();   //!< IF-ELSEの終点の処理番（IF-EN文で処理番を戻す）
			// Holds the input status read by IfIOStart so that a following IfIOElseStart compares
			// against the same reading instead of querying the inputs again.
			List<int> StackIfInEnd = new();     //!< IFインプットステータスの終了番号
			int IfInputStatus = 0;              //!< インプットステータス確認

			string erBuf = string.Empty;
			string errStr; // NET_ERRのメッセージ
			// Error replies are cut up to and including this line break before they are logged.
			string errVal = "\r\n"; // NET_ERRを判定する文字列

			// ErrorList is replaced with a new list rather than cleared, so a list taken from an
			// earlier run keeps its contents.
			ErrorList = new();
			IsRunning = true;
			while (cnt < len)
			{
				// Cancel and the emergency flag are checked before each row, so a stop takes
				// effect at the next row unless a wait inside the current row checks them too.
				if (ct.IsCancellationRequested)
				{
					CancelStopProc();
					IsRunning = false;
					return false;
				}

				// アラームチェック
				if (AlarmCheck())
				{
					CancelStopProc();
					IsRunning = false;
					return false;
				}

				ProgrammableGridUnit unit = programmableGridList[cnt]; // 処理関数の場合1ユニットには1つの処理が含まれる

				// While the innermost If check is false, every row is passed over, nested blocks
				// included, until the row whose UnitNo equals the innermost recorded end. That end
				// row is then run so the stacks get popped. Example: an IfStart with end number 9
				// whose check fails skips every row before unit 9 and then runs unit 9.
				if (StackForIfChk.Count > 0 && unit.UnitNo != StackIfToEnd[StackIfToEnd.Count - 1] && !StackForIfChk[StackForIfChk.Count - 1])
				{
					cnt += 1;
					continue;
				}

				// Set after the skip test, so only rows that actually run are shown and used to
				// tag ErrorList entries.
				ProcessingUnitNo = unit.UnitNo;             // 実行中の処理番を記憶してUIに表示

				// Polls PauseFlag, which other code sets and clears, with no sleep between checks.
				// A cancel or emergency while paused also clears the flag before returning false.
				while (PauseFlag)                           // 一時停止ボタンで、一時停止になっているときは繰り返す
				{
					if (ct.IsCancellationRequested)         // 停止ボタンでユーザーが中止を要求した時
					{
						CancelStopProc();
						PauseFlag = false;
						IsRunning = false;
						return false;
					}

					// アラームチェック
					if (AlarmCheck())
					{
						CancelStopProc();
						PauseFlag = false;
						IsRunning = false;
						return false;
					}
				}

				switch (unit.UnitType)
				{
					// Waits until every configured axis has finished moving. The End row does not
					// stop the loop itself; the loop ends when cnt passes the last row.
					case UnitType.End: //処理の終点
						foreach (var item in _ralneZoParameters)
						{
							if (!BUSYWait(item.AxisNo, ct))
								return false;
						}
						break;
					case UnitType.ForStart: //繰り返しの始まり
						// The list position of the ForStart is stored. Going back to it and then
						// taking the cnt++ at the loop bottom resumes at the first body row
						// without pushing a new entry.
						StackForUnitNo.Add(cnt);
						StackForDoTimes.Add(unit.GetTimes());
						StackForNow.Add(0);
						break;
					case UnitType.ForEnd:   //繰り返しの終わり
						// Example: a count of 3 takes the counter to 1, 2 and 3 at successive
						// ForEnd rows, so the body runs three times and the entry is popped on the
						// third. With a count of -1 the counter stays at 0 and never equals -1, so
						// the body repeats until a cancel, an emergency, a message box cancel or a
						// Jump leaves it.
						if (StackForDoTimes[StackForDoTimes.Count - 1] != -1)

						{
							StackForNow[StackForNow.Count - 1] += 1;       //回数カウンタ-1
						}
						if (StackForNow[StackForNow.Count - 1] == StackForDoTimes[StackForDoTimes.Count - 1])            //繰り返しが所定の回数に達したら
						{
							StackForUnitNo.RemoveAt(StackForUnitNo.Count - 1);
							StackForDoTimes.RemoveAt(StackForDoTimes.Count - 1);
							StackForNow.RemoveAt(StackForNow.Count - 1);
						}
						else
						{
							cnt = StackForUnitNo[StackForUnitNo.Count - 1]; //繰り返しがまだの時は、処理番を繰り返しの始まりに戻す
						}
						break;
					case UnitType.IfStart: //IF文の初め
						StackIfDoValue.Add(unit.GetValue1());
						StackIfToEnd.Add(unit.GetEndUnitNo());      //Ifの終わりの処理番の記憶

						// Follows the ELSE chain: starting from this If's end row, while the next
						// row is an IfElseStart it moves on to that ELSE's end row. The last end
						// found is stored so the tested value stays on the stack for the whole
						// chain.
						int EndUnitList = programmableGridList.GetListNo(unit.GetEndUnitNo());
						while (true)
						{
							if (programmableGridList[EndUnitList + 1].UnitType != UnitType.IfElseStart)
							{
								break;
							}
							EndUnitList = programmableGridList.GetListNo(programmableGridList[EndUnitList + 1].GetEndUnitNo());
						}
						StackIfElseEnd.Add(programmableGridList[EndUnitList].UnitNo);

						// The branch runs only when GetValue1 equals GetValue2. Otherwise the
						// false entry makes the skip test pass over the rows up to the end.
						if (StackIfDoValue[StackIfDoValue.Count - 1] == unit.GetValue2())               //Ifの比較
						{
							StackForIfChk.Add(true);
						}
						else
						{
							StackForIfChk.Add(false);
						}
						break;
					case UnitType.IfEnd:    //IF文の終わり
						StackIfToEnd.RemoveAt(StackIfToEnd.Count - 1);
						StackForIfChk.RemoveAt(StackForIfChk.Count - 1);
						// Only the last end of the ELSE chain pops the tested value and the chain
						// end; an earlier IfEnd leaves them for the IfElseStart that follows.
						if (StackIfElseEnd.Count > 0 && programmableGridList[cnt].UnitNo == StackIfElseEnd[StackIfElseEnd.Count - 1])	// ELSEがないIF文の終わり
						{
							StackIfDoValue.RemoveAt(StackIfDoValue.Count - 1);
							StackIfElseEnd.RemoveAt(StackIfElseEnd.Count - 1);
						}
						break;
					case UnitType.IfElseStart:  //IF-ELSE文の始まり
						StackIfToEnd.Add(unit.GetEndUnitNo());      //Ifの終わりの処理番の記憶
						// Each ELSE compares the stored IfStart value with its own GetValue2, so a
						// chain acts like a list of cases on one value. An ELSE is tested whatever
						// the earlier results were, because the earlier check was already popped
						// at its end.
						if (StackIfDoValue[StackIfDoValue.Count - 1] == unit.GetValue2())               //Ifの比較
						{
							StackForIfChk.Add(true);
						}
						else
						{
							StackForIfChk.Add(false);
						}
						break;
					case UnitType.IfElseEnd:    //IF-ELSE文の終わり
						StackIfToEnd.RemoveAt(StackIfToEnd.Count - 1);
						StackForIfChk.RemoveAt(StackForIfChk.Count - 1);
						if (StackIfElseEnd.Count > 0 && programmableGridList[cnt].UnitNo == StackIfElseEnd[StackIfElseEnd.Count - 1])
						{
							StackIfDoValue.RemoveAt(StackIfDoValue.Count - 1);
							StackIfElseEnd.RemoveAt(StackIfElseEnd.Count - 1);
						}
						break;
					case UnitType.IfIOStart:  //I/OインプットステータスをしてIF文の始まり
						// GetRINn gives -1 for an error reply and 0 for an unrecognised reply, and
						// both are compared like real readings.
						IfInputStatus = GetRINn(unit, unit.GetIONo()); // I/Oインプットステータスの取得
						StackIfInEnd.Add(IfInputStatus);
						StackIfToEnd.Add(unit.GetEndUnitNo());          //Ifの終わりの処理番の記憶
						if (StackIfInEnd[StackIfInEnd.Count - 1] == unit.GetCompValue())            //Ifの比較
						{
							StackForIfChk.Add(true);
						}
						else
						{
							StackForIfChk.Add(false);
						}
						break;
					case UnitType.IfIOEnd:  //I/OインプットステータスをしてIF文の終わり
						StackIfToEnd.RemoveAt(StackIfToEnd.Count - 1);
						StackForIfChk.RemoveAt(StackForIfChk.Count - 1);
						// The stored input reading is kept when an IfIOElseStart follows so that
						// the ELSE reuses it; otherwise it is popped here.
						if (programmableGridList[cnt + 1].UnitType != UnitType.IfIOElseStart)	// ELSEが続かない場合
						{
							StackIfInEnd.RemoveAt(StackIfInEnd.Count - 1);
						}
						break;
					case UnitType.IfIOElseStart:  //I/OインプットステータスをしてIF-ELSE文の始まり
						StackIfToEnd.Add(unit.GetEndUnitNo()); //Ifの終わりの処理番の記憶
						if (StackIfInEnd[StackIfInEnd.Count - 1] == unit.GetCompValue())          //Ifの比較
						{
							StackForIfChk.Add(true);
						}
						else
						{
							StackForIfChk.Add(false);
						}
						break;
					case UnitType.IfIOElseEnd:  //I/OインプットステータスをしてIF-ELSE文の終わり
						StackIfToEnd.RemoveAt(StackIfToEnd.Count - 1);
						StackForIfChk.RemoveAt(StackForIfChk.Count - 1);
						if (programmableGridList[cnt + 1].UnitType != UnitType.IfIOElseStart)	// ELSEが続かない場合
						{
							StackIfInEnd.RemoveAt(StackIfInEnd.Count - 1);
						}
						break;
					case UnitType.TimeWait://時間待ち
						// Blocks this worker thread until the delay ends. Cancel and the emergency
						// flag are not checked during this wait.
						TimeWait(unit.GetmSec()).Wait();
						break;
					case UnitType.IOWait:  //I/Oインプットステータスをして待ち
						// Reads the input every WaitLoopTime milliseconds until it equals the
						// wanted value, checking cancel and emergency on each pass.
						while (true)
						{
							if (ct.IsCancellationRequested)         // 停止ボタンでユーザーが中止を要求した時
							{
								CancelStopProc();
								IsRunning = false;
								return false;
							}

							// アラームチェック
							if (AlarmCheck())
							{
								CancelStopProc();
								IsRunning = false;
								return false;
							}

							IfInputStatus = GetRINn(unit, unit.GetWaitIONo()); // I/Oインプットステータスの取得
							if (IfInputStatus == unit.GetWaitIOValue())       //Ifの比較
							{
								break;
							}
							else
							{
								System.Threading.Thread.Sleep(WaitLoopTime);      //CPU使用率を下げるために、ちょっと待ち
							}
						}
						break;
					case UnitType.WOT:  //I/Oアウトプット
						// Example: output 4 set to 1 gives WOT4/1.
						string wotStr = "WOT" + unit.GetOutIONo().ToString() + "/" + unit.GetOutValue().ToString();

						CommunicationLoop.SetOptionalCommand(_communicationLoop, wotStr);

						erBuf = _communicationLoop.ReceiveCommand;

						// 通信エラー時は、処理IDとメッセージを表示
						if (erBuf.IndexOf("E") == 0)
						{
							// A reply starting with E is logged as unit number, colon, then the
							// text up to and including the first CRLF. If there is no CRLF,
							// IndexOf gives -1 and only the first character is kept. Execution
							// then carries on.
							int iPos = erBuf.IndexOf(errVal);
							errStr = erBuf.Substring(0, iPos + errVal.Length);

							ErrorList.Add(ProcessingUnitNo.ToString() + ":" + errStr);
						}
						break;

					case UnitType.Jump:     //ジャンプ
						// Leaving a loop by a jump discards only the innermost For entry; the If
						// stacks are left as they are.
						if (StackForUnitNo.Count > 0)	// 繰り返しの中から抜ける場合
						{
							StackForUnitNo.RemoveAt(StackForUnitNo.Count - 1);
							StackForDoTimes.RemoveAt(StackForDoTimes.Count - 1);
							StackForNow.RemoveAt(StackForNow.Count - 1);
						}

						for (int i = 0; i < len; i++)
						{
							if (unit.GetJumpUnitNo() == programmableGridList[i].UnitNo)
							{
								// The value is i - 1 because the cnt++ at the loop bottom follows,
								// so the next row run is the target. If no row has the jump
								// number, cnt is unchanged and execution simply continues.
								cnt = i - 1;
								break;
							}
						}
						break;
					case UnitType.CondWait: //条件待ち
						while (true)
						{
							if (ct.IsCancellationRequested)         // 停止ボタンでユーザーが中止を要求した時
							{
								CancelStopProc();
								IsRunning = false;
								return false;
							}

							// アラームチェック
							if (AlarmCheck())
							{
								CancelStopProc();
								IsRunning = false;
								return false;
							}

							// Both values come from the unit itself and are compared again every
							// WaitLoopTime milliseconds.
							if (unit.GetWaitValue1() == unit.GetWaitValue2())
							{
								break;
							}
							else
							{
								System.Threading.Thread.Sleep(WaitLoopTime);      //CPU使用率を下げるために、ちょっと待ち
							}
						}
						break;
					case UnitType.MessageBoxWait:   //メッセージボックス表示
						MessageBoxResult msg = MessageBoxResult.Cancel;

						// The box is shown through the application dispatcher because this method
						// can run on a pool thread through MainProcessAsync. Invoke blocks until
						// the user answers.
						System.Windows.Application.Current.Dispatcher.Invoke(() =>
						{
							msg = MessageBox.Show(ChamonixWPF.Properties.Resources.Msg_MessageBoxWait, ChamonixWPF.Properties.Resources.Msg_Title_Confirm, MessageBoxButton.OKCancel, MessageBoxImage.Question);
						});

						// Any answer other than OK, including closing the box, stops all axes and
						// ends the run.
						if (msg != MessageBoxResult.OK)
						{
							CancelStopProc();
							IsRunning = false;
							return false;
						}
						break;
					case UnitType.APS: //絶対位置決め指令
						// Example: axis 1, speed table 2 and a converted position of 24 pulses
						// give APS1/2/24/1.
						string apsStr = "APS" + unit.GetAxisNo().ToString() + "/" + unit.GetSpeedTableNo().ToString()  + "/" + GetMotorPulseWithResolution(unit, _ralneZoParameters) + "/1";
						CommunicationLoop.SetOptionalCommand(_communicationLoop, apsStr);

						erBuf = _communicationLoop.ReceiveCommand;

						// 通信エラー時は、処理IDとメッセージを表示
						if (erBuf.IndexOf("E") == 0)
						{
							int iPos = erBuf.IndexOf(errVal);
							errStr = erBuf.Substring(0, iPos + errVal.Length);

							ErrorList.Add(ProcessingUnitNo.ToString() + ":" + errStr);
						}

						// With a completion wait of 1 the row does not finish until STR reports
						// the axis idle; any other value sends the move and goes on.
						if (unit.GetCompletedWait() == 1)
						{
							if (!BUSYWait(unit.GetAxisNo(), ct))
								return false;
						}

						break;
					case UnitType.RPS: //相対位置決め指令
						string rpsStr = "RPS" + unit.GetAxisNo().ToString() + "/" + unit.GetSpeedTableNo().ToString()  + "/" + GetMotorPulseWithResolution(unit, _ralneZoParameters) + "/1";

						CommunicationLoop.SetOptionalCommand(_communicationLoop, rpsStr);

						erBuf = _communicationLoop.ReceiveCommand;

						// 通信エラー時は、処理IDとメッセージを表示
						if (erBuf.IndexOf("E") == 0)
						{
							int iPos = erBuf.IndexOf(errVal);
							errStr = erBuf.Substring(0, iPos + errVal.Length);

							ErrorList.Add(ProcessingUnitNo.ToString() + ":" + errStr);
						}

						if (unit.GetCompletedWait() == 1)
						{
							if (!BUSYWait(unit.GetAxisNo(), ct))
								return false;
						}

						break;
					case UnitType.ORG:   //原点復帰
						// 全体指定
						if (unit.GetAxisNo() <= 0)
						{
							for (int i = 0; i < _ralneZoParameters.Count; i++)
							{
								string orgStr = "ORG" + _ralneZoParameters[i].AxisNo + "/" + unit.GetSpeedTableNo().ToString() + "/1";

								CommunicationLoop.SetOptionalCommand(_communicationLoop, orgStr);

								erBuf = _communicationLoop.ReceiveCommand;

								// 通信エラー時は、処理IDとメッセージを表示
								if (erBuf.IndexOf("E") == 0)
								{
									int iPos = erBuf.IndexOf(errVal);
									errStr = erBuf.Substring(0, iPos + errVal.Length);

									ErrorList.Add(ProcessingUnitNo.ToString() + ":" + errStr);
								}
							}

							if (unit.GetCompletedWait() == 1)
							{
								foreach (var item in _ralneZoParameters)
								{
									if (!BUSYWait(item.AxisNo, ct))
										return false;
								}
							}
						}
						else
						{
							// 指定した軸
							string orgStr = "ORG" + unit.GetAxisNo().ToString() + "/" + unit.GetSpeedTableNo().ToString() + "/1";

							CommunicationLoop.SetOptionalCommand(_communicationLoop, orgStr);

							erBuf = _communicationLoop.ReceiveCommand;

							// 通信エラー時は、処理IDとメッセージを表示
							if (erBuf.IndexOf("E") == 0)
							{
								int iPos = erBuf.IndexOf(errVal);
								errStr = erBuf.Substring(0, iPos + errVal.Length);

								ErrorList.Add(ProcessingUnitNo.ToString() + ":" + errStr);
							}

							if (unit.GetCompletedWait() == 1)
							{
								if (!BUSYWait(unit.GetAxisNo(), ct))
									return false;
							}
						}
						break;
					case UnitType.STP:  //減速停止
						// Decelerating stop of a single axis; for example, axis 2 gives STP2/0.
						string stpStr = "STP" + unit.GetAxisNo().ToString() + "/" + "0";

						CommunicationLoop.SetOptionalCommand(_communicationLoop, stpStr);

						erBuf = _communicationLoop.ReceiveCommand;

						// 通信エラー時は、処理IDとメッセージを表示
						if (erBuf.IndexOf("E") == 0)
						{
							int iPos = erBuf.IndexOf(errVal);
							errStr = erBuf.Substring(0, iPos + errVal.Length);

							ErrorList.Add(ProcessingUnitNo.ToString() + ":" + errStr);
						}
						break;
					case UnitType.BUSYWait: //BUSYステータス確認
						// As with ORG, zero or less waits on every configured axis in turn.
						if (unit.GetAxisNo() <= 0)
						{
							foreach (var item in _ralneZoParameters)
							{
								if (!BUSYWait(item.AxisNo, ct))
									return false;
							}
						}
						else
						{
							if (!BUSYWait(unit.GetAxisNo(), ct))
								return false;
						}
						break;
					case UnitType.TFR:  //トリガー出力タイミング指定指令
						// Example: a pulse width of 10 gives TFR10/1.
						string tfrStr = "TFR" + unit.GetTriggerPulseWidth().ToString() + "/" + "1";

						CommunicationLoop.SetOptionalCommand(_communicationLoop, tfrStr);

						erBuf = _communicationLoop.ReceiveCommand;

						// 通信エラー時は、処理IDとメッセージを表示
						if (erBuf.IndexOf("E") == 0)
						{
							int iPos = erBuf.IndexOf(errVal);
							errStr = erBuf.Substring(0, iPos + errVal.Length);

							ErrorList.Add(ProcessingUnitNo.ToString() + ":" + errStr);
						}
						break;
					case UnitType.AnyCommand:
						// The user's command text is sent unchanged and only checked for an E
						// reply.
						string anyCmd = unit.GetAnyCommand();

						CommunicationLoop.SetOptionalCommand(_communicationLoop, anyCmd);

						erBuf = _communicationLoop.ReceiveCommand;

						// 通信エラー時は、処理IDとメッセージを表示
						if (erBuf.IndexOf("E") == 0)
						{
							int iPos = erBuf.IndexOf(errVal);
							errStr = erBuf.Substring(0, iPos + errVal.Length);

							ErrorList.Add(ProcessingUnitNo.ToString() + ":" + errStr);
						}

						break;
				}

				cnt++;
			}

			// On normal completion ProcessingUnitNo is reset to 0; the early returns leave it at
			// the unit that was running.
			IsRunning = false;
			ProcessingUnitNo = 0;
			return true;
		}

		/// <summary>
		/// 位置決め座標をモータパルスに変換(ロジカルデバイス=>モータパルス)
		/// </summary>
		/// <param name="unit">指定するユニット</param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		private string GetMotorPulseWithResolution(ProgrammableGridUnit unit, List<RALNEZOParameter> parameters)
		{
			// Divides the unit's position by the MotorResolution of the configured axis with the
			// same number, using 1.0 when none matches, and truncates toward zero. Example:
			// position 12.3 with resolution 0.5 gives 24.6, which is sent as 24.
			int axisNo = unit.GetAxisNo();   //!< 軸No.
			double LogicalPos = 1.0d;       //!< 座標位置
			int MotorPos;                   //!< モータパルス

			for (int i = 0; i < _ralneZoParameters.Count; i++)
			{
				if (axisNo == _ralneZoParameters[i].AxisNo)
				{
					LogicalPos = _ralneZoParameters[i].MotorResolution;
					break;
				}
			}

			MotorPos = (int)(unit.GetPosition() / LogicalPos);

			return MotorPos.ToString();
		}

		/// <summary>
		/// BUSYステータスを確認
		/// </summary>
		/// <param name="axisNo">ステージ番号</param>
		/// <returns></returns>
		private bool BUSYWait(int axisNo, System.Threading.CancellationToken ct)
		{
			// Sends STR queries for the axis until the reply no longer reports busy. An E reply
			// records the full reply, stops all axes, clears IsRunning and returns false, so
			// callers only need to return false. W or any other reply counts as idle and ends the
			// wait with true. Queries are sent back to back with no delay.
			string[] strArray;
			bool BUSYStatus;

			// 位置決め完に成るまで判定を繰り返す
			do
			{
				if (ct.IsCancellationRequested)         // 停止ボタンでユーザーが中止を要求した時
				{
					CancelStopProc();
					IsRunning = false;
					return false;
				}

				// アラームチェック
				if (AlarmCheck())
				{
					CancelStopProc();
					IsRunning = false;
					return false;
				}

				BUSYStatus = false;
				string strCommand = "STR" + axisNo.ToString();

				CommunicationLoop.SetOptionalCommand(_communicationLoop, strCommand);
				// The reply is stripped of CRLF and split on tabs. A C reply whose second field
				// contains the command and whose third field is 1 means the axis is still moving.
				strArray = _communicationLoop.ReceiveCommand.Replace("\r\n", "").Split("\t");
				switch (strArray[0])
				{
					case "C":  //コマンド受付メッセージ
						if (strArray[1].Contains(strCommand) && strArray[2] == "1")         //BUSYステータスを判定して、同期処理にする。
						{
							BUSYStatus = true;
						}
						break;
					case "E":   //エラーメッセージ
						ErrorList.Add(ProcessingUnitNo.ToString() + ":" + _communicationLoop.ReceiveCommand);
						CancelStopProc();
						IsRunning = false;
						return false;
					case "W":   //警告メッセージ
						break;
					default:
						break;
				}
			}
			while (BUSYStatus == true);

			return true;
		}

		/// <summary>
		/// 時間待ち
		/// </summary>
		/// <param name="msec">待ち時間（ミリ秒）</param>
		private async Task TimeWait(int msec) => await Task.Run(() => System.Threading.Thread.Sleep(msec)).ConfigureAwait(false);

		/// <summary>
		/// 動作停止
		/// </summary>
		private void CancelStopProc()
		{
			// Sends a stop with axis 0 and does not read the reply. It is sent on every abnormal
			// end of a run.
			string stpStr = "STP" + 0 + "/" + 0;       //全軸減速停止にする

			CommunicationLoop.SetOptionalCommand(_communicationLoop, stpStr);
		}

		/// <summary>
		/// アラームチェック
		/// </summary>
		/// <returns></returns>
		private bool AlarmCheck()
		{
			// Only the EMERGENCY flag of the first axis status is checked. A missing loop or a
			// missing or empty status array counts as no alarm.
			if (_communicationLoop == null)
				return false;

			if (_communicationLoop.AxisStatuses == null)
				return false;

			if (_communicationLoop.AxisStatuses.Length == 0)
				return false;

			if (_communicationLoop.AxisStatuses[0].EMERGENCY == true)
				return true;

			return false;
		}


		/// <summary>
		/// Inputステータスを取得して、判定
		/// </summary>
		/// <param name="ioNo"></param>
		/// <returns></returns>
		private int GetRINn(ProgrammableGridUnit programmableGridUnit, int ioNo)
		{
			// Sends RIN and takes this input's field from the tab-separated reply: the value for
			// ioNo is field ioNo + 2, so input 3 is field 5. An error reply gives -1, and a
			// warning or unknown reply gives 0.
			int ifInputStatus = 0;
			string strCommand = "RIN";

			CommunicationLoop.SetOptionalCommand(_communicationLoop, strCommand);

			string[] strArray = _communicationLoop.ReceiveCommand.Replace("\r\n", "").Split("\t");
			switch (strArray[0])
			{
				case "C":  //コマンド受付メッセージ
					if (strArray[1].Contains(strCommand))
					{
						int Add = 2;
						ifInputStatus = int.Parse(strArray[ioNo + Add]);
					}
					break;
				case "E":   //エラーメッセージ
					ifInputStatus = -1;
					break;
				case "W":   //警告メッセージ
					break;
				default:
					break;
			}

			return ifInputStatus;
		}

	}
}
