/*
 * Runs the worker threads behind the main window of a serial Modbus instrument. The threads
 * connect to a stored port and address, scan ports and slave addresses, change channel averaging,
 * interval, address and baud rate, poll three channel values and commit them to buffers. Each
 * thread resets its own *Close event on entry and sets it on every exit path; StopAllThread,
 * CloseApplication, ResetApplicationThread and StopValueThread wait on those events.
 * GetValueThread writes the newest raw value into the current slot of each channel buffer.
 * OutValueThread, on 100 ms ticks, time-stamps that slot, advances it, rolls the buffer over and
 * saves it to file. Window updates go through Form1.SelfRefForm1.BeginInvoke, and each call waits
 * at most asyncTimeSpan for the UI thread.
 */
using System;
using GALVONEX.Properties;
using System.Windows.Forms;
using System.Globalization;
using System.IO.Ports;
using System.Threading;

namespace GALVONEX
{
    public static class Main
    {
        /// <summary>
        /// Each channel lock guards that channel's value array, time array, index and status
        /// together. GetValueThread writes the current slot under it, and OutValueThread commits,
        /// replaces the arrays or saves under it. This keeps a rollover from swapping the arrays
        /// while a poll is writing into them.
        /// </summary>
        static public object lockChannel1Data = new Object();
        static public object lockChannel2Data = new Object();
        static public object lockChannel3Data = new Object();

        /// <summary>
        /// Writers change fields of applicationSettingStruct and copy the whole struct inside this
        /// lock, then pass the copy to FileIO.WriteSettingFileFunc outside it. The copy is a struct
        /// copy, so its array fields still refer to the same arrays as the shared struct.
        /// </summary>
        static public object lockApplicationSettings = new Object();

        /// <summary>
        /// This is the global stop signal. Worker loops check it with WaitAny or a zero-timeout
        /// WaitOne. CloseApplication and ResetApplicationThread set it before waiting for the
        /// threads and reset it afterwards, whatever the outcome.
        /// </summary>
        static public ManualResetEvent ThreadExit = new ManualResetEvent(false);

        /// <summary>
        /// Every *Close event starts signaled, meaning "not running". A thread that was never
        /// started therefore passes StopAllThread at once, and one that is running holds its event
        /// reset until it returns.
        /// </summary>
        static public ManualResetEvent DeviceInitThreadClose = new ManualResetEvent(true);

        static public ManualResetEvent FindDeviceThreadClose = new ManualResetEvent(true);
        /// <summary>
        /// This is the local cancel signal for the device search. FindDeviceThread checks it before
        /// trying each address, so a cancel takes effect after at most one FindDevice call.
        /// </summary>
        static public ManualResetEvent FindDeviceThreadExit = new ManualResetEvent(false);

        static public ManualResetEvent SetAveragingChannelThreadClose = new ManualResetEvent(true);
        static public ManualResetEvent SetIntervalChannelThreadClose = new ManualResetEvent(true);
        static public ManualResetEvent SetAddressSLThreadClose = new ManualResetEvent(true);
        static public ManualResetEvent SetBaudRateThreadClose = new ManualResetEvent(true);

        static public ManualResetEvent GetValueThreadClose = new ManualResetEvent(true);
        /// <summary>
        /// GetValueThread and OutValueThread both place this event at index 1 of their wait arrays,
        /// so a single Set stops both loops. StopValueThread sets it and resets it again after the
        /// threads are gone, so the next start does not exit at once.
        /// </summary>
        static public ManualResetEvent GetValueThreadExit = new ManualResetEvent(false);
        static public ManualResetEvent OutValueThreadClose = new ManualResetEvent(true);

        /// <summary>
        /// These are one-slot handoff flags, one per channel. GetValueThread sets a flag after
        /// writing a fresh value into the current slot. OutValueThread consumes it with a
        /// zero-timeout WaitOne and resets it, so one poll result is committed at most once.
        /// </summary>
        static public ManualResetEvent GetValueCh1Success = new ManualResetEvent(false);
        static public ManualResetEvent GetValueCh2Success = new ManualResetEvent(false);
        static public ManualResetEvent GetValueCh3Success = new ManualResetEvent(false);

        static public ManualResetEvent StopValueThreadClose = new ManualResetEvent(true);

        /// <summary>
        /// Buffer length per channel. The rollover checks use the last index, sizeArray - 1.
        /// </summary>
        public const Int32 sizeArray = 3000;
        /// <summary>
        /// OutValueThread reads these two fields without a lock, at each rollover and at stop. A
        /// change therefore applies to the next save. fileFormatCode 0 writes a .txt file, 1 writes
        /// an .xls file, and any other value writes nothing.
        /// </summary>
        public static Boolean saveModeFlag;
        public static Byte fileFormatCode;

        /// <summary>
        /// These are parallel buffers of sizeArray slots, allocated fresh by GetValueThread on each
        /// start. The slot at indexChN holds the latest raw reading and is overwritten by every
        /// poll until OutValueThread commits it. The time strings are filled only at commit, so a
        /// slot without a time has not been committed yet.
        /// </summary>
        public static Int32[] valueCh1, valueCh2, valueCh3;
        public static String[] timeCh1, timeCh2, timeCh3;

        /// <summary>
        /// indexChN is the next slot to commit, from 0 to sizeArray - 1, and it moves only in
        /// OutValueThread. statusChN is the last ChannelState read from the device for that channel
        /// and is zeroed on rollover.
        /// </summary>
        public static Int32 indexCh1, indexCh2, indexCh3;
        public static Int32 statusCh1, statusCh2, statusCh3;

        /// <summary>
        /// This is the shared settings instance, read and written only under
        /// lockApplicationSettings in this code. OutValueThread copies DirectoryProtocolPath out of
        /// it once when it starts.
        /// </summary>
        static public ApplicationSettingStruct applicationSettingStruct;

        /// <summary>
        /// BaudRate here holds a setting code, not a rate. FindDeviceThread stores code 3, and the
        /// switch in SetBaudRateThread maps code 3 to 19200. The per-channel arrays are indexed by
        /// channel number 0 to 2.
        /// </summary>
        public struct ApplicationSettingStruct
        {
            public String PortName;
            public Byte BaudRate;
            public Byte AddressSL;

            public String DirectoryProtocolPath;
            public String DirectoryLogPath;

            public Boolean SaveModeFlag;
            public Byte FileFormatCode;

            public Double[] MaxValueChannel;
            public Double[] MinValueChannel;

            public String[] NameValueChannel;
            public String[] NameChannel;
            public Int32[] LineVerticalChannel;
        };

        /// <summary>
        /// DeviceInitThread receives this struct boxed as its object argument. Unlike
        /// ApplicationSettingStruct.BaudRate, BaudRate here is the actual rate passed to
        /// Modbus.OpenPort.
        /// </summary>
        public struct DeviceInitStruct
        {
            public String PortName;
            public Int32 BaudRate;
            public Byte AddressSL;
        };

        /// <summary>
        /// The setting threads receive this struct boxed. Channel 0 to 2 picks the text box that
        /// shows the result, and Value is passed unchanged to the ENI751Class setter.
        /// </summary>
        public struct DeviceSettingStruct
        {
            public Byte Value;
            public Byte Channel;
        };

        #region ОСНОВНАЯ ПРОГРАММА

        /// <summary>
        /// The events are checked in a fixed order, and each gets the full timeSpan. The worst case
        /// is therefore nine times timeSpan: with 20 s, up to 180 s. The first timeout
        /// short-circuits to false and the remaining events are not checked.
        /// </summary>
        public static Boolean StopAllThread(TimeSpan timeSpan)
        {
            if (DeviceInitThreadClose.WaitOne(timeSpan))
                if (FindDeviceThreadClose.WaitOne(timeSpan))
                    if (SetAveragingChannelThreadClose.WaitOne(timeSpan))
                        if (SetIntervalChannelThreadClose.WaitOne(timeSpan))
                            if (SetAddressSLThreadClose.WaitOne(timeSpan))
                                if (SetBaudRateThreadClose.WaitOne(timeSpan))
                                    if (GetValueThreadClose.WaitOne(timeSpan))
                                        if (OutValueThreadClose.WaitOne(timeSpan))
                                            if (StopValueThreadClose.WaitOne(timeSpan))
                                                return true;
            return false;
        }

