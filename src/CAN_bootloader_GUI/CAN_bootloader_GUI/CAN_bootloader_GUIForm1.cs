/*
 * Loads a Motorola S-record file into a text box and drives a bootloader over a serial port at
 * 115200 baud. The file text is kept as a char array that parseS19 and verify walk with one shared
 * cursor, using GetS to find each record and GetSpair with GetHexValue to decode hex pairs. Each
 * S1/S2/S3 record is wrapped into a frame in the shared dataarray, written to the port, and
 * answered by a fixed-size reply that is read in a loop. The buttons only do anything once a port
 * has been picked in the combo box, which sets the port parameters.
 */
using System;
using System.Windows.Forms;

namespace CAN_bootloader_GUI
{
    public partial class ProgramButton : Form
    {
        public System.IO.Ports.SerialPort com;
        /// <summary>
        /// Replaced in ProgramButton_Load by the real port names, so a combo box index maps
        /// directly to an entry here.
        /// </summary>
        private string[] portList = new string[200];
        /// <summary>
        /// Receives verify replies. 11 + data count must fit in 64 bytes.
        /// </summary>
        private byte[] InBuffer = new byte[64];
        /// <summary>
        /// Receives the 12-byte replies to program and mass erase frames. Byte 6 is 0x00 on
        /// success.
        /// </summary>
        private byte[] indata = new byte[14];
        /// <summary>
        /// Written unchanged by MassErase_Click.
        /// </summary>
        private byte[] masserasecmd = new byte[] { 0x55, 0x55, 0x55, 0x55, 0x01, 0x00, 0xFF, 0xAA, 0xAA, 0xAA, 0xAA };
        private byte[] progcmd      = new byte[] { 0x55, 0x55, 0x55, 0x55, 0x04, 0x08, 0x00, 0x00, 0x20, 0x00, 0x55, 0xAA, 0x55, 0xAA, 0xD9, 0xAA, 0xAA, 0xAA, 0xAA};
        private byte[] progcmda = new byte[] { 0x55, 0x55, 0x55, 0x55, 0x04, 0x08, 0x00, 0x00, 0x00, 0x00, 0x00, 0x80, 0x09, 0xC4, 0xA9, 0xAA, 0xAA, 0xAA, 0xAA };
        /// <summary>
        /// Placed at byte 4 of every program frame built in parseS19.
        /// </summary>
        private byte Flashprogcommand = 0x04;
        private byte FlashVerify = 0x06;
        /// <summary>
        /// Written unchanged by Unsecure_Click, and no reply is read.
        /// </summary>
        private byte[] unsecurecmd = new byte[] { 0x55, 0x55, 0x55, 0x55, 0x07, 0x08, 0x01, 0x02, 0x03, 0x04,0x05,0x06,0x07 ,0x08, 0xF5, 0xAA, 0xAA, 0xAA, 0xAA };
        /// <summary>
        /// Frame buffer shared by parseS19 and verify. It is cleared before each record, so address
        /// bytes a short record doesn't fill stay zero.
        /// </summary>
        private byte[] dataarray = new byte[256];
        private byte[] Command = new byte[256];
        private byte[] readcmd = new byte[] { 0x55, 0x55, 0x55, 0x55, 0x06, 0x08, 0x00, 0x00, 0x20, 0x00, 0x00, 0x00, 0x00, 0x08, 0xCF, 0xAA, 0xAA, 0xAA, 0xAA};
        private string Chosen_File = ""; 
        /// <summary>
        /// Snapshot of the text box taken when a file is opened. Later edits in the box are not
        /// seen by Program or Verify.
        /// </summary>
        private char[] chararray;
        /// <summary>
        /// Each address byte is shifted in from the right. The frames themselves take their address
        /// from dataarray, not from this field.
        /// </summary>
        private uint S19Adress;
        private byte length;
        private byte checksum;
        
        
        public ProgramButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// COMUXARE(to open and confirm the serial port)
        /// </summary>
        private void VCOMopen_Click(object sender, EventArgs e)
        {
            // Any exception from Open shows the same message. The final report then comes from
            // IsOpen.
            try
            {
                serialPort1.Open();   //DTR RTS
            }
            catch
            {
                MessageBox.Show(" The COM port is occupied, please close it firstly."); 
            }
            if (serialPort1.IsOpen)
            {
               MessageBox.Show("the port is opened!");
            }
            else
            {
                MessageBox.Show("failure to open the port!");
            }
        }

