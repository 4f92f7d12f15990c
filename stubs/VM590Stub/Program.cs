// Stand-in for the VM590 tree-measuring device and its serial line, so that the libraries run
// without the device. Started as: mono VM590Stub.exe PORT TREEFILE
// It makes a pseudo-terminal, links its slave side at PORT and answers the library's request
// frames (2, length, length, data, XOR of the data, 3) in the same framing, from the trees of
// TREEFILE, a ';' file as TreeHolder.saveToFile writes it. Stop it by ending the process.
// A test can also play a faulty device with openPort, readRequest and sendBytes.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace VM590Stub {
    public class Program {
        [DllImport("libc")]
        static extern int posix_openpt(int flags);
        [DllImport("libc")]
        static extern int grantpt(int fd);
        [DllImport("libc")]
        static extern int unlockpt(int fd);
        [DllImport("libc")]
        static extern IntPtr ptsname(int fd);
        [DllImport("libc")]
        static extern int open(string path, int flags);
        [DllImport("libc")]
        static extern int symlink(string target, string path);
        [DllImport("libc")]
        static extern int read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")]
        static extern int write(int fd, byte[] buffer, IntPtr count);

        const int O_RDWR = 2;
        const int O_NOCTTY = 0x100;
        static int master;
        static int[][] trees;

        static void Main(string[] args) {
            string[] lines = File.ReadAllLines(args[1]);
            trees = new int[lines.Length][];
            for (int i = 0; i < lines.Length; i++)
                trees[i] = Array.ConvertAll(lines[i].Split(';'), Convert.ToInt32);

            openPort(args[0]);
            while (true)
                answer(readRequest());
        }

        /// <summary>
        /// Makes the pseudo-terminal and links its slave side at path.
        /// </summary>
        public static void openPort(string path) {
            master = posix_openpt(O_RDWR | O_NOCTTY);
            grantpt(master);
            unlockpt(master);
            string slave = Marshal.PtrToStringAnsi(ptsname(master));
            // The slave side stays open here, as the library opens and closes the port for every
            // message.
            open(slave, O_RDWR | O_NOCTTY);
            File.Delete(path);
            symlink(slave, path);
        }

        /// <summary>
        /// Reads up to the next request frame with a right checksum and gives its data.
        /// </summary>
        public static byte[] readRequest() {
            while (true) {
                if (readByte() != 2)
                    continue;
                int length = readByte();
                if (readByte() != length)
                    continue;
                byte[] data = new byte[length];
                byte checksum = 0;
                for (int i = 0; i < length; i++) {
                    data[i] = readByte();
                    checksum ^= data[i];
                }
                // A frame whose checksum is wrong gets no answer.
                if (readByte() != checksum || readByte() != 3)
                    continue;
                return data;
            }
        }

        /// <summary>
        /// Answers N (the highest tree index of an area) and T (one tree, or NAK when it is not in
        /// the file). Tree number = device index + 1.
        /// </summary>
        static void answer(byte[] request) {
            if (request[0] == 78) {
                int highest = 0;
                foreach (int[] t in trees)
                    if (t[0] == request[1])
                        highest = Math.Max(highest, t[1] - 1);
                send(new byte[] { 78, (byte)(highest >> 8), (byte)highest });
            } else if (request[0] == 84) {
                int area = request[1] >> 3;
                int index = ((request[1] & 3) << 8) + request[2];
                foreach (int[] t in trees) {
                    if (t[0] == area && t[1] == index + 1) {
                        int winter = t[11] > 0 ? 4 : 0;
                        send(new byte[] { 84, (byte)(area << 3 | winter | index >> 8), (byte)index,
                            (byte)t[2], (byte)t[3], (byte)(t[4] - 1930), (byte)t[5], (byte)t[6],
                            (byte)t[7], (byte)t[8], (byte)(t[9] | t[10] << 6) });
                        return;
                    }
                }
                send(new byte[] { 21 });
            }
        }

        static void send(byte[] data) {
            byte[] frame = new byte[data.Length + 5];
            frame[0] = 2;
            frame[1] = (byte)data.Length;
            frame[2] = (byte)data.Length;
            data.CopyTo(frame, 3);
            foreach (byte b in data)
                frame[data.Length + 3] ^= b;
            frame[data.Length + 4] = 3;
            sendBytes(frame);
        }

        public static void sendBytes(byte[] bytes) {
            write(master, bytes, (IntPtr)bytes.Length);
        }

        static byte readByte() {
            byte[] b = new byte[1];
            if (read(master, b, (IntPtr)1) != 1)
                throw new IOException("pty");
            return b[0];
        }
    }
}