        public static Boolean CloseApplication()
        {
            // ThreadExit is set first so that every polling loop sees the stop before the waits
            // below begin. Each subsystem then gets its own timeout, up to 60 s for the save-file
            // thread, and true is returned only if all six stop in order.
            ThreadExit.Set();

            if (Graphics.StopAllThread(TimeSpan.FromSeconds(15)))
                if (Main.StopAllThread(TimeSpan.FromSeconds(20)))
                    if (FileIO.StopSettingThread(TimeSpan.FromSeconds(15)))
                        if (FileIO.StopSaveFileThread(TimeSpan.FromSeconds(60)))
                            if (Form1.StopAllThread(TimeSpan.FromSeconds(5)))
                                if (Form2.StopAllThread(TimeSpan.FromSeconds(5)))
                                {
                                    // ThreadExit is reset on both paths. After a failed close,
                                    // threads started later therefore do not find a pending exit
                                    // and quit at once.
                                    ThreadExit.Reset();
                                    return true;
                                }

            ThreadExit.Reset();
            return false;
        }

        #endregion

        #region ПОТОК ПЕРВИЧНОЙ ИНИЦИАЛИЗАЦИИ НАЙДЕННОГО ПРИБОРА

        /// <summary>
        /// obj must be a boxed DeviceInitStruct, otherwise the cast throws. Form1 receives code 0
        /// at the start, 2 after a successful read and 1 on either failure path.
        /// DeviceInitThreadClose is set on both the success path and the fall-through path.
        /// </summary>
        public static void DeviceInitThread(object obj)
        {
            DeviceInitThreadClose.Reset();

            //Запуск визуального потока
            IAsyncResult status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceInitThread_Delegate(Form1.SelfRefForm1.DeviceInitThreadInterface), 0);
            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

            DeviceInitStruct deviceInitStruct = (DeviceInitStruct)obj;
            // The slave address is set before the port opens, so the first GetStateDevice request
            // goes to the stored address.
            ENI751Class.AddressSL = deviceInitStruct.AddressSL;

