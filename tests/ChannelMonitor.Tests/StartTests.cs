/*
 * Tests drive the monitor's main window and settings window through the Window harness. Each test
 * opens a Window in a using block, runs control actions on the UI thread with Window.UI, and polls
 * with Window.Until for results that arrive later, such as file writes, deletions or message
 * boxes. Assertions check both the settings file on disk and the static settings and graph
 * structures that the application reads.
 */
using System.IO;
using GALVONEX;
using Xunit;

namespace ChannelMonitor.Tests
{
    // Jobs 1, 11, 12: start, settings window, save the log.
    public class StartTests
    {
        [Fact]
        public void StartShowsTheSettingsFileAndClearsTemp()
        {
            // A leftover file is placed in Data/Temp before the window opens. Its removal is
            // polled for at the end rather than asserted at once, because it may happen after
            // startup returns.
            string tempFile = Path.Combine(Window.BaseDirectory, "Data", "Temp", "old.xls");
            File.WriteAllText(tempFile, "x");
            using (Window window = new Window())
            {
                // Control values are read through Window.UI so that the controls are touched only
                // on their own thread.
                Assert.Equal("COM7", Window.UI(() => window.Form.comboBox1.Text));
                Assert.Equal(3, Window.UI(() => window.Form.comboBox2.SelectedIndex));
                Assert.Equal("1", Window.UI(() => window.Form.textBox1.Text));
                Assert.Equal("Ch2", Window.UI(() => window.Form.label4.Text));
                Assert.Equal(window.Folder, Main.applicationSettingStruct.DirectoryProtocolPath);
                Assert.Equal("mA", Graphics.graphParametrCh3Struct.NameValue);
                Window.Until(() => !File.Exists(tempFile));
            }
        }

        [Theory]
        [InlineData(false)]  // a broken structure
        [InlineData(true)]   // a sound file with a value out of range
        public void DamagedSettingsGiveDefaultsWrittenBack(bool badValue)
        {
            // The two cases cover two kinds of damage: a value that parses but is out of range,
            // and a file that stops after its first section.
            if (badValue)
            {
                Main.ApplicationSettingStruct settings = Window.Settings(Path.GetTempPath());
                // Index 1 is channel 2, so 15 lands in the value that is later checked as
                // Graphics.graphParametrCh2Struct.LineVertical.
                settings.LineVerticalChannel[1] = 15;
                FileIO.WriteSettingFileThread(settings);
            }
            else
            {
                File.WriteAllText(Window.SettingsFile, "Connect setting:\nCOM1\n");
            }
            using (Window window = new Window(false))
            {
                // Exactly one message box should report the damage. It is closed before continuing
                // so that startup can go on and fill the labels.
                Window.Until(() => Window.MessageBoxes().Length == 1);
                Window.CloseMessageBoxes();
                Window.Until(() => window.Form.label3.Text == "Канал 1");
                string[] lines = File.ReadAllLines(Window.SettingsFile);
                Assert.Equal(28, lines.Length);
                Assert.Equal(new[] { "", "3", "1" }, new[] { lines[1], lines[2], lines[3] });
                Assert.Equal("Канал 2", lines[12]);
                Assert.Equal(10, Graphics.graphParametrCh2Struct.LineVertical);
            }
        }

        [Fact]
        public void SettingsWindowAppliesAndSavesChannelSettings()
        {
            using (Window window = new Window())
            {
                Form2 form2 = Window.UI(() => { Form2 form = new Form2(); form.Show(); return form; });
                // Selecting index 2 in comboBox1 is expected to give channel 1 a count of 30
                // vertical lines, as the assertions below check.
                Window.UI(() => { form2.textBox1.Text = "Pressure"; form2.textBox4.Text = "kPa"; form2.textBox7.Text = "600"; form2.textBox10.Text = "-100"; form2.comboBox1.SelectedIndex = 2; });
                Window.UI(() => form2.button1.PerformClick());
                Window.Until(() => form2.IsDisposed || !form2.Visible);
                Window.Until(() => File.ReadAllText(Window.SettingsFile).Contains("Pressure"));
                string[] lines = File.ReadAllLines(Window.SettingsFile);
                Assert.Equal(new[] { "Pressure", "30", "kPa", "600", "-100" }, new[] { lines[11], lines[14], lines[17], lines[20], lines[23] });
                Assert.Equal("Pressure", Graphics.graphParametrCh1Struct.NameChannel);
                Assert.Equal(600, Graphics.graphParametrCh1Struct.MaxValue);
                Assert.Equal(-100, Graphics.graphParametrCh1Struct.MinValue);
                Assert.Equal(30, Graphics.graphParametrCh1Struct.LineVertical);
                Window.Until(() => window.Form.label3.Text == "Pressure");
            }
        }

        [Fact]
        public void SettingsWindowRefusesANonNumberAndAnEmptyName()
        {
            using (Window window = new Window())
            {
                string before = File.ReadAllText(Window.SettingsFile);
                Form2 form2 = Window.UI(() => { Form2 form = new Form2(); form.Show(); return form; });
                // An empty name and "12,5x" are both invalid. Each field should turn red, the
                // window should stay open and the file should stay unchanged.
                Window.UI(() => { form2.textBox2.Text = ""; form2.textBox9.Text = "12,5x"; form2.button1.PerformClick(); });
                Window.Until(() => form2.textBox9.BackColor == window.Form.redColor && form2.textBox2.BackColor == window.Form.redColor);
                Assert.True(Window.UI(() => form2.Visible));
                Assert.Equal(before, File.ReadAllText(Window.SettingsFile));
                Window.UI(() => form2.Close());
            }
        }

        [Fact]
        public void SaveLogWritesTheLogLinesIntoTheLogFolder()
        {
            using (Window window = new Window())
            {
                window.Form.OutInLog(" first line");
                window.Form.OutInLog(" second line");
                Window.UI(() => window.Form.button8.PerformClick());
                // The wait covers both the single file in the protocol folder and the one
                // confirmation message box.
                Window.Until(() => Directory.GetFiles(window.Folder).Length == 1 && Window.MessageBoxes().Length == 1);
                string[] lines = File.ReadAllLines(Directory.GetFiles(window.Folder)[0]);
                Assert.Equal(2, lines.Length);
                // EndsWith is used because the log adds text before each message.
                Assert.EndsWith(" first line", lines[0]);
                Assert.EndsWith(" second line", lines[1]);
            }
        }
    }
}