        private void comboBoxCOM_SelectedIndexChanged(object sender, EventArgs e)
        {
 
              // The port settings can only change while the port is closed. The buttons are
              // enabled either way.
              if (serialPort1.IsOpen == false)
              {
                  serialPort1.PortName = portList[comboBoxCOM.SelectedIndex];
                  serialPort1.BaudRate = 115200;
                  serialPort1.DtrEnable = true;	//USB-CDC 
                  serialPort1.RtsEnable = true;
                  // A Read that waits longer than this throws TimeoutException, which the button
                  // handlers show as the exception message.
                  serialPort1.ReadTimeout = 5000;	//ms for the device to answer
              }
              VCOMopen.Enabled = true;
              ProgramB.Enabled = true;
              MassErase.Enabled = true;
          
        }

        private void ProgramButton_Load(object sender, EventArgs e)
        {
            
            // Items are added in the same order, so SelectedIndex indexes portList directly.
            portList = System.IO.Ports.SerialPort.GetPortNames();
            for (int i = 0; i < portList.Length; i++)
            {
                    comboBoxCOM.Items.Add(portList[i]);
            }
        }

        private void Srecbutton_Click(object sender, EventArgs e)
        {
            openFD.InitialDirectory = "C:";
            openFD.Title = "Open a srec File";
            openFD.FileName = "";
            // The dialog result is not checked. On cancel FileName is empty, LoadFile throws, and
            // the empty catch leaves the text box as it was.
            openFD.ShowDialog();
            Chosen_File = openFD.FileName;
            try
            {
                Srec.LoadFile(Chosen_File, RichTextBoxStreamType.PlainText);
                srecfile.Text = Chosen_File;
            }
            catch
            {

            }
            // Taken even when loading failed, so chararray holds whatever text the box already
            // had.
            chararray = Srec.Text.ToCharArray();
        }

        private void ProgramB_Click(object sender, EventArgs e)
        {
            // If chararray is null or empty, the filter is false (null > 0 is false) and the bare
            // catch asks for a file. Otherwise an IndexOutOfRangeException, for example from
            // scanning past the text without meeting an S7/S8/S9 record, is reported as a file
            // error.
            try
            {
                parseS19(chararray);

            }
            catch (Exception ex) when (chararray?.Length > 0)
            {
                MessageBox.Show(ex is IndexOutOfRangeException ? "Error with the Srec File!!!" : ex.Message);
            }
            catch
            {
                MessageBox.Show("You have to choose a Srec File!!!");


            }
        }
        /// <summary>
        /// Sends one program frame per data record and stops at the first checksum mismatch,
        /// missing ACK, or S7/S8/S9 record. Records of other types get no case, so the next GetS
        /// skips their bytes.
        /// </summary>
        public unsafe void parseS19(char[] S19)
        {
            uint end = 0;
            uint index;
            
            unsafe
            {
                index = 0;
        
            }
            uint i=0;
            //scanning buffer for Motorola Srecord files 
            uint* indexptr;
            unsafe
            {
                // index is a local, so its address needs no fixed statement. GetS and GetSpair
                // advance it through this pointer and share one read position.
                indexptr = &index;
            }
            char record;//first character holds the record type
            byte curbyte;
            byte errorcnt = 0;
            int ln = 0;
            int sendLength;
            while (end == 0)
            {
                Array.Clear(dataarray, 0, dataarray.Length);

                // The record type character, which is the digit right after the next 'S'.
                record = GetS(S19, indexptr);

                length = GetSpair(S19, indexptr);

                // S-record checksums cover the count byte, so the running sum starts with it.
                checksum = length;

                switch (record)
                {
                    case '1':
                    case '2':
                    case '3':
                        // Turns '1', '2' or '3' into 1, 2 or 3. The loop then reads record + 1
                        // address bytes, that is 2, 3 or 4.
                        record -= (char)0x30;
                        for (i = 0; i <= record; i++)  //1,2 or 3 address bytes are scanned
                        {
                            curbyte = GetSpair(S19, indexptr);
                            S19Adress = ((S19Adress << 8) | (curbyte));
                            // Right-aligns the address in bytes 6 to 9. Example: an S1 record
                            // (record 1) stores its two bytes at 8 and 9.
                            dataarray[0x06 + i + (3 - record)] = curbyte;
                            checksum += curbyte;
                            length -= 1;
                        }
                        // After the address bytes, length still counts the checksum byte, so only
                        // length - 1 data bytes are read. These go to byte 10 onward.
                        for (i = 0; i < (length - 1); i++)  //record contents are sent
                        {
                            dataarray[10 + i] = GetSpair(S19, indexptr);
                            checksum += dataarray[10 + i];
                        }
                        curbyte = GetSpair(S19, indexptr);

                        // The record checksum is the ones' complement of the low byte of count +
                        // address + data.
                        if ((curbyte) != (byte)(0xFF - checksum))
                        {
                            MessageBox.Show("Error in Checksum");
                            end = 1;
                            errorcnt++;
                        }
                        else
                        {
                            for (i = 0; i <= 3; i++)
                            {
                                dataarray[i] = 0x55;
                            }
                            dataarray[4] = Flashprogcommand;
                            // From here length is the data count. Byte 5 holds data count + 4,
                            // which covers the four address bytes.
                            dataarray[5] = length = (byte)(length - 1);
                            dataarray[5] = (byte)((dataarray[5]) + 4);

                            checksum = 0;
                            // Example with 16 data bytes: this sums bytes 5 through 25, the ones'
                            // complement goes to byte 26, 0xAA fills 27 to 30, the loop leaves i
                            // at 4, and 31 bytes are sent.
                            for (i = 5; i <= (length + 9); i++)
                            {
                                checksum = (byte)(checksum + dataarray[i]);
                            }
                            dataarray[10 + length] = (byte)(~checksum);
                            for (i = 0; i <= 3; i++)
                            {
                                dataarray[11+i+length] = 0xAA; 
                            }
                            sendLength = Convert.ToInt32(11+i+length);
                            serialPort1.Write(dataarray, 0, sendLength);
                            // Read may return fewer bytes than asked for, so it is repeated until
                            // all 12 reply bytes are in.
                            while (ln < 12)
                            {
                                ln += serialPort1.Read(indata, ln, 12 - ln);
                            }
                            if (indata[6] != 0x00)
                            {
                                end = 1;
                                errorcnt++;
                                MessageBox.Show("Error, no ACK received");
                            }
                            // ln is reset so the next reply is written from the start of indata.
                            ln = 0;
                        }
                        break;
                    case '7':
                    case '8':
                    case '9':
                        end = 1;
                        break;
                }

            }
            // A checksum or ACK failure has already shown its own message before this summary.
            if (errorcnt > 0)
            {
                MessageBox.Show("Error with the Srec File!!!");
            }
            else
            {
                MessageBox.Show("Succesfully programmed!!!");
            }
        }

