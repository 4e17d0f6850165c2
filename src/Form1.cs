/*
 * Main window of a serial-device client. Button and key handlers check the input and start named
 * background threads, and those threads call back through BeginInvoke into the ...Interface
 * methods, which run on the window thread. The threads wait at most asyncTimeSpan for each call to
 * finish. InterfaceState is the one place that sets which controls are enabled, from three flags,
 * and each mode callback maps onto it. Pausing or scrolling a channel graph goes through
 * GraphChannelThread, which edits the shared Graphics channel structs only while holding that
 * channel's Main lock. Other threads reach the form through SelfRefForm1.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System;
using System.Threading;
using static GALVONEX.Main;
using System.Runtime.InteropServices;
using static GALVONEX.ENI751Class;
using GALVONEX;
namespace GALVONEX
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Held across both the post and the wait in OutInLog, so log lines from different threads
        /// are queued one after another and never interleave mid-call.
        /// </summary>
        private static object lockListBox = new object();
        /// <summary>
        /// Starts signalled, so StopAllThread returns at once if no highlight ever ran. Every
        /// highlight thread resets it on start and sets it on finish, and all of them share this
        /// one event.
        /// </summary>
        public static ManualResetEvent ControlBackColorThreadClose = new ManualResetEvent(true);

        /// <summary>
        /// Each delegate matches the signature of the ...Interface method with the same stem, so a
        /// worker thread can pass that method to BeginInvoke.
        /// </summary>
        public delegate void ButtonEnabled_Delegate(Button button, bool enabled);

        public delegate void ComboBoxItems_Delegate(ComboBox comboBox, string[] items);

        public delegate void ComboBoxSelectIndex_Delegate(ComboBox comboBox, int selectIndex);

        /// <summary>
        /// Boxed and passed as the single object argument of a ParameterizedThreadStart, then
        /// unboxed in ControlBackColorThread.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct ControlBackColorStruct
        {
            public Control[] Control;
            public Color NewColor;
            public Color DefaultColor;
            /// <summary>
            /// How long NewColor stays before DefaultColor is restored.
            /// </summary>
            public TimeSpan TimeSpan;
        }

        public delegate void ControlBackColor_Delegate(Control[] control, Color color);

        public delegate void ControlFocus_Delegate(Control control);

        public delegate void DeviceInfo_Delegate(DeviceStateStruct deviceStateStruct);

        public delegate void DeviceInitThread_Delegate(int mode);

        public delegate void DeviceSetting_Delegate(int mode);

        public delegate void FindDeviceThread_Delegate(int mode);

        public delegate void GetValueThread_Delegate(int mode);

        /// <summary>
        /// The three pause flags are toggled by PauseButton_Click and cleared by InterfaceState
        /// whenever the interface mode changes.
        /// </summary>
        public struct InterfaceParametrStruct
        {
            public int ComboBox1Index;
            public int ComboBox2Index;
            public int ComboBox4Index;
            public bool PauseCh1ButtonPress;
            public bool PauseCh2ButtonPress;
            public bool PauseCh3ButtonPress;
        }

        public delegate void LabelText_Delegate(Label label, string text);

        private delegate void ListBoxText_Delegate(ListBox listbox, string data);

        private delegate void MessageBox_Delegate(string text, string title, MessageBoxButtons messageBoxButtons);

        public delegate void OutValueChannel_Delegate(int channelNumber, int value, int status);

        public delegate void ReadSettingFile_Delegate(ApplicationSettingStruct applicationSettingStruct);

        public delegate void ResetApplication_Delegate();

        public delegate void TextBoxText_Delegate(TextBox textBox, string text);

        public delegate void WaitScreenPanel_Delegate(string filePath, int[] visible);

        //---------------------------------------------------------------------------------------
        // Ссылка на главное окно для потоков и время ожидания их вызовов в окно.
        //---------------------------------------------------------------------------------------
        public static Form1 SelfRefForm1;
        /// <summary>
        /// Upper bound a worker waits for the window thread to run a posted call. If the window
        /// thread is busy longer, the worker goes on without knowing whether the call has run.
        /// </summary>
        public TimeSpan asyncTimeSpan = TimeSpan.FromSeconds(1);

        /// <summary>
        /// redColor and whiteColor are the flash pair used to mark rejected input.
        /// </summary>
        public Color blueColor = Color.LightSkyBlue;
        public Color redColor = Color.LightCoral;
        public Color whiteColor = Color.White;

        private InterfaceParametrStruct interfaceParametrStruct;
        private Image waitScreenImage;

        public Form1()
        {
            InitializeComponent();
            // Set after InitializeComponent, so a thread that reads this reference gets a fully
            // built form.
            SelfRefForm1 = this;
        }

        //---------------------------------------------------------------------------------------
        // Ожидание завершения потоков подсветки элементов.
        //---------------------------------------------------------------------------------------
        public static bool StopAllThread(TimeSpan timeSpan)
        {
            // True if all highlight threads have finished, false if timeSpan expires first.
            return ControlBackColorThreadClose.WaitOne(timeSpan);
        }

        private static void StartThread(ParameterizedThreadStart start, string name, object obj)
        {
            // Background threads do not keep the process alive once the form closes. The name
            // shows in the debugger's thread list.
            Thread thread = new Thread(start) { IsBackground = true, Name = name };
            thread.Start(obj);
        }

        private static void StartThread(ThreadStart start, string name)
        {
            Thread thread = new Thread(start) { IsBackground = true, Name = name };
            thread.Start();
        }

        #region Функции, вызываемые из потоков

        // Вывод строки в лог окна (время + текст)
        public void OutInLog(string text)
        {
            lock (lockListBox)
            {
                // The timestamp is joined to text with no separator, so text must begin with its
                // own space: " ok" posted at 14:03:09 becomes "14:03:09 ok".
                IAsyncResult status = BeginInvoke(new ListBoxText_Delegate(ListBoxTextInterface), listBox1, DateTime.Now.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + text);
                status.AsyncWaitHandle.WaitOne(asyncTimeSpan);
            }
        }

        public void MessageBoxShowFunc(string text, string title, MessageBoxButtons messageBoxButtons)
        {
            // MessageBox.Show blocks the window thread until the user answers, so the wait usually
            // times out after asyncTimeSpan and the caller carries on while the box is still open.
            IAsyncResult status = BeginInvoke(new MessageBox_Delegate(MessageBoxInterface), text, title, messageBoxButtons);
            status.AsyncWaitHandle.WaitOne(asyncTimeSpan);
        }

        // Подсветка элементов цветом newColor на время с возвратом к defaultColor
        public void ControlBackColorFunc(Control[] control, Color newColor, Color defaultColor)
        {
            ControlBackColorStruct controlBackColorStruct = new ControlBackColorStruct
            {
                Control = control,
                NewColor = newColor,
                DefaultColor = defaultColor,
                TimeSpan = TimeSpan.FromMilliseconds(700)
            };
            // Each highlight runs on its own thread, so the caller returns at once.
            StartThread(ControlBackColorThread, "ControlBackColorThread", controlBackColorStruct);
        }

        private void ControlBackColorThread(object obj)
        {
            // Reset before any UI call, so StopAllThread waits for this restore cycle.
            ControlBackColorThreadClose.Reset();
            ControlBackColorStruct controlBackColorStruct = (ControlBackColorStruct)obj;
            IAsyncResult status = BeginInvoke(new ControlBackColor_Delegate(ControlBackColorInterface), controlBackColorStruct.Control, controlBackColorStruct.NewColor);
            status.AsyncWaitHandle.WaitOne(asyncTimeSpan);
            // Holds the highlight for 700 ms, but returns early if Main.ThreadExit is signalled,
            // so a closing application is not held up. The default colour is still put back
            // afterwards.
            Main.ThreadExit.WaitOne(controlBackColorStruct.TimeSpan);
            status = BeginInvoke(new ControlBackColor_Delegate(ControlBackColorInterface), controlBackColorStruct.Control, controlBackColorStruct.DefaultColor);
            status.AsyncWaitHandle.WaitOne(asyncTimeSpan);
            ControlBackColorThreadClose.Set();
        }

        #endregion

        #region Интерфейсные функции (поток окна)

        private void ListBoxTextInterface(ListBox listbox, string data)
        {
            listbox.Items.Add(data);
            // Scrolls so that the newest line is the last visible one.
            listbox.TopIndex = listbox.Items.Count - 1;
        }

        private void MessageBoxInterface(string text, string title, MessageBoxButtons messageBoxButtons)
        {
            MessageBox.Show(this, text, title, messageBoxButtons);
        }

        public void ControlBackColorInterface(Control[] control, Color color)
        {
            for (int i = 0; i < control.Length; i++)
                control[i].BackColor = color;
        }

        public void ButtonEnabledInterface(Button button, bool enabled)
        {
            button.Enabled = enabled;
        }

        public void ComboBoxItemsInterface(ComboBox comboBox, string[] items)
        {
            // Clear then AddRange replaces the list instead of appending to it.
            comboBox.Items.Clear();
            comboBox.Items.AddRange(items);
        }

        public void ComboBoxSelectIndexInterface(ComboBox comboBox, int selectIndex)
        {
            comboBox.SelectedIndex = selectIndex;
        }

        public void ControlFocusInterface(Control control)
        {
            control.Focus();
        }

        public void LabelTextInterface(Label label, string text)
        {
            label.Text = text;
        }

        public void TextBoxTextInterface(TextBox textBox, string text)
        {
            textBox.Text = text;
        }

        // Доступность элементов: connect - подключение, device - настройки прибора, poll - опрос
        private void InterfaceState(bool connect, bool device, bool poll)
        {
            // connect enables the port, rate and address inputs together with the search and
            // connect buttons. device enables the device-setting boxes and the write-rate combo.
            // poll enables stop-polling and the three pause buttons.
            comboBox1.Enabled = comboBox2.Enabled = textBox1.Enabled = button2.Enabled = button4.Enabled = connect;
            textBox2.Enabled = textBox3.Enabled = textBox4.Enabled = textBox5.Enabled = textBox6.Enabled = textBox7.Enabled = textBox8.Enabled = device;
            comboBox4.Enabled = button5.Enabled = device;
            // Disconnect stays available both while the device settings are editable and while
            // polling.
            button1.Enabled = device || poll;
            button6.Enabled = button9.Enabled = button10.Enabled = button11.Enabled = poll;
            // Program settings are locked only while polling.
            button7.Enabled = !poll;
            // Stop-search is always disabled here. Only FindDeviceThreadInterface turns it back
            // on.
            button3.Enabled = false;
            // Every mode change leaves pause: scroll bars off, button texts back to "Пауза", flags
            // cleared, so a later press always starts from "not paused".
            hScrollBar1.Enabled = hScrollBar2.Enabled = hScrollBar3.Enabled = false;
            button9.Text = button10.Text = button11.Text = "Пауза";
            interfaceParametrStruct.PauseCh1ButtonPress = interfaceParametrStruct.PauseCh2ButtonPress = interfaceParametrStruct.PauseCh3ButtonPress = false;
        }

        // 0 - поиск запущен, 1 - поиск завершен без успеха, 2 - прибор найден
        public void FindDeviceThreadInterface(int mode)
        {
            // Traced: mode 0 disables everything except stop-search, mode 1 re-enables only the
            // connection inputs, mode 2 enables only the device settings.
            InterfaceState(mode == 1, mode == 2, false);
            button3.Enabled = mode == 0;
        }

        // 0 - подключение запущено, 1 - прибор не подключен, 2 - прибор подключен
        public void DeviceInitThreadInterface(int mode)
        {
            InterfaceState(mode == 1, mode == 2, false);
        }

        // 0 - запись настройки прибора запущена, 1 - завершена
        public void DeviceSettingInterface(int mode)
        {
            // While a write runs (mode 0) every flag is false, so even disconnect is unavailable
            // until mode 1.
            InterfaceState(false, mode == 1, false);
        }

        // 0 - опрос запущен, 1 - опрос завершен
        public void GetValueThreadInterface(int mode)
        {
            // Mode 0 enables only the polling controls. Mode 1 returns to device-setting mode.
            InterfaceState(false, mode == 1, mode == 0);
            if (mode == 0)
                pictureBox1.Refresh();
        }

        // Окно в состояние "прибор не подключен"
        public void ResetApplicationInterface()
        {
            InterfaceState(true, false, false);
            // Clears every device-read value and the live readings, so no data from an earlier
            // session is left on screen.
            textBox2.Text = textBox3.Text = textBox4.Text = textBox5.Text = textBox6.Text = textBox7.Text = textBox8.Text = string.Empty;
            comboBox4.SelectedIndex = -1;
            label6.Text = label7.Text = label8.Text = label9.Text = label10.Text = label11.Text = string.Empty;
        }

        public void DeviceInfoInterface(DeviceStateStruct deviceStateStruct)
        {
            TextBox[] averaging = { textBox2, textBox3, textBox4 };
            TextBox[] interval = { textBox5, textBox6, textBox7 };
            // Index i is the channel: textBox2..4 get averaging, textBox5..7 get interval, both in
            // channel order.
            for (int i = 0; i < 3; i++)
            {
                averaging[i].Text = deviceStateStruct.ChannelAveraging[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
                interval[i].Text = deviceStateStruct.ChannelInterval[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            textBox8.Text = deviceStateStruct.AddressSL.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // A rate code with no matching item clears the selection instead of throwing. With
            // seven items, code 7 gives -1.
            comboBox4.SelectedIndex = (deviceStateStruct.BaudRateCode < comboBox4.Items.Count) ? deviceStateStruct.BaudRateCode : -1;
        }

        public void ReadSettingFileInterface(ApplicationSettingStruct applicationSettingStruct)
        {
            // Set as text rather than by index, so a saved port not present in the current port
            // list is still shown.
            comboBox1.Text = applicationSettingStruct.PortName;
            // The setting stores an index into comboBox2, not a rate in baud. button4_Click turns
            // that index into a rate.
            comboBox2.SelectedIndex = applicationSettingStruct.BaudRate;
            textBox1.Text = applicationSettingStruct.AddressSL.ToString(System.Globalization.CultureInfo.InvariantCulture);
            label3.Text = applicationSettingStruct.NameChannel[0];
            label4.Text = applicationSettingStruct.NameChannel[1];
            label5.Text = applicationSettingStruct.NameChannel[2];
        }

        // Мгновенное значение канала в единицах канала (как при сохранении) и его состояние
        public void OutValueChannelInterface(int channelNumber, int value, int status)
        {
            string[] statusText = { "норма", "ниже 4 мА", "выше 20 мА", "неисправность" };
            Label[] valueLabel = { label6, label7, label8 };
            Label[] statusLabel = { label9, label10, label11 };
            Graphics.GraphParametrStruct graphParametrStruct = (channelNumber == 0) ? Graphics.graphParametrCh1Struct : (channelNumber == 1) ? Graphics.graphParametrCh2Struct : Graphics.graphParametrCh3Struct;
            // Raw values 0..25000 map linearly onto MinValue..MaxValue. With Min 0, Max 100 and
            // value 12500: 100 - 100*12500/25000 = 50. Values above 25000 go past MaxValue.
            double channelValue = graphParametrStruct.MaxValue - (graphParametrStruct.MaxValue - graphParametrStruct.MinValue) * (25000 - value) / 25000;
            valueLabel[channelNumber].Text = channelValue.ToString("F3", System.Globalization.CultureInfo.InvariantCulture) + " " + graphParametrStruct.NameValue;
            // Masking with 0x03 keeps only the low two bits, so the index is always 0..3 and
            // inside the four texts.
            statusLabel[channelNumber].Text = statusText[status & 0x03];
        }

        // Экран ожидания поверх полосы графика каждого канала, пока visible[i] = 1
        public void WaitScreenPanelInterface(string filePath, int[] visible)
        {
            PictureBox[] pictureBox = { pictureBox2, pictureBox3, pictureBox4 };
            Image oldImage = waitScreenImage;
            // Reading all bytes first leaves the file unlocked, and the MemoryStream stays alive
            // with the Image, which needs its stream for as long as it exists.
            waitScreenImage = Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(filePath)));
            for (int i = 0; i < 3; i++)
            {
                pictureBox[i].Image = waitScreenImage;
                pictureBox[i].Visible = visible[i] == 1;
            }
            // The old image is disposed only after all three boxes point at the new one, so no box
            // ever shows a disposed image.
            if (oldImage != null)
                oldImage.Dispose();
        }

        #endregion

        #region Обработчики событий окна

        private void Form1_Load(object sender, EventArgs e)
        {
            // Lists the ports present at start-up. Ports plugged in later can still be typed into
            // comboBox1.
            comboBox1.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
            // The strip tops are 168 px apart (15, 183, 351), giving three stacked channel graphs
            // in the same picture box.
            GraphParametrInit(ref Graphics.graphParametrCh1Struct, 15);
            GraphParametrInit(ref Graphics.graphParametrCh2Struct, 183);
            GraphParametrInit(ref Graphics.graphParametrCh3Struct, 351);
            // All three Graphics objects draw on pictureBox1. They differ only in the strip
            // offsets stored in their parameter structs.
            Graphics.graphCh1 = pictureBox1.CreateGraphics();
            Graphics.graphCh2 = pictureBox1.CreateGraphics();
            Graphics.graphCh3 = pictureBox1.CreateGraphics();
            // Puts the form in the not-connected state before the settings thread starts.
            ResetApplicationInterface();
            StartThread(FileIO.ReadSettingFileThread, "ReadSettingFileThread");
            StartThread(FileIO.ClearTempDirectoryThread, "ClearTempDirectoryThread");
        }

        // Оформление графика канала: полоса высотой 171 px, начиная с top - 10
        private void GraphParametrInit(ref Graphics.GraphParametrStruct graphParametrStruct, int top)
        {
            // Top and MarginUp are both set to top. CriticalValueMin 4 and CriticalValueMax 20
            // match the 4 mA and 20 mA limits in the status texts.
            graphParametrStruct.Parrent = pictureBox1;
            graphParametrStruct.Left = 45;
            graphParametrStruct.Width = 720;
            graphParametrStruct.Top = top;
            graphParametrStruct.MarginUp = top;
            graphParametrStruct.Height = 137;
            graphParametrStruct.CriticalValueMin = 4;
            graphParametrStruct.CriticalValueMax = 20;
            graphParametrStruct.BackgroundBrush = Brushes.White;
            graphParametrStruct.TextBrush = Brushes.Black;
            // Each channel gets its own pens and font, so drawing on one channel's struct does not
            // share GDI objects with another's.
            graphParametrStruct.AxisPen = new Pen(Color.Black, 1);
            graphParametrStruct.GridPen = new Pen(Color.LightGray, 1) { DashStyle = DashStyle.Dash };
            graphParametrStruct.LineGraphPen = new Pen(Color.ForestGreen, 2);
            graphParametrStruct.LineCriticalPen = new Pen(Color.Red, 2);
            graphParametrStruct.LineShadowPen = new Pen(Color.Silver, 2);
            graphParametrStruct.LineShadowWidth = 2;
            graphParametrStruct.FontText = new Font(FontFamily.GenericSansSerif, 7);
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            Main.CloseApplication();
        }

        // Поиск прибора
        private void button2_Click(object sender, EventArgs e)
        {
            // Clears any stop signal left from an earlier stop-search press. Without this a new
            // search would see the old signal.
            Main.FindDeviceThreadExit.Reset();
            StartThread(Main.FindDeviceThread, "FindDeviceThread");
        }

        // Остановка поиска
        private void button3_Click(object sender, EventArgs e)
        {
            // Disabled at once so repeated presses do nothing while the search thread winds down.
            button3.Enabled = false;
            Main.FindDeviceThreadExit.Set();
        }

        // Подключение к прибору с параметрами окна
        private void button4_Click(object sender, EventArgs e)
        {
            // Order must match the items of comboBox2, because its SelectedIndex selects the rate:
            // index 2 gives 9600.
            int[] baudRate = { 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
            // NumberStyles.None rejects signs, spaces and separators, so only plain digits 1..255
            // pass. 0 and 256 both fail. A missing rate selection also flashes textBox1.
            if (!byte.TryParse(textBox1.Text, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out byte addressSL) || addressSL == 0 || comboBox2.SelectedIndex < 0)
            {
                ControlBackColorFunc(new Control[] { textBox1 }, redColor, whiteColor);
                return;
            }
            DeviceInitStruct deviceInitStruct = new DeviceInitStruct
            {
                PortName = comboBox1.Text,
                BaudRate = baudRate[comboBox2.SelectedIndex],
                AddressSL = addressSL
            };
            StartThread(Main.DeviceInitThread, "DeviceInitThread", deviceInitStruct);
        }

        // Отключение прибора
        private void button1_Click(object sender, EventArgs e)
        {
            // Disabled before the thread starts, so a second click cannot start another reset.
            button1.Enabled = false;
            StartThread(Main.ResetApplicationThread, "ResetApplicationThread");
        }

        // Настройки прибора: усреднение (textBox2..4), такт измерений (textBox5..7), адрес (textBox8)
        private void textBoxSetting_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;
            // Stops the Enter keystroke from reaching the text box.
            e.SuppressKeyPress = true;
            TextBox textBox = (TextBox)sender;
            // Each box accepts 0..255, except textBox8, which is an address and must be 1..255.
            if (!byte.TryParse(textBox.Text, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out byte value) || (textBox == textBox8 && value == 0))
            {
                ControlBackColorFunc(new Control[] { textBox }, redColor, whiteColor);
                return;
            }
            // Any sender not in the list, such as textBox8, gets -1 and is treated as the address.
            // Traced: textBox6 gives index 4, so interval channel 1.
            int index = Array.IndexOf(new TextBox[] { textBox2, textBox3, textBox4, textBox5, textBox6, textBox7 }, textBox);
            if (index < 0)
                StartThread(Main.SetAddressSLThread, "SetAddressSLThread", value);
            else if (index < 3)
                StartThread(Main.SetAveragingChannelThread, "SetAveragingChannelThread", new DeviceSettingStruct { Value = value, Channel = (byte)index });
            else
                StartThread(Main.SetIntervalChannelThread, "SetIntervalChannelThread", new DeviceSettingStruct { Value = value, Channel = (byte)(index - 3) });
        }

        // Скорость передачи прибора
        private void comboBox4_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // The selected index itself is the rate code, the same numbering DeviceInfoInterface
            // uses to select an item.
            StartThread(Main.SetBaudRateThread, "SetBaudRateThread", (byte)comboBox4.SelectedIndex);
        }

        // Старт опроса
        private void button5_Click(object sender, EventArgs e)
        {
            // The four threads start together with no ordering between them.
            StartThread(Main.GetValueThread, "GetValueThread");
            StartThread(Main.OutValueThread, "OutValueThread");
            StartThread(Graphics.GraphDrawThread, "GraphDrawThread");
            StartThread(Graphics.WaitScreenThread, "WaitScreenThread");
        }

        // Стоп опроса
        private void button6_Click(object sender, EventArgs e)
        {
            // Disabled so a second press cannot start another stop thread while the first runs.
            button6.Enabled = false;
            StartThread(Main.StopValueThread, "StopValueThread");
        }

        // Настройки программы
        private void button7_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog after ShowDialog returns.
            using (Form2 form2 = new Form2())
                form2.ShowDialog(this);
        }

        // Сохранение лога
        private void button8_Click(object sender, EventArgs e)
        {
            DateTime dateTime = DateTime.Now;
            string[] data = new string[listBox1.Items.Count];
            // Copied on the window thread, so the saving thread works on a snapshot and later log
            // lines do not affect it.
            listBox1.Items.CopyTo(data, 0);
            FileIO.WriteLogFileStruct writeLogFileStruct = new FileIO.WriteLogFileStruct { Data = data };
            lock (Main.lockApplicationSettings)
            {
                // Read under the settings lock because other threads can change the settings. The
                // log directory is joined directly, so it must end with a separator. Hyphens
                // replace colons, which Windows does not allow in file names.
                writeLogFileStruct.FilePath = Main.applicationSettingStruct.DirectoryLogPath + "Log " + dateTime.ToString("HH-mm-ss dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + ".txt";
            }
            // Событие сбрасывается до старта потока, чтобы закрытие окна дождалось сохранения
            FileIO.WriteLogFileThreadClose.Reset();
            StartThread(FileIO.WriteLogFileThread, "WriteLogFileThread", writeLogFileStruct);
        }

        // Пауза графика канала: график стоит, полоса прокрутки листает накопленные отсчеты
        private void PauseButton_Click(object sender, EventArgs e)
        {
            // The sender's position in this array is the channel number 0..2.
            int channel = Array.IndexOf(new Button[] { button9, button10, button11 }, sender);
            HScrollBar hScrollBar = (channel == 0) ? hScrollBar1 : (channel == 1) ? hScrollBar2 : hScrollBar3;
            int index = (channel == 0) ? Main.indexCh1 : (channel == 1) ? Main.indexCh2 : Main.indexCh3;
            bool pause;
            if (channel == 0)
                pause = interfaceParametrStruct.PauseCh1ButtonPress = !interfaceParametrStruct.PauseCh1ButtonPress;
            else if (channel == 1)
                pause = interfaceParametrStruct.PauseCh2ButtonPress = !interfaceParametrStruct.PauseCh2ButtonPress;
            else
                pause = interfaceParametrStruct.PauseCh3ButtonPress = !interfaceParametrStruct.PauseCh3ButtonPress;
            ((Button)sender).Text = pause ? "Продолжить" : "Пауза";
            // The scroll range runs from LineVertical to the latest sample index. Math.Max keeps
            // Maximum at or above Minimum. Traced: LineVertical 720 and index 1500 give 720..1500
            // starting at 1500. Index 300 gives 720..720, and the bar stays disabled.
            hScrollBar.Minimum = ((channel == 0) ? Graphics.graphParametrCh1Struct : (channel == 1) ? Graphics.graphParametrCh2Struct : Graphics.graphParametrCh3Struct).LineVertical;
            hScrollBar.Maximum = Math.Max(index, hScrollBar.Minimum);
            hScrollBar.Value = hScrollBar.Maximum;
            hScrollBar.Enabled = pause && index >= hScrollBar.Minimum;
            // Array layout { channel, 1 when resuming, 0 when pausing, start position }. The
            // position 0 only triggers a rewind when LineVertical is 0 or below.
            StartThread(GraphChannelThread, "GraphChannelThread", new int[] { channel, pause ? 0 : 1, 0 });
        }

        private void hScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            int channel = Array.IndexOf(new HScrollBar[] { hScrollBar1, hScrollBar2, hScrollBar3 }, sender);
            // Scrolling always sends graphActive false, with the new thumb position as the rewind
            // target.
            StartThread(GraphChannelThread, "GraphChannelThread", new int[] { channel, 0, e.NewValue });
        }

        // Состояние графика канала под его блокировкой (блокировку держит и поток вывода,
        // поэтому не в потоке окна): { канал, GraphActive, позиция перемотки или 0 }
        private static void GraphChannelThread(object obj)
        {
            int[] parametr = (int[])obj;
            // A channel outside 0..2 matches no case, and nothing changes.
            switch (parametr[0])
            {
                case 0:
                    lock (Main.lockChannel1Data)
                        GraphChannel(ref Graphics.graphParametrCh1Struct, Graphics.GraphRewindCh1, parametr[1] == 1, parametr[2]);
                    break;
                case 1:
                    lock (Main.lockChannel2Data)
                        GraphChannel(ref Graphics.graphParametrCh2Struct, Graphics.GraphRewindCh2, parametr[1] == 1, parametr[2]);
                    break;
                case 2:
                    lock (Main.lockChannel3Data)
                        GraphChannel(ref Graphics.graphParametrCh3Struct, Graphics.GraphRewindCh3, parametr[1] == 1, parametr[2]);
                    break;
            }
        }

        private static void GraphChannel(ref Graphics.GraphParametrStruct graphParametrStruct, ManualResetEvent graphRewind, bool graphActive, int currentPosition)
        {
            // GraphActive is always written, but a rewind is signalled only while paused and only
            // for a position at least LineVertical, so positions below the first full screen are
            // ignored.
            graphParametrStruct.GraphActive = graphActive;
            if (!graphActive && currentPosition >= graphParametrStruct.LineVertical)
            {
                graphParametrStruct.CurrentPosition = currentPosition;
                graphRewind.Set();
            }
        }

        #endregion
    }
}
