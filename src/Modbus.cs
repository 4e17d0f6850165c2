using System;
using System.IO.Ports;
using System.Threading;

namespace GALVONEX
{
    /// <summary>
    /// Static Modbus RTU master over one shared serial port: it builds request frames, sends them,
    /// and collects the checksummed reply that the DataReceived handler assembles.
    /// </summary>
    public static class Modbus
    {
        public static SerialPort serialPort = new SerialPort();    //объект последовательного порта на котором работает Modbus
        private static byte[] bufferRead;                          //буффер прочитанных данных в последовательном порте

        /// <summary>
        /// Lookup table used by GetCRC, indexed by the high byte of the running checksum XOR the
        /// next message byte, so every index falls within 0..255.
        /// </summary>
        private static uint[] bufferCRC = new UInt32[]                //таблица для рассчета контрольной суммы
        {
            0, 49600, 33217, 16385, 451, 49155, 32770, 16834,
            454, 49158, 32775, 16839, 5, 49605, 33220, 16388,
            460, 49164, 32781, 16845, 15, 49615, 33230, 16398,
            10, 49610, 33227, 16395, 457, 49161, 32776, 16840,
            472, 49176, 32793, 16857, 27, 49627, 33242, 16410,
            30, 49630, 33247, 16415, 477, 49181, 32796, 16860,
            20, 49620, 33237, 16405, 471, 49175, 32790, 16854,
            466, 49170, 32787, 16851, 17, 49617, 33232, 16400,
            496, 49200, 32817, 16881, 51, 49651, 33266, 16434,
            54, 49654, 33271, 16439, 501, 49205, 32820, 16884,
            60, 49660, 33277, 16445, 511, 49215, 32830, 16894,
            506, 49210, 32827, 16891, 57, 49657, 33272, 16440,
            40, 49640, 33257, 16425, 491, 49195, 32810, 16874,
            494, 49198, 32815, 16879, 45, 49645, 33260, 16428,
            484, 49188, 32805, 16869, 39, 49639, 33254, 16422,
            34, 49634, 33251, 16419, 481, 49185, 32800, 16864,
            416, 49248, 32865, 16801, 99, 49571, 33186, 16482,
            102, 49574, 33191, 16487, 421, 49253, 32868, 16804,
            108, 49580, 33197, 16493, 431, 49263, 32878, 16814,
            426, 49258, 32875, 16811, 105, 49577, 33192, 16488,
            120, 49592, 33209, 16505, 443, 49275, 32890, 16826,
            446, 49278, 32895, 16831, 125, 49597, 33212, 16508,
            436, 49268, 32885, 16821, 119, 49591, 33206, 16502,
            114, 49586, 33203, 16499, 433, 49265, 32880, 16816,
            80, 49552, 33169, 16465, 403, 49235, 32850, 16786,
            406, 49238, 32855, 16791, 85, 49557, 33172, 16468,
            412, 49244, 32861, 16797, 95, 49567, 33182, 16478,
            90, 49562, 33179, 16475, 409, 49241, 32856, 16792,
            392, 49224, 32841, 16777, 75, 49547, 33162, 16458,
            78, 49550, 33167, 16463, 397, 49229, 32844, 16780,
            68, 49540, 33157, 16453, 391, 49223, 32838, 16774,
            386, 49218, 32835, 16771, 65, 49537, 33152, 16448
        };

        private static object lockSerialPort = new object();
        private static object lockBufferRead = new object();

        /// <summary>
        /// NewAnswer and ErrorAnswer are set by the receive handler and reset by DataSendPort
        /// before each request, so a signal left over from an earlier exchange cannot complete the
        /// next wait.
        /// </summary>
        public static System.Threading.ManualResetEvent NewAnswer = new System.Threading.ManualResetEvent(false);       //событие успешного формирования буфера ответа
        public static System.Threading.ManualResetEvent ErrorAnswer = new System.Threading.ManualResetEvent(false);     //событие ошибки формирования буфера ответа

