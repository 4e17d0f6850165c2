/*
 * Runs xUnit checks of device search, connect, per-channel averaging and interval, address and
 * baud rate changes, and device refusals. Each fact opens a Device and then a Window in nested
 * using blocks, so both are disposed when the fact ends. The form is driven on its UI thread
 * through Window.UI, Window.Enter and Window.Raise. Window.Until waits for asynchronous results.
 * Assertions read the form controls, the log, ENI751Class state, Modbus.serialPort and the saved
 * settings file.
 */
using System;
using System.IO;
using System.Linq;
using GALVONEX;
using Xunit;

namespace ChannelMonitor.Tests
{
    // Jobs 2..7 over the stand-in device: search, connect, averaging, interval, address, baud rate.
    public class DeviceTests
    {
        private static string[] SavedConnection()
        {
            return File.ReadAllLines(Window.SettingsFile).Skip(1).Take(3).ToArray();
        }

        [Fact]
        public void ConnectShowsTheDeviceSettings()
        {
            using (new Device())
            using (Window window = new Window())
            {
                window.Connect();
                Assert.True(Window.UI(() => window.Form.button1.Enabled && window.Form.button5.Enabled));
                // After connect, text boxes 2 to 8 all show the values read back from the device,
                // here all 1.
                Assert.Equal("1 1 1 1 1 1 1", Window.UI(() => string.Join(" ", new[] { window.Form.textBox2, window.Form.textBox3, window.Form.textBox4, window.Form.textBox5, window.Form.textBox6, window.Form.textBox7, window.Form.textBox8 }.Select(t => t.Text))));
                Assert.Equal(3, Window.UI(() => window.Form.comboBox4.SelectedIndex));
                Assert.True(Modbus.serialPort.IsOpen);
            }
        }

        [Fact]
        public void ConnectWhereNothingAnswersLeavesThePortClosed()
        {
            using (new Device())
            using (Window window = new Window())
            {
                // Address 9 gets no answer; three no-response log entries are expected before the
                // connect gives up.
                window.Connect(9);
                Assert.Equal(3, window.LogCount("Считывание данных ЭнИ-703И: устройство не отвечает"));
                Assert.True(Window.UI(() => window.Form.button4.Enabled && !window.Form.button1.Enabled));
                Assert.False(Modbus.serialPort.IsOpen);
            }
        }

        [Fact]
        public void SearchFindsTheDeviceAndSavesPortAndAddress()
        {
            // Device(2) pairs with the expected saved address "2" and the address shown in
            // textBox8.
            using (new Device(2))
            using (Window window = new Window())
            {
                Window.UI(() => window.Form.button2.PerformClick());
                Window.Until(() => window.Log().Contains("ЭнИ-703И найден и готов к работе"), 30);
                // The saved lines are expected as port, baud code "3" and address "2".
                Window.Until(() => SavedConnection().SequenceEqual(new[] { Device.Port, "3", "2" }));
                Assert.Equal(Device.Port, Window.UI(() => window.Form.comboBox1.Text));
                Assert.Equal("2", Window.UI(() => window.Form.textBox8.Text));
                Assert.True(Window.UI(() => window.Form.button1.Enabled));
            }
        }

        [Fact]
        public void StopButtonEndsASearch()
        {
            using (new Device(200))
            using (Window window = new Window())
            {
                Window.UI(() => window.Form.button2.PerformClick());
                // The stop button is clicked only once textBox1 reads 2, so the search is already
                // under way.
                Window.Until(() => window.Form.textBox1.Text == "2");
                Window.UI(() => window.Form.button3.PerformClick());
                Window.Until(() => window.Log().Contains("Поиск ЭнИ-703И отменен"));
                Window.Until(() => window.Form.button2.Enabled);
                Assert.False(Modbus.serialPort.IsOpen);
            }
        }

