/*
 * Listens on a serial port for a peripheral and reports each cleaned-up message it receives
 * through OnScanCompleted. AttachedPeripheral must be set before StartDevice, which opens the port
 * from the peripheral's settings and writes "SI\r\n". Incoming data is read on the port's event
 * thread, stripped of control and line-end characters, and raised together with the peripheral.
 * StopDevice closes the port but keeps the object, so a later StartDevice reopens it.
 */
using Module.Utility.Util;
using NCheck.Core.Model;
using System;
using System.IO.Ports;
using System.Threading;

namespace NCheckBioAttendance.Util
{
    class SerialPortReader
    {
        SerialPort _serialPort;

        /// <summary>
        /// Raised from the DataReceived handler, so it runs on the SerialPort event thread and not
        /// on the thread that called StartDevice.
        /// </summary>
        public event Action<Peripheral, string> OnScanCompleted;

        public Peripheral AttachedPeripheral { get; set; }

        public SerialPortReader()
        {
        }

        ~SerialPortReader()
        {
            StopDevice();
        }

        public void StartDevice()
        {
            // Runs outside the try, so a null AttachedPeripheral throws to the caller instead of
            // being logged.
            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Starting serial reader on COM" + AttachedPeripheral.CurrentMediaFormatId);
            try
            {
                if (_serialPort == null)
                {
                    string portName = "COM1";
                    portName = string.Format("COM{0}", AttachedPeripheral.CurrentMediaFormatId);
                    // The port number comes from CurrentMediaFormatId; for example, 3 gives COM3.
                    // The settings are fixed on the first start, so later changes to
                    // AttachedPeripheral are not applied when the port is reopened.
                    _serialPort = new SerialPort(portName, (int)AttachedPeripheral.BaudRate, AttachedPeripheral.Parity, (int)AttachedPeripheral.DataBits, AttachedPeripheral.StopBits);
                    _serialPort.Handshake = Handshake.None;
                    _serialPort.DataReceived += sp_DataReceived;
                    _serialPort.ReadTimeout = 500;
                    _serialPort.WriteTimeout = 500;
                    _serialPort.Open();
                    _serialPort.Write("SI\r\n");
                }
                else
                {
                    if (!_serialPort.IsOpen)
                    {
                        _serialPort.Open();
                        _serialPort.Write("SI\r\n");
                    }
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
        }

        private void sp_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // Waits so that the rest of the message can arrive before ReadLine looks for the
                // line ending.
                Thread.Sleep(100);
                string inData = _serialPort.ReadLine();
                OnDataReadFinished(inData);
            }
            catch (TimeoutException )
            {
                // Takes whatever is buffered when no line ending arrives within the 500 ms
                // ReadTimeout.
                string inData = _serialPort.ReadExisting();
                OnDataReadFinished(inData); 
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Exception reading from serial port");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void OnDataReadFinished(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                // Example: 0x02, then 1234, then 0x03 and \r\n becomes 1234. Input made only of
                // these characters raises nothing.
                s = s.Replace("\x02", string.Empty);
                s = s.Replace("\x03", string.Empty);
                s = s.Replace("\r", string.Empty);
                s = s.Replace("\n", string.Empty);
                if (!string.IsNullOrEmpty(s) && OnScanCompleted != null)
                {
                    OnScanCompleted(AttachedPeripheral, s);
                }
            }
        }

        public void StopDevice()
        {
            try
            {
                if (_serialPort != null)
                {
                    _serialPort.Close();
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
        }

    }

}
