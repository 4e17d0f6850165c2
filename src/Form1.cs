using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System;
using System.Threading;
using Main;
using System.Runtime.InteropServices;
using ENI751Class;
using GALVONEX;
namespace GALVONEX
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Static, so this one lock object is shared by every Form1 instance rather than held per
        /// form.
        /// </summary>
        private static object lockListBox = new object();
        /// <summary>
        /// Created signaled, so WaitOne returns at once until something calls Reset; being static,
        /// every form sees the same event.
        /// </summary>
        public static ManualResetEvent ControlBackColorThreadClose = new ManualResetEvent(true);

        public delegate void ButtonEnabled_Delegate(Button button, bool enabled);

        public delegate void ComboBoxItems_Delegate(ComboBox comboBox, string[] items);

        public delegate void ComboBoxSelectIndex_Delegate(ComboBox comboBox, int selectIndex);

        /// <summary>
        /// Sequential layout keeps the fields in declared order: the controls to recolor, the new
        /// and default colors, then a TimeSpan.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct ControlBackColorStruct
        {
            public Control[] Control;
            public Color NewColor;
            public Color DefaultColor;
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
        /// Holds three combo box indices and one pause flag for each of the three channels.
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
    }
}