        /// <summary>
        /// Joins two byte arrays into a new one. If only one is null, the result is a copy of the
        /// other and true is returned. If both are null, the result is a 1-byte array and false is
        /// returned.
        /// </summary>
        private static bool Concat(byte[] source, byte[] add, out byte[] result) //объединение массивов байт
        {
            bool ret;
            if (source != null && add != null)
            {
                int len_source = source.Length;
                int len_add = add.Length;
                result = new byte[len_add + len_source];

                for (int i = 0; i < len_source; i++)
                    result[i] = source[i];

                for (int i = len_source; i < len_source + len_add; i++)
                    result[i] = add[i - len_source];

                ret = true;
            }
            else
            {
                if (source == null && add == null)
                {
                    result = new byte[1];
                    ret = false;
                }
                else
                {
                    ret = true;
                    if (source != null)
                    {
                        int len_source = source.Length;
                        result = new byte[len_source];
                        for (int i = 0; i < len_source; i++)
                            result[i] = source[i];
                    }
                    else
                    { 
                        int len_add = add.Length;
                        result = new byte[len_add];
                        for (int i = 0; i < len_add; i++)
                            result[i] = add[i];
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the 2-byte checksum of the whole message, high byte first. The running value
        /// starts at 0xFFFF and takes one table step per byte.
        /// </summary>
        private static byte[] GetCRC(byte[] message) //рассчет  контрольной суммы CRC
        {
            UInt16 result = 0xFFFF;  //результат расчета
            int count;  //количество байт
            int num;

            for (count = message.Length, num = 0; num < count; ++num)
                result = (UInt16)((result << 8) ^ bufferCRC[(result >> 8) ^ message[num]]);

            // BitConverter returns the bytes in the machine's own order. Indexes 1 and 0 are
            // picked here to put the high byte at ret[0] on a little-endian machine.
            byte[] ret = new byte[2];
            byte[] temp = BitConverter.GetBytes(result);
            ret[0] = temp[1];
            ret[1] = temp[0];

            return ret;
        }

        /// <summary>
        /// Applies the frame settings (8 data bits, even parity, 1 stop bit, no handshake),
        /// attaches the receive handler and opens the port. Any exception is reported as false.
        /// </summary>
        public static bool OpenPort(string portName, int baudRate) //попытаться открыть последоваетльный порт
        {
            try
            {
                serialPort.PortName = portName;             //установка имени порта
                serialPort.BaudRate = baudRate;             //установка скорости передачи данных
                serialPort.StopBits = StopBits.One;         //бит остановки - 1
                serialPort.Parity = Parity.Even;            //контроль четности данных - четный
                serialPort.DataBits = 8;                    // 8 бит данных
                serialPort.ReadBufferSize = 2048;           //размер буффера прочтения данных последовательного порта
                serialPort.WriteBufferSize = 1024;          //размер буффера записи данных последовательным портом
                serialPort.Handshake = Handshake.None;      //отменить управление работой со стороны порта

                //привязка обработчика события прочтения последовательным портом 1 байта в буффер последовательного порта
                // The handler of an earlier OpenPort is removed first, so it is attached only once.
                serialPort.DataReceived -= new SerialDataReceivedEventHandler(_serialPort_DataReceived);
                serialPort.DataReceived += new SerialDataReceivedEventHandler(_serialPort_DataReceived);

                serialPort.Open();                          //открыть последовательный порт
                // Discarding right after Open keeps bytes that arrived before the first request
                // from being glued onto the first reply.
                serialPort.DiscardInBuffer();               //очистить входной буфер последовательного порта
                serialPort.DiscardOutBuffer();              //очистить выходной буфер последовательного порта

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when the port is already closed or closes without an exception, and false
        /// otherwise.
        /// </summary>
        public static bool ClosePort() //пытаться закрыть последовательный порт
        {
            if (serialPort.IsOpen)
            {
                try
                {
                    serialPort.DiscardInBuffer();          //очистить входной буфер
                    serialPort.DiscardOutBuffer();         //очистить выходной буфер
                    serialPort.Close(); //закрыть порт

                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else
                return true;
        }

        //обработчик события прихода последовательным портом 1 байта
        public static void _serialPort_DataReceived(object _obj, SerialDataReceivedEventArgs _arg)
        {
            // Runs on a serial-port thread. Each call appends whatever bytes are waiting to
            // bufferRead, then checks whether the bytes gathered so far form a complete reply.
            byte[] temp = new byte[1]; //буффер прочитанных данных
            #region 1) считать байты с буффера последовательного порта в буфер temp        
            try
            {
                int n = serialPort.BytesToRead;    //определения кол-ва считанных данных с порта

                //если прочитан хотя бы 1 байт, то с последовательного порта считать данные в буфер temp
                if (n > 0)
                {
                    temp = new byte[n]; //выделить память для буфера с прочитанными данными
                    for (int i = 0; i < n; i++) //посимвольная запись в буфер из буффера последовательного порта
                        temp[i] = (byte)serialPort.ReadByte();
                }
                else
                    return; //иначе прочитанных данных нет

            }
            catch //неудачное чтение с порта
            {
                return;
            }
            #endregion

            #region 2) соединить временный буфер temp с основным (глобальным) bufferRead
            // A reply can arrive spread over several events, so bufferRead keeps growing until a
            // full frame has been checked. DataSendPort sets it back to null before each request.
            lock (lockBufferRead)
            {
                // Concat returns false only when both inputs are null. Since temp is never null
                // here, the working copy taken under the lock is normally refreshed.
                if (Concat(bufferRead, temp, out bufferRead))  //если конкатенация bufferRead + temp, bufferRead 
                {                       //успешная,то скопировать сконкатенированную строку в массив temp
                    temp = new byte[bufferRead.Length];
                    for (int i = 0; i < bufferRead.Length; ++i)
                        temp[i] = bufferRead[i];
                }
                else    //иначе неудачная конкатенация (возможно с пустыми входными строками)
                    return;
            }
            #endregion

            #region 3) проанализировать полученный буфер bufferRead
            //если данных в буфере bufferRead достаточно, то начать анализ полученных данных
            if (temp.Length >= 2)
            {
                // Byte 1 of the reply is the function code. Byte 0 holds the slave address, which
                // is not compared with the request.
                switch (temp[1]) //номер функции
                {
                    // A read reply is address, function, byte count, count data bytes and 2
                    // checksum bytes, so count+5 bytes in all. For example, a byte count of 4
                    // means 9 bytes, with the checksum computed over the first 7.
                    case 0x03: //выполнить чтение регистра  
                        {   //если данные ещё не пришли, повторить процедуру заново
                            // An incomplete frame just leaves the switch. Nothing is signalled,
                            // and the next DataReceived event adds more bytes and checks again.
                            if (temp.Length < 3 || temp.Length < temp[2] + 5)
                                break;
                            //иначе данные пришли в полном объёме
                            byte count = temp[2];

                            byte[] _temp = new byte[count + 3];
                            for (int i = 0; i < count + 3; i++) //скопировать команду запроса
                                _temp[i] = temp[i];

                            //проверить контрольную сумму
                            byte[] crc = GetCRC(_temp);

                            //если контрольные суммы сошлись, то записать в глобальный буфер
                            if (temp[count + 3] == crc[0] && temp[count + 4] == crc[1])
                            {
                                bool bufferLockTaken = false;
                                try
                                {
                                    Monitor.Enter(lockBufferRead, ref bufferLockTaken);
                                    // bufferRead is cut down to exactly one frame, so any bytes
                                    // received beyond count+5 are dropped.
                                    bufferRead = new byte[count + 5];
                                    for (int i = 0; i < count + 5; i++)
                                        bufferRead[i] = temp[i];
                                }
                                finally
                                {
                                    if (bufferLockTaken) Monitor.Exit(lockBufferRead);
                                }
                                NewAnswer.Set(); //сообщить о пришедших данных
                                return;
                            }
                            else
                                ErrorAnswer.Set(); //сообщить об ошибке

                            break;
                        }
                    // A write reply has a fixed 8-byte frame: 6 bytes of address, function,
                    // register and value or quantity, plus 2 checksum bytes.
                    case 0x06: //запись одного регистра
                    case 0x10: //запись нескольких регистров
                        {
                            if (temp.Length < 8)
                                break;

                            byte[] _temp = new byte[6];
                            for (int i = 0; i < 6; i++) //скопировать команду запроса
                                _temp[i] = temp[i];

                            //проверить контрольную сумму
                            byte[] crc = GetCRC(_temp);

                            //если контрольные суммы сошлись
                            if (temp[6] == crc[0] && temp[7] == crc[1])
                            { 
                                //записать в глобальный буффер
                                bool bufferLockTaken = false;
                                try
                                {
                                    Monitor.Enter(lockBufferRead, ref bufferLockTaken);
                                    bufferRead = new byte[8];
                                    for (int i = 0; i < 8; ++i)
                                        bufferRead[i] = temp[i];
                                }
                                finally
                                {
                                    if (bufferLockTaken) Monitor.Exit(lockBufferRead);
                                }
                                NewAnswer.Set();    //сообщить о пришедших данных
                                return;
                            }
                            else
                                ErrorAnswer.Set(); //сообщить об ошибке
                            break;
                        }
                    default:
                        {
                            // A set high bit in the function code marks an exception reply:
                            // address, function, one exception code and 2 checksum bytes, 5 bytes
                            // in all. It is passed to the caller through NewAnswer as a normal
                            // reply.
                            if ((temp[1] & 0x80) == 0x80) //если была ошибка
                            { 
                                //если данные ещё не пришли, повторить процедуру заново
                                if (temp.Length >= 5)
                                {
                                    byte[] _temp = new byte[3];
                                    for (int i = 0; i < 3; i++) //скопировать команду запроса
                                        _temp[i] = temp[i];

                                    //проверить контрольную сумму
                                    byte[] crc = GetCRC(_temp);
                                    //если контрольные суммы сошлись
                                    if (temp[3] == crc[0] && temp[4] == crc[1])
                                    {
                                        bool bufferLockTaken = false;
                                        //записать в глобальный буффер
                                        try
                                        {
                                            Monitor.Enter(lockBufferRead, ref bufferLockTaken);
                                            bufferRead = new byte[5];
                                            for (int i = 0; i < 5; ++i)
                                                bufferRead[i] = temp[i];
                                        }
                                        finally
                                        {
                                            if (bufferLockTaken) Monitor.Exit(lockBufferRead);
                                        }

                                        //сообщить о пришедших данных
                                        NewAnswer.Set();
                                        return;
                                    }
                                    else
                                        ErrorAnswer.Set(); //сообщить об ошибке
                                }
                            }
                            else    //иная ошибка
                                ErrorAnswer.Set();
                            // Any other function code without the high bit set is signalled as an
                            // error as soon as 2 bytes are present.
                            break;
                        }
                }
            }
            #endregion

            return;
        }

        //функция отправки данных по последовательному порту
        public static int DataSendPort(byte[] message, out byte[] response) 
        {
            bool lockTaken = false;
            try
            {
                // The port lock is held for the whole exchange, so requests from different threads
                // are sent one at a time and each waits for its own reply.
                Monitor.Enter(lockSerialPort, ref lockTaken);
            

                // The order matters. WaitAny reports the lowest signalled index, so a cancel
                // through Main.ThreadExit wins over a reply that arrives at the same moment.
                System.Threading.ManualResetEvent[] hands = new System.Threading.ManualResetEvent[3] { Main.ThreadExit, NewAnswer, ErrorAnswer };
                response= new byte[1];

                // The events are reset and the buffer cleared before writing. Doing this after the
                // write could wipe out a reply that had already started to arrive.
                NewAnswer.Reset();  //сбросить событие
                ErrorAnswer.Reset();    //сбросить событие

                bool bufferLockTaken = false;
                try
                {
                    Monitor.Enter(lockBufferRead, ref bufferLockTaken);
                    bufferRead = null;  //очистить буфер приёма от последовательного порта
                }
                finally
                {
                    if (bufferLockTaken) Monitor.Exit(lockBufferRead);
                }

                #region отправить закрос
                try
                {
                    serialPort.Write(
                                    message,    //буффер отсылаемых данных по последовательному порту
                                    0,                //начинать отсылать данные с начала буффера
                                    message.Length    //количество отсылаемых данных
                                    );
                }
                catch
                {
                    return 1; //передать функции вызвавшей данную функцию код ошибки "не удалось заслать данные в последоват. порт"
                }
                #endregion

                #region ожидать поступления ответа
                // On timeout WaitAny returns WaitHandle.WaitTimeout, which falls into the last
                // else branch and gives code 4.
                int index = System.Threading.WaitHandle.WaitAny(hands, TimeSpan.FromSeconds(1));
                
                if (index == 0) //отмена операции пользователем
                    return 3;   //прервать процедуру записи блока (по причине отмены операции пользователем)
                else
                    if (index == 1) //1) если данные были получены - последовательный порт обработал блок команду полностью
                    {   
                        NewAnswer.Reset();  //сбросить событие
                        bool responseLockTaken = false;
                        try
                        {
                            Monitor.Enter(lockBufferRead, ref responseLockTaken);
                            try
                            {
                                //обработать полученные данного
                                response= new byte[bufferRead.Length];
                                for (int i = 0; i < bufferRead.Length; ++i)
                                    response[i] = bufferRead[i];
                            }
                            catch
                            {
                                // This return still runs the finally blocks, so both locks are
                                // released.
                                return 5; //закончить процедуру чтения блока с ошибкой буфера
                            }
                        }
                        finally
                        {
                            if (responseLockTaken) Monitor.Exit(lockBufferRead);
                        }

                        return 0; //операция чтения выполнена удачно
                    }
                    else
                        if (index == 2) //2) ответ не соответствует синтаксису команды или контрольной сумме
                        {
                            ErrorAnswer.Reset();
                            return 2; //сообщить о неверном пришедшем блоке данных
                        }
                        else //3) таймаут, пришедшие данные не были обработаны в последовательном порте в течении тайм-аута
                            return 4; //сообщить по причине тайм-аута
                #endregion
            }
            finally
            { 
                if (lockTaken)
                    Monitor.Exit(lockSerialPort);
            }
        }

        //функция чтения нескольких регисторв
        //addressSl - адрес SL устройства, addressReg - адрес регистра, countReg - сколько регистров считать
        public static byte[] READ_HOLDING_REGISTERS(byte addressSl, uint addressReg, uint countReg)
        {
            byte[] temp = new byte[6];  //для формирования MAC запроса
            byte[] message = new byte[8]; //сформировать команду запроса

            temp[0] = addressSl; //адрес SL устроства
            temp[1] = 0x03; //код чтения регистров HOLDING REGISTERS
            temp[2] = (byte)((addressReg & 0xFF00) >> 8); //СТАРШИЙ БАЙТ начального адреса регистра                        
            temp[3] = (byte)(addressReg & 0x00FF); //МЛАДШИЙ БАЙТ  начального адреса регистра

            temp[4] = (byte)((countReg & 0xFF00) >> 8); //СТАРШИЙ БАЙТ количества регистров
            temp[5] = (byte)(countReg & 0x00FF);//МЛАДШИЙ БАЙТ  количества регистров

            //рассчитать контрольную сумму запроса
            byte[] crc = GetCRC(temp);

            for (int i = 0; i < message.Length - 2; i++) //скопировать команду запроса
                message[i] = temp[i];

            message[6] = crc[0];
            message[7] = crc[1];

            return message;
        }
        //функция записи конкретного регистра
        //addressSl - адрес SL устройства, addressReg - адрес регистра, массив из 2 байт данных
        public static byte[] FORCE_SINGLE_REGISTER(byte addressSl, uint addressReg, byte[] data)
        {
            byte[] temp = new byte[6];  //для формирования MAC запроса
            byte[] message = new byte[8]; //сформировать команду запроса

            temp[0] = addressSl; //адрес SL устроства
            temp[1] = 0x06; //код записи в конкретный регистр FORCE SINGLE REGISTER

            temp[2] = (byte)((addressReg & 0xFF00) >> 8); //СТАРШИЙ БАЙТ адреса регистра                        
            temp[3] = (byte)(addressReg & 0x00FF); //МЛАДШИЙ БАЙТ  адреса регистра

            temp[4] = data[0];//СТАРШИЙ БАЙТ данных
            temp[5] = data[1];//МЛАДШИЙ БАЙТ  данных

            //рассчитать контрольную сумму запроса
            byte[] crc = GetCRC(temp);

            for (int i = 0; i < 6; i++) //скопировать команду запроса
                message[i] = temp[i];

            message[6] = crc[0];
            message[7] = crc[1];

            return message;
        }
        //функция записи нескольких регистров
        //addressSl - адрес SL устройства, addressReg - адрес начального регистра, countReg кол-во записываемых регистров, data данные для записи
        public static byte[] PRESET_MULTIPLE_REGISTERS(byte addressSl, uint addressReg, uint countReg, byte[] data)
        {
            byte[] temp = new byte[7 + data.Length];  //для формирования MAC запроса
            byte[] message = new byte[9 + data.Length]; //сформировать команду запроса

            temp[0] = addressSl; //адрес SL устроства
            temp[1] = 0x10; //код записи в сразу несколько регистров PRESET MULTIPLE REGISTERS

            temp[2] = (byte)((addressReg & 0xFF00) >> 8); //СТАРШИЙ БАЙТ адреса регистра                        
            temp[3] = (byte)(addressReg & 0x00FF); //МЛАДШИЙ БАЙТ  адреса регистра

            temp[4] = (byte)((countReg & 0xFF00) >> 8); //СТАРШИЙ БАЙТ кол-ва записываемых регистров                        
            temp[5] = (byte)(countReg & 0x00FF); //МЛАДШИЙ БАЙТ кол-ва записываемых регистров

            // The byte count is cast to a byte, so only data.Length values up to 255 are
            // represented correctly. countReg is not checked against data.Length.
            temp[6] = (byte)(data.Length);//КОЛИЧЕСТВО записываемых байт

            for(int i=0; i<data.Length; i++)
                temp[i+7] = data[i];    //сами записываемые байты

            //рассчитать контрольную сумму запроса
            byte[] crc = GetCRC(temp);

            for (int i = 0; i < 7 + data.Length; i++) //скопировать команду запроса
                message[i] = temp[i];


            // The checksum covers all 7 + data.Length bytes before it and is placed at the end of
            // the frame.
            message[7 + data.Length] = crc[0];
            message[8 + data.Length] = crc[1];

            return message;
        }
    }
}