        //readout S-record information for specific address
        public unsafe char GetS(char[] S19, uint* index)
        {
            // Skips every character up to and including the next 'S' and returns the character
            // after it. With no further 'S' the indexing runs past the array and throws
            // IndexOutOfRangeException.
            char c = ' ';
              
            unsafe 
            {
                 while (S19[(*index)++] != 'S')
                 {
                    ;
                 }
            }

                unsafe 
                {
                    c = S19[(*index)++];
                }
            
            return c;
        }

        /// <summary>
        /// Reads two characters and advances the shared index by 2. The first character gives the
        /// high nibble. Example: "1F" gives 0x1F.
        /// </summary>
        public unsafe byte GetSpair(char[] S19, uint* index)
        {
            byte nibble0 = 0x00;
            byte nibble1 = 0x00;

            unsafe 
            {
               nibble0 = GetHexValue(S19[(*index)++]);
            }

            unsafe 
            {
                nibble1 = GetHexValue(S19[(*index)++]);
            }

            nibble0 <<= 4;
            nibble0 |= nibble1;
            return nibble0;
        }

        public byte GetHexValue(char digit)
        {
            switch (digit)
            {
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    return (byte)(digit - 0x30);
             
                case 'A':
                case 'a':
                    return 0x0A;
            
                case 'B':
                case 'b':
                    return 0x0B;
                
                case 'C':
                case 'c':
                    return 0x0C;
                
                case 'D':
                case 'd':
                    return 0x0D;
                
                case 'E':
                case 'e':
                    return 0x0E;
               
                case 'F':
                case 'f':
                    return 0x0F;
              
                // Any character that isn't a hex digit gives 0xFF.
                default:
                    return (0xFF);
                
                
            }
        }

