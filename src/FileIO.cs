/*
 * Reads and writes the program's settings file, saves one channel's measured values as a text file
 * or as an .xls filled from a template, writes a log file and empties a temporary folder, each on
 * its own background thread. The public starter methods and thread entry points call private
 * workers that return a bool or a numeric code, and the thread method turns that result into a
 * message box or a log line through Form1. Each kind of operation has a ManualResetEvent that is
 * reset while it runs and set when it ends, and the Stop methods wait on those events with a
 * timeout. Settings reads and writes are serialized by one lock. A successful or defaulted
 * settings read is published to Main, to the three Graphics channel structs and to the UI thread.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace GALVONEX
{
    /// <summary>
    /// All members are static, so the events and the settings lock are shared by every caller in
    /// the process.
    /// </summary>
    public static class FileIO
    {


        #region Объявление глобальных переменных

        /// <summary>
        /// One channel-save job, passed boxed as the thread argument to SaveChannelDataTXTThread or
        /// SaveChannelDataXLSThread.
        /// </summary>
        public struct SaveChannelDataStruct
        {
            /// <summary>
            /// Final destination of the saved file; the TXT save overwrites it, while the XLS save
            /// moves a finished temporary copy there.
            /// </summary>
            public string FilePath;
            /// <summary>
            /// Zero-based, 0 to 2; it selects the channel's event, its name source and, for XLS,
            /// its template. Any other value touches no event.
            /// </summary>
            public int ChannelNumber;
            /// <summary>
            /// One value per output row; its length sets how many rows are written.
            /// </summary>
            public double[] ValueChannel;
            /// <summary>
            /// Time text for each value at the same index, so it must be at least as long as
            /// ValueChannel.
            /// </summary>
            public string[] TimeArray;
            /// <summary>
            /// Unit text written into the TXT header and into every XLS row.
            /// </summary>
            public string NameValue;
        }


        /// <summary>
        /// One log-save job for WriteLogFileThread; each element of Data becomes one line of the
        /// file at FilePath.
        /// </summary>
        public struct WriteLogFileStruct
        {
            public string FilePath;
            public string[] Data;
        }


        /// <summary>
        /// Signalled means the matching operation is idle. They start signalled so the Stop methods
        /// pass at once when nothing was ever started.
        /// </summary>
        public static ManualResetEvent WriteLogFileThreadClose = new ManualResetEvent(true);
        public static ManualResetEvent WriteSettingFileThreadClose = new ManualResetEvent(true);
        public static ManualResetEvent ReadSettingFileThreadClose = new ManualResetEvent(true);
        public static ManualResetEvent ClearTempDirectoryThreadClose = new ManualResetEvent(true);
        public static ManualResetEvent SaveChannel1DataXLSThreadClose = new ManualResetEvent(true);
        public static ManualResetEvent SaveChannel1DataTXTThreadClose = new ManualResetEvent(true);
        public static ManualResetEvent SaveChannel2DataXLSThreadClose = new ManualResetEvent(true);
        public static ManualResetEvent SaveChannel2DataTXTThreadClose = new ManualResetEvent(true);
        public static ManualResetEvent SaveChannel3DataXLSThreadClose = new ManualResetEvent(true);
        public static ManualResetEvent SaveChannel3DataTXTThreadClose = new ManualResetEvent(true);
        /// <summary>
        /// Serializes WriteSettingFile and ReadSettingFile, which run on different threads, so a
        /// read in this process never sees settings.dat half-written.
        /// </summary>
        private static object lockSettingFile = new object();

        #endregion
        #region Объявление внутренних функций

        /// <summary>
        /// Folds every character of every line into one int with XOR, then shifts it. Example: a
        /// single line "AB" gives 65 ^ 66 = 3, and 3 &gt;&gt; 2 = 0.
        /// </summary>
        private static int GetCRC(string[] data)
        {
            int crc = 0;
            for (int i = 0; i < data.Length; i++)
            {
                for (int j = 0; j < data[i].Length; j++)
                {
                    // Each char is widened to int. Because XOR does not depend on order, the
                    // result depends only on which character codes occur an odd number of times.
                    crc = crc ^ data[i][j];
                }
            }
            // Dropping the low two bits means the stored value fits in a smaller range; for text
            // made only of codes below 128 the result is 0 to 31.
            return crc >> 2;
        }

        #endregion
        //*****************************
        // Внешние функции
        //*****************************
        #region Функции остановки потоков

        // Функция отвечает за остановку работы потоков работы с настройками:
        // в случае возращения true - все потоки завершены
        // в случае возращения false - какой-то из потоков не завершен
        public static bool StopSettingThread(TimeSpan timeSpan)
        {
            // The && chain waits on the events one after another and stops at the first timeout,
            // so the call can take up to three times timeSpan.
            if ((WriteSettingFileThreadClose.WaitOne(timeSpan)) && (ReadSettingFileThreadClose.WaitOne(timeSpan)) && (ClearTempDirectoryThreadClose.WaitOne(timeSpan)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        // Функция отвечает за остановку работы потоков сохранения существующих данных:
        // в случае возращения true - все потоки завершены
        // в случае возращения false - какой-то из потоков не завершен
        public static bool StopSaveFileThread(TimeSpan timeSpan)
        {
            // Seven waits in sequence, so the worst case is seven times timeSpan; a false result
            // does not say which operation is still running.
            if (WriteLogFileThreadClose.WaitOne(timeSpan) &&
                SaveChannel1DataTXTThreadClose.WaitOne(timeSpan) &&
                SaveChannel1DataXLSThreadClose.WaitOne(timeSpan) &&
                SaveChannel2DataTXTThreadClose.WaitOne(timeSpan) &&
                SaveChannel2DataXLSThreadClose.WaitOne(timeSpan) &&
                SaveChannel3DataTXTThreadClose.WaitOne(timeSpan) &&
                SaveChannel3DataXLSThreadClose.WaitOne(timeSpan))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion


        #region Функции записи/чтения настроек программы

        // Функция запускает поток для записи объекта с настройками программы в файл
        public static void WriteSettingFileFunc(Main.ApplicationSettingStruct applicationSettingStruct)
        {
            // A background thread, so an unfinished write does not keep the process alive at exit;
            // StopSettingThread is how the caller waits for it. The event is reset before the
            // thread starts, so that wait cannot pass a write that is started but not yet running.
            WriteSettingFileThreadClose.Reset();
            Thread writeSettingFileThread = new Thread(WriteSettingFileThread)
            {
                Name = "WriteSettingFileThread",
                IsBackground = true,
            };
            // Boxing copies the struct's fields, but any arrays inside it stay shared with the
            // caller.
            writeSettingFileThread.Start(applicationSettingStruct);
        }

        #endregion
        #region Функции записи данных

        // Функция запускает поток для создания файла "*.txt" с информацией о восстановленных данных
        public static void SaveChannelDataTXTFunc(SaveChannelDataStruct saveChannelDataStruct)
        {
            // The channel's event is reset before the thread starts (the thread resets it again),
            // so StopSaveFileThread cannot pass a save that is started but not yet running.
            switch (saveChannelDataStruct.ChannelNumber)
            {
                case 0:
                    SaveChannel1DataTXTThreadClose.Reset();
                    break;
                case 1:
                    SaveChannel2DataTXTThreadClose.Reset();
                    break;
                case 2:
                    SaveChannel3DataTXTThreadClose.Reset();
                    break;
            }
            // Boxing copies the struct, but ValueChannel and TimeArray are still the caller's
            // arrays, and the thread reads them while it runs.
            Thread saveChannelDataTXTThread = new Thread(SaveChannelDataTXTThread)
            {
                IsBackground = true,
                Name = "SaveChannelDataTXTThread"
            };
            saveChannelDataTXTThread.Start(saveChannelDataStruct);
        }


        // Функция запускает поток для создания файла "*.xls" с информацией о восстановленных данных
        public static void SaveChannelDataXLSFunc(SaveChannelDataStruct saveChannelDataStruct)
        {
            // The channel's event is reset before the thread starts (the thread resets it again),
            // so StopSaveFileThread cannot pass a save that is started but not yet running.
            switch (saveChannelDataStruct.ChannelNumber)
            {
                case 0:
                    SaveChannel1DataXLSThreadClose.Reset();
                    break;
                case 1:
                    SaveChannel2DataXLSThreadClose.Reset();
                    break;
                case 2:
                    SaveChannel3DataXLSThreadClose.Reset();
                    break;
            }
            // As in the TXT starter, the thread reads the caller's arrays directly, so they must
            // not change until the save finishes.
            Thread saveChannelDataXLSThread = new Thread(SaveChannelDataXLSThread)
            {
                IsBackground = true,
                Name = "SaveChannelDataXLSThread"
            };
            saveChannelDataXLSThread.Start(saveChannelDataStruct);
        }

        #endregion
        #region Функции для отработки потоков файлового ввода\вывода


        // Функция записывает настройки программы в файл
        private static bool WriteSettingFile(Main.ApplicationSettingStruct applicationSettingStruct)
        {
            // Fixed 28-line layout that ReadSettingFile checks index by index: section labels at
            // 0, 4, 7, 10 and 26, and the checksum at 27. Adding or moving a line requires
            // changing both methods together.
            string[] dataSetting =
                {
                "Connect setting:",
                applicationSettingStruct.PortName,
                applicationSettingStruct.BaudRate.ToString(CultureInfo.InvariantCulture),
                applicationSettingStruct.AddressSL.ToString(CultureInfo.InvariantCulture),
                "Directory:",
                applicationSettingStruct.DirectoryLogPath,
                applicationSettingStruct.DirectoryProtocolPath,
                "Save Settings:",
                (applicationSettingStruct.SaveModeFlag==true)?"1":"0",
                applicationSettingStruct.FileFormatCode.ToString(CultureInfo.InvariantCulture),
                "Channel Settings:",
                applicationSettingStruct.NameChannel[0],
                applicationSettingStruct.NameChannel[1],
                applicationSettingStruct.NameChannel[2],
                applicationSettingStruct.LineVerticalChannel[0].ToString(CultureInfo.InvariantCulture),
                applicationSettingStruct.LineVerticalChannel[1].ToString(CultureInfo.InvariantCulture),
                applicationSettingStruct.LineVerticalChannel[2].ToString(CultureInfo.InvariantCulture),
                applicationSettingStruct.NameValueChannel[0],
                applicationSettingStruct.NameValueChannel[1],
                applicationSettingStruct.NameValueChannel[2],
                applicationSettingStruct.MaxValueChannel[0].ToString(CultureInfo.InvariantCulture),
                applicationSettingStruct.MaxValueChannel[1].ToString(CultureInfo.InvariantCulture),
                applicationSettingStruct.MaxValueChannel[2].ToString(CultureInfo.InvariantCulture),
                applicationSettingStruct.MinValueChannel[0].ToString(CultureInfo.InvariantCulture),
                applicationSettingStruct.MinValueChannel[1].ToString(CultureInfo.InvariantCulture),
                applicationSettingStruct.MinValueChannel[2].ToString(CultureInfo.InvariantCulture),
                "CRC:",
                ""
            };
            // The checksum covers the first 27 lines, labels included, but not its own slot. This
            // mirrors the check in ReadSettingFile.
            string[] checkData = new string[27];
            for (int checkDataIndex = 0; checkDataIndex < 27; checkDataIndex++)
            {
                checkData[checkDataIndex] = dataSetting[checkDataIndex];
            }
            // The empty placeholder at index 27 is replaced with the checksum text before anything
            // is written.
            dataSetting[27] = GetCRC(checkData).ToString(CultureInfo.InvariantCulture);
            lock (lockSettingFile)
            {
                try
                {
                    // FileMode.Create truncates any previous file. The Data folder under the base
                    // directory must already exist, or the exception is caught and false is
                    // returned.
                    FileStream fileStream = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "Data\\settings.dat", FileMode.Create, FileAccess.Write);
                    using (StreamWriter streamWtriter = new StreamWriter(fileStream, Encoding.UTF8))
                    {
                        for (int i = 0; i < dataSetting.Length; i++)
                        {
                            streamWtriter.WriteLine(dataSetting[i]);
                        }
                    }
                }
                catch
                {
                    // Any failure to open or write the file is reported only as false; the callers
                    // decide whether to show a message.
                    return false;
                }
            }
            return true;
        }

        // Функция читает настройки программы из файла
        private static int ReadSettingFile(out Main.ApplicationSettingStruct applicationSettingStruct)
        {
            // The out parameter is assigned before any return, so failing paths hand back a struct
            // that is partly filled or empty. ReadSettingFileThread overwrites every field this
            // method fills.
            applicationSettingStruct = new Main.ApplicationSettingStruct();
            string[] readSettingData;
            lock (lockSettingFile)
            {
                try
                {
                    // The read is done under the same lock as WriteSettingFile. Code 1 means the
                    // file could not be read at all, for example when it is missing.
                    readSettingData = File.ReadAllLines(AppDomain.CurrentDomain.BaseDirectory + "Data\\settings.dat", Encoding.UTF8);
                }
                catch
                {
                    return 1;
                }
            }
            // The file must have exactly 28 lines. ReadAllLines does not yield an extra empty line
            // for the final newline that WriteLine adds, so a file written by WriteSettingFile
            // reads back as 28.
            if (readSettingData.Length == 28)
            {
                // A wrong label at any of the five fixed positions counts as a structure error
                // (code 2), not a value error.
                if ((readSettingData[0] != "Connect setting:") || (readSettingData[4] != "Directory:") || (readSettingData[7] != "Save Settings:") || (readSettingData[10] != "Channel Settings:") || (readSettingData[26] != "CRC:"))
                {
                    return 2;
                }
                else
                {
                    string[] checkData = new string[27];
                    for (int crcCheckIndex = 0; crcCheckIndex < 27; crcCheckIndex++)
                    {
                        checkData[crcCheckIndex] = readSettingData[crcCheckIndex];
                    }
                    // Recomputes the checksum over the same 27 lines the writer used, so any edit
                    // to those lines that changes the XOR result is rejected.
                    int curCRC = GetCRC(checkData);
                    int fileCRC;
                    try
                    {
                        // A checksum line that does not parse as an int is treated the same as a
                        // mismatch: code 2.
                        fileCRC = int.Parse(readSettingData[27], CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        return 2;
                    }
                    if (fileCRC != curCRC)
                    {
                        return 2;
                    }
                }
            }
            else
            {
                return 2;
            }
            // From here, any parse failure or out-of-range value throws inside this try and
            // becomes code 3.
            try
            {
                applicationSettingStruct.PortName = readSettingData[1];

                // byte.Parse already fails for text outside 0 to 255. After that, only 0 to 6 is
                // accepted.
                applicationSettingStruct.BaudRate = byte.Parse(readSettingData[2], CultureInfo.InvariantCulture);
                if ((applicationSettingStruct.BaudRate < 0) || (applicationSettingStruct.BaudRate > 6))
                {
                    throw new Exception();
                }
                // Zero is rejected, so the accepted addresses are 1 to 255.
                applicationSettingStruct.AddressSL = byte.Parse(readSettingData[3], CultureInfo.InvariantCulture);
                if ((applicationSettingStruct.AddressSL < 1) || (applicationSettingStruct.AddressSL > 255))
                {
                    throw new Exception();
                }
                // A directory that no longer exists is not an error; it falls back to the Log
                // folder under the base directory, and the protocol path below falls back to
                // Result in the same way.
                if (Directory.Exists(readSettingData[5]))
                {
                    applicationSettingStruct.DirectoryLogPath = readSettingData[5];
                }
                else
                {
                    applicationSettingStruct.DirectoryLogPath = AppDomain.CurrentDomain.BaseDirectory + "Log\\";
                }
                if (Directory.Exists(readSettingData[6]))
                {
                    applicationSettingStruct.DirectoryProtocolPath = readSettingData[6];
                }
                else
                {
                    applicationSettingStruct.DirectoryProtocolPath = AppDomain.CurrentDomain.BaseDirectory + "Result\\";
                }
                // Only the exact text "1" enables the flag; any other content, including "true",
                // reads as false.
                if (readSettingData[8] == "1")
                {
                    applicationSettingStruct.SaveModeFlag = true;
                }
                else
                {
                    applicationSettingStruct.SaveModeFlag = false;
                }
                // The format code only has to parse as a byte; its value is not range-checked
                // here.
                applicationSettingStruct.FileFormatCode = byte.Parse(readSettingData[9], CultureInfo.InvariantCulture);
                applicationSettingStruct.NameChannel = new string[3];
                applicationSettingStruct.LineVerticalChannel = new int[3];
                applicationSettingStruct.NameValueChannel = new string[3];
                applicationSettingStruct.MaxValueChannel = new double[3];
                applicationSettingStruct.MinValueChannel = new double[3];
                // Each per-channel block is three lines long. For i = 2 the name is at 13, the
                // line setting at 16, the unit at 19, the maximum at 22 and the minimum at 25.
                for (int i = 0; i < 3; i++)
                {

                    applicationSettingStruct.NameChannel[i] = readSettingData[i + 11];
                    applicationSettingStruct.LineVerticalChannel[i] = int.Parse(readSettingData[i + 14], CultureInfo.InvariantCulture);
                    // Only 10, 20 or 30 is accepted; any other number gives code 3.
                    if ((applicationSettingStruct.LineVerticalChannel[i] != 10) && (applicationSettingStruct.LineVerticalChannel[i] != 20) && (applicationSettingStruct.LineVerticalChannel[i] != 30))
                    {
                        throw new Exception();
                    }

                    applicationSettingStruct.NameValueChannel[i] = readSettingData[i + 17];
                    // Maximum and minimum are parsed with the invariant culture used by the
                    // writer, so a '.' separator reads back on any locale; they are not compared
                    // with each other.
                    applicationSettingStruct.MaxValueChannel[i] = double.Parse(readSettingData[i + 20], CultureInfo.InvariantCulture);
                    applicationSettingStruct.MinValueChannel[i] = double.Parse(readSettingData[i + 23], CultureInfo.InvariantCulture);
                }

            }
            catch
            {
                return 3;
            }
            return 0;
        }


        // Функция сохраняет считанные данные в бинарном файле "*.xls"
        private static int SaveChannelDataXLS(SaveChannelDataStruct saveChannelDataStruct)
        {
            // Stays empty when ChannelNumber is outside 0 to 2. The later FileStream on an empty
            // path then fails, and code 2 is returned.
            string copyFileName = string.Empty;
            // One DateTime value is read once, so every part of the name comes from the same
            // instant.
            DateTime dateTime = DateTime.Now;
            try
            {
                switch (saveChannelDataStruct.ChannelNumber)
                {
                    case 0:
                        // The name has the form tempChN__HH-mm-ss__dd-MM-yyyy.xls. Two saves of
                        // the same channel within one second produce the same name; File.Copy does
                        // not overwrite, so the second save returns code 1.
                        copyFileName = AppDomain.CurrentDomain.BaseDirectory + "Data\\Temp\\tempCh1__" + dateTime.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + dateTime.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + dateTime.Second.ToString("00", CultureInfo.InvariantCulture) + "__" + dateTime.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + dateTime.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + dateTime.Year.ToString("0000", CultureInfo.InvariantCulture) + ".xls";
                        // Each channel has its own template in Data, and the template itself is
                        // never modified; only the copy in Data\Temp is filled.
                        File.Copy(AppDomain.CurrentDomain.BaseDirectory + "Data\\baseCh1.xls", copyFileName);
                        break;
                    case 1:
                        copyFileName = AppDomain.CurrentDomain.BaseDirectory + "Data\\Temp\\tempCh2__" + dateTime.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + dateTime.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + dateTime.Second.ToString("00", CultureInfo.InvariantCulture) + "__" + dateTime.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + dateTime.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + dateTime.Year.ToString("0000", CultureInfo.InvariantCulture) + ".xls";
                        File.Copy(AppDomain.CurrentDomain.BaseDirectory + "Data\\baseCh2.xls", copyFileName);
                        break;
                    case 2:
                        copyFileName = AppDomain.CurrentDomain.BaseDirectory + "Data\\Temp\\tempCh3__" + dateTime.Hour.ToString("00", CultureInfo.InvariantCulture) + "-" + dateTime.Minute.ToString("00", CultureInfo.InvariantCulture) + "-" + dateTime.Second.ToString("00", CultureInfo.InvariantCulture) + "__" + dateTime.Day.ToString("00", CultureInfo.InvariantCulture) + "-" + dateTime.Month.ToString("00", CultureInfo.InvariantCulture) + "-" + dateTime.Year.ToString("0000", CultureInfo.InvariantCulture) + ".xls";
                        File.Copy(AppDomain.CurrentDomain.BaseDirectory + "Data\\baseCh3.xls", copyFileName);
                        break;
                }
            }
            catch
            {
                return 1;
            }
            HSSFWorkbook hssfworkbook;
            ISheet sheet;
            try
            {
                // The copy is read fully into the workbook and its stream closed, so the same path
                // can be reopened below with FileMode.Create.
                FileStream file = new FileStream(copyFileName, FileMode.Open, FileAccess.Read);
                hssfworkbook = new HSSFWorkbook(file);
                file.Close();

                // The sheet is looked up by its exact name in the template. If it is missing, the
                // lookup gives null and the exception becomes code 2.
                sheet = hssfworkbook.GetSheet("Лист1");
                // Row 0 is left untouched and data starts at row 1. For example, i = 0 fills row 1
                // with index 0, the value, the unit and the time. The template must already
                // contain those rows and the four cells, or the call fails with code 2.
                for (int i = 0; i < saveChannelDataStruct.ValueChannel.Length; i++)
                {
                    sheet.GetRow(i + 1).GetCell(0).SetCellValue(i);
                    sheet.GetRow(i + 1).GetCell(1).SetCellValue(saveChannelDataStruct.ValueChannel[i]);
                    sheet.GetRow(i + 1).GetCell(2).SetCellValue(saveChannelDataStruct.NameValue);
                    sheet.GetRow(i + 1).GetCell(3).SetCellValue(saveChannelDataStruct.TimeArray[i]);
                }
                // FileMode.Create overwrites the temporary copy with the filled workbook.
                using (file = new FileStream(copyFileName, FileMode.Create))
                {
                    hssfworkbook.Write(file);
                }
            }
            catch
            {
                return 2;
            }
            try
            {
                // Moving happens only after the workbook is complete, so the destination never
                // holds a partly written file. File.Move does not overwrite, so an existing
                // destination gives IOException and code 5. After any failure here, the filled
                // copy stays in Data\Temp until ClearTempDirectoryThread removes it.
                File.Move(copyFileName, saveChannelDataStruct.FilePath);
            }
            catch (PathTooLongException)
            {
                return 3;
            }
            catch (DirectoryNotFoundException)
            {
                return 4;
            }
            catch (IOException)
            {
                return 5;
            }
            catch (ArgumentException)
            {
                return 6;
            }
            catch (UnauthorizedAccessException)
            {
                return 7;
            }
            catch
            {
                return 8;
            }
            return 0;
        }
        // Функция сохраняет считанные данные в текстовом файле "*.txt"
        private static bool SaveChannelDataTXT(SaveChannelDataStruct saveChannelDataStruct)
        {
            try
            {
                // FileMode.Create overwrites an existing file at the destination without asking.
                FileStream fileStream = new FileStream(saveChannelDataStruct.FilePath, FileMode.Create, FileAccess.Write);
                // The writer closes the file on every path, so a failed write does not leave it
                // open and locked.
                using (StreamWriter streamWtriter = new StreamWriter(fileStream, Encoding.UTF8))
                {
                    // The header names the file's own channel (ChannelNumber is zero-based) and its
                    // unit.
                    streamWtriter.WriteLine("Время       |Канал " + (saveChannelDataStruct.ChannelNumber + 1).ToString(CultureInfo.InvariantCulture) + " (" + saveChannelDataStruct.NameValue + ")");
                    for (int i = 0; i < saveChannelDataStruct.ValueChannel.Length; i++)
                    {
                        // Times are right-aligned in 12 characters and values in 10, with three
                        // decimals and a '.' separator. For example, 4.5 becomes "     4.500".
                        // Longer text is not cut, so columns shift, and a TimeArray shorter than
                        // ValueChannel makes the method return false.
                        streamWtriter.WriteLine("{0,12}|{1,10}", saveChannelDataStruct.TimeArray[i], saveChannelDataStruct.ValueChannel[i].ToString("F3", CultureInfo.InvariantCulture));
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        #endregion


        #region Функции, отрабатывающие в потоках

        // Функция отвечает за сохранение информации в лог-файл
        public static void WriteLogFileThread(object obj)
        {
            // Unlike the other operations, the event is reset only here, inside the thread itself.
            WriteLogFileThreadClose.Reset();
            WriteLogFileStruct writeLogFileStruct = (WriteLogFileStruct)obj;
            try
            {
                // The log file is overwritten, not appended to.
                FileStream fileStream = new FileStream(writeLogFileStruct.FilePath, FileMode.Create, FileAccess.Write);
                using (StreamWriter streamWtriter = new StreamWriter(fileStream, Encoding.UTF8))
                {
                    // i holds the array length and j is the index, so each line is written once,
                    // in order.
                    for (int i = writeLogFileStruct.Data.Length, j = 0; j < i; j++)
                    {
                        streamWtriter.WriteLine(writeLogFileStruct.Data[j]);
                    }
                }
                Form1.SelfRefForm1.MessageBoxShowFunc("Лог работы программы успешно сохранен в файле: " + writeLogFileStruct.FilePath, "Внимание", System.Windows.Forms.MessageBoxButtons.OK);
                // The event is set on the success path here and again in the catch, so
                // StopSaveFileThread can pass after either outcome.
                WriteLogFileThreadClose.Set();
            }
            catch
            {
                Form1.SelfRefForm1.MessageBoxShowFunc("Ошибка сохранения лога работы программы", "Внимание", System.Windows.Forms.MessageBoxButtons.OK);
                WriteLogFileThreadClose.Set();
            }
        }


        // Функция отвечает за запись настроек программы в файл
        public static void WriteSettingFileThread(object obj)
        {
            // Already reset by WriteSettingFileFunc. Resetting again keeps the event correct if
            // the thread is started some other way.
            WriteSettingFileThreadClose.Reset();
            if (!WriteSettingFile((Main.ApplicationSettingStruct)obj))
            {
                Form1.SelfRefForm1.MessageBoxShowFunc("Ошибка сохранения настроек программы", "Внимание", System.Windows.Forms.MessageBoxButtons.OK);
            }
            // Set after both success and failure, because WriteSettingFile reports errors as false
            // rather than throwing.
            WriteSettingFileThreadClose.Set();
        }


        // Функция отвечает за чтение настроек программы из файла
        public static void ReadSettingFileThread()
        {
            // StopSettingThread waits on this event, so it stays reset until the whole publish
            // sequence below, including the UI call, has finished.
            ReadSettingFileThreadClose.Reset();
            Main.ApplicationSettingStruct readApplicationSettingStruct;
            // Code 0 means success, and codes 1 to 3 mean read failure, bad structure or a bad
            // value. Each nonzero code shows its own message and then takes the default path
            // below.
            int result = ReadSettingFile(out readApplicationSettingStruct);
            switch (result)
            {
                case 1:
                    Form1.SelfRefForm1.MessageBoxShowFunc("Ошибка чтения файла настроек программы, будут использованы значения настроек по умолчанию", "Внимание", System.Windows.Forms.MessageBoxButtons.OK);
                    break;
                case 2:
                    Form1.SelfRefForm1.MessageBoxShowFunc("Обнаружено нарушение структуры файла настроек программы, будут использованы значения настроек по умолчанию", "Внимание", System.Windows.Forms.MessageBoxButtons.OK);
                    break;
                case 3:
                    Form1.SelfRefForm1.MessageBoxShowFunc("Обнаружено некорректное значение в файле настроек программы, будут использованы значения настроек по умолчанию", "Внимание", System.Windows.Forms.MessageBoxButtons.OK);
                    break;
            }
            // The defaults replace every field that ReadSettingFile fills. They also pass its
            // checks (BaudRate 3, address 1, line setting 10), so the file rewritten below reads
            // back without errors.
            if (result != 0)
            {

                readApplicationSettingStruct.PortName = string.Empty;
                readApplicationSettingStruct.BaudRate = 3;
                readApplicationSettingStruct.AddressSL = 1;
                readApplicationSettingStruct.DirectoryLogPath = AppDomain.CurrentDomain.BaseDirectory + "Log\\";
                readApplicationSettingStruct.DirectoryProtocolPath = AppDomain.CurrentDomain.BaseDirectory + "Result\\";
                readApplicationSettingStruct.SaveModeFlag = true;
                readApplicationSettingStruct.FileFormatCode = 0;
                readApplicationSettingStruct.NameChannel = new string[3];
                readApplicationSettingStruct.LineVerticalChannel = new int[3];
                readApplicationSettingStruct.NameValueChannel = new string[3];
                readApplicationSettingStruct.MaxValueChannel = new double[3];
                readApplicationSettingStruct.MinValueChannel = new double[3];
                for (int i = 0; i < 3; i++)
                {
                    readApplicationSettingStruct.NameChannel[i] = "Канал " + (i + 1).ToString(CultureInfo.InvariantCulture);
                    readApplicationSettingStruct.LineVerticalChannel[i] = 10;
                    readApplicationSettingStruct.NameValueChannel[i] = "мА";
                    readApplicationSettingStruct.MaxValueChannel[i] = 25;
                    readApplicationSettingStruct.MinValueChannel[i] = 0;
                }
                // The rewrite makes the next start find a valid file; if the rewrite fails, the
                // defaults are still used for this run.
                if (!WriteSettingFile(readApplicationSettingStruct))
                {
                    Form1.SelfRefForm1.MessageBoxShowFunc("Ошибка перезаписи файла настроек программы", "Внимание", System.Windows.Forms.MessageBoxButtons.OK);
                }
            }
            // From here, the same settings, whether read or defaulted, are published to Main and
            // to each channel's graph parameters, each under the lock that guards it.
            lock (Main.lockApplicationSettings)
            {
                Main.applicationSettingStruct = readApplicationSettingStruct;
            }
            lock (Main.lockChannel1Data)
            {
                // Index 0 goes to channel 1, index 1 to channel 2 and index 2 to channel 3,
                // matching the order in the file.
                Graphics.graphParametrCh1Struct.NameChannel = readApplicationSettingStruct.NameChannel[0];
                Graphics.graphParametrCh1Struct.LineVertical = readApplicationSettingStruct.LineVerticalChannel[0];
                Graphics.graphParametrCh1Struct.NameValue = readApplicationSettingStruct.NameValueChannel[0];
                Graphics.graphParametrCh1Struct.MaxValue = readApplicationSettingStruct.MaxValueChannel[0];
                Graphics.graphParametrCh1Struct.MinValue = readApplicationSettingStruct.MinValueChannel[0];
            }
            lock (Main.lockChannel2Data)
            {
                Graphics.graphParametrCh2Struct.NameChannel = readApplicationSettingStruct.NameChannel[1];
                Graphics.graphParametrCh2Struct.LineVertical = readApplicationSettingStruct.LineVerticalChannel[1];
                Graphics.graphParametrCh2Struct.NameValue = readApplicationSettingStruct.NameValueChannel[1];
                Graphics.graphParametrCh2Struct.MaxValue = readApplicationSettingStruct.MaxValueChannel[1];
                Graphics.graphParametrCh2Struct.MinValue = readApplicationSettingStruct.MinValueChannel[1];
            }
            lock (Main.lockChannel3Data)
            {
                Graphics.graphParametrCh3Struct.NameChannel = readApplicationSettingStruct.NameChannel[2];
                Graphics.graphParametrCh3Struct.LineVertical = readApplicationSettingStruct.LineVerticalChannel[2];
                Graphics.graphParametrCh3Struct.NameValue = readApplicationSettingStruct.NameValueChannel[2];
                Graphics.graphParametrCh3Struct.MaxValue = readApplicationSettingStruct.MaxValueChannel[2];
                Graphics.graphParametrCh3Struct.MinValue = readApplicationSettingStruct.MinValueChannel[2];
            }
            Main.saveModeFlag = readApplicationSettingStruct.SaveModeFlag;
            Main.fileFormatCode = readApplicationSettingStruct.FileFormatCode;
            // ReadSettingFileInterface runs on the UI thread. The wait is limited by
            // asyncTimeSpan, so a busy UI cannot hold this thread forever; the event is set
            // whether the call finished or timed out.
            IAsyncResult asyncResult = Form1.SelfRefForm1.BeginInvoke(new Form1.ReadSettingFile_Delegate(Form1.SelfRefForm1.ReadSettingFileInterface), readApplicationSettingStruct);
            asyncResult.AsyncWaitHandle.WaitOne(Form1.SelfRefForm1.asyncTimeSpan);
            ReadSettingFileThreadClose.Set();
        }


        // Функция отвечает за запись данных канала в бинарный файл *.xls
        public static void SaveChannelDataXLSThread(object obj)
        {
            // Stays empty when ChannelNumber is outside 0 to 2. The log lines then carry no name,
            // and no event is reset or set.
            string channelName = string.Empty;
            SaveChannelDataStruct saveChannelDataStruct = (SaveChannelDataStruct)obj;
            switch (saveChannelDataStruct.ChannelNumber)
            {
                case 0:
                    SaveChannel1DataXLSThreadClose.Reset();
                    // The name is read under the same lock ReadSettingFileThread uses when it
                    // writes it, so a concurrent settings load is not seen half-applied.
                    lock (Main.lockChannel1Data)
                    {
                        channelName = Graphics.graphParametrCh1Struct.NameChannel;
                    }
                    break;
                case 1:
                    SaveChannel2DataXLSThreadClose.Reset();
                    lock (Main.lockChannel2Data)
                    {
                        channelName = Graphics.graphParametrCh2Struct.NameChannel;
                    }
                    break;
                case 2:
                    SaveChannel3DataXLSThreadClose.Reset();
                    lock (Main.lockChannel3Data)
                    {
                        channelName = Graphics.graphParametrCh3Struct.NameChannel;
                    }
                    break;

            }
            Form1.SelfRefForm1.OutInLog(" " + channelName + ": старт операции сохранения считанных данных");
            // Each code from SaveChannelDataXLS gets its own log text. Code 5 is worded as an
            // existing file, although any other IOException from the move also lands there.
            switch (SaveChannelDataXLS(saveChannelDataStruct))
            {
                case 0:
                    Form1.SelfRefForm1.OutInLog(" " + channelName + ": сохранение считанных данных - успешное выполнение операции");
                    break;
                case 1:
                    Form1.SelfRefForm1.OutInLog(" " + channelName + ": сохранение считанных данных - ошибка копирования файла заготовки");
                    break;
                case 2:
                    Form1.SelfRefForm1.OutInLog(" " + channelName + ": сохранение считанных данных - ошибка записи данных в файл");
                    break;
                case 3:
                    Form1.SelfRefForm1.OutInLog(" " + channelName + ": сохранение считанных данных - путь к файлу слишком длинный (более 255 символов)");
                    break;
                case 4:
                    Form1.SelfRefForm1.OutInLog(" " + channelName + ": сохранение считанных данных - указан недействительный путь");
                    break;
                case 5:
                    Form1.SelfRefForm1.OutInLog(" " + channelName + ": сохранение считанных данных - файл с указанным именем уже существует");
                    break;
                case 6:
                    Form1.SelfRefForm1.OutInLog(" " + channelName + ": сохранение считанных данных - ошибка перемещения файла заготовки");
                    break;
                case 7:
                    Form1.SelfRefForm1.OutInLog(" " + channelName + ": сохранение считанных данных - пользователь не обладает правами записи");
                    break;
                case 8:
                    Form1.SelfRefForm1.OutInLog(" " + channelName + ": сохранение считанных данных - неизвестная ошибка");
                    break;
            }
            // SaveChannelDataXLS reports failures as codes rather than exceptions, so this point
            // is reached after every outcome and the matching event is always set again.
            switch (saveChannelDataStruct.ChannelNumber)
            {
                case 0:
                    SaveChannel1DataXLSThreadClose.Set();
                    break;
                case 1:
                    SaveChannel2DataXLSThreadClose.Set();
                    break;
                case 2:
                    SaveChannel3DataXLSThreadClose.Set();
                    break;
            }
        }



        // Функция отвечает за запись данных канала в текстовый файл *.txt
        public static void SaveChannelDataTXTThread(object obj)
        {
            // Stays empty when ChannelNumber is outside 0 to 2, as in the XLS thread.
            string channelName = string.Empty;
            SaveChannelDataStruct saveChannelDataStruct = (SaveChannelDataStruct)obj;
            switch (saveChannelDataStruct.ChannelNumber)
            {
                case 0:
                    SaveChannel1DataTXTThreadClose.Reset();
                    lock (Main.lockChannel1Data)
                    {
                        channelName = Graphics.graphParametrCh1Struct.NameChannel;
                    }
                    break;
                case 1:
                    SaveChannel2DataTXTThreadClose.Reset();
                    lock (Main.lockChannel2Data)
                    {
                        channelName = Graphics.graphParametrCh2Struct.NameChannel;
                    }
                    break;
                case 2:
                    SaveChannel3DataTXTThreadClose.Reset();
                    lock (Main.lockChannel3Data)
                    {
                        channelName = Graphics.graphParametrCh3Struct.NameChannel;
                    }
                    break;

            }
            Form1.SelfRefForm1.OutInLog(" " + channelName + ": старт операции сохранения считанных данных");
            // Unlike the XLS path, the text save reports only success or failure, so the log
            // cannot tell which step failed.
            if (SaveChannelDataTXT(saveChannelDataStruct))
            {
                Form1.SelfRefForm1.OutInLog(" " + channelName + ": сохранение считанных данных - успешное выполнение операции");
            }
            else
            {
                Form1.SelfRefForm1.OutInLog(" " + channelName + ": ошибка сохранения считанных данных");
            }
            // SaveChannelDataTXT catches its own errors, so the event is set again after either
            // result.
            switch (saveChannelDataStruct.ChannelNumber)
            {
                case 0:
                    SaveChannel1DataTXTThreadClose.Set();
                    break;
                case 1:
                    SaveChannel2DataTXTThreadClose.Set();
                    break;
                case 2:
                    SaveChannel3DataTXTThreadClose.Set();
                    break;
            }
        }


        // Функция отвечает за очистку временной директории
        public static void ClearTempDirectoryThread()
        {
            ClearTempDirectoryThreadClose.Reset();
            string[] listFilePath;
            try
            {
                // Only files directly inside Data\Temp are listed. A missing folder ends the
                // thread quietly, with the event set.
                listFilePath = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "Data\\Temp\\");
            }
            catch
            {
                ClearTempDirectoryThreadClose.Set();
                return;
            }
            for (int i = 0; i < listFilePath.Length; i++)
            {
                try
                {
                    // The loop stops at the first file that cannot be deleted, for example one
                    // still open elsewhere, and the remaining files stay.
                    File.Delete(listFilePath[i]);
                }
                catch
                {
                    // Every exit path sets the event, so StopSettingThread can pass even after a
                    // partial cleanup.
                    ClearTempDirectoryThreadClose.Set();
                    return;
                }
            }
            ClearTempDirectoryThreadClose.Set();
        }

        #endregion
    }
}
