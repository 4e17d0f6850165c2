/*
 * Edits the program settings in a dialog: per-channel names, units, maximum and minimum values and
 * vertical line steps, the protocol and log folders, the save mode and the file format. On load it
 * copies the shared Main settings under their lock into the controls. On OK it validates the input
 * and builds a new settings value. It then starts a background thread that writes the settings
 * into Main, updates the three channel graph parameters under each channel's own lock, writes the
 * settings file and has Form1 re-read them. SettingApplyThreadClose is reset while that thread
 * runs and set when it ends, so StopAllThread can wait for it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace GALVONEX
{
    //------------------------------------------------------------------------------
    // Окно настроек программы: каналы, папки, режим и формат сохранения.
    //------------------------------------------------------------------------------
    public partial class Form2 : Form
    {
        //--------------------------------------------------------------------------
        // Поток применения настроек (сигнальное состояние - поток не работает).
        //--------------------------------------------------------------------------
        public static ManualResetEvent SettingApplyThreadClose = new ManualResetEvent(true);

        public Form2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true at once when no apply thread is running, or when the running one ends
        /// within timeSpan; returns false on timeout.
        /// </summary>
        public static bool StopAllThread(TimeSpan timeSpan)
        {
            return SettingApplyThreadClose.WaitOne(timeSpan);
        }

        private void Form2_Load(object sender, EventArgs e)
        {
            Main.ApplicationSettingStruct applicationSettingStruct;
            // Reads the shared settings under the same lock the apply thread writes them under, so
            // the form never sees them half updated.
            lock (Main.lockApplicationSettings)
            {
                applicationSettingStruct = Main.applicationSettingStruct;
            }
            // Index layout per channel i (0..2): names at i, units at i+3, maximums at i+6,
            // minimums at i+9; button1_Click relies on the same layout.
            TextBox[] textBox = { textBox1, textBox2, textBox3, textBox4, textBox5, textBox6, textBox7, textBox8, textBox9, textBox10, textBox11, textBox12 };
            ComboBox[] comboBox = { comboBox1, comboBox2, comboBox3 };
            for (int i = 0; i < 3; i++)
            {
                textBox[i].Text = applicationSettingStruct.NameChannel[i];
                textBox[i + 3].Text = applicationSettingStruct.NameValueChannel[i];
                // Numbers are shown in invariant culture so that button1_Click, which parses them
                // the same way, reads them back unchanged.
                textBox[i + 6].Text = applicationSettingStruct.MaxValueChannel[i].ToString(CultureInfo.InvariantCulture);
                textBox[i + 9].Text = applicationSettingStruct.MinValueChannel[i].ToString(CultureInfo.InvariantCulture);
                // Maps the stored line step to a list index, e.g. 30 gives 30 / 10 - 1 = 2;
                // button1_Click applies the inverse (index + 1) * 10.
                comboBox[i].SelectedIndex = applicationSettingStruct.LineVerticalChannel[i] / 10 - 1;
            }
            textBox13.Text = applicationSettingStruct.DirectoryProtocolPath;
            textBox14.Text = applicationSettingStruct.DirectoryLogPath;
            checkBox1.Checked = applicationSettingStruct.SaveModeFlag;
            // Only codes 0 and 1 have list items; any larger stored code selects item 0.
            comboBox4.SelectedIndex = (applicationSettingStruct.FileFormatCode < 2) ? applicationSettingStruct.FileFormatCode : 0;
        }

        // Выбор папки протоколов (button3) или логов (button4)
        private void buttonFolder_Click(object sender, EventArgs e)
        {
            // A click from button3 edits the protocol folder; any other sender edits the log
            // folder.
            TextBox textBox = (sender == button3) ? textBox13 : textBox14;
            // The dialog opens at the folder already typed, and the text changes only when the
            // user confirms with OK.
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog { SelectedPath = textBox.Text })
            {
                if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
                    textBox.Text = folderBrowserDialog.SelectedPath;
            }
        }

        // OK: пустое название или не число отклоняются красной подсветкой, иначе настройки применяются
        private void button1_Click(object sender, EventArgs e)
        {
            TextBox[] textBox = { textBox1, textBox2, textBox3, textBox4, textBox5, textBox6, textBox7, textBox8, textBox9, textBox10, textBox11, textBox12 };
            ComboBox[] comboBox = { comboBox1, comboBox2, comboBox3 };
            // Collects every control with bad input, so all of them are marked in one pass rather
            // than stopping at the first.
            List<Control> wrongControls = new List<Control>();
            Main.ApplicationSettingStruct applicationSettingStruct = new Main.ApplicationSettingStruct
            {
                NameChannel = new string[3],
                NameValueChannel = new string[3],
                MaxValueChannel = new double[3],
                MinValueChannel = new double[3],
                LineVerticalChannel = new int[3],
                DirectoryProtocolPath = DirectoryPath(textBox13.Text),
                DirectoryLogPath = DirectoryPath(textBox14.Text),
                SaveModeFlag = checkBox1.Checked,
                FileFormatCode = (byte)comboBox4.SelectedIndex
            };
            for (int i = 0; i < 3; i++)
            {
                applicationSettingStruct.NameChannel[i] = textBox[i].Text;
                applicationSettingStruct.NameValueChannel[i] = textBox[i + 3].Text;
                // Inverse of the mapping in Form2_Load: list index 2 stores (2 + 1) * 10 = 30.
                applicationSettingStruct.LineVerticalChannel[i] = (comboBox[i].SelectedIndex + 1) * 10;
                // Only channel names must be non-empty; unit texts are taken as typed.
                if (textBox[i].Text.Length == 0)
                    wrongControls.Add(textBox[i]);
                // With NumberStyles.Float and invariant culture, "12.5" and "1e3" parse but "12,5"
                // fails, so the box is marked.
                if (!double.TryParse(textBox[i + 6].Text, NumberStyles.Float, CultureInfo.InvariantCulture, out applicationSettingStruct.MaxValueChannel[i]))
                    wrongControls.Add(textBox[i + 6]);
                if (!double.TryParse(textBox[i + 9].Text, NumberStyles.Float, CultureInfo.InvariantCulture, out applicationSettingStruct.MinValueChannel[i]))
                    wrongControls.Add(textBox[i + 9]);
            }
            // On any error the dialog stays open and no thread starts, so the shared settings are
            // not touched.
            if (wrongControls.Count > 0)
            {
                Form1.SelfRefForm1.ControlBackColorFunc(wrongControls.ToArray(), Form1.SelfRefForm1.redColor, Form1.SelfRefForm1.whiteColor);
                return;
            }
            // A background thread does not keep the process alive, and the dialog can close at
            // once while the settings are applied.
            Thread settingApplyThread = new Thread(SettingApplyThread)
            {
                IsBackground = true,
                Name = "SettingApplyThread"
            };
            settingApplyThread.Start(applicationSettingStruct);
            DialogResult = DialogResult.OK;
            Close();
        }

        // Путь папки хранится с разделителем в конце: имена файлов дописываются к нему напрямую
        private static string DirectoryPath(string path)
        {
            // Folder paths are kept ending in a separator, e.g. "D:\data" becomes "D:\data\" on
            // Windows; a path already ending in '\' or '/' is returned unchanged.
            return (path.EndsWith("\\", StringComparison.Ordinal) || path.EndsWith("/", StringComparison.Ordinal)) ? path : path + Path.DirectorySeparatorChar;
        }

        // Применение настроек: настройки программы, графики каналов, режим сохранения, файл настроек
        private static void SettingApplyThread(object obj)
        {
            // Marks the apply as running, so StopAllThread waits until the final Set.
            SettingApplyThreadClose.Reset();
            Main.ApplicationSettingStruct newSettingStruct = (Main.ApplicationSettingStruct)obj;
            Main.ApplicationSettingStruct settingStruct;
            // Field by field copy into the shared settings; the value used by the later steps is
            // taken inside the same lock, so they all see one consistent set.
            lock (Main.lockApplicationSettings)
            {
                Main.applicationSettingStruct.NameChannel = newSettingStruct.NameChannel;
                Main.applicationSettingStruct.NameValueChannel = newSettingStruct.NameValueChannel;
                Main.applicationSettingStruct.MaxValueChannel = newSettingStruct.MaxValueChannel;
                Main.applicationSettingStruct.MinValueChannel = newSettingStruct.MinValueChannel;
                Main.applicationSettingStruct.LineVerticalChannel = newSettingStruct.LineVerticalChannel;
                Main.applicationSettingStruct.DirectoryProtocolPath = newSettingStruct.DirectoryProtocolPath;
                Main.applicationSettingStruct.DirectoryLogPath = newSettingStruct.DirectoryLogPath;
                Main.applicationSettingStruct.SaveModeFlag = newSettingStruct.SaveModeFlag;
                Main.applicationSettingStruct.FileFormatCode = newSettingStruct.FileFormatCode;
                settingStruct = Main.applicationSettingStruct;
            }
            // Each channel's graph parameters are updated under that channel's own lock, and only
            // one channel lock is held at a time.
            lock (Main.lockChannel1Data)
            {
                GraphSetting(ref Graphics.graphParametrCh1Struct, settingStruct, 0);
            }
            lock (Main.lockChannel2Data)
            {
                GraphSetting(ref Graphics.graphParametrCh2Struct, settingStruct, 1);
            }
            lock (Main.lockChannel3Data)
            {
                GraphSetting(ref Graphics.graphParametrCh3Struct, settingStruct, 2);
            }
            // The save mode and file format are also kept in their own Main fields, next to the
            // settings.
            Main.saveModeFlag = settingStruct.SaveModeFlag;
            Main.fileFormatCode = settingStruct.FileFormatCode;
            FileIO.WriteSettingFileFunc(settingStruct);
            // ReadSettingFileInterface runs on Form1's UI thread through BeginInvoke; the wait is
            // bounded by asyncTimeSpan, and the thread signals its end whether or not that call
            // has finished.
            IAsyncResult status = Form1.SelfRefForm1.BeginInvoke(new Form1.ReadSettingFile_Delegate(Form1.SelfRefForm1.ReadSettingFileInterface), settingStruct);
            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
            SettingApplyThreadClose.Set();
        }

        /// <summary>
        /// Copies the entries at index channel (0..2) of the settings arrays into one channel's
        /// graph parameters; callers hold that channel's lock.
        /// </summary>
        private static void GraphSetting(ref Graphics.GraphParametrStruct graphParametrStruct, Main.ApplicationSettingStruct applicationSettingStruct, int channel)
        {
            graphParametrStruct.NameChannel = applicationSettingStruct.NameChannel[channel];
            graphParametrStruct.LineVertical = applicationSettingStruct.LineVerticalChannel[channel];
            graphParametrStruct.NameValue = applicationSettingStruct.NameValueChannel[channel];
            graphParametrStruct.MaxValue = applicationSettingStruct.MaxValueChannel[channel];
            graphParametrStruct.MinValue = applicationSettingStruct.MinValueChannel[channel];
        }
    }
}