        /// <summary>
        /// Asks the target to read back each data record's address range and compares the reply
        /// with the file bytes. Stops at the first mismatch or at an S7/S8/S9 record.
        /// </summary>
        public unsafe void verify(char[] S19)
        {
            uint end = 0;
            uint index;

            unsafe
            {
                index = 0;

            }
            uint i = 0;
            //scanning buffer for Motorola Srecord files 
            uint* indexptr;
            unsafe
            {
                indexptr = &index;
            }
            char record;//first character holds the record type
            byte curbyte;
            byte errorcnt = 0;
            int ln = 0;
            byte reclen = 0;
            byte recref = 0;
            byte[] SRecArray = new byte[64];
            while (end == 0)
            {
                Array.Clear(dataarray, 0, dataarray.Length);
                record = GetS(S19, indexptr); 
                reclen = GetSpair(S19, indexptr);//check length to build the right command
                recref = reclen;
                // Takes away the address bytes and the checksum. '1' - 0x2E is 3, so an S1 record
                // with count 0x13 gives 16 data bytes. This also runs for record types that are
                // then ignored.
                reclen -= (byte)(record - 0x2E); //less 1,2 or 3 address bytes + 1 and the checksum

                switch (record)
                {
                    case '1':
                    case '2':
                    case '3':
                        record -= (char)0x30;
                        for (i = 0; i <= record; i++)  //1,2 or 3 address bytes are scanned
                        {
                            curbyte = GetSpair(S19, indexptr);
                            S19Adress = ((S19Adress << 8) | (curbyte));
                            dataarray[0x06 + i + (3 - record)] = curbyte;
                            recref--;
                        }

                        // Only the data bytes are read. The checksum pair is left unread, and the
                        // next GetS skips over it.
                        for (i = 0; i <(recref-1); i++)  //record contents are stored in RAM
                        {
                            SRecArray[i] = GetSpair(S19, indexptr);
                        }
                //CAN TX command generated
                for (i = 0; i <= 3; i++)
                {
                    dataarray[i] = 0x55;
                }
                dataarray[4] = FlashVerify;
                dataarray[5] = 8;
                // The request is always 19 bytes. Byte 5 is fixed at 8, the address is in bytes 6
                // to 9, bytes 10 to 12 stay zero, and byte 13 holds the number of bytes to read
                // back.
                dataarray[13] = reclen; //Send the proper command length
                checksum = 0;
                for (i = 5; i <= 13; i++) 
                {
                    checksum = (byte)(checksum + dataarray[i]);
                }
                dataarray[14] = (byte)(~checksum);
                for (i = 15; i <= 18; i++)
                {
                    dataarray[i] = 0xAA;
                }
                serialPort1.Write(dataarray, 0, 19);
                // The reply is 11 + data count bytes long. Example: 16 data bytes give a 27-byte
                // read.
                while (ln < 11 + reclen)
                {
                    ln += serialPort1.Read(InBuffer, ln, 11 + reclen - ln);
                }
                // The read-back data starts at byte 6 of the reply. Any byte that differs ends the
                // scan after this record.
                for (i = 0; i < dataarray[13]; i++)//Compare received contents with Srecord information
                {
                    if (SRecArray[i] != InBuffer[(i + 6)])
                    {
                        end = 1;
                        errorcnt++;
                    }
                }
                ln = 0;
                       
                        break;
                    case '7':
                    case '8':
                    case '9':
                        end = 1;
                        break;
                }
                
            }
            if (errorcnt > 0)
            {
                MessageBox.Show("Error at Verify!!");
            }
            else
            {
                MessageBox.Show("Verify Succeded!!!");
            }
        }

        private void MassErase_Click(object sender, EventArgs e)
        {
            int ln=0;
            try
            {
                serialPort1.Write(masserasecmd,0, masserasecmd.Length);
                // Loops until the full 12-byte reply is in. A timeout or a closed port lands in
                // the catch.
                while (ln < 12)
                {
                    ln += serialPort1.Read(indata, ln, 12 - ln);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            // A zero at byte 6 of the reply is taken as the ACK.
            if (indata[6] != 0x00)
            {
                MessageBox.Show("Error, no ACK received");
            }
            else
            {
                 MessageBox.Show("Mass erase done");
            }
        }

        private void Unsecure_Click(object sender, EventArgs e)
        {
            try
            {
                serialPort1.Write(unsecurecmd,0,unsecurecmd.Length);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same error mapping as ProgramB_Click: no file loaded leads to the bare catch, and a scan
        /// past the end of the text leads to the file error message.
        /// </summary>
        private void Verify_Click(object sender, EventArgs e)
        {
            try
            {
                verify(chararray);
            }
            catch (Exception ex) when (chararray?.Length > 0)
            {
                MessageBox.Show(ex is IndexOutOfRangeException ? "Error with the Srec File!!!" : ex.Message);
            }
            catch
            {
                MessageBox.Show("You have to choose a Srec File!!!");
            }
        }




    }
}
