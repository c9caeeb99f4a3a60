/*
 * Reads and writes CRLF-terminated text lines on a serial port at 115200 baud. The constructor
 * opens the port and starts a thread that reads lines and passes each one longer than three
 * characters to PacketReceivedEvent. The volatile _ready flag is checked by both the reader loop
 * and Write, and clearing it stops both; Dispose, read errors and write errors all clear it.
 * Failures while opening are caught and leave the driver closed, so callers test IsOpen instead of
 * catching exceptions.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace SelnoRa.Device
{
    public class SerialGpsDriver : ISerialGpsDriver, IDisposable
    {
        SerialPort _com;
        volatile bool _disposed = false;
        volatile bool _ready = false;
        Thread _receiveThread;

        public String Error { get; private set; }

        /// <summary>
        /// A null result is replaced with an empty array so callers can iterate without a null
        /// check.
        /// </summary>
        public static String[] ListPorts()
        {
            String[] ports = SerialPort.GetPortNames();
            if (ports == null)
            {
                ports = new String[0];
            }
            return ports;
        }

        public event PacketDataDelegate PacketReceivedEvent;

        /// <summary>
        /// A location that fails IsComPort leaves _com null and _ready false, so IsOpen returns
        /// false without touching the port.
        /// </summary>
        public SerialGpsDriver(String port, int timeOutMs)
        {
            Error = null;
            if (!IsComPort(port))
                return;
            try
            {
                _com = new SerialPort(port, 115200);
                _com.ReadTimeout = timeOutMs;
                _com.WriteTimeout = timeOutMs;
                _com.NewLine = "\r\n";
                _com.Open();
                _ready = true;
                _receiveThread = new Thread(this.Receive);
                _receiveThread.Start();
            }
            catch (Exception)
            {
                Dispose();
                return;
            }
        }

        ~SerialGpsDriver()
        {
            Dispose(false);
        }

        /// <summary>
        /// Requires more than three characters beginning with "com" in any case: "COM3" and "com10"
        /// pass, while "COM" and "USB1" do not.
        /// </summary>
        public static bool IsComPort(String location)
        {
            return !String.IsNullOrEmpty(location) && location.Length > 3 &&
                location.Substring(0, 3).Equals("com", StringComparison.OrdinalIgnoreCase);
        }

        public bool IsOpen
        {
            get
            {
                return _ready && _com.IsOpen;
            }
        }

        /// <summary>
        /// Returns true only when the line was written. A timeout or I/O error disposes the driver,
        /// and an I/O error's message is also kept in Error.
        /// </summary>
        public bool Write(string sentence)
        {
            if (_com == null || !_com.IsOpen)
                _ready = false;
            if (_ready)
            {
                try
                {
                    _com.WriteLine(sentence);
                    return true;
                }
                catch (TimeoutException)
                {
                    Dispose();
                }
                catch (System.IO.IOException ioex)
                {
                    Error = ioex.Message;
                    Dispose();
                }
            }
            return false;
        }

        private void Receive()
        {
            // A read timeout just loops back, so _ready is rechecked at least once per timeout
            // period and the loop ends soon after Dispose clears it.
            while( _ready )
            {
                try
                {
                    string packet = _com.ReadLine();
                    if( packet.Length > 3 )
                    {
                        // The delegate is copied to a local before the null check, so an
                        // unsubscribe between the check and the call cannot leave it null.
                        PacketDataDelegate handler = PacketReceivedEvent;
                        if( handler != null )
                        {
                            handler( ref packet );
                        }
                    }
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (System.IO.IOException)
                {
                    _ready = false;
                    return;
                }
                catch (ObjectDisposedException)
                {
                    if (_receiveThread != null)
                    {
                        _ready = false;
                        _receiveThread = null;
                    }
                    return;
                }
                catch ( InvalidOperationException )
                {
                    _ready = false;
                    return;
                }
                catch( ArgumentNullException )
                {
                    _ready = false;
                    return;
                }
                catch( NullReferenceException )
                {
                    return;
                }
            }
            // Reached when another thread cleared _ready; disposing here closes the port.
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public void Close()
        {
            Dispose(true);
        }

        /// <summary>
        /// _ready is cleared before the disposed check, so the reader stops even on a repeated
        /// call. Only the disposing path closes the port and suppresses finalization; the
        /// finalizer's call does nothing else.
        /// </summary>
        public void Dispose(bool disposing)
        {
            _ready = false;
            if (!this._disposed)
            {
                if (disposing)
                {
                    this._disposed = true;
                    try
                    {
                        if (_com != null && _com.IsOpen)
                        {
                            _com.Close();
                            _com = null;
                        }
                        GC.SuppressFinalize(this);
                    }
                    catch (Exception) { }
                }
            }
        }
    }
}