        [Fact]
        public void AveragingTypedWithEnterIsWrittenAndReadBack()
        {
            using (new Device())
            using (Window window = new Window())
            {
                window.Connect();
                // Blue background marks a value the device accepted; ChannelAveraging is
                // zero-based, so index 1 is the second channel.
                window.Enter(window.Form.textBox3, "9");
                Window.Until(() => window.Form.textBox3.BackColor == window.Form.blueColor);
                Assert.Contains("Изменение усреднения 2-го канала успешно завершено", window.Log());
                Assert.Equal(9, ENI751Class.deviceStateStruct.ChannelAveraging[1]);
                Assert.Equal("9", Window.UI(() => window.Form.textBox3.Text));
            }
        }

        [Fact]
        public void IntervalTypedWithEnterIsWrittenAndReadBack()
        {
            using (new Device())
            using (Window window = new Window())
            {
                window.Connect();
                window.Enter(window.Form.textBox7, "4");
                Window.Until(() => window.Form.textBox7.BackColor == window.Form.blueColor);
                Assert.Contains("Изменение такта измерений 3-го канала успешно завершено", window.Log());
                // Index 2 of ChannelInterval is the third channel.
                Assert.Equal(4, ENI751Class.deviceStateStruct.ChannelInterval[2]);
            }
        }

        [Fact]
        public void AddressChangeIsReadBackFromTheNewAddressAndSaved()
        {
            using (new Device())
            using (Window window = new Window())
            {
                window.Connect();
                window.Enter(window.Form.textBox8, "5");
                Window.Until(() => window.Form.textBox8.BackColor == window.Form.blueColor);
                Assert.Contains("Смена адреса успешно завершена", window.Log());
                // Both the address used for requests and the one read back from the device must be
                // 5.
                Assert.Equal(5, ENI751Class.AddressSL);
                Assert.Equal(5, ENI751Class.deviceStateStruct.AddressSL);
                Window.Until(() => SavedConnection()[2] == "5");
            }
        }

        [Fact]
        public void BaudRateChoiceSwitchesDeviceAndPort()
        {
            using (new Device())
            using (Window window = new Window())
            {
                window.Connect();
                // Setting SelectedIndex in code does not raise SelectionChangeCommitted in
                // WinForms, so the fact raises it through OnSelectionChangeCommitted.
                Window.UI(() => window.Form.comboBox4.SelectedIndex = 4);
                Window.Raise(window.Form.comboBox4, "OnSelectionChangeCommitted", EventArgs.Empty);
                Window.Until(() => window.Form.comboBox4.BackColor == window.Form.blueColor);
                Assert.Contains("Скорость передачи успешно изменена", window.Log());
                // List index 4 is expected to switch the port to 38400 baud and to store code 4.
                Assert.Equal(38400, Modbus.serialPort.BaudRate);
                Assert.Equal(4, ENI751Class.deviceStateStruct.BaudRateCode);
                Window.Until(() => SavedConnection()[1] == "4");
            }
        }

        [Fact]
        public void ValuesOutOfRangeAreRefusedOnTheForm()
        {
            using (new Device())
            using (Window window = new Window())
            {
                window.Connect();
                // 256 and 0 are refused by the form itself (red background), and the log must show
                // that no process was started.
                window.Enter(window.Form.textBox2, "256");
                window.Enter(window.Form.textBox8, "0");
                Window.Until(() => window.Form.textBox2.BackColor == window.Form.redColor && window.Form.textBox8.BackColor == window.Form.redColor);
                Assert.DoesNotContain("Старт процесса", window.Log());
            }
        }

        [Fact]
        public void DeviceRefusalsAreLoggedWithoutRetries()
        {
            using (new Device())
            using (Window window = new Window())
            {
                window.Connect();
                // A value the device refuses, typed on the form: exception 03 and a red flash.
                window.Enter(window.Form.textBox2, "0");
                Window.Until(() => window.Form.textBox2.BackColor == window.Form.redColor);
                Assert.Contains(" Установка усреднения 1-го канала ЭнИ-703И: недопустимое значение данных", window.Log());
                // A register the device does not have: exception 02, false, one request only.
                Assert.False(ENI751Class.SetAveragingChannel(3, 5));
                Assert.Equal(1, window.LogCount("Установка усреднения 4-го канала ЭнИ-703И: недопустимое значение адреса"));
                Assert.DoesNotContain("4-го канала ЭнИ-703И: устройство не отвечает", window.Log());
            }
        }
    }
}
