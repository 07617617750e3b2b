namespace LoadBankUI.Dialogs
{
    partial class dlgTimePicker
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.smallNumericKeypad1 = new NorvoRo.CustomControls.SmallNumericKeypad();
            this.gbHours = new System.Windows.Forms.GroupBox();
            this.tbHours = new System.Windows.Forms.TextBox();
            this.gbMinutes = new System.Windows.Forms.GroupBox();
            this.tbMinutes = new System.Windows.Forms.TextBox();
            this.gbSeconds = new System.Windows.Forms.GroupBox();
            this.tbSeconds = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.gbMilliseconds = new System.Windows.Forms.GroupBox();
            this.tbMilliseconds = new System.Windows.Forms.TextBox();
            this.gbHours.SuspendLayout();
            this.gbMinutes.SuspendLayout();
            this.gbSeconds.SuspendLayout();
            this.gbMilliseconds.SuspendLayout();
            this.SuspendLayout();
            // 
            // smallNumericKeypad1
            // 
            this.smallNumericKeypad1.AllowDash = false;
            this.smallNumericKeypad1.AllowDecimal = false;
            this.smallNumericKeypad1.AllowLetters = false;
            this.smallNumericKeypad1.AllowNumbers = true;
            this.smallNumericKeypad1.AllowReturn = false;
            this.smallNumericKeypad1.AllowSpace = false;
            this.smallNumericKeypad1.AllowUnderbar = false;
            this.smallNumericKeypad1.ClearOnShow = false;
            this.smallNumericKeypad1.Location = new System.Drawing.Point(12, 97);
            this.smallNumericKeypad1.Name = "smallNumericKeypad1";
            this.smallNumericKeypad1.Size = new System.Drawing.Size(200, 200);
            this.smallNumericKeypad1.TabIndex = 0;
            this.smallNumericKeypad1.TextBoxForUse = null;
            this.smallNumericKeypad1.TextBoxInactiveBackColor = System.Drawing.Color.Empty;
            this.smallNumericKeypad1.VisibleDecimal = false;
            this.smallNumericKeypad1.VisibleEnter = false;
            this.smallNumericKeypad1.VisibleEscape = false;
            // 
            // gbHours
            // 
            this.gbHours.Controls.Add(this.tbHours);
            this.gbHours.Location = new System.Drawing.Point(12, 24);
            this.gbHours.Name = "gbHours";
            this.gbHours.Size = new System.Drawing.Size(100, 56);
            this.gbHours.TabIndex = 1;
            this.gbHours.TabStop = false;
            this.gbHours.Text = "Hours";
            // 
            // tbHours
            // 
            this.tbHours.BackColor = System.Drawing.Color.White;
            this.tbHours.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbHours.Location = new System.Drawing.Point(3, 23);
            this.tbHours.Name = "tbHours";
            this.tbHours.ReadOnly = true;
            this.tbHours.Size = new System.Drawing.Size(94, 27);
            this.tbHours.TabIndex = 0;
            // 
            // gbMinutes
            // 
            this.gbMinutes.Controls.Add(this.tbMinutes);
            this.gbMinutes.Location = new System.Drawing.Point(118, 24);
            this.gbMinutes.Name = "gbMinutes";
            this.gbMinutes.Size = new System.Drawing.Size(100, 56);
            this.gbMinutes.TabIndex = 2;
            this.gbMinutes.TabStop = false;
            this.gbMinutes.Text = "Minutes";
            // 
            // tbMinutes
            // 
            this.tbMinutes.BackColor = System.Drawing.Color.White;
            this.tbMinutes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbMinutes.Location = new System.Drawing.Point(3, 23);
            this.tbMinutes.Name = "tbMinutes";
            this.tbMinutes.ReadOnly = true;
            this.tbMinutes.Size = new System.Drawing.Size(94, 27);
            this.tbMinutes.TabIndex = 0;
            // 
            // gbSeconds
            // 
            this.gbSeconds.Controls.Add(this.tbSeconds);
            this.gbSeconds.Location = new System.Drawing.Point(224, 24);
            this.gbSeconds.Name = "gbSeconds";
            this.gbSeconds.Size = new System.Drawing.Size(100, 56);
            this.gbSeconds.TabIndex = 3;
            this.gbSeconds.TabStop = false;
            this.gbSeconds.Text = "Seconds";
            // 
            // tbSeconds
            // 
            this.tbSeconds.BackColor = System.Drawing.Color.White;
            this.tbSeconds.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbSeconds.Location = new System.Drawing.Point(3, 23);
            this.tbSeconds.Name = "tbSeconds";
            this.tbSeconds.ReadOnly = true;
            this.tbSeconds.Size = new System.Drawing.Size(94, 27);
            this.tbSeconds.TabIndex = 0;
            // 
            // btOK
            // 
            this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btOK.Location = new System.Drawing.Point(224, 243);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(100, 50);
            this.btOK.TabIndex = 5;
            this.btOK.Text = "Ok";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.Location = new System.Drawing.Point(224, 191);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(100, 50);
            this.btCancel.TabIndex = 4;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // gbMilliseconds
            // 
            this.gbMilliseconds.Controls.Add(this.tbMilliseconds);
            this.gbMilliseconds.Location = new System.Drawing.Point(214, 86);
            this.gbMilliseconds.Name = "gbMilliseconds";
            this.gbMilliseconds.Size = new System.Drawing.Size(123, 56);
            this.gbMilliseconds.TabIndex = 6;
            this.gbMilliseconds.TabStop = false;
            this.gbMilliseconds.Text = "Milliseconds";
            this.gbMilliseconds.Visible = false;
            // 
            // tbMilliseconds
            // 
            this.tbMilliseconds.BackColor = System.Drawing.Color.White;
            this.tbMilliseconds.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbMilliseconds.Location = new System.Drawing.Point(3, 23);
            this.tbMilliseconds.Name = "tbMilliseconds";
            this.tbMilliseconds.ReadOnly = true;
            this.tbMilliseconds.Size = new System.Drawing.Size(117, 27);
            this.tbMilliseconds.TabIndex = 0;
            // 
            // dlgTimePicker
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(336, 305);
            this.Controls.Add(this.gbMilliseconds);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.gbSeconds);
            this.Controls.Add(this.gbMinutes);
            this.Controls.Add(this.gbHours);
            this.Controls.Add(this.smallNumericKeypad1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "dlgTimePicker";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Time Selection";
            this.Load += new System.EventHandler(this.dlgTimePicker_Load);
            this.gbHours.ResumeLayout(false);
            this.gbHours.PerformLayout();
            this.gbMinutes.ResumeLayout(false);
            this.gbMinutes.PerformLayout();
            this.gbSeconds.ResumeLayout(false);
            this.gbSeconds.PerformLayout();
            this.gbMilliseconds.ResumeLayout(false);
            this.gbMilliseconds.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private NorvoRo.CustomControls.SmallNumericKeypad smallNumericKeypad1;
        private System.Windows.Forms.GroupBox gbHours;
        private System.Windows.Forms.TextBox tbHours;
        private System.Windows.Forms.GroupBox gbMinutes;
        private System.Windows.Forms.TextBox tbMinutes;
        private System.Windows.Forms.GroupBox gbSeconds;
        private System.Windows.Forms.TextBox tbSeconds;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.GroupBox gbMilliseconds;
        private System.Windows.Forms.TextBox tbMilliseconds;
    }
}
