/*
 * Starts the Windows Forms application by running Form1 as the main window on an STA thread, and
 * declares a program-wide callback slot that takes an object array.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace GALVONEX
{
    public static class CallBackInterface
    {
        //---------------------------------------------------------------------------------------
        // CallBack интерфейс для Invoke  данных.
        //
        // Параметры:
        //         -- object[] data.     // Массив с данными.
        //
        //---------------------------------------------------------------------------------------
        public delegate void callBackEvent(object[] data);
        /// <summary>
        /// A single static slot shared by the whole program. It is null until something assigns it,
        /// and invoking a null delegate throws.
        /// </summary>
        public static callBackEvent callBackEventHandler;
    }

    static class Program
    {
        //---------------------------------------------------------------------------------------
        // Точка входа: главное окно программы.
        //---------------------------------------------------------------------------------------
        [STAThread]
        static void Main()
        {
            // Visual styles and the text-rendering default must be set before any window is
            // created, so both calls come before Run.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
