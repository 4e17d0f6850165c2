/*
 * Runs xUnit checks of polling: live values, states and graph drawing, saving on stop as text and
 * on 3000-sample rollover as Excel, pausing and scrolling back the channel 1 graph, and reset
 * after device loss, disconnect or window close. Most facts open a Device and a Window. The
 * rollover fact instead seeds the shared Main sample arrays and indexes, starts
 * Main.OutValueThread directly and stops it in a finally block. Thread ends are checked through
 * each StopAllThread with a zero wait, which returns true only when that thread has already
 * finished.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GALVONEX;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;
using Graphics = GALVONEX.Graphics;

namespace ChannelMonitor.Tests
{
    // Jobs 8, 9, 10, 13, 14 over the stand-in device: polling, stop, pause and scroll back,
    // reset and close; and the 3000-sample rollover of the display thread.
    public class PollingTests
    {
        /// <summary>
        /// Mirrors the expected scaling of a raw reading onto min..max: raw 25000 gives max, raw 0
        /// gives min, and with max 125, min 25 and raw 12500 it gives 125 - 100 * 12500 / 25000 =
        /// "75.000".
        /// </summary>
        private static string Converted(double max, double min, int raw)
        {
            return (max - (max - min) * (25000 - raw) / 25000).ToString("F3", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void PollingShowsValuesStatesGraphsAndTimes()
        {
            using (new Device())
            using (Window window = new Window())
            {
                window.Connect();
                // Channel 1 samples every 20 ticks, so its band waits while the others have data.
                window.Enter(window.Form.textBox5, "20");
                Window.Until(() => window.Form.textBox5.BackColor == window.Form.blueColor);
                Window.UI(() => window.Form.button5.PerformClick());
                // pictureBox2 shows while channel 1 has no sample yet and the other two bands
                // already draw; more than 10 channel 2 samples prove polling runs.
                Window.Until(() => window.Form.pictureBox2.Visible && !window.Form.pictureBox3.Visible && !window.Form.pictureBox4.Visible && Main.indexCh2 > 10);
                // Once channel 1 has two samples, its waiting picture must disappear.
                Window.Until(() => !window.Form.pictureBox2.Visible && Main.indexCh1 >= 2, 10);
                Window.Until(() => window.Form.label2.Text != "00:00:00");
                Assert.Matches(@"^\d\d:\d\d:\d\d$", Window.UI(() => window.Form.label1.Text));
                Assert.Matches(@"^\d+\.\d{3} mA$", Window.UI(() => window.Form.label7.Text));
                Assert.Contains(Window.UI(() => window.Form.label10.Text), new[] { "норма", "ниже 4 мА", "выше 20 мА" });
                // The second band of the graph surface holds the live line (normal or critical pen).
                Bitmap band = Window.UI(() =>
                {
                    // CopyFromScreen takes pixels from the visible window, so the capture runs on
                    // the UI thread while the form is shown.
                    Bitmap bitmap = new Bitmap(814, 171);
                    using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                        graphics.CopyFromScreen(window.Form.pictureBox1.PointToScreen(new Point(0, 173)), Point.Empty, bitmap.Size);
                    return bitmap;
                });
                // Any single pixel in the normal or critical line color proves the live line was
                // drawn.
                Assert.Contains(Enumerable.Range(0, 814 * 171).Select(i => band.GetPixel(i % 814, i / 814).ToArgb()), c => c == Color.ForestGreen.ToArgb() || c == Color.Red.ToArgb());
            }
        }

        [Fact]
        public void StopSavesEachChannelAsTxtInItsRange()
        {
            // The change callback edits the loaded settings, giving channel 2 the range 25..125
            // that Converted(125, 25, ...) expects.
            using (new Device())
            using (Window window = new Window(change: s => { s.MaxValueChannel[1] = 125; s.MinValueChannel[1] = 25; return s; }))
            {
                window.StartPolling();
                Window.UI(() => window.Form.button6.PerformClick());
                // Stop must produce one file per channel and re-enable the start button.
                Window.Until(() => Directory.GetFiles(window.Folder).Length == 3 && window.Form.button5.Enabled);
                Window.Until(() => window.LogCount("сохранение считанных данных - успешное выполнение операции") == 3);
                string[] lines = File.ReadAllLines(Directory.GetFiles(window.Folder, "Ch2 *.txt").Single());
                Assert.Equal("Время       |Канал 2 (mA)", lines[0]);
                // One header line plus one line per sample, so a buffer of n samples gives n + 1
                // lines.
                Assert.Equal(Main.indexCh2 + 1, lines.Length);
                for (int i = 0; i < Main.indexCh2; i++)
                    Assert.Equal(string.Format("{0,12}|{1,10}", Main.timeCh2[i], Converted(125, 25, Main.valueCh2[i])), lines[i + 1]);
            }
        }

        [Fact]
        public void RolloverSavesAll3000SamplesOfEachChannelAsXls()
        {
            // FileFormatCode 1 selects .xls output; no Device is opened because the samples are
            // seeded directly.
            using (Window window = new Window(change: s => { s.FileFormatCode = 1; return s; }))
            {
                // 2999 stamped samples each and one more waiting; an interval of 0 makes the
                // limit 0 ticks, so every tick takes the waiting sample.
                ENI751Class.deviceStateStruct = new ENI751Class.DeviceStateStruct { ChannelAveraging = new[] { 1, 1, 1 }, ChannelInterval = new[] { 0, 0, 0 } };
                // Raw values i * 8, so the last sample 2999 has raw 23992.
                Main.valueCh1 = Enumerable.Range(0, 3000).Select(i => i * 8).ToArray();
                Main.valueCh2 = Main.valueCh1.ToArray();
                Main.valueCh3 = Main.valueCh1.ToArray();
                // The last slot has no time yet; the display thread must stamp it, which is why
                // row 3000 is later expected to hold a real time.
                Main.timeCh1 = Enumerable.Range(0, 3000).Select(i => i < 2999 ? "t" + i : null).ToArray();
                Main.timeCh2 = Main.timeCh1.ToArray();
                Main.timeCh3 = Main.timeCh1.ToArray();
                Main.indexCh1 = Main.indexCh2 = Main.indexCh3 = 2999;
                // Signals that each channel has new data, so OutValueThread handles the waiting
                // sample at once.
                Main.GetValueCh1Success.Set();
                Main.GetValueCh2Success.Set();
                Main.GetValueCh3Success.Set();
                new Thread(Main.OutValueThread) { IsBackground = true }.Start();
                try
                {
                    // Indexes falling back to 0 show that the rollover happened for all three
                    // channels.
                    Window.Until(() => Main.indexCh1 == 0 && Main.indexCh2 == 0 && Main.indexCh3 == 0);
                    Window.Until(() => window.LogCount("сохранение считанных данных - успешное выполнение операции") == 3, 30);
                }
                finally
                {
                    // Signals the exit, waits up to 10 seconds for OutValueThread to end, then
                    // resets the exit event so later facts can start threads again.
                    Main.GetValueThreadExit.Set();
                    Main.OutValueThreadClose.WaitOne(TimeSpan.FromSeconds(10));
                    Main.GetValueThreadExit.Reset();
                }
                foreach (string file in Directory.GetFiles(window.Folder, "*.xls"))
                {
                    ISheet sheet;
                    using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                        sheet = new HSSFWorkbook(stream).GetSheet("Лист1");
                    // Row 0 is the header, so row 1 holds sample 0 and row 3000 the last of 3000
                    // samples.
                    Assert.Equal("t0", sheet.GetRow(1).GetCell(3).StringCellValue);
                    Assert.Matches(@"^\d\d:\d\d:\d\d\.\d{3}$", sheet.GetRow(3000).GetCell(3).StringCellValue);
                    Assert.Equal(2999, sheet.GetRow(3000).GetCell(0).NumericCellValue);
                    // Column 1 is expected to hold raw / 1000, here 23992 / 1000 = 23.992.
                    Assert.Equal(2999 * 8 / 1000.0, sheet.GetRow(3000).GetCell(1).NumericCellValue, 6);
                }
                Assert.Equal(3, Directory.GetFiles(window.Folder, "*.xls").Length);
            }
        }

        [Fact]
        public void PauseHoldsTheGraphAndTheScrollBarRewindsIt()
        {
            using (new Device())
            using (Window window = new Window())
            {
                window.StartPolling();
                Window.Until(() => Main.indexCh1 >= 15);
                // button9 pauses the channel 1 graph only; its position must stay fixed while
                // samples keep arriving, and channel 2 keeps drawing.
                Window.UI(() => window.Form.button9.PerformClick());
                Window.Until(() => !Graphics.graphParametrCh1Struct.GraphActive);
                int position = Graphics.graphParametrCh1Struct.CurrentPosition;
                Window.Until(() => Main.indexCh1 > position + 5);
                Assert.Equal(position, Graphics.graphParametrCh1Struct.CurrentPosition);
                Assert.True(Graphics.graphParametrCh2Struct.GraphActive);
                Assert.True(Window.UI(() => window.Form.hScrollBar1.Enabled && window.Form.hScrollBar1.Minimum == 10));
                // Scrolling to 12 must move the paused graph there, and GraphRewindCh1 must be
                // unsignaled afterwards.
                Window.Raise(window.Form.hScrollBar1, "OnScroll", new ScrollEventArgs(ScrollEventType.ThumbTrack, 12));
                Window.Until(() => Graphics.graphParametrCh1Struct.CurrentPosition == 12 && !Graphics.GraphRewindCh1.WaitOne(0));
                // A second click resumes live drawing beyond the paused position.
                Window.UI(() => window.Form.button9.PerformClick());
                Window.Until(() => Graphics.graphParametrCh1Struct.GraphActive && Graphics.graphParametrCh1Struct.CurrentPosition > position);
            }
        }

        [Fact]
        public void DeviceLostWhilePollingResetsTheWindow()
        {
            using (Device device = new Device())
            using (Window window = new Window())
            {
                window.StartPolling();
                // After the device goes silent, the window must reset on its own: connect enabled,
                // disconnect and stop disabled, port closed and threads ended.
                device.Silence();
                Window.Until(() => window.Form.button4.Enabled && !window.Form.button1.Enabled && !window.Form.button6.Enabled);
                Assert.Contains("Остановка потока опроса ЭнИ-703И", window.Log());
                Assert.False(Modbus.serialPort.IsOpen);
                Assert.True(Main.StopAllThread(TimeSpan.Zero) && Graphics.StopAllThread(TimeSpan.Zero));
            }
        }

        [Fact]
        public void DisconnectWhilePollingStopsAndResets()
        {
            using (new Device())
            using (Window window = new Window())
            {
                window.StartPolling();
                // button1 disconnects even while polling, and must end with the same reset as a
                // lost device.
                Window.UI(() => window.Form.button1.PerformClick());
                Window.Until(() => window.Form.button4.Enabled && !window.Form.button1.Enabled);
                Assert.False(Modbus.serialPort.IsOpen);
                Assert.True(Main.StopAllThread(TimeSpan.Zero) && Graphics.StopAllThread(TimeSpan.Zero));
            }
        }

        [Fact]
        public void CloseWhilePollingSavesThePartialBuffers()
        {
            using (new Device())
            using (Window window = new Window())
            {
                window.StartPolling();
                Window.UI(() => window.Form.Close());
                Assert.True(Window.UI(() => window.Form.IsDisposed));
                // The zero waits mean polling, display and file saving have all ended by the time
                // Close returns.
                Assert.True(Main.StopAllThread(TimeSpan.Zero) && Graphics.StopAllThread(TimeSpan.Zero) && FileIO.StopSaveFileThread(TimeSpan.Zero));
                Assert.Equal(3, Directory.GetFiles(window.Folder, "*.txt").Length);
                // The partial channel 1 buffer is saved as its header plus one line per sample
                // taken.
                Assert.Equal(Main.indexCh1 + 1, File.ReadAllLines(Directory.GetFiles(window.Folder, "Ch1 *.txt").Single()).Length);
            }
        }
    }
}
