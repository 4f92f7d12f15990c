using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ComProject;
using ForestLib;
using SpecialForm;
using Xunit;

namespace Tests {
    /// <summary>
    /// The device jobs over the VM590 stand-in; each test starts it on its own tree file.
    /// </summary>
    public class DeviceTests : IDisposable {
        string port = Path.Combine(Path.GetTempPath(), "vm590-" + Guid.NewGuid());
        Process device;

        void startDevice(params string[] trees) {
            File.WriteAllLines(port + ".txt", trees);
            device = Process.Start("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VM590Stub.exe")
                + " " + port + " " + port + ".txt");
            // Waits up to 100 × 50 ms, about 5 seconds, for the link, then goes on whether or not
            // it has appeared.
            for (int i = 0; i < 100 && !File.Exists(port); i++)
                Thread.Sleep(50);
        }

        public void Dispose() {
            // device stays null when a test starts no process, as in the port-error and in-process
            // tests.
            if (device != null)
                device.Kill();
        }

        [Fact]
        public void treeReadGivesTheFileValues() {
            string[] trees = { "1;2;30;10;2023;5;14;9;30;12;3;0", "1;300;45;15;2024;1;20;13;4;50;1;1" };
            startDevice(trees);
            Assert.Equal(trees[0], string.Join(";", new Tree(1, 1, port).getStringList()));
            Assert.Equal(trees[1], string.Join(";", new Tree(299, 1, port).getStringList()));
        }

        [Fact]
        public void readNumberGivesTheAreaCount() {
            startDevice("4;600;25;8;2024;6;2;8;15;30;2;0");
            Area a = new Area(4, port);
            a.readNumber();
            Assert.Equal(600, a.getNumber());
        }

        [Fact]
        public void readAllAreasFillsTheAreasAndMovesTheBars() {
            startDevice("0;1;30;10;2023;5;14;9;30;12;3;0", "25;1;40;20;2023;5;14;9;32;45;2;0",
                "25;3;25;8;2024;6;2;8;15;30;2;1");
            using (ProgressBarForm progressBar = new ProgressBarForm()) {
                progressBar.Show();
                TreeHolder holder = new TreeHolder(progressBar, port);
                holder.readAllAreas();
                Assert.Equal(1, holder.getArea(0).getTrees());
                Assert.Equal(3, holder.getArea(25).getTree(1).getNumber());
                Assert.False(holder.getArea(12).hasTrees());
                ProgressBar[] bars = progressBar.Controls.OfType<ProgressBar>().ToArray();
                // bars[0] is the area bar, added first, stepped by all 26 areas; the tree bar was
                // last restarted for area 25 with maximum 3 and stepped for its two trees.
                Assert.Equal(26, bars[0].Value);
                Assert.Equal(2, bars[1].Value);
                Assert.Equal(3, bars[1].Maximum);
            }
        }

        [Fact]
        public void portErrorsThrowPort() {
            Assert.Equal("Port", Assert.Throws<IOException>(() => new Tree(0, 0, "")).Message);
            Assert.Equal("Port", Assert.Throws<IOException>(() => new Tree(0, 0, port)).Message);
        }

        [Fact]
        public void silentDeviceTimesOutAndNakGivesNullTree() {
            startDevice("0;1;30;10;2023;5;14;9;30;12;3;0");
            Communication wrongChecksum = new Communication(new byte[] { 2, 2, 2, 78, 0, 77, 3 }, port);
            Assert.Equal("Timeout", Assert.Throws<InvalidDataException>(() => wrongChecksum.getMessage()).Message);
            Assert.True(new Tree(5, 0, port).isNullTree());
        }

        [Fact]
        public void cutAndWrongRepliesAreAskedAgain() {
            VM590Stub.Program.openPort(port);
            byte[] request = { 2, 2, 2, 78, 0, 78, 3 };
            new Thread(() => {
                VM590Stub.Program.readRequest();
                // Cuts the first reply after four bytes; the next frame is whole, as 78 ^ 0 ^ 5 =
                // 75.
                VM590Stub.Program.sendBytes(new byte[] { 2, 3, 3, 78 });
                VM590Stub.Program.readRequest();
                VM590Stub.Program.sendBytes(new byte[] { 2, 3, 3, 78, 0, 5, 75, 3 });
                for (int i = 0; i < 6; i++) {
                    VM590Stub.Program.readRequest();
                    // Checksum 0 where 75 is due, for six requests in a row; the second getMessage
                    // then gives null.
                    VM590Stub.Program.sendBytes(new byte[] { 2, 3, 3, 78, 0, 5, 0, 3 });
                }
            }).Start();
            Assert.Equal(new byte[] { 78, 0, 5 }, new Communication(request, port).getMessage());
            Assert.Null(new Communication(request, port).getMessage());
        }
    }
}
