/*
 * Runs a polling loop on a worker thread. Each pass queries a controller through the ObviTia
 * connection for every flagged axis and, when enabled, for the input and output bits, then writes
 * the parsed results into AxisStatus and IOStatus objects the caller passed in. Another thread can
 * slip one extra command into the loop with SetOptionalCommand, which stores the command, raises
 * the volatile flag and spins until the loop has sent it and cleared the flag. Every query step
 * checks that flag and the cancellation token first, so a pending command or a cancel cuts the
 * current pass short. CancelCheck stops the loop by cancelling its token source and waiting for
 * the task.
 */
using ObviTia;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ChamonixWPF.Class
{
    /// <summary>
    /// 通信状態確認
    /// </summary>
    public class CommunicationLoop
    {
        /// <summary>
        /// 通信処理中フラグ
        /// </summary>
        public bool IsRunning { get; private set; } = false;

        /// <summary>
        /// Volatile because two threads write and read it: the caller of SetOptionalCommand raises
        /// it and spins on it, and the polling thread checks it between queries and clears it after
        /// sending.
        /// </summary>
        private volatile bool _sendOptionalCommandFlag = false;

        /// <summary>
        /// 拡張コマンド送信待機フラグ
        /// </summary>
        public bool SendOptionalCommandFlag
        {
            set
            {
                // Raising the flag clears ReceiveCommand first, so a waiter never reads the reply
                // to an earlier command once a new request is pending. Lowering it keeps the last
                // reply, so it can still be read after the wait ends.
                if (value)
                {
                    this.ReceiveCommand = string.Empty;
                }
                _sendOptionalCommandFlag = value;
            }
            get
            {
                return _sendOptionalCommandFlag;
            }
        }

        /// <summary>
        /// 拡張コマンド
        /// </summary>
        public string OptionalCommand { set; get; } = string.Empty;

        /// <summary>
        /// 受信コマンド
        /// </summary>
        public string ReceiveCommand { get; private set; } = string.Empty;

        /// <summary>
        /// キャンセレーショントークン
        /// </summary>
        public CancellationToken CancellationToken { set; get; }

        /// <summary>
        /// 通信エリア
        /// </summary>
        public ObviTia.ObviTia? ObviTia { set; get; }

        /// <summary>
        /// 更新軸フラグ
        /// </summary>
        public List<bool>? AxisStatusesFlag { set; get; }

        /// <summary>
        /// 軸ステータス
        /// </summary>
        public AxisStatus[]? AxisStatuses { set; get; }

        /// <summary>
        /// IO更新フラグ
        /// </summary>
        public bool IOCommanFlag { set; get; }

        /// <summary>
        /// IOステータス
        /// </summary>
        public IOStatus? IOStatuses { set; get; }

        /// <summary>
        /// ChamonixPath
        /// </summary>
        private ChamonixDirectory _chamonixDirectory = new ChamonixDirectory();

        /// <summary>
        /// 通信確認ログ
        /// </summary>
        private CommunicationLogger? _communicationLogger;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="obviTia">通信エリア</param>
        /// <param name="axesFlag">現在フラグ一覧</param>
        /// <param name="axes">現在ステータス一覧</param>
        /// <param name="iOs">IOステータス一覧</param>
        public CommunicationLoop(ObviTia.ObviTia obviTia, List<bool> axesFlag, AxisStatus[] axes, IOStatus iOs)
        {
            // Only references are stored, so the loop writes into the caller's own list, array and
            // IOStatus. Property changes made there on the worker thread reach whoever holds those
            // objects.
            this.ObviTia = obviTia;
            this.AxisStatusesFlag = axesFlag;
            this.AxisStatuses = axes;
            this.IOStatuses = iOs;
        }

        /// <summary>
        /// 通信処理開始
        /// </summary>
        /// <returns>処理実行結果(正常終了=False:エラー終了=True)</returns>
        public async Task<bool> MainProcessAsync()
        {
            // Runs the blocking MainProcess on a thread-pool thread. ConfigureAwait(false) lets
            // the result come back without resuming on the caller's context.
            return await Task.Run(() =>
            {
                return MainProcess();
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 通信処理開始
        /// </summary>
        /// <returns>処理実行結果(正常終了=False:エラー終了=True)</returns>
        public bool MainProcess()
        {
            try
            {
                // A missing connection, status array or flag list returns false, the same value as
                // a cancelled run, and IsRunning stays false.
                if (this.ObviTia == null)
                {
                    return false;
                }
                else if (this.AxisStatuses == null)
                {
                    return false;
                }
                else if (this.AxisStatusesFlag == null)
                {
                    return false;
                }
                //ログ出力
                if (_communicationLogger is null)
                {
                    // The logger is created on the first run and set back to null on both exit
                    // paths, so each start gets a new logger bound to the communication log path.
                    _communicationLogger = new CommunicationLogger(_chamonixDirectory.GetCommunicationLogFilePath);
                }
                _communicationLogger.CleanupOldLogs();

                // SetOptionalCommand watches IsRunning, and it turns true only after the checks
                // and logger setup have passed. A request made before then stops waiting at once.
                IsRunning = true;
                //通信開始
                while (true)
                {
                    //キャンセルチェック
                    if (CancellationToken.IsCancellationRequested)
                    {
                        // There is no delay between passes. Cancellation is checked here and
                        // before every controller query, so a cancel takes effect once the
                        // exchange in progress has finished.
                        break;
                    }

                    //拡張コマンド送信
                    if (this.SendOptionalCommandFlag && this.OptionalCommand != null)
                    {
                        // The extra command goes out before any polling in the pass. The command
                        // and its reply are logged in that order. Clearing the flag afterwards
                        // releases the thread waiting in SetOptionalCommand, which can then read
                        // ReceiveCommand.
                        this.ReceiveCommand = this.ObviTia.SendAndReceive(this.OptionalCommand);
                        _communicationLogger.Log(this.OptionalCommand);
                        _communicationLogger.Log(this.ReceiveCommand);
                        this.SendOptionalCommandFlag = false;
                    }

                    //Axis情報更新
                    GetCurrentStatus();
                    //IO情報更新
                    if (this.IOCommanFlag)
                    {
                        // IO polling needs both IOCommanFlag to be on and IOStatuses to be
                        // non-null.
                        if (this.IOStatuses != null)
                        {
                            GetIOStatus();
                        }
                    }
                }
                // Reached only through cancellation. The logger is stopped and dropped so that the
                // next MainProcess call builds a new one.
                IsRunning = false;
                _communicationLogger.Stop();
                _communicationLogger = null;
                //キャンセル終了
                return false;
            }
            catch
            {
                // Any exception from the connection or a reply parser ends the loop here. The run
                // returns true, the error result, after the same teardown as a cancel.
                IsRunning = false;
                _communicationLogger?.Stop();
                _communicationLogger = null;
                return true;
            }
        }

        /// <summary>
        /// フィードバック確認
        /// </summary>
        /// <param name="command">送信関数</param>
        /// <returns>受信した内容</returns>
        private string[] SendAndReceiveCheck(string command)
        {
            // The reply is stripped of CRLF and split on tabs, and its second field is compared
            // with the command that was sent. If they differ, DummyRead is called and the same
            // command is sent again, recursing until the fields match. Example: sending STR1 and
            // getting the fields C, STR0, ... causes a resend. A one-field reply is returned
            // without the comparison.
            string[] feedBackResult = this.ObviTia.SendAndReceive(command).Replace("\r\n", "").Split("\t");

            if (feedBackResult.Length > 1 && feedBackResult[1] != command)
            {
                this.ObviTia.DummyRead();
                return SendAndReceiveCheck(command);
            }
            return feedBackResult;
        }

        /// <summary>
        /// Axis状態確認
        /// </summary>
        /// <param name="axisNo">Axis番号</param>
        private void GetCurrentStatus(int axisNo)
        {
            try
            {
                // A new AxisStatus is built from the shared entry, and fields are copied back only
                // at the end. A return partway through therefore skips the write-back for this
                // axis in this pass.
                AxisStatus axisStatus = new(this.AxisStatuses[axisNo]);
                //STR0 		    .ステータス状態確認	
                if (this.SendOptionalCommandFlag)
                {
                    // Each check before a send lets a newly raised extra command go out ahead of
                    // further polling, and lets a cancel end the pass.
                    return;
                }
                else if (this.CancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // The query uses the AxisNo held by the status object, not the array index. It
                // goes through SendAndReceiveCheck so that a reply echoing another command is not
                // parsed.
                axisStatus.SetAxisStatus(SendAndReceiveCheck("STR" + axisStatus.AxisNo));
                //STR0
                if (this.ObviTia.CommunicationType == global::ObviTia.CommunicationType.SerialPort)
                {
                    if (this.SendOptionalCommandFlag)
                    {
                        return;
                    }
                    else if (this.CancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    axisStatus.SetAxisStatus(SendAndReceiveCheck("STR0"));
                }
                //RDP[Axis]	.パルス位置確認
                if (this.SendOptionalCommandFlag)
                {
                    return;
                }
                else if (this.CancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // The RDP and RDE replies go straight to SetAxisStatus without the echo
                // comparison.
                axisStatus.SetAxisStatus(ObviTia.SendAndReceive("RDP" + axisStatus.AxisNo));
                //RDE[Axis]	.エンコーダ読込み確認
                if (this.SendOptionalCommandFlag)
                {
                    return;
                }
                else if (this.CancellationToken.IsCancellationRequested)
                {
                    return;
                }

                axisStatus.SetAxisStatus(ObviTia.SendAndReceive("RDE" + axisStatus.AxisNo));
                //軸情報更新
                this.AxisStatuses[axisNo].MotorPulse = axisStatus.MotorPulse;
                this.AxisStatuses[axisNo].EncoderPulse = axisStatus.EncoderPulse;
                this.AxisStatuses[axisNo].EMERGENCY = axisStatus.EMERGENCY;
                this.AxisStatuses[axisNo].BUSY = axisStatus.BUSY;
                this.AxisStatuses[axisNo].NORG = axisStatus.NORG;
                this.AxisStatuses[axisNo].ORG = axisStatus.ORG;
                this.AxisStatuses[axisNo].CWLimit = axisStatus.CWLimit;
                this.AxisStatuses[axisNo].CCWLimit = axisStatus.CCWLimit;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Axis状態確認
        /// </summary>
        private void GetCurrentStatus()
        {
            try
            {
                // Axes are polled in index order. AxisStatusesFlag is indexed alongside the array,
                // so it needs at least as many entries; a shorter list throws, which ends
                // MainProcess with the error result. After each polled axis, a pending extra
                // command or a cancel returns at once, and the remaining axes wait for the next
                // pass.
                for (int i = 0; i < this.AxisStatuses.Length; i++)
                {
                    if (this.AxisStatusesFlag[i])
                    {
                        GetCurrentStatus(i);

                        if (this.SendOptionalCommandFlag)
                        {
                            return;
                        }
                        else if (this.CancellationToken.IsCancellationRequested)
                        {
                            return;
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// IO状態確認
        /// </summary>
        private void GetIOStatus()
        {
            try
            {
                // Follows the same pattern as the axis update: RIN and then ROT are read into an
                // IOStatus built from the shared one, and all sixteen bits are copied back. The
                // shared object raises PropertyChanged only for bits whose value differs.
                IOStatus ioStatus = new IOStatus(this.IOStatuses);
                //RIN	.IN状態確認
                if (this.SendOptionalCommandFlag)
                {
                    return;
                }
                else if (this.CancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // SetIOStatus tells a RIN reply from a ROT reply by the echoed command field.
                ioStatus.SetIOStatus(this.ObviTia.SendAndReceive("RIN"));
                //ROT	.OUT状態確認
                if (this.SendOptionalCommandFlag)
                {
                    return;
                }
                else if (this.CancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ioStatus.SetIOStatus(this.ObviTia.SendAndReceive("ROT"));
                //軸情報更新
                this.IOStatuses.Input0 = ioStatus.Input0;
                this.IOStatuses.Input1 = ioStatus.Input1;
                this.IOStatuses.Input2 = ioStatus.Input2;
                this.IOStatuses.Input3 = ioStatus.Input3;
                this.IOStatuses.Input4 = ioStatus.Input4;
                this.IOStatuses.Input5 = ioStatus.Input5;
                this.IOStatuses.Input6 = ioStatus.Input6;
                this.IOStatuses.Input7 = ioStatus.Input7;
                this.IOStatuses.Output0 = ioStatus.Output0;
                this.IOStatuses.Output1 = ioStatus.Output1;
                this.IOStatuses.Output2 = ioStatus.Output2;
                this.IOStatuses.Output3 = ioStatus.Output3;
                this.IOStatuses.Output4 = ioStatus.Output4;
                this.IOStatuses.Output5 = ioStatus.Output5;
                this.IOStatuses.Output6 = ioStatus.Output6;
                this.IOStatuses.Output7 = ioStatus.Output7;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// MainProcessのキャンセル処理
        /// </summary>
        /// <param name="cancellationTokenSource">タスクのキャンセル用</param>
        /// <param name="task">MainProcessのタスク</param>
        public static void CancelCheck(CancellationTokenSource cancellationTokenSource, Task<bool> task)
        {
            try
            {
                // The loop sees the cancel only if its CancellationToken came from this source.
                // The method acts only when the source is not yet cancelled: it cancels, blocks
                // until the task ends, then disposes the source. An already cancelled source is
                // neither waited on nor disposed here.
                if (cancellationTokenSource != null && task != null)
                {
                    //キャンセルフラグの状態を確認
                    if (!cancellationTokenSource.IsCancellationRequested)
                    {
                        cancellationTokenSource.Cancel();
                        //キャンセルが完全に終了するまで待機
                        task.Wait();
                        //CancellationTokenSourceを破棄
                        cancellationTokenSource.Dispose();
                    }
                }
            }
            catch
            {
                // If cancelling or waiting throws, the source is still disposed and the exception
                // is not passed on.
                if (cancellationTokenSource != null)
                {
                    //CancellationTokenSourceを破棄
                    cancellationTokenSource.Dispose();
                }
            }
        }

        /// <summary>
        /// 通信優先割込処理拡張コマンド
        /// </summary>
        /// <param name="communicationLoop">チェックを行うCommunicationLoopクラスのインスタンス</param>
        /// <param name="optionalCommand">拡張コマンド</param>
        public static void SetOptionalCommand(CommunicationLoop communicationLoop, string optionalCommand)
        {
            try
            {
                // Returns without sending when the instance or its connection is missing, or the
                // connection is closed.
                if (communicationLoop == null)
                {
                    return;
                }
                else if (communicationLoop.ObviTia == null)
                {
                    return;
                }
                else if (!communicationLoop.ObviTia.IsOpen)
                {
                    return;
                }
                else
                {
                    // The command is stored before the flag is raised, so the polling thread never
                    // sees the flag with the previous command. The caller then busy-waits until
                    // the loop clears the flag, the connection closes, or the loop stops running.
                    communicationLoop.OptionalCommand = optionalCommand;
                    communicationLoop.SendOptionalCommandFlag = true;
                    while (communicationLoop.SendOptionalCommandFlag)
                    {
                        if (communicationLoop.ObviTia == null)
                        {
                            break;
                        }
                        else if (!communicationLoop.ObviTia.IsOpen)
                        {
                            break;
                        }
                        else if (!communicationLoop.IsRunning)
                        {
                            // 通信処理が止まっている場合は送信されない
                            break;
                        }
                    }
                    // Cleared on every exit from the wait, including the early breaks.
                    communicationLoop.OptionalCommand = string.Empty;
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
