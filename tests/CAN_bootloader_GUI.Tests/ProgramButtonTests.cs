using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CAN_bootloader_GUI.Tests
{
    /// <summary>
    /// Drives the real window as a user would, against the device stand-in (stubs/device.sh): its buttons
    /// are clicked, and a timer that ticks in the modal loops fills in the file dialog and records and
    /// closes every message box.
    /// </summary>
    public class ProgramButtonTests : IDisposable
    {
        private static readonly string Port = Environment.GetEnvironmentVariable("DEVICE_PORT") ?? "/dev/ttyACM0";
        /// <summary>
        /// Three data records followed by a terminating S7 record; the tests rely on the device
        /// accepting it and on cutting off its last line.
        /// </summary>
        private const string S3File = "S0060000686472BB\nS31500002000101112131415161718191A1B1C1D1E1F52\nS30900002010DEADBEEF8E\nS70500002000DA";
        private readonly ProgramButton form = new ProgramButton();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly List<string> messages = new List<string>();
        /// <summary>
        /// Path the next file dialog should open; AnswerDialogs clears it once it has been typed
        /// in.
        /// </summary>
        private string fileToOpen;

        public ProgramButtonTests()
        {
            timer.Tick += AnswerDialogs;
            timer.Start();
            form.Show();
        }

        public void Dispose()
        {
            timer.Dispose();
            form.Close();
        }

        [DllImport("libc")]
        private static extern int kill(int pid, int signal);

        /// <summary>
        /// Private fields of a base class are not found through a derived type, so callers pass the
        /// declaring type, for example FileDialog for the dialog's controls.
        /// </summary>
        private static object Field(object owner, Type type, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private void AnswerDialogs(object sender, EventArgs e)
        {
            // ToList takes a snapshot because closing a box removes it from Application.OpenForms
            // during the loop.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                // Texts are appended in the order the boxes are found, which lets tests compare
                // whole sequences of answers.
                messages.Add((string)Field(box, box.GetType(), "msgbox_text"));
                box.Close();
            }
            if (fileToOpen == null)
            {
                return;
            }
            object dialog = Field(form, typeof(ProgramButton), "openFD");
            ComboBox fileName = (ComboBox)Field(dialog, typeof(FileDialog), "fileNameComboBox");
            // The combo box is only visible once the dialog is on screen, so earlier ticks fall
            // through and try again.
            if (fileName.Visible)
            {
                fileName.Text = fileToOpen;
                // Cleared before the click so the next tick does not type the path into a later
                // dialog.
                fileToOpen = null;
                ((Button)Field(dialog, typeof(FileDialog), "openSaveButton")).PerformClick();
            }
        }

        /// <summary>
        /// PerformClick runs the handler synchronously, and any boxes it shows are closed by the
        /// timer, so on return messages holds every answer of that one job, in order.
        /// </summary>
        private string[] Click(string button)
        {
            messages.Clear();
            ((Button)form.Controls[button]).PerformClick();
            return messages.ToArray();
        }

        private string OpenSrec(string text)
        {
            // The file gets a fresh temporary name, which the tests then compare with the path the
            // form displays.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            fileToOpen = path;
            Click("Srecbutton");
            return path;
        }

        private void OpenDevice()
        {
            ((ComboBox)form.Controls["comboBoxCOM"]).SelectedItem = Port;
            Assert.Equal(new[] { "the port is opened!" }, Click("VCOMopen"));
        }

        private void ProgramAndVerify(string srec)
        {
            OpenDevice();
            OpenSrec(srec);
            Assert.Equal(new[] { "Succesfully programmed!!!" }, Click("ProgramB"));
            Assert.Equal(new[] { "Verify Succeded!!!" }, Click("Verify"));
        }

        [Fact]
        public void StartShowsTheWindowWithItsPictureAndIconAndListsTheSerialPorts()
        {
            Assert.Equal("CAN_Bootloader_GUI", form.Text);
            Assert.Equal(1, ((PictureBox)form.Controls["pictureBox1"]).Image.Width);
            Assert.Equal(1, form.Icon.Width);
            Assert.Equal(SerialPort.GetPortNames(), ((ComboBox)form.Controls["comboBoxCOM"]).Items.Cast<string>());
        }

        [Fact]
        public void ChoosingAPortConfiguresThePortPicked()
        {
            ComboBox list = (ComboBox)form.Controls["comboBoxCOM"];
            Assert.NotEqual(Port, list.Items[list.Items.Count - 1]);
            list.SelectedItem = Port;
            SerialPort port = (SerialPort)Field(form, typeof(ProgramButton), "serialPort1");
            Assert.Equal(Port, list.SelectedItem);
            Assert.Equal(Port, port.PortName);
            // The port must come up at 115200 baud with DTR and RTS raised, and picking a port
            // enables the open and program buttons.
            Assert.Equal(115200, port.BaudRate);
            Assert.True(port.DtrEnable && port.RtsEnable && form.Controls["VCOMopen"].Enabled && form.Controls["ProgramB"].Enabled);
        }

        [Fact]
        public void OpenSrecLoadsTheChosenFile()
        {
            string path = OpenSrec(S3File);
            Assert.Equal(path, form.Controls["srecfile"].Text);
            Assert.Equal(S3File, form.Controls["Srec"].Text);
        }

        [Fact]
        public void OpenCOMAndMassEraseReachTheDevice()
        {
            OpenDevice();
            Assert.Equal(new[] { "Mass erase done" }, Click("MassErase"));
        }

        [Fact]
        public void ProgramThenVerifySucceed()
        {
            ProgramAndVerify(S3File);
        }

        [Fact]
        public void VerifyComparesEveryDataByteOfAnS1Record()
        {
            // The second file differs from the first only in its last data byte, with its checksum
            // adjusted, so Verify must compare that byte too.
            ProgramAndVerify("S10B30000102030405060708A0\nS9033000CC");
            OpenSrec("S10B300001020304050607EEBA\nS9033000CC");
            Assert.Equal(new[] { "Error at Verify!!" }, Click("Verify"));
        }

        [Fact]
        public void ProgramReportsAFaultyFile()
        {
            OpenDevice();
            // Same data record as in S3File but with a wrong checksum, which yields a checksum
            // error before the general file error.
            OpenSrec("S30900002010DEADBEEF00\nS70500002000DA\n");
            Assert.Equal(new[] { "Error in Checksum", "Error with the Srec File!!!" }, Click("ProgramB"));
            // Dropping the last line removes the terminating S7 record, which alone is enough to
            // fail the file.
            OpenSrec(S3File.Substring(0, S3File.LastIndexOf('\n')));
            Assert.Equal(new[] { "Error with the Srec File!!!" }, Click("ProgramB"));
        }

        [Fact]
        public void ProgramReportsARecordTheDeviceRefuses()
        {
            OpenDevice();
            OpenSrec(S3File);
            Assert.Equal(new[] { "Succesfully programmed!!!" }, Click("ProgramB"));
            OpenSrec("S3090000201001020304BC\nS70500002000DA");
            Assert.Equal(new[] { "Error, no ACK received", "Error with the Srec File!!!" }, Click("ProgramB"));
        }

        [Fact]
        public void ProgramAndVerifyWithoutAFileAskForOne()
        {
            OpenDevice();
            Assert.Equal(new[] { "You have to choose a Srec File!!!" }, Click("ProgramB"));
            Assert.Equal(new[] { "You have to choose a Srec File!!!" }, Click("Verify"));
        }

        [Fact]
        public void JobsBeforeOpenCOMSayThePortIsNotOpen()
        {
            ((ComboBox)form.Controls["comboBoxCOM"]).SelectedItem = Port;
            OpenSrec(S3File);
            foreach (string job in new[] { "MassErase", "ProgramB", "Verify", "Unsecure" })
            {
                // Without VCOMopen every job reports the port's not-open error, Unsecure included.
                Assert.Equal(new[] { "Specified port is not open." }, Click(job));
            }
        }

        [Fact]
        public void JobsGiveUpWhenTheDeviceDoesNotAnswer()
        {
            OpenDevice();
            OpenSrec(S3File);
            int device = int.Parse(Environment.GetEnvironmentVariable("DEVICE_PID"));
            // A stopped device keeps the port open but never replies, so each job runs into the
            // serial read timeout.
            kill(device, 19);    // SIGSTOP
            try
            {
                foreach (string job in new[] { "MassErase", "ProgramB", "Verify" })
                {
                    Assert.Equal(new[] { "The operation has timed out." }, Click(job));
                }
            }
            finally
            {
                kill(device, 18);    // SIGCONT
                // Gives the resumed device time to send the replies it owed before they are
                // discarded, so later tests do not read them.
                Thread.Sleep(1000);
                ((SerialPort)Field(form, typeof(ProgramButton), "serialPort1")).DiscardInBuffer();    // the late answers
            }
        }

        [Fact]
        public void UnsecureSendsTheKey()
        {
            OpenDevice();
            Click("Unsecure");
            string log = Environment.GetEnvironmentVariable("DEVICE_LOG");
            // The device writes its log on its own schedule, so this polls up to 50 times at 100
            // ms, about five seconds, before the final assertion.
            for (int i = 0; i < 50 && !File.ReadAllText(log).Contains("unsecure, key 01 02 03 04 05 06 07 08"); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Contains("unsecure, key 01 02 03 04 05 06 07 08", File.ReadAllText(log));
        }
    }
}