            if (Modbus.OpenPort (deviceInitStruct.PortName, deviceInitStruct.BaudRate))
                if (ENI751Class.GetStateDevice(out ENI751Class.DeviceStateStruct deviceState))
                {
                    // The read result is published under lockDeviceStateStruct because other
                    // threads read deviceStateStruct; OutValueThread, for one, takes its channel
                    // limits from it.
                    lock (ENI751Class.lockDeviceStateStruct)
                    {
                        ENI751Class.deviceStateStruct = deviceState;
                    }
                    //Управление информацией о найденном устройстве
                    status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceInfo_Delegate(Form1.SelfRefForm1.DeviceInfoInterface), deviceState);
                    status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                    //Вывод в лог
                    Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: успешное выполнение операции");
                    Form1.SelfRefForm1.OutInLog(" ЭнИ-703И подключен и готов к работе");
                    //Музыка победы
                    status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceInitThread_Delegate(Form1.SelfRefForm1.DeviceInitThreadInterface), 2);
                    status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                    // The success path returns here, so the failure-path UI call below runs only
                    // after a failed open or read. The port stays open on success.
                    DeviceInitThreadClose.Set();
                    return;
                }
                else
                {
                    // After a failed read, the port is closed so that a later attempt can reopen
                    // it. A failed close is only reported, and the failure path below still runs.
                    if (!Modbus.ClosePort ())
                    {
                        Form1.SelfRefForm1.MessageBoxShowFunc("Ошибка закрытия " + deviceInitStruct.PortName + ", перезапустите программу", "Внимание", MessageBoxButtons.OK);
                    }
                }
            else
            {
                Form1.SelfRefForm1.MessageBoxShowFunc("Ошибка открытия " + deviceInitStruct.PortName, "Внимание", MessageBoxButtons.OK);
            }

            //Запуск визуального потока
            status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceInitThread_Delegate(Form1.SelfRefForm1.DeviceInitThreadInterface), 1);
            status.AsyncWaitHandle.WaitOne (Form1.SelfRefForm1.asyncTimeSpan);

            DeviceInitThreadClose.Set();
        }

        #endregion

        #region ПОТОК ПОИСКА ПРИБОРА НА СИСТЕМНЫХ COM-ПОРТАХ
        /// <summary>
        /// The scan tries each serial port at 19200, with COM1 moved to last place. On each port it
        /// probes slave addresses 1 to 255 until FindDevice succeeds. On success the port, code 3
        /// and the address are saved to the settings file, and the port is left open. Either exit
        /// event stops the scan between addresses.
        /// </summary>
        public static void FindDeviceThread()
        {
            FindDeviceThreadClose.Reset();

            IAsyncResult statusDelegate;

            // WaitAny returns the lowest signaled index, so when both events are set, the global
            // ThreadExit at index 0 wins over the local cancel at index 1.
            ManualResetEvent[] manualResetEvents = new ManualResetEvent[2] { ThreadExit, FindDeviceThreadExit };

            //Запуск визуального потока
            statusDelegate = Form1.SelfRefForm1.BeginInvoke(new Form1.FindDeviceThread_Delegate(Form1.SelfRefForm1.FindDeviceThreadInterface), 0);
            statusDelegate.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

            // Получение список COM-портов
            String[] portNames = SerialPort.GetPortNames();

            //вывод названий COM-портов
            statusDelegate = Form1.SelfRefForm1.BeginInvoke(new Form1.ComboBoxItems_Delegate(Form1.SelfRefForm1.ComboBoxItemsInterface), Form1.SelfRefForm1.comboBox1, portNames);
            // comboBox1 lists the ports in GetPortNames order. arrayInd[i] is therefore both an
            // index into portNames and the combo box index selected while that port is probed.
            statusDelegate.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

            Int32[] arrayInd;
            if (portNames.Length > 0)
            {
                //вывод статуса поиска
                Form1.SelfRefForm1.OutInLog(" Поиск ЭнИ-703И");
                //COM1 (системный порт) проверяется последним
                arrayInd = new int[portNames.Length];
                for (int i = 0; i < portNames.Length; i++)
                    arrayInd[i] = i;
                for (int i = 0; i < portNames.Length; i++)
                    if ((portNames[i] == "COM1") && i != (portNames.Length - 1))
                    {
                        arrayInd[i] = portNames.Length - 1;
                        arrayInd[portNames.Length - 1] = i;
                        break;
                    }
            }
            else
            {
                //вывод отказа статуса поиска
                Form1.SelfRefForm1.OutInLog(" В системе не обнаружены доступные COM-порты, поиск отменен");
                //Музыка отказа
                statusDelegate = Form1.SelfRefForm1.BeginInvoke(new Form1.FindDeviceThread_Delegate(Form1.SelfRefForm1.FindDeviceThreadInterface), 1);
                statusDelegate.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                FindDeviceThreadClose.Set();
                return;
            }

            //вывод скорости передачи данных
            statusDelegate = Form1.SelfRefForm1.BeginInvoke(new Form1.ComboBoxSelectIndex_Delegate(Form1.SelfRefForm1.ComboBoxSelectIndexInterface), Form1.SelfRefForm1.comboBox2, 3);
            statusDelegate.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

            for (Int32 i = 0; i < portNames.Length; i++)
            {
                //вывод номера проверяемого COM-порта
                statusDelegate = Form1.SelfRefForm1.BeginInvoke(new Form1.ComboBoxSelectIndex_Delegate(Form1.SelfRefForm1.ComboBoxSelectIndexInterface), Form1.SelfRefForm1.comboBox1, arrayInd[i]);
                statusDelegate.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                if (Modbus.OpenPort(portNames[arrayInd[i]], 19200))
                {
                    // j runs from 1 to 255, so the (Byte)j cast below never wraps. Address 0 is
                    // not probed. The exit events are checked before each probe.
                    for (Int32 j = 1; j < 256; j++)
                    {
                        Int32 status = WaitHandle.WaitAny(manualResetEvents, TimeSpan.Zero);
                        //GLOBAL EXIT
                        if (status == 0)
                        {
                            // On a global exit the thread returns at once. The open port and the
                            // UI are left as they are, with no close, log or failure code.
                            FindDeviceThreadClose.Set();
                            return;
                        }
                        //LOCAL EXIT
                        else if (status == 1)
                        {
                            if (!Modbus.ClosePort())
                            {
                                Form1.SelfRefForm1.MessageBoxShowFunc(" Ошибка закрытия " + portNames[arrayInd[i]] + ", перезапустите программу", "Внимание", MessageBoxButtons.OK);
                            }

                            //вывод статуса остановки поиска
                            Form1.SelfRefForm1.OutInLog(" Поиск ЭнИ-703И отменен");

                            //Музыка отказа
                            statusDelegate = Form1.SelfRefForm1.BeginInvoke(new Form1.FindDeviceThread_Delegate(Form1.SelfRefForm1.FindDeviceThreadInterface), 1);
                            statusDelegate.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                            FindDeviceThreadClose.Set();
                            return;
                        }

                        //вывод номера проверяемого устройства
                        statusDelegate = Form1.SelfRefForm1.BeginInvoke(new Form1.TextBoxText_Delegate(Form1.SelfRefForm1.TextBoxTextInterface), Form1.SelfRefForm1.textBox1, j.ToString(CultureInfo.InvariantCulture));
                        statusDelegate.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                        // AddressSL must be set before FindDevice, because the probe is sent to
                        // whatever address ENI751Class currently holds.
                        ENI751Class.AddressSL = (Byte)j;
                        if (ENI751Class.FindDevice(out ENI751Class.DeviceStateStruct deviceStateStruct))
                        {
                            //сохранение настроек прибора
                            lock (ENI751Class.lockDeviceStateStruct)
                            {
                                ENI751Class.deviceStateStruct = deviceStateStruct;
                            }
                            //Управление информацией о найденном устройстве
                            statusDelegate = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceInfo_Delegate(Form1.SelfRefForm1.DeviceInfoInterface), deviceStateStruct);
                            statusDelegate.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                            //вывод статуса найденного прибора
                            Form1.SelfRefForm1.OutInLog(" ЭнИ-703И найден и готов к работе");

                            //формирование структуры данных для записи в память
                            ApplicationSettingStruct settingStruct;
                            // The port name, code 3 and the found address go into the shared
                            // settings. The struct is copied inside the lock, and the file is
                            // written from the copy outside it, so the file write does not hold
                            // lockApplicationSettings.
                            lock (lockApplicationSettings)
                            {
                                applicationSettingStruct.PortName = portNames[arrayInd[i]];
                                applicationSettingStruct.BaudRate = 3;
                                applicationSettingStruct.AddressSL = (Byte)j;
                                settingStruct = applicationSettingStruct;
                            }

                            //запись данных настроек в память
                            FileIO.WriteSettingFileFunc(settingStruct);

                            //Музыка победы
                            statusDelegate = Form1.SelfRefForm1.BeginInvoke(new Form1.FindDeviceThread_Delegate(Form1.SelfRefForm1.FindDeviceThreadInterface), 2);
                            statusDelegate.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                            FindDeviceThreadClose.Set();
                            return;
                        }
                    }

                    // This point is reached only after all 255 addresses fail on this port. The
                    // port is closed before the next one is opened. A failed close is reported,
                    // but the scan still moves on.
                    if (!Modbus.ClosePort())
                    {
                        Form1.SelfRefForm1.MessageBoxShowFunc(" Ошибка закрытия " + portNames[arrayInd[i]] + ", перезапустите программу", "Внимание", MessageBoxButtons.OK);
                    }
                }
                else
                {
                    // A port that will not open is reported and skipped, and the scan continues
                    // with the next index in arrayInd.
                    Form1.SelfRefForm1.MessageBoxShowFunc(" Ошибка открытия " + portNames[arrayInd[i]], "Внимание", MessageBoxButtons.OK);
                }
            }

            //вывод отказа статуса остановки поиска
            Form1.SelfRefForm1.OutInLog(" ЭнИ-703И не найден");

            //Музыка отказа
            statusDelegate = Form1.SelfRefForm1.BeginInvoke(new Form1.FindDeviceThread_Delegate(Form1.SelfRefForm1.FindDeviceThreadInterface), 1);
            statusDelegate.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

            FindDeviceThreadClose.Set();
        }
        #endregion

        #region ПОТОК УСТАНОВКИ УСРЕДНЕНИЯ
        /// <summary>
        /// obj must be a boxed DeviceSettingStruct. The thread writes the averaging setting, reads
        /// the whole device state back, and marks the channel's text box blue on success or red on
        /// failure. Focus then returns to that text box.
        /// </summary>
        public static void SetAveragingChannelThread(object obj)
        {
            SetAveragingChannelThreadClose.Reset();

            // The array has one element because ControlBackColorFunc takes an array of controls. A
            // Channel outside 0 to 2 leaves the element null.
            Control[] controls = new Control[1];
            DeviceSettingStruct deviceSettingStruct = (DeviceSettingStruct)obj;
            switch (deviceSettingStruct.Channel)
            {
                case 0:
                    {
                        controls[0] = Form1.SelfRefForm1.textBox2;
                        break;
                    }
                case 1:
                    {
                        controls[0] = Form1.SelfRefForm1.textBox3;
                        break;
                    }
                case 2:
                    {
                        controls[0] = Form1.SelfRefForm1.textBox4;
                        break;
                    }
            }

            // DeviceSettingInterface gets code 0 before the device operation, and code 1 after it
            // on both the success and the failure path.
            IAsyncResult status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceSetting_Delegate(Form1.SelfRefForm1.DeviceSettingInterface), 0);
            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

            //вывод статуса
            Form1.SelfRefForm1.OutInLog(" Старт процесса изменения усреднения " + (deviceSettingStruct.Channel + 1).ToString(CultureInfo.InvariantCulture) + "-го канала");
            // && short-circuits, so the state is read back only after the write succeeds. The
            // shared state and the display then come from the device's reply, not from the
            // requested value.
            if (ENI751Class.SetAveragingChannel(deviceSettingStruct.Channel, deviceSettingStruct.Value) && ENI751Class.GetStateDevice (out ENI751Class.DeviceStateStruct deviceState))
            {
                lock (ENI751Class.lockDeviceStateStruct)
                {
                    ENI751Class.deviceStateStruct = deviceState;
                }
                //Управление информацией о найденном устройстве
                status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceInfo_Delegate(Form1.SelfRefForm1.DeviceInfoInterface), deviceState);
                status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                //вывод статуса
                Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: успешное выполнение операции");
                Form1.SelfRefForm1.OutInLog(" Изменение усреднения " + (deviceSettingStruct.Channel + 1).ToString(CultureInfo.InvariantCulture) + "-го канала успешно завершено");
                //Управление интерфейсом
                status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceSetting_Delegate(Form1.SelfRefForm1.DeviceSettingInterface), 1);
                status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                Form1.SelfRefForm1.ControlBackColorFunc(controls, Form1.SelfRefForm1.blueColor, Form1.SelfRefForm1.whiteColor);
                status = Form1.SelfRefForm1.BeginInvoke(new Form1.ControlFocus_Delegate(Form1.SelfRefForm1.ControlFocusInterface), controls[0]);
                status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                SetAveragingChannelThreadClose.Set();
            }
            else
            {
                //Управление интерфейсом
                status = Form1.SelfRefForm1.BeginInvoke( new Form1.DeviceSetting_Delegate(Form1.SelfRefForm1.DeviceSettingInterface), 1);
                status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                // The red error colour is skipped while ThreadExit is set, so an operation cut
                // short by shutdown is not marked as failed. Focus is still restored.
                if (!ThreadExit.WaitOne(TimeSpan.Zero))
                {
                    Form1.SelfRefForm1.ControlBackColorFunc(controls, Form1.SelfRefForm1.redColor, Form1.SelfRefForm1.whiteColor);
                }
                status = Form1.SelfRefForm1.BeginInvoke(new Form1.ControlFocus_Delegate(Form1.SelfRefForm1.ControlFocusInterface), controls[0]);
                status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                SetAveragingChannelThreadClose.Set();
            }
        }
        #endregion

        #region ПОТОК УСТАНОВКИ СЧИТЫВАНИЯ
        /// <summary>
        /// This follows the same steps as SetAveragingChannelThread, with SetIntervalChannel and
        /// text boxes 5 to 7. obj must be a boxed DeviceSettingStruct.
        /// </summary>
        public static void SetIntervalChannelThread(object obj)
        {
            SetIntervalChannelThreadClose.Reset();

            Control[] controls = new Control[1];
            DeviceSettingStruct deviceSettingStruct = (DeviceSettingStruct)obj;
            switch (deviceSettingStruct.Channel)
            {
                case 0:
                    {
                        controls[0] = Form1.SelfRefForm1.textBox5;
                        break;
                    }
                case 1:
                    {
                        controls[0] = Form1.SelfRefForm1.textBox6;
                        break;
                    }
                case 2:
                    {
                        controls[0] = Form1.SelfRefForm1.textBox7;
                        break;
                    }
            }

            IAsyncResult status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceSetting_Delegate(Form1.SelfRefForm1.DeviceSettingInterface), 0);
            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

            //вывод статуса
            Form1.SelfRefForm1.OutInLog(" Старт процесса изменения такта измерений " + (deviceSettingStruct.Channel + 1).ToString(CultureInfo.InvariantCulture) + "-го канала");
            // The readback refreshes ChannelInterval in deviceStateStruct, which OutValueThread
            // reads for its limits only when it starts. A running output thread keeps its old
            // limits.
            if (ENI751Class.SetIntervalChannel(deviceSettingStruct.Channel, deviceSettingStruct.Value) && ENI751Class.GetStateDevice(out ENI751Class.DeviceStateStruct deviceState))
            {
                lock (ENI751Class.lockDeviceStateStruct)
                {
                    ENI751Class.deviceStateStruct = deviceState;
                }
                //Управление информацией о найденном устройстве
                status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceInfo_Delegate(Form1.SelfRefForm1.DeviceInfoInterface), deviceState);
                status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                //вывод статуса
                Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: успешное выполнение операции");
                Form1.SelfRefForm1.OutInLog(" Изменение такта измерений " + (deviceSettingStruct.Channel + 1).ToString(CultureInfo.InvariantCulture) + "-го канала успешно завершено");
                //Управление интерфейсом
                status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceSetting_Delegate(Form1.SelfRefForm1.DeviceSettingInterface), 1);
                status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                Form1.SelfRefForm1.ControlBackColorFunc(controls, Form1.SelfRefForm1.blueColor, Form1.SelfRefForm1.whiteColor);
                status = Form1.SelfRefForm1.BeginInvoke(new Form1.ControlFocus_Delegate(Form1.SelfRefForm1.ControlFocusInterface), controls[0]);
                status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                SetIntervalChannelThreadClose.Set();
            }
            else
            {
                //Управление интерфейсом
                status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceSetting_Delegate(Form1.SelfRefForm1.DeviceSettingInterface), 1);
                status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                if (!ThreadExit.WaitOne(TimeSpan.Zero))
                {
                    Form1.SelfRefForm1.ControlBackColorFunc(controls, Form1.SelfRefForm1.redColor, Form1.SelfRefForm1.whiteColor);
                }
                status = Form1.SelfRefForm1.BeginInvoke(new Form1.ControlFocus_Delegate(Form1.SelfRefForm1.ControlFocusInterface), controls[0]);
                status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                SetIntervalChannelThreadClose.Set();
            }
        }
        #endregion

        #region ПОТОК УСТАНОВКИ АДРЕСА
        /// <summary>
        /// obj must be a boxed Byte holding the new slave address. The shared settings are changed
        /// only after a readback at the new address succeeds.
        /// </summary>
        public static void SetAddressSLThread(object obj)
        {
            SetAddressSLThreadClose.Reset();

            Control[] controls = new Control[1] { Form1.SelfRefForm1.textBox8 };
            Byte addressSL = (Byte)obj;

            IAsyncResult status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceSetting_Delegate(Form1.SelfRefForm1.DeviceSettingInterface), 0);
            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

            //вывод статуса
            Form1.SelfRefForm1.OutInLog(" Старт процесса смены адреса ЭнИ-703И");
            if (ENI751Class.SetAddressSL(addressSL))
            {
                // After the write succeeds, later requests must go to the new address, so
                // ENI751Class.AddressSL is updated before the readback. The port rate is forced to
                // 19200 and both combo boxes are set to index 3.
                ENI751Class.AddressSL = addressSL;
                Modbus.serialPort.BaudRate = 19200;
                //Управление интерфейсом
                status = Form1.SelfRefForm1.BeginInvoke(new Form1.ComboBoxSelectIndex_Delegate(Form1.SelfRefForm1.ComboBoxSelectIndexInterface), Form1.SelfRefForm1.comboBox2, 3);
                status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                status = Form1.SelfRefForm1.BeginInvoke(new Form1.ComboBoxSelectIndex_Delegate(Form1.SelfRefForm1.ComboBoxSelectIndexInterface), Form1.SelfRefForm1.comboBox4, 3);
                status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                // The readback goes to the new address at 19200. The saved AddressSL and BaudRate
                // come from the reply, not from the requested value.
                if (ENI751Class.GetStateDevice(out ENI751Class.DeviceStateStruct deviceState))
                {
                    lock (ENI751Class.lockDeviceStateStruct)
                    {
                        ENI751Class.deviceStateStruct = deviceState;
                    }
                    //формирование структуры данных для записи в память
                    ApplicationSettingStruct settingStruct;
                    lock (lockApplicationSettings)
                    {
                        applicationSettingStruct.AddressSL = (Byte)deviceState.AddressSL;
                        applicationSettingStruct.BaudRate = (Byte)deviceState.BaudRateCode;
                        settingStruct = applicationSettingStruct;
                    }

                    //запись данных настроек в память
                    FileIO.WriteSettingFileFunc(settingStruct);

                    //Управление информацией о найденном устройстве
                    status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceInfo_Delegate(Form1.SelfRefForm1.DeviceInfoInterface), deviceState);
                    status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                    //вывод статуса
                    Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: успешное выполнение операции");
                    Form1.SelfRefForm1.OutInLog(" Смена адреса успешно завершена");
                    //Управление интерфейсом
                    status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceSetting_Delegate( Form1.SelfRefForm1.DeviceSettingInterface), 1);
                    status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                    Form1.SelfRefForm1.ControlBackColorFunc(controls, Form1.SelfRefForm1.blueColor, Form1.SelfRefForm1.whiteColor);
                    status = Form1.SelfRefForm1.BeginInvoke(new Form1.ControlFocus_Delegate(Form1.SelfRefForm1.ControlFocusInterface), controls[0]);
                    status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                    SetAddressSLThreadClose.Set();
                    return;
                }
            }

            //Управление интерфейсом
            status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceSetting_Delegate( Form1.SelfRefForm1.DeviceSettingInterface), 1);
            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
            if (!ThreadExit.WaitOne(TimeSpan.Zero))
            {
                Form1.SelfRefForm1.ControlBackColorFunc(controls, Form1.SelfRefForm1.redColor, Form1.SelfRefForm1.whiteColor);
            }
            status = Form1.SelfRefForm1.BeginInvoke(new Form1.ControlFocus_Delegate(Form1.SelfRefForm1.ControlFocusInterface), controls[0]);
            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
            SetAddressSLThreadClose.Set();
        }
        #endregion

        #region ПОТОК УСТАНОВКИ СКОРОСТИ ПЕРЕДАЧИ
        /// <summary>
        /// obj must be a boxed Byte baud-rate code. The device is told the new code first, the
        /// local port is then switched to the matching rate, and the state is read back. The port's
        /// previous rate is kept for the case where that readback fails.
        /// </summary>
        public static void SetBaudRateThread(object obj)
        {
            SetBaudRateThreadClose.Reset();

            Control[] controls = new Control[1] { Form1.SelfRefForm1.comboBox4 };
            Byte baudRateCode = (Byte)obj;

            Int32 receiveBaudRate = 0;
            // The current rate is captured before the device is changed, so it can be restored if
            // the device does not answer at the new rate.
            Int32 currentBaudRate = Modbus.serialPort.BaudRate;

            IAsyncResult status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceSetting_Delegate(Form1.SelfRefForm1.DeviceSettingInterface), 0);
            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

            //вывод статуса
            Form1.SelfRefForm1.OutInLog(" Смена скорости передачи данных");
            if (ENI751Class.SetBaudRate(baudRateCode))
            {
                // Codes 0 to 6 map to 2400 through 115200; code 4, for example, gives 38400. The
                // port is switched only after the device accepts the code, because the readback
                // must use the rate the device now expects.
                switch (baudRateCode)
                {
                    case 0:
                        {
                            receiveBaudRate = 2400;
                            break;
                        }
                    case 1:
                        {
                            receiveBaudRate = 4800;
                            break;
                        }
                    case 2:
                        {
                            receiveBaudRate = 9600;
                            break;
                        }
                    case 3:
                        {
                            receiveBaudRate = 19200;
                            break;
                        }
                    case 4:
                        {
                            receiveBaudRate = 38400;
                            break;
                        }
                    case 5:
                        {
                            receiveBaudRate = 57600;
                            break;
                        }
                    case 6:
                        {
                            receiveBaudRate = 115200;
                            break;
                        }
                }
                Modbus.serialPort.BaudRate = receiveBaudRate;

                if (ENI751Class.GetStateDevice(out ENI751Class.DeviceStateStruct deviceState))
                {
                    lock (ENI751Class.lockDeviceStateStruct)
                    {
                        ENI751Class.deviceStateStruct = deviceState;
                    }
                    //формирование структуры данных для записи в память
                    ApplicationSettingStruct settingStruct;
                    // Only BaudRate is updated in the shared settings, and it is taken from the
                    // readback's BaudRateCode. The port name and address are left as they were.
                    lock (lockApplicationSettings)
                    {
                        applicationSettingStruct.BaudRate = (Byte)deviceState.BaudRateCode;
                        settingStruct = applicationSettingStruct;
                    }

                    //запись данных настроек в память
                    FileIO.WriteSettingFileFunc(settingStruct);

                    //Управление информацией о найденном устройстве
                    status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceInfo_Delegate(Form1.SelfRefForm1.DeviceInfoInterface), deviceState);
                    status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                    //вывод статуса
                    Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: успешное выполнение операции");
                    Form1.SelfRefForm1.OutInLog(" Скорость передачи успешно изменена");
                    //Управление интерфейсом
                    status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceSetting_Delegate(Form1.SelfRefForm1.DeviceSettingInterface), 1);
                    status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                    Form1.SelfRefForm1.ControlBackColorFunc(controls, Form1.SelfRefForm1.blueColor, Form1.SelfRefForm1.whiteColor);
                    status = Form1.SelfRefForm1.BeginInvoke(new Form1.ControlFocus_Delegate(Form1.SelfRefForm1.ControlFocusInterface), controls[0]);
                    status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
                    SetBaudRateThreadClose.Set();
                    return;
                }
                else
                {
                    // The readback failed at the new rate, so the port goes back to the rate it
                    // had before. The failure path below then marks comboBox4 red unless the
                    // program is exiting.
                    Modbus.serialPort.BaudRate = currentBaudRate;
                }
            }

            //Управление интерфейсом
            status = Form1.SelfRefForm1.BeginInvoke(new Form1.DeviceSetting_Delegate( Form1.SelfRefForm1.DeviceSettingInterface), 1);
            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
            if (!ThreadExit.WaitOne( TimeSpan.Zero))
            {
                Form1.SelfRefForm1.ControlBackColorFunc(controls, Form1.SelfRefForm1.redColor, Form1.SelfRefForm1.whiteColor);
            }
            status = Form1.SelfRefForm1.BeginInvoke(new Form1.ControlFocus_Delegate(Form1.SelfRefForm1.ControlFocusInterface), controls[0]);
            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
            SetBaudRateThreadClose.Set();
        }
        #endregion

        #region ПОТОК ОЧИТКИ ДАННЫХ ИЗ ПАМЯТИ ПРИБОРА
        /// <summary>
        /// The thread allocates new channel buffers, then polls the device state in a loop, copying
        /// each channel's value and state into the current slot and raising that channel's success
        /// flag. It stops on either exit event. On a failed read without a global exit, it starts
        /// ResetApplicationThread.
        /// </summary>
        public static void GetValueThread()
        {
            GetValueThreadClose.Reset();

            ManualResetEvent[] manualResetEvents;
            manualResetEvents = new ManualResetEvent[2] { ThreadExit, GetValueThreadExit };

            //Инициализация переменных хранения данных
            valueCh1 = new Int32[sizeArray];
            valueCh2 = new Int32[sizeArray];
            valueCh3 = new Int32[sizeArray];
            timeCh1 = new String[sizeArray];
            timeCh2 = new String[sizeArray];
            timeCh3 = new String[sizeArray];
            indexCh1 = 0; indexCh2 = 0; indexCh3 = 0;
            statusCh1 = 0; statusCh2 = 0; statusCh3 = 0;

            IAsyncResult status = Form1.SelfRefForm1.BeginInvoke(new Form1.GetValueThread_Delegate(Form1.SelfRefForm1.GetValueThreadInterface), 0);
            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

            //вывод статуса
            Form1.SelfRefForm1.OutInLog(" Старт потока опроса ЭнИ-703И");
            while (true)
            {
                // The 10 ms wait also sets the polling pace. A poll follows each timeout, so one
                // cycle takes 10 ms plus the duration of GetStateDevice.
                Int32 threadStatus = WaitHandle.WaitAny(manualResetEvents, TimeSpan.FromMilliseconds(10));
                //ГЛОБАЛЬНОЕ ИЛИ ПРИНУДИТЕЛЬНОЕ ЗАВЕРШЕНИЕ ПОТОКА
                if (threadStatus == 0 || threadStatus == 1)
                {
                    GetValueThreadClose.Set();
                    return;
                }
                else if (ENI751Class.GetStateDevice(out ENI751Class.DeviceStateStruct deviceState))
                {
                    // The value goes into the current slot without advancing the index. Later
                    // polls overwrite it until OutValueThread commits it. Each channel takes its
                    // own lock, so the output thread is held up only for the channel being
                    // written.
                    lock (lockChannel1Data)
                    {
                        valueCh1[indexCh1] = deviceState.ChannelValue[0];
                        statusCh1 = deviceState.ChannelState[0];
                        GetValueCh1Success.Set();
                    }
                    lock (lockChannel2Data)
                    {
                        valueCh2[indexCh2] = deviceState.ChannelValue[1];
                        statusCh2 = deviceState.ChannelState[1];
                        GetValueCh2Success.Set();
                    }
                    lock (lockChannel3Data)
                    {
                        valueCh3[indexCh3] = deviceState.ChannelValue[2];
                        statusCh3 = deviceState.ChannelState[2];
                        GetValueCh3Success.Set();
                    }
                }
                else
                {
                    // Any failed read ends polling; there is no retry.
                    break;
                }
            }

            // A read failure while ThreadExit is clear triggers a full reset on a background
            // thread, which does not keep the process alive. GetValueThreadClose is set after that
            // thread starts, and ResetApplicationThread's StopAllThread waits for it.
            if (!ThreadExit.WaitOne(TimeSpan.Zero))
            {
                //вывод статуса
                Form1.SelfRefForm1.OutInLog(" Остановка потока опроса ЭнИ-703И");

                Thread threadReset = new Thread(ResetApplicationThread);
                threadReset.IsBackground = true;
                threadReset.Name = "ResetApplicationThread";
                threadReset.Start();
            }

            GetValueThreadClose.Set();
        }
        #endregion

        #region ПОТОК ВЫВОДА ДАННЫХ

        /// <summary>
        /// The thread runs 100 ms ticks until either exit event is set. On each tick it updates the
        /// elapsed-time label and, for each channel whose tick count has reached its limit and
        /// which has a fresh poll, commits that sample. When the thread is stopped, it saves the
        /// committed part of each buffer if saving is on.
        /// </summary>
        public static void OutValueThread()
        {
            OutValueThreadClose.Reset();

            IAsyncResult status;
            String strTime = String.Empty;
            String directoryProtocolPath;

            // The counters count 100 ms ticks since each channel's last commit.
            System.Int32 intervalCh1 = 0, intervalCh2 = 0, intervalCh3 = 0;
            System.Int32 limitCh1, limitCh2, limitCh3;

            DateTime tStart = DateTime.Now, tCurrent = DateTime.Now;

            ManualResetEvent[] manualResetEvents;
            manualResetEvents = new ManualResetEvent[2] { ThreadExit, GetValueThreadExit };

            // The directory is read once per run, so a later change takes effect at the next
            // start. The file path is built by plain concatenation, so the directory string must
            // end with a separator for files to land inside it.
            lock (lockApplicationSettings) { directoryProtocolPath = applicationSettingStruct.DirectoryProtocolPath; }

            // The limits are taken once, as averaging × interval in ticks. For example, 2 × 5
            // gives 10 ticks, about one commit per second. A limit of 0 or less commits on every
            // tick that has a fresh poll.
            lock (ENI751Class.lockDeviceStateStruct)
            {
                limitCh1 = ENI751Class.deviceStateStruct.ChannelAveraging[0] * ENI751Class.deviceStateStruct.ChannelInterval[0];
                limitCh2 = ENI751Class.deviceStateStruct.ChannelAveraging[1] * ENI751Class.deviceStateStruct.ChannelInterval[1];
                limitCh3 = ENI751Class.deviceStateStruct.ChannelAveraging[2] * ENI751Class.deviceStateStruct.ChannelInterval[2];
            }

            //вывод информации
            status = Form1.SelfRefForm1.BeginInvoke(new Form1.LabelText_Delegate(Form1.SelfRefForm1.LabelTextInterface), Form1.SelfRefForm1.label1, tStart.Hour.ToString("00", CultureInfo.InvariantCulture) + ":" + tStart.Minute.ToString("00", CultureInfo.InvariantCulture) + ":" + tStart.Second.ToString("00", CultureInfo.InvariantCulture));
            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
            status = Form1.SelfRefForm1.BeginInvoke(new Form1.LabelText_Delegate(Form1.SelfRefForm1.LabelTextInterface), Form1.SelfRefForm1.label2, "00:00:00");
            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

            while (true)
            {
                // The 100 ms wait is the tick; any work done in the tick adds to its length.
                Int32 threadStatus = WaitHandle.WaitAny(manualResetEvents, TimeSpan.FromMilliseconds(100));
                //ГЛОБАЛЬНОЕ ИЛИ ПРИНУДИТЕЛЬНОЕ ЗАВЕРШЕНИЕ ПОТОКА
                if (threadStatus == 0 || threadStatus == 1)
                {
                    // Elapsed time is updated one last time before saving, and tCurrent is also
                    // the time stamp in the saved file names.
                    tCurrent = DateTime.Now;
                    status = Form1.SelfRefForm1.BeginInvoke(new Form1.LabelText_Delegate(Form1.SelfRefForm1.LabelTextInterface), Form1.SelfRefForm1.label2, (tCurrent - tStart).Hours.ToString("00", CultureInfo.InvariantCulture) + ":" + (tCurrent - tStart).Minutes.ToString("00", CultureInfo.InvariantCulture) + ":" + (tCurrent - tStart).Seconds.ToString("00", CultureInfo.InvariantCulture));
                    status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                    //СОХРАНЕНИЕ ДАННЫХ
                    if (saveModeFlag)
                    {
                        //Канал 1
                        lock (lockChannel1Data)
                        {
                            // Only committed slots 0 to indexCh1 - 1 are saved. The slot at
                            // indexCh1 may hold a polled value with no time yet, and is left out.
                            if (indexCh1 > 0)
                            {
                                FileIO.SaveChannelDataStruct saveChannelDataStruct = new FileIO.SaveChannelDataStruct();
                                saveChannelDataStruct.ChannelNumber = 0;
                                saveChannelDataStruct.NameValue = Graphics.graphParametrCh1Struct.NameValue;
                                saveChannelDataStruct.ValueChannel = new Double[indexCh1];
                                saveChannelDataStruct.TimeArray = new String[indexCh1];

                                //вычисление значений каналов
                                for (Int32 i = 0; i < indexCh1; i++)
                                {
                                    // A raw value is scaled linearly onto the graph range, with
                                    // raw 25000 giving MaxValue and raw 0 giving MinValue. With
                                    // Min 0, Max 100 and raw 12500: 100 - 100 × 12500 / 25000 =
                                    // 50.
                                    saveChannelDataStruct.ValueChannel[i] = Graphics.graphParametrCh1Struct.MaxValue - (Graphics.graphParametrCh1Struct.MaxValue - Graphics.graphParametrCh1Struct.MinValue) * (25000 - valueCh1[i]) / 25000;
                                    saveChannelDataStruct.TimeArray[i] = timeCh1[i];
                                }

                                // The name is the channel name, then hours-minutes-seconds, then
                                // day-month-year, each zero-padded with a four-digit year. Saves
                                // of different channels in the same second differ only by channel
                                // name. A fileFormatCode other than 0 or 1 matches no case and
                                // writes no file.
                                switch (fileFormatCode)
                                {
                                    case 0:
                                        {
                                            saveChannelDataStruct.FilePath = directoryProtocolPath + Graphics.graphParametrCh1Struct.NameChannel + " " + tCurrent.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Second.ToString("00", CultureInfo.InvariantCulture) + " " + tCurrent.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Year.ToString("0000", CultureInfo.InvariantCulture) + ".txt";
                                            FileIO.SaveChannelDataTXTFunc(saveChannelDataStruct);
                                            break;
                                        }
                                    case 1:
                                        {
                                            saveChannelDataStruct.FilePath = directoryProtocolPath + Graphics.graphParametrCh1Struct.NameChannel + " " + tCurrent.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Second.ToString("00", CultureInfo.InvariantCulture) + " " + tCurrent.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Year.ToString("0000", CultureInfo.InvariantCulture) + ".xls";
                                            FileIO.SaveChannelDataXLSFunc(saveChannelDataStruct);
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                // An empty buffer is only logged, and the other channels are still
                                // saved.
                                Form1.SelfRefForm1.OutInLog(" " + Graphics.graphParametrCh1Struct.NameChannel + ": отсутствуют данные для сохранения");
                            }
                        }

                        //Канал 2
                        lock (lockChannel2Data)
                        {
                            // Same as channel 1, using the channel 2 buffers, graph range and
                            // name.
                            if (indexCh2 > 0)
                            {
                                FileIO.SaveChannelDataStruct saveChannelDataStruct = new FileIO.SaveChannelDataStruct();
                                saveChannelDataStruct.ChannelNumber = 1;
                                saveChannelDataStruct.NameValue = Graphics.graphParametrCh2Struct.NameValue;
                                saveChannelDataStruct.ValueChannel = new Double[indexCh2];
                                saveChannelDataStruct.TimeArray = new String[indexCh2];

                                //вычисление значений каналов
                                for (Int32 i = 0; i < indexCh2; i++)
                                {
                                    saveChannelDataStruct.ValueChannel[i] = Graphics.graphParametrCh2Struct.MaxValue - (Graphics.graphParametrCh2Struct.MaxValue - Graphics.graphParametrCh2Struct.MinValue) * (25000 - valueCh2[i]) / 25000;
                                    saveChannelDataStruct.TimeArray[i] = timeCh2[i];
                                }

                                switch (fileFormatCode)
                                {
                                    case 0:
                                        {
                                            saveChannelDataStruct.FilePath = directoryProtocolPath + Graphics.graphParametrCh2Struct.NameChannel + " " + tCurrent.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Second.ToString("00", CultureInfo.InvariantCulture) + " " + tCurrent.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Year.ToString("0000", CultureInfo.InvariantCulture) + ".txt";
                                            FileIO.SaveChannelDataTXTFunc(saveChannelDataStruct);
                                            break;
                                        }
                                    case 1:
                                        {
                                            saveChannelDataStruct.FilePath = directoryProtocolPath + Graphics.graphParametrCh2Struct.NameChannel + " " + tCurrent.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Second.ToString("00", CultureInfo.InvariantCulture) + " " + tCurrent.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Year.ToString("0000", CultureInfo.InvariantCulture) + ".xls";
                                            FileIO.SaveChannelDataXLSFunc(saveChannelDataStruct);
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                Form1.SelfRefForm1.OutInLog(" " + Graphics.graphParametrCh2Struct.NameChannel + ": отсутствуют данные для сохранения");
                            }
                        }

                        //Канал 3
                        lock (lockChannel3Data)
                        {
                            // Same as channel 1, using the channel 3 buffers, graph range and
                            // name.
                            if (indexCh3 > 0)
                            {
                                FileIO.SaveChannelDataStruct saveChannelDataStruct = new FileIO.SaveChannelDataStruct();
                                saveChannelDataStruct.ChannelNumber = 2;
                                saveChannelDataStruct.NameValue = Graphics.graphParametrCh3Struct.NameValue;
                                saveChannelDataStruct.ValueChannel = new Double[indexCh3];
                                saveChannelDataStruct.TimeArray = new String[indexCh3];

                                //вычисление значений каналов
                                for (Int32 i = 0; i < indexCh3; i++)
                                {
                                    saveChannelDataStruct.ValueChannel[i] = Graphics.graphParametrCh3Struct.MaxValue - (Graphics.graphParametrCh3Struct.MaxValue - Graphics.graphParametrCh3Struct.MinValue) * (25000 - valueCh3[i]) / 25000;
                                    saveChannelDataStruct.TimeArray[i] = timeCh3[i];
                                }

                                switch (fileFormatCode)
                                {
                                    case 0:
                                        {
                                            saveChannelDataStruct.FilePath = directoryProtocolPath + Graphics.graphParametrCh3Struct.NameChannel + " " + tCurrent.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Second.ToString("00", CultureInfo.InvariantCulture) + " " + tCurrent.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Year.ToString("0000", CultureInfo.InvariantCulture) + ".txt";
                                            FileIO.SaveChannelDataTXTFunc(saveChannelDataStruct);
                                            break;
                                        }
                                    case 1:
                                        {
                                            saveChannelDataStruct.FilePath = directoryProtocolPath + Graphics.graphParametrCh3Struct.NameChannel + " " + tCurrent.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Second.ToString("00", CultureInfo.InvariantCulture) + " " + tCurrent.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Year.ToString("0000", CultureInfo.InvariantCulture) + ".xls";
                                            FileIO.SaveChannelDataXLSFunc(saveChannelDataStruct);
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                Form1.SelfRefForm1.OutInLog(" " + Graphics.graphParametrCh3Struct.NameChannel + ": отсутствуют данные для сохранения");
                            }
                        }
                    }
                    // The Close event is set only after all the saves, so StopValueThread's
                    // five-second wait on OutValueThreadClose includes the file writing.
                    OutValueThreadClose.Set();
                    return;
                }

                // All three counters advance on every tick, whether or not a channel commits.
                intervalCh1++;
                intervalCh2++;
                intervalCh3++;

                tCurrent = DateTime.Now;

                // One time string, with milliseconds, is built per tick and shared by all channels
                // that commit on this tick.
                strTime = tCurrent.Hour.ToString("00", CultureInfo.InvariantCulture) + ":" + tCurrent.Minute.ToString("00", CultureInfo.InvariantCulture) + ":" + tCurrent.Second.ToString("00", CultureInfo.InvariantCulture) + "." + tCurrent.Millisecond.ToString("000", CultureInfo.InvariantCulture);
                status = Form1.SelfRefForm1.BeginInvoke(new Form1.LabelText_Delegate(Form1.SelfRefForm1.LabelTextInterface), Form1.SelfRefForm1.label2, (tCurrent - tStart).Hours.ToString("00", CultureInfo.InvariantCulture) + ":" + (tCurrent - tStart).Minutes.ToString("00", CultureInfo.InvariantCulture) + ":" + (tCurrent - tStart).Seconds.ToString("00", CultureInfo.InvariantCulture));
                status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                #region КАНАЛ 1
                // A commit needs both the tick limit and a fresh poll.
                if (intervalCh1 >= limitCh1)
                {
                    // The zero-timeout check does not block the tick. Resetting the flag consumes
                    // the handoff, so the same poll is not committed twice.
                    if (GetValueCh1Success.WaitOne(TimeSpan.Zero))
                    {
                        intervalCh1 = 0;
                        GetValueCh1Success.Reset();

                        lock (lockChannel1Data)
                        {
                            // The time is stamped at commit, not at poll time, so it can lag the
                            // reading by up to one tick.
                            timeCh1[indexCh1] = strTime;

                            //обновление графика
                            if (Graphics.graphParametrCh1Struct.GraphActive)
                            {
                                // The graph thread gets the index of the slot that was just
                                // stamped, and GraphRefreshCh1 wakes it.
                                Graphics.graphParametrCh1Struct.CurrentPosition = indexCh1;
                                Graphics.GraphRefreshCh1.Set();
                            }
                            //вывод мгновенных значений
                            status = Form1.SelfRefForm1.BeginInvoke(new Form1.OutValueChannel_Delegate(Form1.SelfRefForm1.OutValueChannelInterface), 0, valueCh1[indexCh1], statusCh1);
                            status.AsyncWaitHandle.WaitOne( Form1.SelfRefForm1.asyncTimeSpan);

                            // sizeArray - 1 is the last slot. When it fills, the buffer is saved
                            // if saving is on. The arrays are then replaced and the index
                            // restarts at 0, so at most sizeArray samples are held per channel.
                            if (indexCh1 == sizeArray - 1)
                            {
                                // The file receives all sizeArray samples, including the one just
                                // committed in the last slot.
                                if (saveModeFlag)
                                {
                                    FileIO.SaveChannelDataStruct saveChannelDataStruct = new FileIO.SaveChannelDataStruct();
                                    saveChannelDataStruct.ChannelNumber = 0;
                                    saveChannelDataStruct.NameValue = Graphics.graphParametrCh1Struct.NameValue;
                                    saveChannelDataStruct.ValueChannel = new Double[sizeArray];
                                    saveChannelDataStruct.TimeArray = new String[sizeArray];

                                    //вычисление значений каналов
                                    for (Int32 i = 0; i < sizeArray; i++)
                                    {
                                        saveChannelDataStruct.ValueChannel[i] = Graphics.graphParametrCh1Struct.MaxValue - (Graphics.graphParametrCh1Struct.MaxValue - Graphics.graphParametrCh1Struct.MinValue) * (25000 - valueCh1[i]) / 25000;
                                        saveChannelDataStruct.TimeArray[i] = timeCh1[i];
                                    }

                                    switch (fileFormatCode)
                                    {
                                        case 0:
                                            {
                                                saveChannelDataStruct.FilePath = directoryProtocolPath + Graphics.graphParametrCh1Struct.NameChannel + " " + tCurrent.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Second.ToString("00", CultureInfo.InvariantCulture) + " " + tCurrent.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Year.ToString("0000", CultureInfo.InvariantCulture) + ".txt";
                                                FileIO.SaveChannelDataTXTFunc(saveChannelDataStruct);
                                                break;
                                            }
                                        case 1:
                                            {
                                                saveChannelDataStruct.FilePath = directoryProtocolPath + Graphics.graphParametrCh1Struct.NameChannel + " " + tCurrent.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Second.ToString("00", CultureInfo.InvariantCulture) + " " + tCurrent.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Year.ToString("0000", CultureInfo.InvariantCulture) + ".xls";
                                                FileIO.SaveChannelDataXLSFunc(saveChannelDataStruct);
                                                break;
                                            }
                                    }
                                }
                                valueCh1 = new int[sizeArray];
                                timeCh1 = new string[sizeArray];
                                statusCh1 = 0;
                                indexCh1 = 0;
                            }
                            else
                            {
                                // The next poll for this channel writes into the new slot.
                                indexCh1++;
                            }
                        }
                    }
                    else
                    {
                        // Taking back this tick's increment keeps the counter at the limit, so the
                        // channel is tried again on the next tick instead of waiting a whole
                        // period.
                        intervalCh1 -= 1;
                    }
                }
                #endregion

                #region КАНАЛ 2
                // Same as channel 1, using the channel 2 counter, flag and lock.
                if (intervalCh2 >= limitCh2)
                {
                    if (GetValueCh2Success.WaitOne(TimeSpan.Zero))
                    {
                        intervalCh2 = 0;
                        GetValueCh2Success.Reset();

                        lock (lockChannel2Data)
                        {
                            timeCh2[indexCh2] = strTime;

                            //обновление графика
                            if (Graphics.graphParametrCh2Struct.GraphActive)
                            {
                                Graphics.graphParametrCh2Struct.CurrentPosition = indexCh2;
                                Graphics.GraphRefreshCh2.Set();
                            }
                            //вывод мгновенных значений
                            status = Form1.SelfRefForm1.BeginInvoke(new Form1.OutValueChannel_Delegate(Form1.SelfRefForm1.OutValueChannelInterface), 1, valueCh2[indexCh2], statusCh2);
                            status.AsyncWaitHandle.WaitOne( Form1.SelfRefForm1.asyncTimeSpan);

                            // This is the same rollover as channel 1: the buffer is saved if
                            // saving is on, new arrays are allocated and the index returns to 0.
                            if (indexCh2 == sizeArray - 1)
                            {
                                if (saveModeFlag)
                                {
                                    FileIO.SaveChannelDataStruct saveChannelDataStruct = new FileIO.SaveChannelDataStruct();
                                    saveChannelDataStruct.ChannelNumber = 1;
                                    saveChannelDataStruct.NameValue = Graphics.graphParametrCh2Struct.NameValue;
                                    saveChannelDataStruct.ValueChannel = new Double[sizeArray];
                                    saveChannelDataStruct.TimeArray = new String[sizeArray];

                                    //вычисление значений каналов
                                    for (Int32 i = 0; i < sizeArray; i++)
                                    {
                                        saveChannelDataStruct.ValueChannel[i] = Graphics.graphParametrCh2Struct.MaxValue - (Graphics.graphParametrCh2Struct.MaxValue - Graphics.graphParametrCh2Struct.MinValue) * (25000 - valueCh2[i]) / 25000;
                                        saveChannelDataStruct.TimeArray[i] = timeCh2[i];

                                    }

                                    switch (fileFormatCode)
                                    {
                                        case 0:
                                            {
                                                saveChannelDataStruct.FilePath = directoryProtocolPath + Graphics.graphParametrCh2Struct.NameChannel + " " + tCurrent.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Second.ToString("00", CultureInfo.InvariantCulture) + " " + tCurrent.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Year.ToString("0000", CultureInfo.InvariantCulture) + ".txt";
                                                FileIO.SaveChannelDataTXTFunc(saveChannelDataStruct);
                                                break;
                                            }
                                        case 1:
                                            {
                                                saveChannelDataStruct.FilePath = directoryProtocolPath + Graphics.graphParametrCh2Struct.NameChannel + " " + tCurrent.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Second.ToString("00", CultureInfo.InvariantCulture) + " " + tCurrent.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Year.ToString("0000", CultureInfo.InvariantCulture) + ".xls";
                                                FileIO.SaveChannelDataXLSFunc(saveChannelDataStruct);
                                                break;
                                            }
                                    }
                                }
                                valueCh2 = new int[sizeArray];
                                timeCh2 = new string[sizeArray];
                                statusCh2 = 0;
                                indexCh2 = 0;
                            }
                            else
                            {
                                indexCh2++;
                            }
                        }
                    }
                    else
                    {
                        // As for channel 1, the counter stays at the limit until a fresh poll
                        // arrives.
                        intervalCh2 -= 1;
                    }
                }
                #endregion

                #region КАНАЛ 3
                // Same as channel 1, using the channel 3 counter, flag and lock.
                if (intervalCh3 >= limitCh3)
                {
                    if (GetValueCh3Success.WaitOne(TimeSpan.Zero))
                    {
                        intervalCh3 = 0;
                        GetValueCh3Success.Reset();

                        lock (lockChannel3Data)
                        {
                            timeCh3[indexCh3] = strTime;

                            //обновление графика
                            if (Graphics.graphParametrCh3Struct.GraphActive)
                            {
                                Graphics.graphParametrCh3Struct.CurrentPosition = indexCh3;
                                Graphics.GraphRefreshCh3.Set();
                            }
                            //Вывод мгновенных значений
                            status = Form1.SelfRefForm1.BeginInvoke(new Form1.OutValueChannel_Delegate(Form1.SelfRefForm1.OutValueChannelInterface), 2, valueCh3[indexCh3], statusCh3);
                            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                            // This is the same rollover as channel 1, applied to the channel 3
                            // buffers.
                            if (indexCh3 == sizeArray - 1)
                            {
                                if (saveModeFlag)
                                {
                                    FileIO.SaveChannelDataStruct saveChannelDataStruct = new FileIO.SaveChannelDataStruct();
                                    saveChannelDataStruct.ChannelNumber = 2;
                                    saveChannelDataStruct.NameValue = Graphics.graphParametrCh3Struct.NameValue;
                                    saveChannelDataStruct.ValueChannel = new Double[sizeArray];
                                    saveChannelDataStruct.TimeArray = new String[sizeArray];

                                    //вычисление значений каналов
                                    for (Int32 i = 0; i < sizeArray; i++)
                                    {
                                        saveChannelDataStruct.ValueChannel[i] = Graphics.graphParametrCh3Struct.MaxValue - (Graphics.graphParametrCh3Struct.MaxValue - Graphics.graphParametrCh3Struct.MinValue) * (25000 - valueCh3[i]) / 25000;
                                        saveChannelDataStruct.TimeArray[i] = timeCh3[i];

                                    }
                                    switch (fileFormatCode)
                                    {
                                        case 0:
                                            {
                                                saveChannelDataStruct.FilePath = directoryProtocolPath + Graphics.graphParametrCh3Struct.NameChannel + " " + tCurrent.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Second.ToString("00", CultureInfo.InvariantCulture) + " " + tCurrent.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Year.ToString("0000", CultureInfo.InvariantCulture) + ".txt";
                                                FileIO.SaveChannelDataTXTFunc(saveChannelDataStruct);
                                                break;
                                            }
                                        case 1:
                                            {
                                                saveChannelDataStruct.FilePath = directoryProtocolPath + Graphics.graphParametrCh3Struct.NameChannel + " " + tCurrent.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Second.ToString("00", CultureInfo.InvariantCulture) + " " + tCurrent.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + tCurrent.Year.ToString("0000", CultureInfo.InvariantCulture) + ".xls";
                                                FileIO.SaveChannelDataXLSFunc(saveChannelDataStruct);
                                                break;
                                            }
                                    }
                                }
                                valueCh3 = new int[sizeArray];
                                timeCh3 = new string[sizeArray];
                                statusCh3 = 0;
                                indexCh3 = 0;
                            }
                            else
                            {
                                indexCh3++;
                            }
                        }
                    }
                    else
                    {
                        intervalCh3 -= 1;
                    }
                }
                #endregion
            }
        }
        #endregion

        #region ПОТОК РЕСТАРТА ПРИЛОЖЕНИЯ ПРИ ФАТАЛЬНОЙ ОШИБКЕ

        /// <summary>
        /// GetValueThread starts this thread after a failed read. It stops all worker groups with 2
        /// s each, closes the port and asks Form1 to reset the window. If any group fails to stop,
        /// it shows an error and re-enables button1.
        /// </summary>
        public static void ResetApplicationThread()
        {
            ThreadExit.Set();

            // Main's own threads are stopped first. Unlike CloseApplication, this sequence does
            // not wait for FileIO.StopSaveFileThread.
            if (StopAllThread(TimeSpan.FromSeconds(2)))
                if (Graphics.StopAllThread(TimeSpan.FromSeconds(2)))
                    if (FileIO.StopSettingThread(TimeSpan.FromSeconds(2)))
                        if (Form1.StopAllThread(TimeSpan.FromSeconds(2)))
                            if (Form2.StopAllThread(TimeSpan.FromSeconds(2)))
                            {
                                // ThreadExit is reset before the port is closed and the window is
                                // reset, so threads started from the reset window do not see a
                                // pending exit.
                                ThreadExit.Reset();

                                if (!Modbus.ClosePort())
                                {
                                    Form1.SelfRefForm1.MessageBoxShowFunc("Ошибка закрытия COM-порта, перезапустите программу", "Внимание", MessageBoxButtons.OK);
                                }

                                IAsyncResult status = Form1.SelfRefForm1.BeginInvoke(new Form1.ResetApplication_Delegate(Form1.SelfRefForm1.ResetApplicationInterface));
                                status.AsyncWaitHandle.WaitOne( Form1.SelfRefForm1.asyncTimeSpan);
                                return;
                            }

            ThreadExit.Reset();

            // On failure ThreadExit is already reset above, and button1 is re-enabled so the user
            // can act again.
            Form1.SelfRefForm1.MessageBoxShowFunc("Ошибка завершения операции(ий), перезапустите программу", "Внимание", MessageBoxButtons.OK);

            //разблокировка прерывающих кнопок
            IAsyncResult statusButton = Form1.SelfRefForm1.BeginInvoke(new Form1.ButtonEnabled_Delegate(Form1.SelfRefForm1.ButtonEnabledInterface), Form1.SelfRefForm1.button1, true);
            statusButton.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
        }
        #endregion

        #region ПОТОК ОСТАНОВКИ ПОТОКА ОПРОСА
        /// <summary>
        /// The thread stops polling and output without a global exit. It sets GetValueThreadExit,
        /// waits for the graph threads, the output thread and then the poll thread with 5 s each,
        /// and resets the event on both outcomes. On success the window gets code 1; on failure
        /// button6 is re-enabled and an error is shown.
        /// </summary>
        public static void StopValueThread()
        {
            StopValueThreadClose.Reset();

            // A single Set stops both GetValueThread and OutValueThread, because both hold this
            // event at index 1.
            GetValueThreadExit.Set();

            //вывод статуса
            Form1.SelfRefForm1.OutInLog(" Остановка потока опроса ЭнИ-703И");

            //Завершение потока графика
            if (Graphics.WaitScreenThreadClose.WaitOne(TimeSpan.FromSeconds(5)))
                if (Graphics.GraphDrawThreadClose.WaitOne(TimeSpan.FromSeconds(5)))
                    //Ожидание завершения потока отображения данных
                    if (OutValueThreadClose.WaitOne(TimeSpan.FromSeconds(5)))
                        //Ожидание остановки потока опроса и освобождения COM-порта
                        if (GetValueThreadClose.WaitOne(TimeSpan.FromSeconds(5)))
                        {
                            // The exit event is reset only after both threads are gone, so a new
                            // start does not inherit the stop.
                            GetValueThreadExit.Reset();

                            //цвет 3-го индикатора: исходный
                            IAsyncResult status = Form1.SelfRefForm1.BeginInvoke(new Form1.GetValueThread_Delegate(Form1.SelfRefForm1.GetValueThreadInterface), 1);
                            status.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

                            StopValueThreadClose.Set();
                            return;
                        }

            // The event is reset on the failure path as well. A thread still running after its
            // timeout keeps looping once the event is clear.
            GetValueThreadExit.Reset();

            //разблокировка прерывающих кнопок
            IAsyncResult statusButton = Form1.SelfRefForm1.BeginInvoke(new Form1.ButtonEnabled_Delegate(Form1.SelfRefForm1.ButtonEnabledInterface), Form1.SelfRefForm1.button6, true);
            statusButton.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);

            Form1.SelfRefForm1.MessageBoxShowFunc("Ошибка остановки потока опроса ЭнИ-703И, перезапустите программу", "Внимание", MessageBoxButtons.OK);

            StopValueThreadClose.Set();
        }
        #endregion
    }
}
