using System.ComponentModel;
using System.Windows.Forms;

namespace CAN_bootloader_GUI
{
    partial class ProgramButton
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button Srecbutton;
        private System.Windows.Forms.Button VCOMopen;
        private System.Windows.Forms.Button ProgramB;
        private System.IO.Ports.SerialPort serialPort1;
        private ComboBox comboBoxCOM;
        private RichTextBox Srec;
        private OpenFileDialog openFD;
        private TextBox srecfile;
        private Label label1;
        private Button MassErase;
        private Button Unsecure;
        private Button Verify;
        private PictureBox pictureBox1;
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgramButton));
            this.Srecbutton = new System.Windows.Forms.Button();
            this.VCOMopen = new System.Windows.Forms.Button();
            this.ProgramB = new System.Windows.Forms.Button();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.comboBoxCOM = new System.Windows.Forms.ComboBox();
            this.Srec = new System.Windows.Forms.RichTextBox();
            this.openFD = new System.Windows.Forms.OpenFileDialog();
            this.srecfile = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.MassErase = new System.Windows.Forms.Button();
            this.Unsecure = new System.Windows.Forms.Button();
            this.Verify = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // Srecbutton
            // 
            this.Srecbutton.Location = new System.Drawing.Point(482, 19);
            this.Srecbutton.Name = "Srecbutton";
            this.Srecbutton.Size = new System.Drawing.Size(151, 40);
            this.Srecbutton.TabIndex = 0;
            this.Srecbutton.Text = "Open S-rec";
            this.Srecbutton.UseVisualStyleBackColor = true;
            this.Srecbutton.Click += new System.EventHandler(this.Srecbutton_Click);
            // 
            // VCOMopen
            // 
            this.VCOMopen.Enabled = false;
            this.VCOMopen.Location = new System.Drawing.Point(482, 72);
            this.VCOMopen.Name = "VCOMopen";
            this.VCOMopen.Size = new System.Drawing.Size(151, 40);
            this.VCOMopen.TabIndex = 1;
            this.VCOMopen.Text = "OpenCOM";
            this.VCOMopen.UseVisualStyleBackColor = true;
            this.VCOMopen.Click += new System.EventHandler(this.VCOMopen_Click);
            // 
            // ProgramB
            // 
            this.ProgramB.Enabled = false;
            this.ProgramB.Location = new System.Drawing.Point(482, 136);
            this.ProgramB.Name = "ProgramB";
            this.ProgramB.Size = new System.Drawing.Size(151, 40);
            this.ProgramB.TabIndex = 2;
            this.ProgramB.Text = "Program";
            this.ProgramB.UseVisualStyleBackColor = true;
            this.ProgramB.Click += new System.EventHandler(this.ProgramB_Click);
            // 
            // serialPort1
            // 
            this.serialPort1.BaudRate = 115200;
            // 
            // comboBoxCOM
            // 
            this.comboBoxCOM.FormattingEnabled = true;
            this.comboBoxCOM.Location = new System.Drawing.Point(325, 83);
            this.comboBoxCOM.Name = "comboBoxCOM";
            this.comboBoxCOM.Size = new System.Drawing.Size(151, 21);
            this.comboBoxCOM.TabIndex = 4;
            this.comboBoxCOM.SelectedIndexChanged += new System.EventHandler(this.comboBoxCOM_SelectedIndexChanged);
            // 
            // Srec
            // 
            this.Srec.Location = new System.Drawing.Point(20, 30);
            this.Srec.Name = "Srec";
            this.Srec.Size = new System.Drawing.Size(282, 317);
            this.Srec.TabIndex = 5;
            this.Srec.Text = "";
            // 
            // openFD
            // 
            this.openFD.FileName = "openFileDialog1";
            // 
            // srecfile
            // 
            this.srecfile.Location = new System.Drawing.Point(325, 30);
            this.srecfile.Name = "srecfile";
            this.srecfile.Size = new System.Drawing.Size(151, 20);
            this.srecfile.TabIndex = 6;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Srec File";
            // 
            // MassErase
            // 
            this.MassErase.Enabled = false;
            this.MassErase.Location = new System.Drawing.Point(482, 193);
            this.MassErase.Name = "MassErase";
            this.MassErase.Size = new System.Drawing.Size(151, 40);
            this.MassErase.TabIndex = 10;
            this.MassErase.Text = "Mass Erase";
            this.MassErase.UseVisualStyleBackColor = true;
            this.MassErase.Click += new System.EventHandler(this.MassErase_Click);
            // 
            // Unsecure
            // 
            this.Unsecure.Location = new System.Drawing.Point(325, 193);
            this.Unsecure.Name = "Unsecure";
            this.Unsecure.Size = new System.Drawing.Size(151, 40);
            this.Unsecure.TabIndex = 11;
            this.Unsecure.Text = "Unsecure";
            this.Unsecure.UseVisualStyleBackColor = true;
            this.Unsecure.Click += new System.EventHandler(this.Unsecure_Click);
            // 
            // Verify
            // 
            this.Verify.Location = new System.Drawing.Point(325, 136);
            this.Verify.Name = "Verify";
            this.Verify.Size = new System.Drawing.Size(151, 40);
            this.Verify.TabIndex = 12;
            this.Verify.Text = "Verify";
            this.Verify.UseVisualStyleBackColor = true;
            this.Verify.Click += new System.EventHandler(this.Verify_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(325, 254);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(308, 93);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 16;
            this.pictureBox1.TabStop = false;
            // 
            // ProgramButton
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(649, 370);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.Verify);
            this.Controls.Add(this.Unsecure);
            this.Controls.Add(this.MassErase);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.srecfile);
            this.Controls.Add(this.Srec);
            this.Controls.Add(this.comboBoxCOM);
            this.Controls.Add(this.ProgramB);
            this.Controls.Add(this.VCOMopen);
            this.Controls.Add(this.Srecbutton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ProgramButton";
            this.Text = "CAN_Bootloader_GUI";
            this.Load += new System.EventHandler(this.ProgramButton_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
