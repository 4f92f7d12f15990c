/*
 * Sends a fixed request over a serial port and reads back one framed reply, returning its payload
 * once an XOR check passes. getMessage runs each exchange: it opens the port and calls Send, then
 * CheckCheckSum reads the frame byte by byte through Recieve, and passCheckSumTest checks the XOR.
 * Read timeouts and bad frames share the timeouts counter, which is never reset, so its budget of
 * five covers the object's whole lifetime.
 */
using System;
using System.IO.Ports;
using System.IO;

namespace ComProject
{
    public class Communication
    {
        private SerialPort sp;
        private byte[] SendStr;
        private byte[] RecieveStr;
        private byte checksum;
        private int timeouts = 0;

        public Communication(byte[] SendStr, string port)
        {
            sp = new SerialPort();
            sp.BaudRate = 38400;
            sp.Parity = Parity.None;
            sp.StopBits = StopBits.One;
            sp.DataBits = 8;
            if (port == null || port == "")
            {
                throw new IOException("Port");
            }
            sp.PortName = port;
            // ReadByte waits at most 100 ms per byte before it throws the TimeoutException that
            // drives the retry logic in Recieve.
            sp.ReadTimeout = 100;
            this.SendStr = SendStr;
        }

        private void Send()
        {
            try
            {
                // Both buffers are cleared first so that leftover bytes from an earlier exchange
                // are not parsed as part of this reply.
                sp.DiscardInBuffer();
                sp.DiscardOutBuffer();
                sp.Write(SendStr, 0, SendStr.Length);
            }
            catch (Exception)
            {
                sp.Close();
                throw new ArgumentException("Serial");
            }
        }
        private byte Recieve()
        {
            try
            {

                return (byte)sp.ReadByte();
            }
            catch (TimeoutException)
            {
                // Up to five timeouts end this read, and getMessage restarts the whole exchange.
                if (timeouts < 5)
                {
                    RecieveStr = null;
                    checksum = 0;
                    timeouts++;
                    throw;
                }
                sp.Close();
                throw new InvalidDataException("Timeout");
            }
        }

        private bool CheckCheckSum()
        {

            byte[] b = null;
            int l = 0;
            int i2 = 0;
            // The bound grows once l is read. A frame is 0x02, then two length bytes of which only
            // the second sets l (0 to 255), then l payload bytes; for example, 02 00 04 AA BB CC
            // DD fills b with four bytes.
            for (int i = 0; i < l + 3; i++)
            {
                switch (i)
                {
                    case 0:
                        if (Recieve() != 2)
                            return false;
                        break;
                    case 1:
                    case 2:
                        l = Recieve();
                        b = new byte[l];
                        break;
                    default:
                        byte tmp = Recieve();
                        if (i2 == l && tmp != 3)
                        {
                            return false;
                        }
                        else
                        {
                            b[i2] = tmp;
                            i2++;
                        }
                        break;
                }
            }

            // After the payload come a checksum byte and one more byte that is read and ignored.
            this.checksum = Recieve();
            Recieve();
            this.RecieveStr = b;

            if (passCheckSumTest())
                return true;
            return false;
        }

        public byte[] getMessage()
        {

            try
            {
                // Recursive retries find the port still open and reuse it.
                if (!sp.IsOpen)
                    sp.Open();
                Send();
                bool b = CheckCheckSum();

                // A failed frame counts as a retry too, and is retried by recursion while timeouts
                // stays below five.
                if (!b && timeouts < 5)
                {
                    timeouts++;
                    RecieveStr = null;
                    checksum = 0;
                    return getMessage();
                }
                else if (!b && timeouts >= 5)
                {
                    // When the budget is spent, a bad frame returns null instead of throwing.
                    sp.Close();
                    return null;
                }
                sp.Close();
            }
            catch (IOException)
            {
                // Port errors close the port and are rethrown as a new IOException with a fixed
                // message.
                sp.Close();
                throw new IOException("Port");
            }
            catch (TimeoutException)
            {
                // A read timed out: the whole exchange starts again on the open port.
                return getMessage();
            }
            return RecieveStr;
        }

        private bool passCheckSumTest()
        {
            byte cs = 0;
            for (int i = 0; i < RecieveStr.Length; i++)
            {
                // For payload 01 02 03, the XOR is 01^02=03, then 03^03=00, so the checksum byte
                // must be 00.
                cs = (byte)(cs ^ RecieveStr[i]);
            }
            if (cs != checksum) return false;
            return true;
        }
    }
}
