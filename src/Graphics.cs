/*
 * Draws live line charts for three measurement channels and an animated wait screen, each on its
 * own worker thread. GraphDrawThread blocks on eight events: two exit events from Main, then one
 * refresh event and one rewind event per channel. A refresh calls Draw with the newest samples,
 * and a rewind calls Rewind with a window that ends at the channel's CurrentPosition. Every read
 * of a channel's samples and parameter struct happens while holding that channel's Main lock
 * object. Each segment between neighbouring samples is coloured by whether it lies inside the
 * critical band, split where it crosses a threshold, and drawn over an offset shadow.
 * WaitScreenThread shows four frame images in turn until every channel has at least two samples,
 * and both threads signal a close event that StopAllThread waits on.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.POIFS;
using NPOI.Util;

namespace GALVONEX
{
    /// <summary>
    /// Inside namespace GALVONEX the simple name Graphics resolves to this class. That is why the
    /// drawing surface type is always written out as System.Drawing.Graphics in this file.
    /// </summary>
    public static class Graphics
    {

        /// <summary>
        /// Holds one channel's layout, colours, pens and critical thresholds. Being a struct, it is
        /// copied when passed to Draw or Rewind, so those methods work on a snapshot taken while
        /// the channel lock is held. The Pen and Brush fields are references, so the snapshot still
        /// points at the same pen and brush objects as the static field.
        /// </summary>
        public struct GraphParametrStruct
        {
            //Позиция графика
            public Object Parrent;

            //Состояние графика
            public bool GraphActive;

            /// <summary>
            /// In this file MarginUp is read only as an absolute Y: the vertical axis ends at
            /// Height + MarginUp, and the horizontal axis is drawn at that Y.
            /// </summary>
            public int MarginUp;
            public int MarginDown;
            public int MarginLeft;
            public int MarginRight;

            //Размер графика
            public int Width;
            /// <summary>
            /// Plot height in pixels. It is divided by 25 to get pixels per value unit, so 150
            /// gives 6 px per unit, and 160 also gives 6 because the remainder is dropped. A height
            /// under 25 gives 0 px per unit, and every point then lands on the bottom edge.
            /// </summary>
            public int Height;
            /// <summary>
            /// X of the plot's left edge. The vertical axis and the first vertical line sit here,
            /// and the value labels start 35 px to its left.
            /// </summary>
            public int Left;
            /// <summary>
            /// Y of the plot's top edge. A sample v is placed at Top + Height - v/1000 * (Height /
            /// 25), so larger values are drawn higher.
            /// </summary>
            public int Top;

            //Диапазон вертикали графика
            public double MinValue;
            /// <summary>
            /// MaxValue and MinValue only set the numbers printed beside the five horizontal grid
            /// lines. Point positions come from the raw sample divided by 1000 and do not use them.
            /// </summary>
            public double MaxValue;

            //Имя значения на графике
            public string NameValue;

            //К-во вертикальных линий
            public int LineVertical;

            //Параметры критического состояния
            public double CriticalValueMin;
            /// <summary>
            /// Samples divided by 1000 are compared with CriticalValueMin and this value. Samples
            /// strictly between the two are drawn with LineGraphPen. Samples at or beyond either
            /// limit are drawn with LineCriticalPen.
            /// </summary>
            public double CriticalValueMax;

            /// <summary>
            /// Exclusive end index of the window Rewind draws: samples CurrentPosition -
            /// LineVertical through CurrentPosition - 1. It must lie between LineVertical and the
            /// array length, or indexing throws.
            /// </summary>
            public int CurrentPosition;

            public Brush LineGraphBrush;
            public Brush LineCriticalBrush; //Кисти для прорисовки графика
            public Brush LineShadowBrush;

            public Brush AxisBrush;
            /// <summary>
            /// TextBrush paints every string drawn here: the value name, the axis numbers and the
            /// time labels.
            /// </summary>
            public Brush TextBrush;
            public Brush TitleBrush;
            public Brush GridBrush;
            /// <summary>
            /// BackgroundBrush erases the channel band at the start of each Draw and Rewind. It
            /// also clears the whole channel strip when the draw thread exits.
            /// </summary>
            public Brush BackgroundBrush; //Кисти для оформления графика

            /// <summary>
            /// Pen for segment parts that lie inside the critical band.
            /// </summary>
            public Pen LineGraphPen;
            /// <summary>
            /// Pen for segment parts at or below CriticalValueMin, or at or above CriticalValueMax.
            /// </summary>
            public Pen LineCriticalPen;
            /// <summary>
            /// The shadow is drawn before the coloured line along the same path, shifted down by
            /// LineShadowWidth pixels, so the coloured line overlaps its upper edge.
            /// </summary>
            public Pen LineShadowPen;

            /// <summary>
            /// Draws both axes and the 4 px tick marks on them.
            /// </summary>
            public Pen AxisPen;
            /// <summary>
            /// Draws the horizontal value grid lines and the vertical lines, one per sample slot.
            /// </summary>
            public Pen GridPen;

            public int LineGraphWidth;
            public int LineCriticalWidth;
            /// <summary>
            /// Used here as the downward Y offset of the shadow path, not as a pen width.
            /// </summary>
            public int LineShadowWidth;

            public int AxisWidth;
            public int GridWidth;

            //Цвета для графика и его элементов проектирования
            public Color BackgroundColor;
            public Color GridColor;
            public Color LineGraphColor;
            public Color LineCriticalColor;
            public Color LineShadowColor;
            public Color AxisColor;
            public Color TextGraphColor;
            public Color TextTitleColor;

            /// <summary>
            /// The only font used by Draw and Rewind, for labels and the value name alike.
            /// </summary>
            public Font FontText;
            public Font FontTitle;

            //Заголовок
            public string NameChannel;

        }

        /// <summary>
        /// Returns true only when both worker threads have signalled that they finished. It waits
        /// on the two events one after the other, each for up to timeSpan, so it can block for
        /// twice that long. Because of the &amp;&amp; operator, the wait screen event is not waited
        /// on at all if the draw thread event times out.
        /// </summary>
        public static bool StopAllThread(TimeSpan timeSpan)
        {
            // Both events start set, so if neither thread was ever started this returns true at
            // once. WaitOne does not reset a ManualResetEvent, so repeated calls after the threads
            // end keep returning true.
            if ((GraphDrawThreadClose.WaitOne(timeSpan) == true) && (WaitScreenThreadClose.WaitOne(timeSpan) == true)) return true;
            else return false;                
        }

        /// <summary>
        /// One parameter set per channel. In this file each one is read or written only while
        /// holding the matching Main.lockChannelNData object.
        /// </summary>
        public static Graphics.GraphParametrStruct graphParametrCh1Struct = new Graphics.GraphParametrStruct();
        public static Graphics.GraphParametrStruct graphParametrCh2Struct = new Graphics.GraphParametrStruct();
        public static Graphics.GraphParametrStruct graphParametrCh3Struct = new Graphics.GraphParametrStruct();

        /// <summary>
        /// One drawing surface per channel, used only by GraphDrawThread in this file. Draw and
        /// Rewind paint each surface with that channel's own parameters and sample arrays.
        /// </summary>
        public static System.Drawing.Graphics graphCh1;
        public static System.Drawing.Graphics graphCh2;
        public static System.Drawing.Graphics graphCh3;

        /// <summary>
        /// Set means the draw thread is not running. It starts set, the thread resets it on entry,
        /// and the thread sets it again just before returning.
        /// </summary>
        public static ManualResetEvent GraphDrawThreadClose = new ManualResetEvent(true);
        /// <summary>
        /// Refresh requests, one per channel. They are manual-reset events, so each stays signalled
        /// until GraphDrawThread resets it in the matching branch.
        /// </summary>
        public static ManualResetEvent GraphRefreshCh1 = new ManualResetEvent(false);
        public static ManualResetEvent GraphRefreshCh2 = new ManualResetEvent(false);
        public static ManualResetEvent GraphRefreshCh3 = new ManualResetEvent(false);
        /// <summary>
        /// Rewind requests, one per channel. They follow the same manual-reset pattern as the
        /// refresh events and are handled after them in priority.
        /// </summary>
        public static ManualResetEvent GraphRewindCh1 = new ManualResetEvent(false);
        public static ManualResetEvent GraphRewindCh2 = new ManualResetEvent(false);
        public static ManualResetEvent GraphRewindCh3 = new ManualResetEvent(false);
        /// <summary>
        /// Same convention as GraphDrawThreadClose, but for WaitScreenThread: set while that thread
        /// is not running.
        /// </summary>
        public static ManualResetEvent WaitScreenThreadClose = new ManualResetEvent(true);

        /// <summary>
        /// Поток для отрисовки графиков.
        /// </summary>
        public static void GraphDrawThread()
        {
            // Resetting first makes StopAllThread block until this thread reaches its exit branch.
            GraphDrawThreadClose.Reset();
            // Array order sets priority. When several events are signalled, WaitAny returns the
            // lowest index, so the two exit events always win over pending redraws, and refreshes
            // win over rewinds.
            ManualResetEvent[] events = new ManualResetEvent[8];
            events[0] = Main.ThreadExit; //Закрытие программы
            events[1] = Main.GetValueThreadExit; //Закрытие порта
            events[2] = GraphRefreshCh1; //Обновление графика 1
            events[3] = GraphRefreshCh2; //Обновление графика 2
            events[4] = GraphRefreshCh3; //Обновление графика 3
            events[5] = GraphRewindCh1;  //Перемотка графика 1
            events[6] = GraphRewindCh2;  //Перемотка графика 2
            events[7] = GraphRewindCh3;  //Перемотка графика 3

            // Holds the WaitAny result. On timeout it is WaitHandle.WaitTimeout (258), which
            // matches no branch, so the loop simply waits again.
            int a;
            // Monitor.Enter(object, ref bool) requires the flag to be false on entry and sets it
            // true only once the lock is held. That is why each branch clears its flag before
            // Enter, and why the finally block releases only a lock that was actually taken.
            bool lockTaken = false, lockTaken2 = false, lockTaken3 = false;
            // Each flag is written under its channel lock, the same lock that guards every read of
            // that channel's data in this thread.
            lock (Main.lockChannel1Data)
                graphParametrCh1Struct.GraphActive = true;
            lock (Main.lockChannel2Data)
                graphParametrCh2Struct.GraphActive = true;
            lock (Main.lockChannel3Data)
                graphParametrCh3Struct.GraphActive = true;

            // The only way out of this loop is the return in the exit branch.
            while (true)
            {
                // The 200-second timeout only bounds each wait. No branch handles it, so a quiet
                // period just loops back into WaitAny.
                a = ManualResetEvent.WaitAny(events, TimeSpan.FromSeconds(200));
                // On program or port close, blank all three channel strips, then signal
                // completion. The thread keeps no other per-run state that needs undoing.
                if ((a == 0) || (a == 1)) //Закрытие программы/порта
                {
                    // The flag may still be true from the last time it was used. It must be false
                    // again before the next Enter.
                    lockTaken = false;
                    try
                    {
                        Monitor.Enter(Main.lockChannel1Data, ref lockTaken);
                        // The three strips start at y 5, 173 and 341 and are 171 px tall. Each one
                        // overlaps the next by 3 px, and all are 814 px wide starting at x 0.
                        graphCh1.FillRectangle(graphParametrCh1Struct.BackgroundBrush, 0, 5, 814, 171);
                    }
                    finally
                    {
                        if (lockTaken) Monitor.Exit(Main.lockChannel1Data);
                    }
                    lockTaken2 = false;
                    try
                    {
                        Monitor.Enter(Main.lockChannel2Data, ref lockTaken2);
                        graphCh2.FillRectangle(graphParametrCh2Struct.BackgroundBrush, 0, 173, 814, 171);
                    }
                    finally
                    {
                        if (lockTaken2) Monitor.Exit(Main.lockChannel2Data);
                    }
                    lockTaken3 = false;
                    try
                    {
                        Monitor.Enter(Main.lockChannel3Data, ref lockTaken3);
                        graphCh3.FillRectangle(graphParametrCh3Struct.BackgroundBrush, 0, 341, 814, 171);
                    }
                    finally
                    {
                        if (lockTaken3) Monitor.Exit(Main.lockChannel3Data);
                    }

                    // Signalled only after all three strips are blanked, so a StopAllThread caller
                    // that sees true knows the surfaces are already cleared.
                    GraphDrawThreadClose.Set();
                    return; //Закрытие потока
                }
                else if (a == 2) //Обновление графика 1
                {
                    // Reset before drawing, not after. If a new refresh is requested while Draw
                    // runs, the event stays set, the next WaitAny returns at once, and the chart
                    // is redrawn with the newer data. Resetting afterwards would lose that
                    // request.
                    GraphRefreshCh1.Reset();
                    lockTaken = false;
                    try
                    {
                        Monitor.Enter(Main.lockChannel1Data, ref lockTaken);

                        // Draw needs at least two samples. With exactly one, its short-data branch
                        // would compute Width / 0 and throw DivideByZeroException. With zero
                        // samples the request is simply skipped.
                        if (Main.indexCh1 > 1)
                        Draw(graphCh1, graphParametrCh1Struct,
                             Main.valueCh1, Main.timeCh1, Main.indexCh1);
                    }
                    finally
                    {
                        if (lockTaken) Monitor.Exit(Main.lockChannel1Data);
                    }
                }
                else if (a == 3) //Обновление графика 2
                {
                    // Channel 2 repeats the channel 1 handling with its own lock, flag, event,
                    // surface and arrays.
                    GraphRefreshCh2.Reset();
                    lockTaken2 = false;
                    try
                    {
                        Monitor.Enter(Main.lockChannel2Data, ref lockTaken2);
                        // Same two-sample minimum as channel 1. Until it is met, the refresh
                        // request is consumed without drawing anything.
                        if (Main.indexCh2 > 1) 
                        Draw(graphCh2, graphParametrCh2Struct,
                             Main.valueCh2, Main.timeCh2, Main.indexCh2);
                    }
                    finally
                    {
                        if (lockTaken2) Monitor.Exit(Main.lockChannel2Data);
                    }
                }
                else if (a == 4) //Обновление графика 3
                {
                    // Channel 3 follows the same reset-then-lock order as the other two channels.
                    GraphRefreshCh3.Reset();
                    lockTaken3 = false;
                    try
                    {
                        Monitor.Enter(Main.lockChannel3Data, ref lockTaken3);
                        if (Main.indexCh3 > 1)
                        Draw(graphCh3, graphParametrCh3Struct,
                             Main.valueCh3, Main.timeCh3, Main.indexCh3);
                    }
                    finally
                    {
                        if (lockTaken3) Monitor.Exit(Main.lockChannel3Data);
                    }
                }
                else if (a == 5) //Перемотка графика 1
                {
                    // As with refresh, the event is reset before drawing, so a rewind requested
                    // during the redraw is not dropped.
                    GraphRewindCh1.Reset();
                    lockTaken = false;
                    try
                    {
                        Monitor.Enter(Main.lockChannel1Data, ref lockTaken);
                        // No sample-count check comes before Rewind. Its indexes stay in range
                        // only when LineVertical <= CurrentPosition <= the array lengths, and the
                        // caller that sets CurrentPosition must keep that true.
                        Rewind(graphCh1, graphParametrCh1Struct,
                             Main.valueCh1, Main.timeCh1);
                    }
                    finally
                    {
                        if (lockTaken) Monitor.Exit(Main.lockChannel1Data);
                    }
                }
                else if (a == 6) //Перемотка графика 2
                {
                    // Channel 2 rewind: it resets its own event and locks its own channel object
                    // before redrawing.
                    GraphRewindCh2.Reset();
                    lockTaken2 = false;
                    try
                    {
                        Monitor.Enter(Main.lockChannel2Data, ref lockTaken2);
                        // Passes channel 2's struct by value, so Rewind uses the CurrentPosition
                        // read while the lock is held.
                        Rewind(graphCh2, graphParametrCh2Struct,
                             Main.valueCh2, Main.timeCh2);
                    }
                    finally
                    {
                        if (lockTaken2) Monitor.Exit(Main.lockChannel2Data);
                     }
                }
                else if (a == 7) //Перемотка графика 3
                {
                    // Channel 3 rewind follows the same order as the other two rewind branches.
                    GraphRewindCh3.Reset();
                    lockTaken3 = false;
                    try
                    {
                        Monitor.Enter(Main.lockChannel3Data, ref lockTaken3);
                        // The struct copy taken here fixes which window of channel 3 gets drawn,
                        // even if the static field changes after the lock is released.
                        Rewind(graphCh3, graphParametrCh3Struct,
                             Main.valueCh3, Main.timeCh3);
                    }
                    finally
                    {
                        if (lockTaken3) Monitor.Exit(Main.lockChannel3Data);
                    }
                }
            }
        }

        /// <summary>
        /// Поток для экрана ожидания.
        /// </summary>
        public static void WaitScreenThread()
        {
            // Marks the wait screen thread as running, so StopAllThread waits for it.
            WaitScreenThreadClose.Reset();
            // Selects waitscreen_N.png, where N runs 0 to 3.
            int frame = 0;
            // One flag per channel, where 1 means still waiting for data. The same array instance
            // is handed to the form on every call.
            int[] waitChannel = new int[] { 1, 1, 1 };
            IAsyncResult result;
            ManualResetEvent[] events = new ManualResetEvent[2];
            events[0] = Main.ThreadExit; //Закрытие программы
            events[1] = Main.GetValueThreadExit; //Закрытие порта

            // Shows frame 0 before the first 200 ms wait, so the screen appears at once.
            // BeginInvoke queues the call on the form's UI thread and does not block.
            result = Form1.SelfRefForm1.BeginInvoke(new Form1.WaitScreenPanel_Delegate(Form1.SelfRefForm1.WaitScreenPanelInterface),
                new object[] { AppDomain.CurrentDomain.BaseDirectory + "Data\\Image\\waitscreen_0.png", waitChannel });
            // Waits up to asyncTimeSpan for the form to run the queued call. The result is
            // ignored, so a timeout just lets the thread carry on.
            result.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

            while (true)
            {
                // The 200 ms timeout is both the polling interval and the animation frame period.
                // A program or port close ends the loop early.
                int a = ManualResetEvent.WaitAny(events, TimeSpan.FromMilliseconds(200));
                if ((a == 0) || (a == 1)) break; //Закрытие программы/порта

                // A channel counts as ready at two samples, the same count GraphDrawThread needs
                // (index > 1) before it starts drawing that channel.
                lock (Main.lockChannel1Data)
                    waitChannel[0] = (Main.indexCh1 >= 2) ? 0 : 1;
                lock (Main.lockChannel2Data)
                    waitChannel[1] = (Main.indexCh2 >= 2) ? 0 : 1;
                lock (Main.lockChannel3Data)
                    waitChannel[2] = (Main.indexCh3 >= 2) ? 0 : 1;

                // The frame cycles 1, 2, 3, 0, 1 and so on, starting after the frame 0 shown
                // before the loop.
                if (frame < 3) frame++;
                else frame = 0;

                // When all three flags are 0 the loop ends. The frame has already been advanced,
                // so the final call below uses that next frame.
                if (waitChannel[0] + waitChannel[1] + waitChannel[2] == 0) break;

                // The file name is built from the application base directory plus the frame digit.
                // The digit is formatted with InvariantCulture, so the name does not depend on the
                // system locale.
                result = Form1.SelfRefForm1.BeginInvoke(new Form1.WaitScreenPanel_Delegate(Form1.SelfRefForm1.WaitScreenPanelInterface),
                    new object[] { AppDomain.CurrentDomain.BaseDirectory + "Data\\Image\\waitscreen_" + frame.ToString(CultureInfo.InvariantCulture) + ".png", waitChannel });
                result.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
            }

            // Reached both when every channel became ready and when an exit event fired. Either
            // way the form gets one last call with all flags cleared.
            waitChannel[0] = waitChannel[1] = waitChannel[2] = 0;
            result = Form1.SelfRefForm1.BeginInvoke(new Form1.WaitScreenPanel_Delegate(Form1.SelfRefForm1.WaitScreenPanelInterface),
                new object[] { AppDomain.CurrentDomain.BaseDirectory + "Data\\Image\\waitscreen_" + frame.ToString(CultureInfo.InvariantCulture) + ".png", waitChannel });
            result.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
            // Signalled only after the final form call has run or timed out.
            WaitScreenThreadClose.Set();
        }

        /// <summary>
        /// Redraws one channel band: erase it, draw axes, grid and labels, then draw the sample
        /// line segment by segment. If at least LineVertical samples exist, the newest LineVertical
        /// of them fill the width. Otherwise all indexMass samples are stretched across it. The
        /// caller must pass indexMass &gt;= 2 and arrays at least indexMass long.
        /// </summary>
        private static void Draw(System.Drawing.Graphics graph, Graphics.GraphParametrStruct graphParametrStruct,
                                int[] valueMass, string[] timeMass, int indexMass)
        {
            // Set later by whichever layout branch runs: the width divided by the number of gaps
            // between slots.
            int StepGorizontal = 0;
            // Example: Height 150 gives 6 px per unit, so a sample of 12000 (12.0) is drawn 72 px
            // above the bottom edge.
            int StepVertical = graphParametrStruct.Height / 25;
            double Value = 0;

            // Erases from 10 px above Top to 24 px below the bottom edge. That leaves room for the
            // value name above the plot and the time labels drawn 5 px below it.
            graph.FillRectangle(graphParametrStruct.BackgroundBrush,
                                0,
                                graphParametrStruct.Top - 10,
                                814,
                                graphParametrStruct.Height + 34);

            // The vertical axis runs from Top + 5 down to Height + MarginUp. That end meets the
            // plot bottom (Top + Height) only when MarginUp equals Top.
            graph.DrawLine(graphParametrStruct.AxisPen,
                           graphParametrStruct.Left,
                           graphParametrStruct.Top + 5,
                           graphParametrStruct.Left,
                           graphParametrStruct.Height + graphParametrStruct.MarginUp);

            // The horizontal axis reaches 25 px past the right end of the grid.
            graph.DrawLine(graphParametrStruct.AxisPen,
                           graphParametrStruct.Left,
                           graphParametrStruct.Height + graphParametrStruct.MarginUp,
                           graphParametrStruct.Left + graphParametrStruct.Width + 25,
                           graphParametrStruct.Height + graphParametrStruct.MarginUp);

            // Prints the value name above the axis, 35 px left of it and 9 px above the plot top.
            graph.DrawString(graphParametrStruct.NameValue,
                             graphParametrStruct.FontText,
                             graphParametrStruct.TextBrush,
                             graphParametrStruct.Left - 35,
                             graphParametrStruct.Top - 9);

            // The top grid line sits 25 units above the bottom edge. With Height 150 and 6 px per
            // unit it lands exactly on Top. With Height 160 it lands at Top + 10, because the
            // division dropped 10 px.
            graph.DrawLine(graphParametrStruct.GridPen,
                               graphParametrStruct.Left,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 25,
                               graphParametrStruct.Left + graphParametrStruct.Width,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 25);
            // A 4 px tick centred on the vertical axis at the same Y as the grid line.
            graph.DrawLine(graphParametrStruct.AxisPen,
                           graphParametrStruct.Left - 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 25,
                           graphParametrStruct.Left + 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 25);
            // Prints MaxValue with one decimal, with the text raised 7 px relative to the tick.
            graph.DrawString(graphParametrStruct.MaxValue.ToString("0.0", CultureInfo.InvariantCulture),
                             graphParametrStruct.FontText,
                             graphParametrStruct.TextBrush,
                             graphParametrStruct.Left - 35,
                             graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 25 - 7);

            // Second grid line, 20 units above the bottom edge.
            graph.DrawLine(graphParametrStruct.GridPen,
                               graphParametrStruct.Left,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 20,
                               graphParametrStruct.Left + graphParametrStruct.Width,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 20);
            graph.DrawLine(graphParametrStruct.AxisPen,
                           graphParametrStruct.Left - 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 20,
                           graphParametrStruct.Left + 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 20);
            // Label equals MaxValue minus 5/25 of the range. With MinValue 0 and MaxValue 25 it
            // reads 20.0, matching the 20-unit height of its grid line.
            Value = graphParametrStruct.MaxValue - ((graphParametrStruct.MaxValue - graphParametrStruct.MinValue) / 25) * 5;
            graph.DrawString(Value.ToString("0.0", CultureInfo.InvariantCulture),
                             graphParametrStruct.FontText,
                             graphParametrStruct.TextBrush,
                             graphParametrStruct.Left - 35,
                             graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 20 - 7);

            // Third grid line, 15 units above the bottom edge.
            graph.DrawLine(graphParametrStruct.GridPen,
                               graphParametrStruct.Left,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 15,
                               graphParametrStruct.Left + graphParametrStruct.Width,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 15);
            graph.DrawLine(graphParametrStruct.AxisPen,
                           graphParametrStruct.Left - 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 15,
                           graphParametrStruct.Left + 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 15);
            // Drops 10/25 of the range. With the range 0 to 25 it reads 15.0.
            Value = graphParametrStruct.MaxValue - ((graphParametrStruct.MaxValue - graphParametrStruct.MinValue) / 25) * 10;
            graph.DrawString(Value.ToString("0.0", CultureInfo.InvariantCulture),
                             graphParametrStruct.FontText,
                             graphParametrStruct.TextBrush,
                             graphParametrStruct.Left - 35,
                             graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 15 - 7);

            // Fourth grid line, 10 units above the bottom edge.
            graph.DrawLine(graphParametrStruct.GridPen,
                               graphParametrStruct.Left,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 10,
                               graphParametrStruct.Left + graphParametrStruct.Width,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 10);
            graph.DrawLine(graphParametrStruct.AxisPen,
                           graphParametrStruct.Left - 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 10,
                           graphParametrStruct.Left + 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 10);
            // Drops 15/25 of the range, which reads 10.0 for the range 0 to 25.
            Value = graphParametrStruct.MaxValue - ((graphParametrStruct.MaxValue - graphParametrStruct.MinValue) / 25) * 15;
            graph.DrawString(Value.ToString("0.0", CultureInfo.InvariantCulture),
                             graphParametrStruct.FontText,
                             graphParametrStruct.TextBrush,
                             graphParametrStruct.Left - 35,
                             graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 10 - 7);

            // The lowest grid line sits 4 units up, not 5, so the spacing here differs from the
            // 5-unit steps above it.
            graph.DrawLine(graphParametrStruct.GridPen,
                               graphParametrStruct.Left,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 4, 
                               graphParametrStruct.Left + graphParametrStruct.Width,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 4);
            graph.DrawLine(graphParametrStruct.AxisPen,
                           graphParametrStruct.Left - 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 4,
                           graphParametrStruct.Left + 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 4);
            // Drops 21/25 of the range to match that 4-unit height. For 0 to 25 it reads 4.0, and
            // for 0 to 50 it reads 8.0.
            Value = graphParametrStruct.MaxValue - ((graphParametrStruct.MaxValue - graphParametrStruct.MinValue) / 25) * 21;
            graph.DrawString(Value.ToString("0.0", CultureInfo.InvariantCulture),
                             graphParametrStruct.FontText,
                             graphParametrStruct.TextBrush,
                             graphParametrStruct.Left - 35,
                             graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 4 - 7);

            // Enough samples for a full window, so only the newest LineVertical of them are shown
            // and the chart scrolls as data arrives.
            if (graphParametrStruct.LineVertical <= indexMass)
            {
                // Example: Width 760 and LineVertical 20 give 760 / 19 = 40 px per slot. Integer
                // division can leave unused pixels at the right. LineVertical must be at least 2,
                // because 1 would divide by zero.
                StepGorizontal = graphParametrStruct.Width / (graphParametrStruct.LineVertical - 1);
                // One vertical position per sample slot. Slot 0 lies on the vertical axis.
                for (int i = 0; i < graphParametrStruct.LineVertical; i++)
                {
                    // No grid line at slot 0, because the axis already occupies that X. Its tick
                    // mark is still drawn.
                    if (i != 0)
                        graph.DrawLine(graphParametrStruct.GridPen,
                                           graphParametrStruct.Left + StepGorizontal * i,
                                           graphParametrStruct.Top,
                                           graphParametrStruct.Left + StepGorizontal * i,
                                           graphParametrStruct.Top + graphParametrStruct.Height);
                    // A 4 px tick centred on the bottom edge at each slot.
                    graph.DrawLine(graphParametrStruct.AxisPen,
                      graphParametrStruct.Left + StepGorizontal * i,
                      graphParametrStruct.Top + graphParametrStruct.Height - 2,
                      graphParametrStruct.Left + StepGorizontal * i,
                      graphParametrStruct.Top + graphParametrStruct.Height + 2);
                    // && binds tighter than ||. For 20 lines every even slot gets a time label,
                    // for 30 every third slot, and for 10 every slot, giving 10 labels in each
                    // case. Any other LineVertical value draws no time labels. Each label reads
                    // timeMass[indexMass - LineVertical + i] and is shifted 22 px left of its
                    // slot.
                    if ((graphParametrStruct.LineVertical == 20) && (i % 2 == 0) ||
                        (graphParametrStruct.LineVertical == 30) && (i % 3 == 0) ||
                        (graphParametrStruct.LineVertical == 10))
                        graph.DrawString(timeMass[(indexMass - (graphParametrStruct.LineVertical - i))],
                         graphParametrStruct.FontText,
                         graphParametrStruct.TextBrush,
                         graphParametrStruct.Left + StepGorizontal * i - 22,
                         graphParametrStruct.Top + graphParametrStruct.Height + 5);
                }
                // One entry per window slot. Sample i maps to slot i - indexMass + LineVertical.
                System.Drawing.Point[] point = new System.Drawing.Point[(graphParametrStruct.LineVertical)];

                // Draws LineVertical - 1 segments, each from sample i to sample i + 1. Example:
                // indexMass 50 and LineVertical 20 give i from 30 to 48, so the last segment ends
                // at sample 49, the newest one.
                for (int i = indexMass - graphParametrStruct.LineVertical; i < indexMass - 1; i++)
                {
                    // X is the slot index times the slot width, measured from Left.
                    point[i - indexMass + graphParametrStruct.LineVertical].X = graphParametrStruct.Left +
                        StepGorizontal * (i - indexMass + graphParametrStruct.LineVertical);
                    // Convert.ToInt16 rounds to the nearest integer (ties to even) and throws
                    // OverflowException outside -32768..32767. Example: Top 20, Height 150, 6 px
                    // per unit and sample 12000 give 20 + 150 - 72 = 98.
                    point[i - indexMass + graphParametrStruct.LineVertical].Y = Convert.ToInt16(graphParametrStruct.Top +
                        graphParametrStruct.Height - (valueMass[i] / 1000d) * StepVertical);
                    // The end point is stored too. The next iteration writes the same values into
                    // that slot as its start point.
                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X = graphParametrStruct.Left +
                        StepGorizontal * (i - indexMass + graphParametrStruct.LineVertical + 1);
                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y = Convert.ToInt16(graphParametrStruct.Top +
                        graphParametrStruct.Height - (valueMass[i + 1] / 1000d) * StepVertical);

                    //Просчет точек перегиба линии
                    if (((valueMass[i] / 1000d) > graphParametrStruct.CriticalValueMin) &&
                        ((valueMass[i] / 1000d) < graphParametrStruct.CriticalValueMax))
                    {
                        // The current sample is strictly inside the band and the next one drops
                        // below CriticalValueMin. The segment is split at the crossing: in-band
                        // colour before it, critical colour after it.
                        if ((valueMass[i + 1] / 1000d) < graphParametrStruct.CriticalValueMin)
                        {
                            // Linear interpolation gives the crossing X within the slot. Example:
                            // samples 3.0 then 1.0, Min 2.0, so |(2 - 3) / (1 - 3)| = 0.5. With 40
                            // px slots at slot 5 that is 20 + 200 = 220 px from Left. The divisor
                            // cannot be zero because the two samples lie on opposite sides of the
                            // threshold.
                            double a = Math.Abs((graphParametrStruct.CriticalValueMin - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - indexMass + graphParametrStruct.LineVertical);
                            // Shadow of the first piece: from the sample to the crossing point on
                            // the threshold level, shifted down by LineShadowWidth.
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth);
                            // The first piece is still inside the band, so it uses LineGraphPen.
                            graph.DrawLine(graphParametrStruct.LineGraphPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical);
                            // Shadow of the second piece, from the crossing point to the next
                            // sample.
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                            // After the crossing the line is below the minimum, so LineCriticalPen
                            // finishes the segment.
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y);
                        }
                        else if ((valueMass[i + 1] / 1000d) > graphParametrStruct.CriticalValueMax)
                        {
                            // The next sample rises above CriticalValueMax instead, so the
                            // crossing is computed against the maximum. Example: 3.0 then 5.0 with
                            // Max 4.0 crosses halfway along the slot.
                            double a = Math.Abs((graphParametrStruct.CriticalValueMax - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - indexMass + graphParametrStruct.LineVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth);
                            // Normal colour up to the point where the line reaches the maximum.
                            graph.DrawLine(graphParametrStruct.LineGraphPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                            // Critical colour for the part above the maximum.
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y);
                        }
                        else
                        {
                            // The next sample is within the band or exactly on a limit, so the
                            // whole segment is one in-band piece. A next sample equal to
                            // CriticalValueMin still ends up here, because the test above needs it
                            // strictly below.
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                            // The coloured line goes over its shadow, drawn just before it.
                            graph.DrawLine(graphParametrStruct.LineGraphPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y);
                        }
                    }
                    else if ((valueMass[i] / 1000d) <= graphParametrStruct.CriticalValueMin)
                    {
                        // Both samples are at or below the minimum, so the whole segment is
                        // critical.
                        if ((valueMass[i + 1] / 1000d) <= graphParametrStruct.CriticalValueMin)
                        {
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                            // Drawn after the shadow so the critical colour stays on top.
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y);
                        }
                        else if (((valueMass[i + 1] / 1000d) > graphParametrStruct.CriticalValueMin) &&
                                  ((valueMass[i + 1] / 1000d) <= graphParametrStruct.CriticalValueMax))
                        {
                            // Rising from at or below the minimum into the band. Example: samples
                            // 1.0 then 3.0 with Min 2.0 cross at fraction 0.5. If the current
                            // sample equals Min exactly, the fraction is 0 and the critical piece
                            // has zero length.
                            double a = Math.Abs((graphParametrStruct.CriticalValueMin - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - indexMass + graphParametrStruct.LineVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth);
                            // Critical colour until the line climbs back to the minimum.
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                            // In-band colour from the crossing to the next sample.
                            graph.DrawLine(graphParametrStruct.LineGraphPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y);
                        }
                        else if ((valueMass[i + 1] / 1000d) > graphParametrStruct.CriticalValueMax)
                        {
                            // A jump from below the minimum to above the maximum crosses both
                            // limits, so the segment splits into three pieces. Example: samples
                            // 1.0 then 5.0 with Min 2.0 and Max 4.0 give fractions 0.25 and 0.75,
                            // which with 40 px slots are 10 and 30 px into the slot.
                            double a1 = Math.Abs((graphParametrStruct.CriticalValueMin - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - indexMass + graphParametrStruct.LineVertical);
                            double a2 = Math.Abs((graphParametrStruct.CriticalValueMax - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - indexMass + graphParametrStruct.LineVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth);
                            // First piece is critical, from the sample up to the minimum.
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth);
                            // Middle piece lies inside the band, between the two crossing points.
                            graph.DrawLine(graphParametrStruct.LineGraphPen,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                            // Last piece is critical again, from the maximum to the next sample.
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y);

                        }
                    }
                    else if ((valueMass[i] / 1000d) >= graphParametrStruct.CriticalValueMax)
                    {
                        // Both samples are at or above the maximum, so the whole segment is
                        // critical.
                        if ((valueMass[i + 1] / 1000d) >= graphParametrStruct.CriticalValueMax)
                        {
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y);
                        }
                        else if (((valueMass[i + 1] / 1000d) < graphParametrStruct.CriticalValueMax) &&
                                  ((valueMass[i + 1] / 1000d) >= graphParametrStruct.CriticalValueMin))
                        {
                            // Falling from at or above the maximum back into the band. The next
                            // sample may equal CriticalValueMin here, since the test uses >=.
                            double a = Math.Abs((graphParametrStruct.CriticalValueMax - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - indexMass + graphParametrStruct.LineVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth);
                            // Critical colour down to the maximum crossing.
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                            // In-band colour from the maximum crossing to the next sample.
                            graph.DrawLine(graphParametrStruct.LineGraphPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y);
                        }
                        else if ((valueMass[i + 1] / 1000d) < graphParametrStruct.CriticalValueMin)
                        {
                            // Falling straight through the band: the maximum is crossed first
                            // (a1), then the minimum (a2). Example: samples 5.0 then 1.0 with Max
                            // 4.0 and Min 2.0 give a1 at 0.25 and a2 at 0.75 of the slot.
                            double a1 = Math.Abs((graphParametrStruct.CriticalValueMax - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - indexMass + graphParametrStruct.LineVertical);
                            double a2 = Math.Abs((graphParametrStruct.CriticalValueMin - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - indexMass + graphParametrStruct.LineVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth);
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    point[i - indexMass + graphParametrStruct.LineVertical].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical].Y,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth);
                            // Only the stretch between the two crossings is drawn in the in-band
                            // colour.
                            graph.DrawLine(graphParametrStruct.LineGraphPen,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                            // Critical colour from the minimum crossing down to the next sample.
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].X,
                                    point[i - indexMass + graphParametrStruct.LineVertical + 1].Y);
                        }
                    }
                }  
            }
            else
            {
                // Fewer samples than LineVertical, so every sample gets a slot and the line spans
                // the whole width. Example: Width 760 with 5 samples gives 190 px per slot. With 2
                // samples one slot spans all 760 px.
                StepGorizontal = graphParametrStruct.Width / (indexMass - 1);

                // One slot per sample, with the same tick and grid rules as the full-window
                // branch.
                for (int i = 0; i < indexMass; i++)
                {
                    if (i != 0)
                        graph.DrawLine(graphParametrStruct.GridPen,
                                           graphParametrStruct.Left + StepGorizontal * i,
                                           graphParametrStruct.Top,
                                           graphParametrStruct.Left + StepGorizontal * i,
                                           graphParametrStruct.Top + graphParametrStruct.Height);
                    graph.DrawLine(graphParametrStruct.AxisPen,
                      graphParametrStruct.Left + StepGorizontal * i,
                      graphParametrStruct.Top + graphParametrStruct.Height - 2,
                      graphParametrStruct.Left + StepGorizontal * i,
                      graphParametrStruct.Top + graphParametrStruct.Height + 2);
                    // Label thinning is still keyed to LineVertical, not to the sample count.
                    // Labels read timeMass[i] from index 0, because the window starts at the first
                    // sample.
                    if ((graphParametrStruct.LineVertical == 20) && (i % 2 == 0) ||
                        (graphParametrStruct.LineVertical == 30) && (i % 3 == 0) ||
                        (graphParametrStruct.LineVertical == 10))
                        graph.DrawString(timeMass[i],
                         graphParametrStruct.FontText,
                         graphParametrStruct.TextBrush,
                         graphParametrStruct.Left + StepGorizontal * i - 22,
                         graphParametrStruct.Top + graphParametrStruct.Height + 5);
                }

                // Sized to the sample count. Here the slot index equals the sample index.
                System.Drawing.Point[] point = new System.Drawing.Point[(indexMass)];

                // Segments run from sample 0 to sample indexMass - 1, so 5 samples give 4
                // segments.
                for (int i = 0; i < indexMass - 1; i++)
                {
                    // X for sample i, counted from Left in steps of the per-sample slot width.
                    point[i].X = graphParametrStruct.Left + StepGorizontal * i;
                    // The same mapping from value to Y, with the same Int16 rounding and range
                    // limit, as in the full-window branch.
                    point[i].Y = Convert.ToInt16(graphParametrStruct.Top + graphParametrStruct.Height -
                        (valueMass[i] / 1000d) * StepVertical);
                    point[i + 1].X = graphParametrStruct.Left + StepGorizontal * (i + 1);
                    point[i + 1].Y = Convert.ToInt16(graphParametrStruct.Top + graphParametrStruct.Height -
                        (valueMass[i + 1] / 1000d) * StepVertical);

                    //Просчет точек перегиба линии
                    if (((valueMass[i] / 1000d) > graphParametrStruct.CriticalValueMin) &&
                        ((valueMass[i] / 1000d) < graphParametrStruct.CriticalValueMax))
                    {
                        // In-band sample falling below the minimum. The split works as in the
                        // window branch, but the slot offset is simply i.
                        if ((valueMass[i + 1] / 1000d) < graphParametrStruct.CriticalValueMin)
                        {
                            // Example: 190 px slots, i = 2, samples 3.0 then 1.0, Min 2.0. The
                            // fraction 0.5 gives 95 + 380 = 475 px from Left.
                            double a = Math.Abs((graphParametrStruct.CriticalValueMin - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * i;
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i].X,
                                    point[i].Y + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth);
                            // LineGraphPen up to the crossing, then LineCriticalPen below it.
                            graph.DrawLine(graphParametrStruct.LineGraphPen,
                                    point[i].X,
                                    point[i].Y,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth,
                                    point[i + 1].X,
                                    point[i + 1].Y + graphParametrStruct.LineShadowWidth);
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical,
                                    point[i + 1].X,
                                    point[i + 1].Y);
                        }
                        else if ((valueMass[i + 1] / 1000d) > graphParametrStruct.CriticalValueMax)
                        {
                            // The rise past the maximum uses the same interpolation, this time
                            // measured against CriticalValueMax.
                            double a = Math.Abs((graphParametrStruct.CriticalValueMax - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * i;
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i].X,
                                    point[i].Y + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth);
                            graph.DrawLine(graphParametrStruct.LineGraphPen,
                                    point[i].X,
                                    point[i].Y,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth,
                                    point[i + 1].X,
                                    point[i + 1].Y + graphParametrStruct.LineShadowWidth);
                            // Critical colour from the crossing up to the next sample.
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical,
                                    point[i + 1].X,
                                    point[i + 1].Y);
                        }
                        else
                        {
                            // No crossing, so the sample pair is drawn as one shadowed in-band
                            // segment.
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i].X,
                                    point[i].Y + graphParametrStruct.LineShadowWidth,
                                    point[i + 1].X,
                                    point[i + 1].Y + graphParametrStruct.LineShadowWidth);
                            graph.DrawLine(graphParametrStruct.LineGraphPen,
                                    point[i].X,
                                    point[i].Y,
                                    point[i + 1].X,
                                    point[i + 1].Y);
                        }
                    }
                    else if ((valueMass[i] / 1000d) <= graphParametrStruct.CriticalValueMin)
                    {
                        // Both samples are at or below the minimum, so the whole segment is
                        // critical in this layout too.
                        if ((valueMass[i + 1] / 1000d) <= graphParametrStruct.CriticalValueMin)
                        {
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i].X,
                                    point[i].Y + graphParametrStruct.LineShadowWidth,
                                    point[i + 1].X,
                                    point[i + 1].Y + graphParametrStruct.LineShadowWidth);
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    point[i].X,
                                    point[i].Y,
                                    point[i + 1].X,
                                    point[i + 1].Y);
                        }
                        else if (((valueMass[i + 1] / 1000d) > graphParametrStruct.CriticalValueMin) &&
                                  ((valueMass[i + 1] / 1000d) <= graphParametrStruct.CriticalValueMax))
                        {
                            // Crossing upward through the minimum. The crossing point is Left plus
                            // the interpolated distance into slot i.
                            double a = Math.Abs((graphParametrStruct.CriticalValueMin - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * i;
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i].X,
                                    point[i].Y + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth);
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    point[i].X,
                                    point[i].Y,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth,
                                    point[i + 1].X,
                                    point[i + 1].Y + graphParametrStruct.LineShadowWidth);
                            // Once above the minimum, the rest of the segment uses the in-band
                            // colour.
                            graph.DrawLine(graphParametrStruct.LineGraphPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical,
                                    point[i + 1].X,
                                    point[i + 1].Y);
                        }
                        else if ((valueMass[i + 1] / 1000d) > graphParametrStruct.CriticalValueMax)
                        {
                            // Both limits are crossed on the way up, so a1 < a2 and the segment is
                            // split into three pieces.
                            double a1 = Math.Abs((graphParametrStruct.CriticalValueMin - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * i;
                            double a2 = Math.Abs((graphParametrStruct.CriticalValueMax - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * i;
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i].X,
                                    point[i].Y + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth);
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    point[i].X,
                                    point[i].Y,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth);
                            // Only the middle piece, between a1 and a2, is drawn in the in-band
                            // colour.
                            graph.DrawLine(graphParametrStruct.LineGraphPen,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth,
                                    point[i + 1].X,
                                    point[i + 1].Y + graphParametrStruct.LineShadowWidth);
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical,
                                    point[i + 1].X,
                                    point[i + 1].Y);

                        }
                    }
                    else if ((valueMass[i] / 1000d) >= graphParametrStruct.CriticalValueMax)
                    {
                        // Both samples are at or above the maximum, so the whole segment is
                        // critical.
                        if ((valueMass[i + 1] / 1000d) >= graphParametrStruct.CriticalValueMax)
                        {
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i].X,
                                    point[i].Y + graphParametrStruct.LineShadowWidth,
                                    point[i + 1].X,
                                    point[i + 1].Y + graphParametrStruct.LineShadowWidth);
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    point[i].X,
                                    point[i].Y,
                                    point[i + 1].X,
                                    point[i + 1].Y);
                        }
                        else if (((valueMass[i + 1] / 1000d) < graphParametrStruct.CriticalValueMax) &&
                                  ((valueMass[i + 1] / 1000d) >= graphParametrStruct.CriticalValueMin))
                        {
                            // Falling from the maximum into the band. The fraction is the distance
                            // from the current sample to Max divided by the total change.
                            double a = Math.Abs((graphParametrStruct.CriticalValueMax - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * i;
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i].X,
                                    point[i].Y + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth);
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    point[i].X,
                                    point[i].Y,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth,
                                    point[i + 1].X,
                                    point[i + 1].Y + graphParametrStruct.LineShadowWidth);
                            // In-band colour from the maximum crossing to the next sample.
                            graph.DrawLine(graphParametrStruct.LineGraphPen,
                                    graphParametrStruct.Left + (int)a,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical,
                                    point[i + 1].X,
                                    point[i + 1].Y);
                        }
                        else if ((valueMass[i + 1] / 1000d) < graphParametrStruct.CriticalValueMin)
                        {
                            // Falling through both limits: the maximum crossing comes first, then
                            // the minimum crossing, each as a fraction of the slot width.
                            double a1 = Math.Abs((graphParametrStruct.CriticalValueMax - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * i;
                            double a2 = Math.Abs((graphParametrStruct.CriticalValueMin - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * i;
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    point[i].X,
                                    point[i].Y + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth);
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    point[i].X,
                                    point[i].Y,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth);
                            // The middle piece between the two crossings is drawn in LineGraphPen.
                            graph.DrawLine(graphParametrStruct.LineGraphPen,
                                    graphParametrStruct.Left + (int)a1,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical);
                            graph.DrawLine(graphParametrStruct.LineShadowPen,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth,
                                    point[i + 1].X,
                                    point[i + 1].Y + graphParametrStruct.LineShadowWidth);
                            // The part below the minimum is drawn in LineCriticalPen.
                            graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                    graphParametrStruct.Left + (int)a2,
                                    graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical,
                                    point[i + 1].X,
                                    point[i + 1].Y);

                        }
                    }
                }  
            }           
        }

        /// <summary>
        /// Redraws a channel band for a window of LineVertical samples ending just before
        /// CurrentPosition, so an earlier stretch of history can be shown. It draws the same frame,
        /// grid and colouring as Draw's full-window branch, but has no short-data layout. It needs
        /// LineVertical &gt;= 2 and LineVertical &lt;= CurrentPosition &lt;= the array lengths.
        /// </summary>
        private static void Rewind(System.Drawing.Graphics graph, Graphics.GraphParametrStruct graphParametrStruct,
                                int[] valueMass, string[] timeMass)
        {
            int StepGorizontal = 0;
            // Vertical scale is identical to Draw's, so a rewound view and a live view line up
            // pixel for pixel.
            int StepVertical = graphParametrStruct.Height / 25;
            double Value = 0;

            // Erases the same band Draw uses, so switching between live and rewound views leaves
            // no leftovers.
            graph.FillRectangle(graphParametrStruct.BackgroundBrush,
                                0,
                                graphParametrStruct.Top - 10,
                                814,
                                graphParametrStruct.Height + 34);

            // Axis geometry matches Draw's, ending at Height + MarginUp.
            graph.DrawLine(graphParametrStruct.AxisPen,
                           graphParametrStruct.Left,
                           graphParametrStruct.Top + 5,
                           graphParametrStruct.Left,
                           graphParametrStruct.Height + graphParametrStruct.MarginUp);

            graph.DrawLine(graphParametrStruct.AxisPen,
                           graphParametrStruct.Left,
                           graphParametrStruct.Height + graphParametrStruct.MarginUp,
                           graphParametrStruct.Left + graphParametrStruct.Width + 25,
                           graphParametrStruct.Height + graphParametrStruct.MarginUp);

            // The value name is placed exactly as in Draw.
            graph.DrawString(graphParametrStruct.NameValue,
                             graphParametrStruct.FontText,
                             graphParametrStruct.TextBrush,
                             graphParametrStruct.Left - 35,
                             graphParametrStruct.Top - 9);

            // Top grid line, 25 units up, with MaxValue printed beside it below.
            graph.DrawLine(graphParametrStruct.GridPen,
                               graphParametrStruct.Left,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 25,
                               graphParametrStruct.Left + graphParametrStruct.Width,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 25);
            graph.DrawLine(graphParametrStruct.AxisPen,
                           graphParametrStruct.Left - 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 25,
                           graphParametrStruct.Left + 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 25);
            graph.DrawString(graphParametrStruct.MaxValue.ToString("0.0", CultureInfo.InvariantCulture),
                             graphParametrStruct.FontText,
                             graphParametrStruct.TextBrush,
                             graphParametrStruct.Left - 35,
                             graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 25 - 7);

            // The 20-unit line, labelled MaxValue minus a fifth of the range.
            graph.DrawLine(graphParametrStruct.GridPen,
                               graphParametrStruct.Left,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 20,
                               graphParametrStruct.Left + graphParametrStruct.Width,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 20);
            graph.DrawLine(graphParametrStruct.AxisPen,
                           graphParametrStruct.Left - 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 20,
                           graphParametrStruct.Left + 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 20);
            // Example: MinValue 0 and MaxValue 50 give 50 - 2 * 5 = 40.0.
            Value = graphParametrStruct.MaxValue - ((graphParametrStruct.MaxValue - graphParametrStruct.MinValue) / 25) * 5;
            graph.DrawString(Value.ToString("0.0", CultureInfo.InvariantCulture),
                             graphParametrStruct.FontText,
                             graphParametrStruct.TextBrush,
                             graphParametrStruct.Left - 35,
                             graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 20 - 7);

            // The 15-unit line.
            graph.DrawLine(graphParametrStruct.GridPen,
                               graphParametrStruct.Left,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 15,
                               graphParametrStruct.Left + graphParametrStruct.Width,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 15);
            graph.DrawLine(graphParametrStruct.AxisPen,
                           graphParametrStruct.Left - 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 15,
                           graphParametrStruct.Left + 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 15);
            // Drops 10/25 of the range. For 0 to 50 that reads 30.0.
            Value = graphParametrStruct.MaxValue - ((graphParametrStruct.MaxValue - graphParametrStruct.MinValue) / 25) * 10;
            graph.DrawString(Value.ToString("0.0", CultureInfo.InvariantCulture),
                             graphParametrStruct.FontText,
                             graphParametrStruct.TextBrush,
                             graphParametrStruct.Left - 35,
                             graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 15 - 7);

            // The 10-unit line.
            graph.DrawLine(graphParametrStruct.GridPen,
                               graphParametrStruct.Left,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 10,
                               graphParametrStruct.Left + graphParametrStruct.Width,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 10);
            graph.DrawLine(graphParametrStruct.AxisPen,
                           graphParametrStruct.Left - 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 10,
                           graphParametrStruct.Left + 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 10);
            // Drops 15/25 of the range. For 0 to 50 that reads 20.0.
            Value = graphParametrStruct.MaxValue - ((graphParametrStruct.MaxValue - graphParametrStruct.MinValue) / 25) * 15;
            graph.DrawString(Value.ToString("0.0", CultureInfo.InvariantCulture),
                             graphParametrStruct.FontText,
                             graphParametrStruct.TextBrush,
                             graphParametrStruct.Left - 35,
                             graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 10 - 7);

            // The lowest line again sits at 4 units, as in Draw.
            graph.DrawLine(graphParametrStruct.GridPen,
                               graphParametrStruct.Left,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 4, 
                               graphParametrStruct.Left + graphParametrStruct.Width,
                               graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 4);
            graph.DrawLine(graphParametrStruct.AxisPen,
                           graphParametrStruct.Left - 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 4,
                           graphParametrStruct.Left + 2,
                           graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 4);
            // Drops 21/25 of the range. For 0 to 50 that reads 8.0.
            Value = graphParametrStruct.MaxValue - ((graphParametrStruct.MaxValue - graphParametrStruct.MinValue) / 25) * 21;
            graph.DrawString(Value.ToString("0.0", CultureInfo.InvariantCulture),
                             graphParametrStruct.FontText,
                             graphParametrStruct.TextBrush,
                             graphParametrStruct.Left - 35,
                             graphParametrStruct.Top + graphParametrStruct.Height - StepVertical * 4 - 7);

            // The slot width always comes from LineVertical here, since a full window is assumed.
            StepGorizontal = graphParametrStruct.Width / (graphParametrStruct.LineVertical - 1);
            // Slot 0 again lies on the vertical axis, so it gets only a tick and no grid line.
            for (int i = 0; i < graphParametrStruct.LineVertical; i++)
            {
                if(i != 0)
                graph.DrawLine(graphParametrStruct.GridPen,
                                   graphParametrStruct.Left + StepGorizontal * i,
                                   graphParametrStruct.Top,
                                   graphParametrStruct.Left + StepGorizontal * i,
                                   graphParametrStruct.Top + graphParametrStruct.Height);
                graph.DrawLine(graphParametrStruct.AxisPen,
                               graphParametrStruct.Left + StepGorizontal * i,
                               graphParametrStruct.Top + graphParametrStruct.Height - 2,
                               graphParametrStruct.Left + StepGorizontal * i,
                               graphParametrStruct.Top + graphParametrStruct.Height + 2); 
                // Labels read timeMass[CurrentPosition - LineVertical + i]. Example:
                // CurrentPosition 40 and LineVertical 10 label every slot with timeMass[30]
                // through timeMass[39].
                if((graphParametrStruct.LineVertical == 20) && (i % 2 == 0) ||
                    (graphParametrStruct.LineVertical == 30) && (i % 3 == 0) ||
                    (graphParametrStruct.LineVertical == 10))
                graph.DrawString(timeMass[(graphParametrStruct.CurrentPosition - (graphParametrStruct.LineVertical - i))],
                                     graphParametrStruct.FontText,
                                     graphParametrStruct.TextBrush,
                                     graphParametrStruct.Left + StepGorizontal * i - 22, 
                                     graphParametrStruct.Top + graphParametrStruct.Height + 5);
            }

            // Slot k holds sample CurrentPosition - LineVertical + k.
            System.Drawing.Point[] point = new System.Drawing.Point[(graphParametrStruct.LineVertical)];

            // Draws LineVertical - 1 segments. Example: CurrentPosition 40 and LineVertical 10
            // give i from 30 to 38, and the last segment ends at sample 39.
            for (int i = graphParametrStruct.CurrentPosition - graphParametrStruct.LineVertical; i < graphParametrStruct.CurrentPosition - 1; i++)
            {
                // Slot X for sample i, as in Draw's window branch but anchored at CurrentPosition.
                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X = graphParametrStruct.Left +
                    StepGorizontal * (i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical);
                // Y uses the same mapping and Int16 conversion, so an out-of-range value throws
                // here too.
                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y = Convert.ToInt16(graphParametrStruct.Top +
                    graphParametrStruct.Height - (valueMass[i] / 1000d) * StepVertical);
                // The slot k + 1 end point is rewritten with the same value on the next pass.
                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X = graphParametrStruct.Left +
                    StepGorizontal * (i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1);
                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y = Convert.ToInt16(graphParametrStruct.Top +
                    graphParametrStruct.Height - (valueMass[i + 1] / 1000d) * StepVertical);


                //Просчет точек перегиба линии
                if (((valueMass[i] / 1000d) > graphParametrStruct.CriticalValueMin) &&
                    ((valueMass[i] / 1000d) < graphParametrStruct.CriticalValueMax))
                {
                    // In-band sample followed by a drop below the minimum: split at the crossing.
                    if ((valueMass[i + 1] / 1000d) < graphParametrStruct.CriticalValueMin)
                    {
                        // Example: samples 2.5 then 0.5 with Min 2.0 give |(2.0 - 2.5) / (0.5 -
                        // 2.5)| = 0.25 of the slot. With 40 px slots at k = 3 that is 10 + 120 =
                        // 130 px from Left.
                        double a = Math.Abs((graphParametrStruct.CriticalValueMin - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical);
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth);
                        // In-band colour up to the crossing.
                        graph.DrawLine(graphParametrStruct.LineGraphPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical);
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                        // Critical colour after the crossing.
                        graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y);
                    }
                    else if ((valueMass[i + 1] / 1000d) > graphParametrStruct.CriticalValueMax)
                    {
                        // Rising past the maximum. Example: 3.5 then 4.5 with Max 4.0 crosses
                        // halfway along the slot.
                        double a = Math.Abs((graphParametrStruct.CriticalValueMax - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical);
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth);
                        graph.DrawLine(graphParametrStruct.LineGraphPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical);
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                        // Critical colour above the maximum.
                        graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y);
                    }
                    else
                    {
                        // Stays within the band, or ends exactly on a limit: one in-band segment
                        // over its shadow.
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                        graph.DrawLine(graphParametrStruct.LineGraphPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y);
                    }
                }
                else if ((valueMass[i] / 1000d) <= graphParametrStruct.CriticalValueMin)
                {
                    // At or below the minimum throughout: critical segment.
                    if ((valueMass[i + 1] / 1000d) <= graphParametrStruct.CriticalValueMin)
                    {
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                        graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y);
                    }
                    else if (((valueMass[i + 1] / 1000d) > graphParametrStruct.CriticalValueMin) &&
                              ((valueMass[i + 1] / 1000d) <= graphParametrStruct.CriticalValueMax))
                    {
                        // Crossing up through the minimum. An exact-minimum start gives a
                        // zero-length critical piece.
                        double a = Math.Abs((graphParametrStruct.CriticalValueMin - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical);
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth);
                        graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical);
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                        // In-band colour for the part above the minimum.
                        graph.DrawLine(graphParametrStruct.LineGraphPen,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y);
                    }
                    else if ((valueMass[i + 1] / 1000d) > graphParametrStruct.CriticalValueMax)
                    {
                        // From below the minimum to above the maximum: two crossings, with a1
                        // before a2.
                        double a1 = Math.Abs((graphParametrStruct.CriticalValueMin - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical);
                        double a2 = Math.Abs((graphParametrStruct.CriticalValueMax - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical);
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                graphParametrStruct.Left + (int)a1,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth);
                        graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y,
                                graphParametrStruct.Left + (int)a1,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical);
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                graphParametrStruct.Left + (int)a1,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth,
                                graphParametrStruct.Left + (int)a2,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth);
                        // Middle in-band piece between the two crossings.
                        graph.DrawLine(graphParametrStruct.LineGraphPen,
                                graphParametrStruct.Left + (int)a1,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical,
                                graphParametrStruct.Left + (int)a2,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical);
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                graphParametrStruct.Left + (int)a2,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                        // Final critical piece above the maximum.
                        graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                graphParametrStruct.Left + (int)a2,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y);

                    }
                }
                else if ((valueMass[i] / 1000d) >= graphParametrStruct.CriticalValueMax)
                {
                    // At or above the maximum throughout: critical segment.
                    if ((valueMass[i + 1] / 1000d) >= graphParametrStruct.CriticalValueMax)
                    {
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                        graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y);
                    }
                    else if (((valueMass[i + 1] / 1000d) < graphParametrStruct.CriticalValueMax) &&
                              ((valueMass[i + 1] / 1000d) >= graphParametrStruct.CriticalValueMin))
                    {
                        // Dropping from the maximum into the band, with the next sample at or
                        // above the minimum.
                        double a = Math.Abs((graphParametrStruct.CriticalValueMax - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical);
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth);
                        graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical);
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                        // In-band colour from the maximum crossing onward.
                        graph.DrawLine(graphParametrStruct.LineGraphPen,
                                graphParametrStruct.Left + (int)a,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y);
                    }
                    else if ((valueMass[i + 1] / 1000d) < graphParametrStruct.CriticalValueMin)
                    {
                        // Falling through the whole band. Example: 4.5 then 1.5 with Max 4.0 and
                        // Min 2.0 give a1 at 1/6 and a2 at 5/6 of the slot.
                        double a1 = Math.Abs((graphParametrStruct.CriticalValueMax - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical);
                        double a2 = Math.Abs((graphParametrStruct.CriticalValueMin - (valueMass[i] / 1000d)) / ((valueMass[i + 1] / 1000d) - (valueMass[i] / 1000d))) * StepGorizontal + StepGorizontal * (i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical);
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y + graphParametrStruct.LineShadowWidth,
                                graphParametrStruct.Left + (int)a1,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth);
                        graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                 point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical].Y,
                                graphParametrStruct.Left + (int)a1,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical);
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                graphParametrStruct.Left + (int)a1,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical + graphParametrStruct.LineShadowWidth,
                                graphParametrStruct.Left + (int)a2,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth);

                        // In-band colour only between the maximum and minimum crossings.
                        graph.DrawLine(graphParametrStruct.LineGraphPen,
                                graphParametrStruct.Left + (int)a1,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMax * StepVertical,
                                graphParametrStruct.Left + (int)a2,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical);
                        graph.DrawLine(graphParametrStruct.LineShadowPen,
                                graphParametrStruct.Left + (int)a2,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical + graphParametrStruct.LineShadowWidth,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y + graphParametrStruct.LineShadowWidth);
                        // Critical colour below the minimum, to the next sample.
                        graph.DrawLine(graphParametrStruct.LineCriticalPen,
                                graphParametrStruct.Left + (int)a2,
                                graphParametrStruct.Top + graphParametrStruct.Height - (int)graphParametrStruct.CriticalValueMin * StepVertical,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].X,
                                point[i - graphParametrStruct.CurrentPosition + graphParametrStruct.LineVertical + 1].Y);

                    }
                }
            }
        }
    }
}
