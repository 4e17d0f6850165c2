// Stand-in for the Windows serial driver's event thread (Mono never raises
// SerialPort.DataReceived, and Modbus reads every reply in that handler). A thread polls
// Modbus.serialPort every few ms and, while it is open with bytes waiting, raises the event
// through Mono's internal SerialPort.OnDataReceived. Main starts the thread, then the program's
// own entry point; built into the program's output folder.
using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;

namespace SerialDriverStandIn
{
    public static class SerialDriverEvents
    {
        public static void Start()
        {
            MethodInfo onDataReceived = typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(SerialDataReceivedEventArgs) }, null);
            object eventArgs = Activator.CreateInstance(typeof(SerialDataReceivedEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { SerialData.Chars }, null);
            Thread thread = new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        SerialPort serialPort = GALVONEX.Modbus.serialPort;
                        if (serialPort.IsOpen && serialPort.BytesToRead > 0)
                            onDataReceived.Invoke(serialPort, new object[] { eventArgs });
                    }
                    catch (Exception)
                    {
                        // The port was closed between the check and the read: poll again.
                    }
                    Thread.Sleep(2);
                }
            })
            { IsBackground = true, Name = "SerialDriverEvents" };
            thread.Start();
        }

        [STAThread]
        public static void Main()
        {
            Start();
            typeof(GALVONEX.Form1).Assembly.EntryPoint.Invoke(null, null);
        }
    }
}
