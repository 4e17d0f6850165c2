/*
 * Reads and writes the registers of a three-channel device over Modbus, always addressing it by
 * the static AddressSL. GetStateDevice and FindDevice both request holding registers 0–16 and
 * unpack the reply into a DeviceStateStruct. GetStateDevice retries and logs to the main form,
 * while FindDevice tries once and stays silent. The four setters each write one register:
 * averaging at 4 + channel, interval at 8 + channel, address at 12 and baud-rate code at 13. A
 * setter counts a write as done only when the reply echoes the request. Every method sends through
 * Modbus.DataSendPort and turns its integer result code into a retry, a log entry or an early
 * return.
 */
using System.IO.Ports;
using System.Globalization;
using System.Windows.Forms;

namespace GALVONEX
{
    //------------------------------------------------------------------------------
    // Класс устройства ЭнИ-751.
    //------------------------------------------------------------------------------
    public static class ENI751Class
    {
        //--------------------------------------------------------------------------
        // Количество попыток.
        //--------------------------------------------------------------------------
        public const byte attempt = 3;
        //--------------------------------------------------------------------------
        // Адрес устройства.
        //--------------------------------------------------------------------------
        public static byte AddressSL;
        //--------------------------------------------------------------------------
        // Данные полученные с устройства ЭнИ-751.
        //--------------------------------------------------------------------------
        public static DeviceStateStruct deviceStateStruct;
        //--------------------------------------------------------------------------
        // Структура для копии данных.
        //--------------------------------------------------------------------------
        public struct DeviceStateStruct
        {
            //----------------------------------------------------------------------
            // Значения 3-х каналов.
            //----------------------------------------------------------------------
            public int[] ChannelValue;
            //----------------------------------------------------------------------
            // Усреднение 3-х каналов.
            //----------------------------------------------------------------------
            public int[] ChannelAveraging;
            //----------------------------------------------------------------------
            // Такт измерений 3-х каналов.
            //----------------------------------------------------------------------
            public int[] ChannelInterval;
            //----------------------------------------------------------------------
            // Состояние 3-х каналов.
            //----------------------------------------------------------------------
            public int[] ChannelState;
            //----------------------------------------------------------------------
            // Адрес ЭнИ-751.
            //----------------------------------------------------------------------
            public int AddressSL;
            //----------------------------------------------------------------------
            // Код скорости передачи.
            //----------------------------------------------------------------------
            public int BaudRateCode;
        }
        //--------------------------------------------------------------------------
        // Блокировка структуры DeviceStateStruct.
        //--------------------------------------------------------------------------
        public static object lockDeviceStateStruct = new object();
        //--------------------------------------------------------------------------
        // Возвращает состояние ЭнИ-751 (чтение всех регистров).
        // С попытками запроса к устройству.
        //--------------------------------------------------------------------------
        public static bool GetStateDevice(out DeviceStateStruct deviceStateStruct)
        {
            // The out parameter has the same name as the static field, so inside this method the
            // name refers to the parameter and the static deviceStateStruct is never written. On
            // any failure the caller gets a default struct whose arrays are null, so the bool
            // result must be checked before indexing them.
            deviceStateStruct = new DeviceStateStruct();

            //------------------------------------------------------------------
            // Входные данные.
            //------------------------------------------------------------------
            int countAttempt = 0;
            // Requests 17 holding registers starting at register 0, which covers every register
            // parsed below (0 through 16). The frame is built once and resent unchanged on each
            // retry.
            byte[] txdata = Modbus.READ_HOLDING_REGISTERS(AddressSL, 0, 17);

            //------------------------------------------------------------------
            // Выходные данные.
            //------------------------------------------------------------------
            int resultSend = 0;
            byte[] rxdata;

            // The do-while sends at least once, and with attempt = 3 it sends at most three times.
            // Any path that returns inside the body skips the remaining attempts.
            do
            {
                // The result codes are handled as follows. 0 means a reply arrived. 1 (write
                // failure) and 3 (interruption) end the call. 2, 4 and 5 are logged and retried,
                // and any other nonzero code is retried without a log entry.
                resultSend = Modbus.DataSendPort(txdata, out rxdata);
                #region Анализ
                // A result of 0 only says bytes came back; their length and content are still
                // checked below before anything is parsed.
                if (resultSend == 0)    // Возвращ. SendResult.PortAnswer.успех
                {
                    // The address byte, the function byte and one more byte must be present before
                    // rxdata[1] and rxdata[2] can be read safely. A shorter reply is logged as
                    // incorrect and retried.
                    if (rxdata.Length < 3)
                    {
                        // Выводим инфу в Log формы.
                        Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: некорректный ответ");
                    }
                    // Ошибка функции Modbus.
                    else if ((rxdata[1] & 0x80) == 0x80)
                    {
                        // Выводим инфу в Log формы.
                        switch (rxdata[2])
                        {
                            // In a Modbus exception reply the function byte has its high bit set
                            // and rxdata[2] holds the exception code. Codes outside 1–4 produce no
                            // log line but still end the call with false.
                            case 0x01:
                                Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: функция не поддерживается устройством");
                                break;
                            case 0x02:
                                Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: недопустимое значение адреса");
                                break;
                            case 0x03:
                                Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: недопустимое значение данных");
                                break;
                            case 0x04:
                                Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: ошибка выполнения операции");
                                break;
                        }

                        // An exception reply ends the method without retrying, unlike a short,
                        // corrupt or missing reply, which all go on to the next attempt.
                        return false;
                    }
                    else if (rxdata.Length < 39)
                    {
                        // Выводим инфу в Log формы.
                        Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: некорректный ответ");
                    }
                    else
                    {
                        // A complete reply is 39 bytes: 3 header bytes (address, function, byte
                        // count), 17 registers × 2 bytes = 34, and 2 CRC bytes. Register n is the
                        // big-endian pair rxdata[3 + 2n], rxdata[4 + 2n]. The arrays are allocated
                        // only here, so they exist only on success.
                        deviceStateStruct.ChannelValue = new int[3];
                        deviceStateStruct.ChannelAveraging = new int[3];
                        deviceStateStruct.ChannelInterval = new int[3];
                        deviceStateStruct.ChannelState = new int[3];

                        // Registers 0–2 hold the channel values. For example, rxdata[3] = 0x01 and
                        // rxdata[4] = 0x2C give (1 << 8) + 44 = 300. Each value is read as
                        // unsigned, in the range 0–65535.
                        deviceStateStruct.ChannelValue[0] = (rxdata[3] << 8) + rxdata[4];
                        deviceStateStruct.ChannelValue[1] = (rxdata[5] << 8) + rxdata[6];
                        deviceStateStruct.ChannelValue[2] = (rxdata[7] << 8) + rxdata[8];

                        // Registers 4–6 start at offset 3 + 2·4 = 11, and register 3 is skipped.
                        // SetAveragingChannel writes these same registers at 4 + channelNumber.
                        deviceStateStruct.ChannelAveraging[0] = (rxdata[11] << 8) + rxdata[12];
                        deviceStateStruct.ChannelAveraging[1] = (rxdata[13] << 8) + rxdata[14];
                        deviceStateStruct.ChannelAveraging[2] = (rxdata[15] << 8) + rxdata[16];

                        // Registers 8–10 start at offset 3 + 2·8 = 19, and register 7 is skipped.
                        // SetIntervalChannel writes these same registers at 8 + channelNumber.
                        deviceStateStruct.ChannelInterval[0] = (rxdata[19] << 8) + rxdata[20];
                        deviceStateStruct.ChannelInterval[1] = (rxdata[21] << 8) + rxdata[22];
                        deviceStateStruct.ChannelInterval[2] = (rxdata[23] << 8) + rxdata[24];

                        // Register 12 is the one SetAddressSL writes. The value read here goes
                        // only into the struct and does not change the static AddressSL used to
                        // address requests.
                        deviceStateStruct.AddressSL = (rxdata[27] << 8) + rxdata[28];
                        // Register 13 holds the code that SetBaudRate writes. Registers 11, 14 and
                        // 15 are not parsed.
                        deviceStateStruct.BaudRateCode = (rxdata[29] << 8) + rxdata[30];

                        // Register 16 packs two bits per channel: bits 0–1 for channel 0, bits 2–3
                        // for channel 1 and bits 4–5 for channel 2. For example, 0x26 (binary
                        // 100110) gives 2, 1 and 2, and bits above bit 5 are ignored.
                        deviceStateStruct.ChannelState[0] = ((rxdata[35] << 8) + rxdata[36]) & 0x03;
                        deviceStateStruct.ChannelState[1] = (((rxdata[35] << 8) + rxdata[36]) >> 2) & 0x03;
                        deviceStateStruct.ChannelState[2] = (((rxdata[35] << 8) + rxdata[36]) >> 4) & 0x03;

                        return true;
                    }
                }
                else
                {
                    // Выводим инфу в Log формы.
                    switch (resultSend)
                    {
                        // A failed port write returns at once, without using the remaining
                        // attempts.
                        case 1:
                            Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: ошибка записи данных в порт");
                            return false;
                        // A CRC error counts as a transient fault: it is logged and the same frame
                        // is sent again.
                        case 2:
                            Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: ошибка CRC в ответе устройства");
                            break;
                        // Code 3 returns false with no log line and no further attempts.
                        case 3:
                            // Прерывание.
                            return false;
                        // A missing reply is logged and retried, so an absent device costs attempt
                        // full waits before false is returned.
                        case 4:
                            Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: устройство не отвечает");
                            break;
                        case 5:
                            Form1.SelfRefForm1.OutInLog(" Считывание данных ЭнИ-703И: ошибка чтения данных из порта");
                            break;
                    }
                }
                #endregion

                // The counter advances after every pass that did not return, including short
                // replies and unrecognised result codes.
                countAttempt++;
            }
            while (countAttempt < attempt);

            // This point is reached only after attempt sends without a usable reply. Every cause
            // except an unrecognised result code has already been logged.
            return false;
        }
        //--------------------------------------------------------------------------
        // Возвращает состояние ЭнИ-751 (чтение всех регистров).
        // Только одна попытка запроса к устройству.
        //--------------------------------------------------------------------------
        public static bool FindDevice(out DeviceStateStruct deviceStateStruct)
        {
            // As in GetStateDevice, the parameter hides the static field of the same name. On
            // failure the caller gets a default struct with null arrays.
            deviceStateStruct = new DeviceStateStruct();

            //------------------------------------------------------------------
            // Входные данные.
            //------------------------------------------------------------------
            byte[] txdata = Modbus.READ_HOLDING_REGISTERS(AddressSL, 0, 17);

            //------------------------------------------------------------------
            // Выходные данные.
            //------------------------------------------------------------------
            byte[] rxdata;

            // Sends only once and writes nothing to the log, and every nonzero result code,
            // including an interruption, leads to false.
            int resultSend = Modbus.DataSendPort(txdata, out rxdata);
            // The length check comes before rxdata[1] is read, so a reply shorter than 3 bytes
            // falls straight through to false.
            if (resultSend == 0 && rxdata.Length >= 3)    // Возвращ. SendPortResult.PortAnswer.успех
            {
                // Ошибка функции Modbus.
                if ((rxdata[1] & 0x80) == 0x80)
                {
                    // An exception reply is reported as false, exactly like no reply at all, so
                    // the caller cannot tell the two apart.
                    return false;
                }

                // A non-exception reply of 3–38 bytes skips this block and ends in false.
                if (rxdata.Length >= 39)
                {
                    // Uses the same 39-byte layout and register offsets as GetStateDevice. The two
                    // parsers are separate copies, so a change to the register map must be made in
                    // both.
                    deviceStateStruct.ChannelValue = new int[3];
                    deviceStateStruct.ChannelAveraging = new int[3];
                    deviceStateStruct.ChannelInterval = new int[3];
                    deviceStateStruct.ChannelState = new int[3];

                    deviceStateStruct.ChannelValue[0] = (rxdata[3] << 8) + rxdata[4];
                    deviceStateStruct.ChannelValue[1] = (rxdata[5] << 8) + rxdata[6];
                    deviceStateStruct.ChannelValue[2] = (rxdata[7] << 8) + rxdata[8];

                    deviceStateStruct.ChannelAveraging[0] = (rxdata[11] << 8) + rxdata[12];
                    deviceStateStruct.ChannelAveraging[1] = (rxdata[13] << 8) + rxdata[14];
                    deviceStateStruct.ChannelAveraging[2] = (rxdata[15] << 8) + rxdata[16];

                    deviceStateStruct.ChannelInterval[0] = (rxdata[19] << 8) + rxdata[20];
                    deviceStateStruct.ChannelInterval[1] = (rxdata[21] << 8) + rxdata[22];
                    deviceStateStruct.ChannelInterval[2] = (rxdata[23] << 8) + rxdata[24];

                    deviceStateStruct.AddressSL = (rxdata[27] << 8) + rxdata[28];
                    deviceStateStruct.BaudRateCode = (rxdata[29] << 8) + rxdata[30];

                    // Uses the same two-bits-per-channel unpacking of register 16 as in
                    // GetStateDevice, for example 0x26 gives 2, 1 and 2.
                    deviceStateStruct.ChannelState[0] = ((rxdata[35] << 8) + rxdata[36]) & 0x03;
                    deviceStateStruct.ChannelState[1] = (((rxdata[35] << 8) + rxdata[36]) >> 2) & 0x03;
                    deviceStateStruct.ChannelState[2] = (((rxdata[35] << 8) + rxdata[36]) >> 4) & 0x03;

                    return true;
                }
            }

            // Any path other than a full, non-exception reply of at least 39 bytes ends here with
            // the default struct.
            return false;
        }
        //--------------------------------------------------------------------------
        // Установка усреднения канала.
        //--------------------------------------------------------------------------
        public static bool SetAveragingChannel(byte channelNumber, byte averaging)
        {
            // Для вывода инфы в Log формы.
            string prefix = " Установка усреднения " + (channelNumber + 1).ToString(CultureInfo.InvariantCulture) + "-го канала ЭнИ-703И: ";

            //------------------------------------------------------------------
            // Входные данные.
            //------------------------------------------------------------------
            byte[] data = new byte[2];
            // Only the second byte of the two-byte register value is set and the first stays zero,
            // so the value sent comes from a single byte (0–255).
            data[1] = averaging;

            int countAttempt = 0;
            // Targets register 4 + channelNumber, so channel 0 maps to 4 and channel 2 maps to 6,
            // the registers parsed into ChannelAveraging. channelNumber is used as given, and the
            // log prefix shows it counted from 1.
            byte[] txdata = Modbus.FORCE_SINGLE_REGISTER(AddressSL, (ushort)(4 + channelNumber), data);

            //------------------------------------------------------------------
            // Выходные данные.
            //------------------------------------------------------------------
            int resultSend = 0;
            byte[] rxdata;

            do
            {
                // Result codes are handled as in GetStateDevice: 1 and 3 end the call, while 2, 4,
                // 5 and unknown codes use up an attempt and retry.
                resultSend = Modbus.DataSendPort(txdata, out rxdata);
                #region Анализ
                if (resultSend == 0)    // Возвращ. SendResult.PortAnswer.успех
                {
                    // A reply shorter than 3 bytes cannot be checked for an exception, so it is
                    // logged and retried.
                    if (rxdata.Length < 3)
                    {
                        // Выводим инфу в Log формы.
                        Form1.SelfRefForm1.OutInLog(prefix + "некорректный ответ");
                    }
                    // Ошибка функции Modbus.
                    else if ((rxdata[1] & 0x80) == 0x80)
                    {
                        // Выводим инфу в Log формы.
                        switch (rxdata[2])
                        {
                            case 0x01:
                                Form1.SelfRefForm1.OutInLog(prefix + "функция не поддерживается устройством");
                                break;
                            case 0x02:
                                Form1.SelfRefForm1.OutInLog(prefix + "недопустимое значение адреса");
                                break;
                            case 0x03:
                                Form1.SelfRefForm1.OutInLog(prefix + "недопустимое значение данных");
                                break;
                            case 0x04:
                                Form1.SelfRefForm1.OutInLog(prefix + "ошибка выполнения операции");
                                break;
                        }

                        // An exception reply means the device refused the write, so retrying with
                        // the same frame is skipped.
                        return false;
                    }
                    else if (rxdata.Length < 8)
                    {
                        // Выводим инфу в Log формы.
                        Form1.SelfRefForm1.OutInLog(prefix + "некорректный ответ");
                    }
                    else if (rxdata[2] == txdata[2] && rxdata[3] == txdata[3] && rxdata[4] == txdata[4] && rxdata[5] == txdata[5])
                    {
                        // Выводим инфу в Log формы.
                        Form1.SelfRefForm1.OutInLog(prefix + "успешное выполнение операции");

                        // Success needs a reply of at least 8 bytes whose bytes 2–5 match the
                        // request. In a Modbus single-register write these bytes are the echoed
                        // register address and value. A reply that is long enough but does not
                        // match is neither logged nor accepted, and is retried.
                        return true;
                    }
                }
                else
                {
                    // Выводим инфу в Log формы.
                    switch (resultSend)
                    {
                        case 1:
                            Form1.SelfRefForm1.OutInLog(prefix + "ошибка записи данных в порт");
                            return false;
                        case 2:
                            Form1.SelfRefForm1.OutInLog(prefix + "ошибка CRC в ответе устройства");
                            break;
                        case 3:
                            // Прерывание.
                            return false;
                        case 4:
                            Form1.SelfRefForm1.OutInLog(prefix + "устройство не отвечает");
                            break;
                        case 5:
                            Form1.SelfRefForm1.OutInLog(prefix + "ошибка чтения данных из порта");
                            break;
                    }
                }
                #endregion

                // Counts only the passes that did not return; the loop ends after attempt such
                // passes.
                countAttempt++;
            }
            while (countAttempt < attempt);

            // No confirmed echo within attempt sends leads to false.
            return false;
        }
        //--------------------------------------------------------------------------
        // Установка такта измерений.
        //--------------------------------------------------------------------------
        public static bool SetIntervalChannel(byte channelNumber, byte interval)
        {
            // Для вывода инфы в Log формы.
            string prefix = " Установка такта измерений " + (channelNumber + 1).ToString(CultureInfo.InvariantCulture) + "-го канала ЭнИ-703И: ";

            //------------------------------------------------------------------
            // Входные данные.
            //------------------------------------------------------------------
            byte[] data = new byte[2];
            // As with averaging, only the second byte of the register value is set, so the
            // interval sent is 0–255.
            data[1] = interval;

            int countAttempt = 0;
            // Targets register 8 + channelNumber, so channel 0 maps to 8, channel 1 to 9 and
            // channel 2 to 10, matching the ChannelInterval offsets parsed on read.
            byte[] txdata = Modbus.FORCE_SINGLE_REGISTER(AddressSL, (ushort)(8 + channelNumber), data);

            //------------------------------------------------------------------
            // Выходные данные.
            //------------------------------------------------------------------
            int resultSend = 0;
            byte[] rxdata;

            do
            {
                resultSend = Modbus.DataSendPort(txdata, out rxdata);
                #region Анализ
                if (resultSend == 0)    // Возвращ. SendResult.PortAnswer.успех
                {
                    // The 3-byte minimum protects the reads of rxdata[1] and rxdata[2] that
                    // follow.
                    if (rxdata.Length < 3)
                    {
                        // Выводим инфу в Log формы.
                        Form1.SelfRefForm1.OutInLog(prefix + "некорректный ответ");
                    }
                    // Ошибка функции Modbus.
                    else if ((rxdata[1] & 0x80) == 0x80)
                    {
                        // Выводим инфу в Log формы.
                        switch (rxdata[2])
                        {
                            case 0x01:
                                Form1.SelfRefForm1.OutInLog(prefix + "функция не поддерживается устройством");
                                break;
                            case 0x02:
                                Form1.SelfRefForm1.OutInLog(prefix + "недопустимое значение адреса");
                                break;
                            case 0x03:
                                Form1.SelfRefForm1.OutInLog(prefix + "недопустимое значение данных");
                                break;
                            case 0x04:
                                Form1.SelfRefForm1.OutInLog(prefix + "ошибка выполнения операции");
                                break;
                        }

                        return false;
                    }
                    else if (rxdata.Length < 8)
                    {
                        // Выводим инфу в Log формы.
                        Form1.SelfRefForm1.OutInLog(prefix + "некорректный ответ");
                    }
                    else if (rxdata[2] == txdata[2] && rxdata[3] == txdata[3] && rxdata[4] == txdata[4] && rxdata[5] == txdata[5])
                    {
                        // Выводим инфу в Log формы.
                        Form1.SelfRefForm1.OutInLog(prefix + "успешное выполнение операции");

                        // Reached only when the device echoes the register and value bytes of the
                        // request. A mismatched echo drops through to another attempt.
                        return true;
                    }
                }
                else
                {
                    // Выводим инфу в Log формы.
                    switch (resultSend)
                    {
                        case 1:
                            Form1.SelfRefForm1.OutInLog(prefix + "ошибка записи данных в порт");
                            return false;
                        case 2:
                            Form1.SelfRefForm1.OutInLog(prefix + "ошибка CRC в ответе устройства");
                            break;
                        case 3:
                            // Прерывание.
                            return false;
                        case 4:
                            Form1.SelfRefForm1.OutInLog(prefix + "устройство не отвечает");
                            break;
                        case 5:
                            Form1.SelfRefForm1.OutInLog(prefix + "ошибка чтения данных из порта");
                            break;
                    }
                }
                #endregion

                // Short or mismatched replies and retryable result codes all consume an attempt
                // here.
                countAttempt++;
            }
            while (countAttempt < attempt);

            // false after attempt sends means no confirmed write, although the device may still
            // have applied it if only the reply was lost.
            return false;
        }
        //--------------------------------------------------------------------------
        // Установка скорости передачи.
        //--------------------------------------------------------------------------
        public static bool SetBaudRate(byte baudRate)
        {
            //------------------------------------------------------------------
            // Входные данные.
            //------------------------------------------------------------------
            byte[] data = new byte[2];
            // The baud-rate code fills only the second byte of the register value, so codes range
            // over 0–255.
            data[1] = baudRate;

            int countAttempt = 0;
            // Writes register 13, the same register read back as BaudRateCode. This method does
            // not change any serial port setting on this side.
            byte[] txdata = Modbus.FORCE_SINGLE_REGISTER(AddressSL, 13, data);

            //------------------------------------------------------------------
            // Выходные данные.
            //------------------------------------------------------------------
            int resultSend = 0;
            byte[] rxdata;

            do
            {
                resultSend = Modbus.DataSendPort(txdata, out rxdata);
                #region Анализ
                if (resultSend == 0)    // Возвращ. SendResult.PortAnswer.успех
                {
                    // The handling here matches the other setters, with fixed log text in place of
                    // a channel prefix.
                    if (rxdata.Length < 3)
                    {
                        // Выводим инфу в Log формы.
                        Form1.SelfRefForm1.OutInLog(" Установка скорости передачи ЭнИ-703И: некорректный ответ");
                    }
                    // Ошибка функции Modbus.
                    else if ((rxdata[1] & 0x80) == 0x80)
                    {
                        // Выводим инфу в Log формы.
                        switch (rxdata[2])
                        {
                            case 0x01:
                                Form1.SelfRefForm1.OutInLog(" Установка скорости передачи ЭнИ-703И: функция не поддерживается устройством");
                                break;
                            case 0x02:
                                Form1.SelfRefForm1.OutInLog(" Установка скорости передачи ЭнИ-703И: недопустимое значение адреса");
                                break;
                            case 0x03:
                                Form1.SelfRefForm1.OutInLog(" Установка скорости передачи ЭнИ-703И: недопустимое значение данных");
                                break;
                            case 0x04:
                                Form1.SelfRefForm1.OutInLog(" Установка скорости передачи ЭнИ-703И: ошибка выполнения операции");
                                break;
                        }

                        return false;
                    }
                    else if (rxdata.Length < 8)
                    {
                        // Выводим инфу в Log формы.
                        Form1.SelfRefForm1.OutInLog(" Установка скорости передачи ЭнИ-703И: некорректный ответ");
                    }
                    else if (rxdata[2] == txdata[2] && rxdata[3] == txdata[3] && rxdata[4] == txdata[4] && rxdata[5] == txdata[5])
                    {
                        // Выводим инфу в Log формы.
                        Form1.SelfRefForm1.OutInLog(" Установка скорости передачи ЭнИ-703И: успешное выполнение операции");

                        // A confirmed write only means the device echoed register 13 and the code.
                        // Whether later requests still reach it depends on the port settings,
                        // which are not touched here.
                        return true;
                    }
                }
                else
                {
                    // Выводим инфу в Log формы.
                    switch (resultSend)
                    {
                        case 1:
                            Form1.SelfRefForm1.OutInLog(" Установка скорости передачи ЭнИ-703И: ошибка записи данных в порт");
                            return false;
                        case 2:
                            Form1.SelfRefForm1.OutInLog(" Установка скорости передачи ЭнИ-703И: ошибка CRC в ответе устройства");
                            break;
                        case 3:
                            // Прерывание.
                            return false;
                        case 4:
                            Form1.SelfRefForm1.OutInLog(" Установка скорости передачи ЭнИ-703И: устройство не отвечает");
                            break;
                        case 5:
                            Form1.SelfRefForm1.OutInLog(" Установка скорости передачи ЭнИ-703И: ошибка чтения данных из порта");
                            break;
                    }
                }
                #endregion

                // Each failed pass counts as one attempt.
                countAttempt++;
            }
            while (countAttempt < attempt);

            // false here covers every case where attempt sends ended without a matching echo.
            return false;
        }
        //--------------------------------------------------------------------------
        // Установка адреса.
        //--------------------------------------------------------------------------
        public static bool SetAddressSL(byte addressSL)
        {
            //------------------------------------------------------------------
            // Входные данные.
            //------------------------------------------------------------------
            byte[] data = new byte[2];
            // The new address fills only the second byte, so it ranges over 0–255.
            data[1] = addressSL;

            int countAttempt = 0;
            // The request goes to the current static AddressSL, and the new address travels only
            // as the register value. This method never assigns the static field.
            byte[] txdata = Modbus.FORCE_SINGLE_REGISTER(AddressSL, 12, data);

            //------------------------------------------------------------------
            // Выходные данные.
            //------------------------------------------------------------------
            int resultSend = 0;
            byte[] rxdata;

            do
            {
                resultSend = Modbus.DataSendPort(txdata, out rxdata);
                #region Анализ
                if (resultSend == 0)    // Возвращ. SendResult.PortAnswer.успех
                {
                    if (rxdata.Length < 3)
                    {
                        // Выводим инфу в Log формы.
                        Form1.SelfRefForm1.OutInLog(" Установка адреса ЭнИ-703И: некорректный ответ");
                    }
                    // Ошибка функции Modbus.
                    else if ((rxdata[1] & 0x80) == 0x80)
                    {
                        // Выводим инфу в Log формы.
                        switch (rxdata[2])
                        {
                            case 0x01:
                                Form1.SelfRefForm1.OutInLog(" Установка адреса ЭнИ-703И: функция не поддерживается устройством");
                                break;
                            case 0x02:
                                Form1.SelfRefForm1.OutInLog(" Установка адреса ЭнИ-703И: недопустимое значение адреса");
                                break;
                            case 0x03:
                                Form1.SelfRefForm1.OutInLog(" Установка адреса ЭнИ-703И: недопустимое значение данных");
                                break;
                            case 0x04:
                                Form1.SelfRefForm1.OutInLog(" Установка адреса ЭнИ-703И: ошибка выполнения операции");
                                break;
                        }

                        return false;
                    }
                    else if (rxdata.Length < 8)
                    {
                        // Выводим инфу в Log формы.
                        Form1.SelfRefForm1.OutInLog(" Установка адреса ЭнИ-703И: некорректный ответ");
                    }
                    else if (rxdata[2] == txdata[2] && rxdata[3] == txdata[3] && rxdata[4] == txdata[4] && rxdata[5] == txdata[5])
                    {
                        // Выводим инфу в Log формы.
                        Form1.SelfRefForm1.OutInLog(" Установка адреса ЭнИ-703И: успешное выполнение операции");

                        // The echo is accepted from the reply to the request sent to the current
                        // AddressSL, which still holds its previous value after this method
                        // returns.
                        return true;
                    }
                }
                else
                {
                    // Выводим инфу в Log формы.
                    switch (resultSend)
                    {
                        case 1:
                            Form1.SelfRefForm1.OutInLog(" Установка адреса ЭнИ-703И: ошибка записи данных в порт");
                            return false;
                        case 2:
                            Form1.SelfRefForm1.OutInLog(" Установка адреса ЭнИ-703И: ошибка CRC в ответе устройства");
                            break;
                        case 3:
                            // Прерывание.
                            return false;
                        case 4:
                            Form1.SelfRefForm1.OutInLog(" Установка адреса ЭнИ-703И: устройство не отвечает");
                            break;
                        case 5:
                            Form1.SelfRefForm1.OutInLog(" Установка адреса ЭнИ-703И: ошибка чтения данных из порта");
                            break;
                    }
                }
                #endregion

                // Counts failed passes toward the limit set by attempt.
                countAttempt++;
            }
            while (countAttempt < attempt);

            // false here means no matching echo was received within attempt sends.
            return false;
        }
    }
}
