/*
 * Drives one scale through the native bindings from three buttons and a list box. Every button
 * handler replaces the shared scale field, calls DisconnectAll and then Connection, and continues
 * only when Connection returns more than 0. Upload starts a receive and enables tmrUpload. The
 * timer's ticks poll GetState until it returns 99, then stop the timer, read records through
 * RecvPluData into a pinned buffer, list them and disconnect. Download passes ten fixed records to
 * AddPlu and sends them with one SendPluEx, and Delete removes department 1, PLU 1. Selecting a
 * listed record shows its full text in a message box.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace CASScalesExample
{
    public class frmMain : Form
    {
        public frmMain()
        {
            this.InitializeComponent();
        }


        private int VarPtr(object e)
        {
            GCHandle GC = GCHandle.Alloc(e, GCHandleType.Pinned);
            int GetVarPtr = GC.AddrOfPinnedObject().ToInt32();
            GC.Free();

            return GetVarPtr;
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// SelectedItem is null when the selection is cleared, for example by lbData.Items.Clear()
        /// in btnLP16Upload_Click, so the check keeps ToString from being called on null.
        /// </summary>
        private void lbData_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lbData.SelectedItem != null)
            {
                MessageBox.Show(this.lbData.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// Runs on the UI thread once per interval while tmrUpload is enabled; every tick shows the
        /// polled state in the title bar, and any value other than 99 just waits for the next tick.
        /// </summary>
        private void tmrUpload_Tick(object sender, EventArgs e)
        {
            int state = -1;
            int i;
            string strPluData;
            // Reused for every record of one drain; each record is read up to its first zero byte
            // or all 1024 bytes, whichever comes first.
            Byte[] nData = new byte[1024];
            
            state = scale.GetState();

            Text = "State: " + state;

            if (state == 99)
            {
                // Disabling the timer first stops further polling; only btnLP16Upload_Click
                // enables it again.
                tmrUpload.Enabled = false;

                // Pinning keeps the garbage collector from moving the array while native code
                // writes through pData, and the finally block frees the handle even if a call or a
                // list update throws.
                GCHandle hData = GCHandle.Alloc(nData, GCHandleType.Pinned);
                try
                {
                    IntPtr pData = hData.AddrOfPinnedObject();

                    // Each call that returns more than 0 yields one list item; a return of 0 or
                    // less ends the drain.
                    do
                    {
                        state = scale.RecvPluData(pData);
                        if (state > 0)
                        {
                            strPluData = "";
                            // Each byte becomes the char with the same code, so bytes 0x61 0x62
                            // 0x00 give "ab"; bytes above 0x7F map to U+0080 to U+00FF rather than
                            // through any code page.
                            for (i = 0; (i < nData.Length) && (nData[i] != 0); i += 1)
                            {
                                strPluData += Convert.ToChar(nData[i]).ToString();
                            }

                            // Items are added on the UI thread as they arrive, so a long drain
                            // keeps the form unresponsive until the loop ends.
                            lbData.Items.Add(strPluData);
                        }

                    } while (state > 0);
                }
                finally
                {
                    hData.Free();
                }

                // Closes the connection once all records are listed.
                state = scale.DisconnectAll();
            }
        }

        /// <summary>
        /// Reads PLU records from the scale into lbData; the reading itself happens later, in
        /// tmrUpload_Tick.
        /// </summary>
        private void btnLP16Upload_Click(object sender, EventArgs e)
        {
            // The new instance is kept in the shared field because tmrUpload_Tick uses it on later
            // ticks.
            scale = new Lib.Scale(Properties.Settings.Default.LP16IP, 20304, Lib.Scale.ScaleModels.LP16English);

            int state = -1;

            state = scale.DisconnectAll();

            state = scale.Connection();

            // A result of 0 or less skips the rest silently; nothing is shown to the user.
            if (state > 0)
            {
                // Clears earlier results so the list holds only this receive's records.
                lbData.Items.Clear();

                // Starts the receive; records are collected only after GetState reports 99 in
                // tmrUpload_Tick.
                state = scale.RecvPLUEx();

                tmrUpload.Enabled = true;
            }
        }

        /// <summary>
        /// Sends ten PLU records to the scale; nothing is read back.
        /// </summary>
        private void btnLP16Download_Click(object sender, EventArgs e)
        {
            scale = new Lib.Scale(Properties.Settings.Default.LP16IP, 20304, Lib.Scale.ScaleModels.LP16English);

            int state = -1;

            state = scale.DisconnectAll();

            state = scale.Connection();

            if (state > 0)
            {
                // Each literal reaches AddPlu character for character, so its length and space
                // padding must be kept when it is edited; the ten records are added in order
                // before the single SendPluEx.
                scale.AddPlu("000100000100000000000100000100000000010010000000000000000000000000256000000000000000000000000000000000000000000000256000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000                                                        apple1                                                                                                                                                                                                                                                                                                                                                                                                                                                                        ");
                scale.AddPlu("000100000200000000000200000200000000010020000000000000000000000000512000000000000000000000000000000000000000000000512000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000                                                        apple2                                                                                                                                                                                                                                                                                                                                                                                                                                                                        ");
                scale.AddPlu("000100000300000000000300000300000000010030000000000000000000000000768000000000000000000000000000000000000000000000768000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000                                                        apple3                                                                                                                                                                                                                                                                                                                                                                                                                                                                        ");
                scale.AddPlu("000100000400000000000400000400000000010040000000000000000000000001024000000000000000000000000000000000000000000001024000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000                                                        apple4                                                                                                                                                                                                                                                                                                                                                                                                                                                                        ");
                scale.AddPlu("000100000500000000000500000500000000010050000000000000000000000001280000000000000000000000000000000000000000000001280000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000                                                        apple5                                                                                                                                                                                                                                                                                                                                                                                                                                                                        ");
                scale.AddPlu("000100000600000000000600000600000000010060000000000000000000000001536000000000000000000000000000000000000000000001536000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000                                                        apple6                                                                                                                                                                                                                                                                                                                                                                                                                                                                        ");
                scale.AddPlu("000100000700000000000700000700000000010070000000000000000000000001792000000000000000000000000000000000000000000001792000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000                                                        apple7                                                                                                                                                                                                                                                                                                                                                                                                                                                                        ");
                scale.AddPlu("000100000800000000000800000800000000010080000000000000000000000002048000000000000000000000000000000000000000000002048000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000                                                        apple8                                                                                                                                                                                                                                                                                                                                                                                                                                                                        ");
                scale.AddPlu("000100000900000000000900000900000000010090000000000000000000000002304000000000000000000000000000000000000000000002304000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000                                                        apple9                                                                                                                                                                                                                                                                                                                                                                                                                                                                        ");
                scale.AddPlu("000100001000000000001000001000000000010100000000000000000000000002560000000000000000000000000000000000000000000002560000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000                                                        apple10                                                                                                                                                                                                                                                                                                                                                                                                                                                                       ");

                scale.SendPluEx();
            }

        }

        private void btnLP16Delete_Click(object sender, EventArgs e)
        {
            scale = new Lib.Scale(Properties.Settings.Default.CL5000IP, 20304, Lib.Scale.ScaleModels.CL5000);

            int state = -1;

            state = scale.DisconnectAll();

            state = scale.Connection();

            if (state > 0)
            {
                // The arguments are fixed, so this button always targets the same record.
                scale.DeletePlu(1, 1);
            }
        }

        /// <summary>
        /// Builds the controls. tmrUpload is created with the components container, so Dispose
        /// releases it. It starts disabled with the default 100 ms interval because neither
        /// property is set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gbLP16 = new System.Windows.Forms.GroupBox();
            this.btnLP16Download = new System.Windows.Forms.Button();
            this.btnLP16Upload = new System.Windows.Forms.Button();
            this.tmrUpload = new System.Windows.Forms.Timer(this.components);
            this.lbData = new System.Windows.Forms.ListBox();
            this.btnLP16Delete = new System.Windows.Forms.Button();
            this.gbLP16.SuspendLayout();
            this.SuspendLayout();
            this.gbLP16.Controls.Add(this.btnLP16Delete);
            this.gbLP16.Controls.Add(this.btnLP16Download);
            this.gbLP16.Controls.Add(this.btnLP16Upload);
            this.gbLP16.Location = new System.Drawing.Point(14, 11);
            this.gbLP16.Name = "gbLP16";
            this.gbLP16.Size = new System.Drawing.Size(213, 71);
            this.gbLP16.TabIndex = 0;
            this.gbLP16.TabStop = false;
            this.gbLP16.Text = "LP-1.6";
            this.btnLP16Download.Location = new System.Drawing.Point(7, 44);
            this.btnLP16Download.Name = "btnLP16Download";
            this.btnLP16Download.Size = new System.Drawing.Size(87, 21);
            this.btnLP16Download.TabIndex = 1;
            this.btnLP16Download.Text = "Download";
            this.btnLP16Download.UseVisualStyleBackColor = true;
            this.btnLP16Download.Click += new System.EventHandler(this.btnLP16Download_Click);
            this.btnLP16Upload.Location = new System.Drawing.Point(7, 18);
            this.btnLP16Upload.Name = "btnLP16Upload";
            this.btnLP16Upload.Size = new System.Drawing.Size(87, 21);
            this.btnLP16Upload.TabIndex = 0;
            this.btnLP16Upload.Text = "Upload";
            this.btnLP16Upload.UseVisualStyleBackColor = true;
            this.btnLP16Upload.Click += new System.EventHandler(this.btnLP16Upload_Click);
            this.tmrUpload.Tick += new System.EventHandler(this.tmrUpload_Tick);
            this.lbData.FormattingEnabled = true;
            this.lbData.ItemHeight = 12;
            this.lbData.Location = new System.Drawing.Point(14, 88);
            this.lbData.Name = "lbData";
            this.lbData.Size = new System.Drawing.Size(886, 304);
            this.lbData.TabIndex = 3;
            this.lbData.SelectedIndexChanged += new System.EventHandler(this.lbData_SelectedIndexChanged);
            this.btnLP16Delete.Location = new System.Drawing.Point(100, 18);
            this.btnLP16Delete.Name = "btnLP16Delete";
            this.btnLP16Delete.Size = new System.Drawing.Size(87, 21);
            this.btnLP16Delete.TabIndex = 1;
            this.btnLP16Delete.Text = "Delete";
            this.btnLP16Delete.UseVisualStyleBackColor = true;
            this.btnLP16Delete.Click += new System.EventHandler(this.btnLP16Delete_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(915, 402);
            this.Controls.Add(this.lbData);
            this.Controls.Add(this.gbLP16);
            this.Name = "frmMain";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.gbLP16.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox gbLP16;
        private System.Windows.Forms.Button btnLP16Upload;
        private System.Windows.Forms.Button btnLP16Download;
        private System.Windows.Forms.Timer tmrUpload;
        private System.Windows.Forms.ListBox lbData;
        private System.Windows.Forms.Button btnLP16Delete;

        /// <summary>
        /// Disposing components also disposes tmrUpload, which was added to it; child controls are
        /// disposed by the base Form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private IContainer components = null;
        /// <summary>
        /// Replaced by every button click before it is used; this first parameterless instance,
        /// with a null IP, is never passed to Connection by these handlers.
        /// </summary>
        private Lib.Scale scale = new Lib.Scale();
    }
}
