namespace Dorvafen.StandardAdapter.Configuration.UI
{
    partial class ServiceProviderConfigForm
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
            this.btnInstallCertificate = new System.Windows.Forms.Button();
            this.lbCertificates = new System.Windows.Forms.ListBox();
            this.SaveButton = new System.Windows.Forms.Button();
            this.RemoveUserButton = new System.Windows.Forms.Button();
            this.EntityIdListBox = new System.Windows.Forms.ListBox();
            this.AddUserButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lblPkiCopyCertificate = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnInstallPkiCertificate = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lblSelectedCert = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.rdbMedchartPrescriber = new System.Windows.Forms.RadioButton();
            this.rdbMedchartPharmacy = new System.Windows.Forms.RadioButton();
            this.rdbPrescriber = new System.Windows.Forms.RadioButton();
            this.rdbPharmacy = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.chkUpdateCertOnGateway = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnInstallCertificate
            // 
            this.btnInstallCertificate.Location = new System.Drawing.Point(18, 61);
            this.btnInstallCertificate.Name = "btnInstallCertificate";
            this.btnInstallCertificate.Size = new System.Drawing.Size(170, 30);
            this.btnInstallCertificate.TabIndex = 2;
            this.btnInstallCertificate.Text = "Install certificate from file";
            this.btnInstallCertificate.UseVisualStyleBackColor = true;
            this.btnInstallCertificate.Click += new System.EventHandler(this.btnInstallCertificate_Click);
            // 
            // lbCertificates
            // 
            this.lbCertificates.FormattingEnabled = true;
            this.lbCertificates.HorizontalScrollbar = true;
            this.lbCertificates.Location = new System.Drawing.Point(17, 26);
            this.lbCertificates.Name = "lbCertificates";
            this.lbCertificates.Size = new System.Drawing.Size(444, 82);
            this.lbCertificates.TabIndex = 4;
            this.lbCertificates.SelectedIndexChanged += new System.EventHandler(this.lbCertificates_SelectedIndexChanged);
            // 
            // SaveButton
            // 
            this.SaveButton.Enabled = false;
            this.SaveButton.Location = new System.Drawing.Point(429, 495);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(75, 23);
            this.SaveButton.TabIndex = 9;
            this.SaveButton.Text = "Next";
            this.SaveButton.UseVisualStyleBackColor = true;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // RemoveUserButton
            // 
            this.RemoveUserButton.Location = new System.Drawing.Point(203, 65);
            this.RemoveUserButton.Name = "RemoveUserButton";
            this.RemoveUserButton.Size = new System.Drawing.Size(75, 23);
            this.RemoveUserButton.TabIndex = 7;
            this.RemoveUserButton.Text = "Remove";
            this.RemoveUserButton.UseVisualStyleBackColor = true;
            this.RemoveUserButton.Click += new System.EventHandler(this.RemoveUserButton_Click);
            // 
            // EntityIdListBox
            // 
            this.EntityIdListBox.FormattingEnabled = true;
            this.EntityIdListBox.Location = new System.Drawing.Point(17, 36);
            this.EntityIdListBox.Name = "EntityIdListBox";
            this.EntityIdListBox.Size = new System.Drawing.Size(169, 69);
            this.EntityIdListBox.TabIndex = 5;
            // 
            // AddUserButton
            // 
            this.AddUserButton.Location = new System.Drawing.Point(203, 36);
            this.AddUserButton.Name = "AddUserButton";
            this.AddUserButton.Size = new System.Drawing.Size(75, 23);
            this.AddUserButton.TabIndex = 6;
            this.AddUserButton.Text = "Add";
            this.AddUserButton.UseVisualStyleBackColor = true;
            this.AddUserButton.Click += new System.EventHandler(this.AddUserButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.lblPkiCopyCertificate);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.btnInstallPkiCertificate);
            this.groupBox1.Controls.Add(this.btnInstallCertificate);
            this.groupBox1.Location = new System.Drawing.Point(13, 118);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(492, 112);
            this.groupBox1.TabIndex = 31;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "(Optional) Step 2. Import certificate";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(18, 40);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(121, 13);
            this.label3.TabIndex = 39;
            this.label3.Text = "using the options below.";
            // 
            // lblPkiCopyCertificate
            // 
            this.lblPkiCopyCertificate.AutoSize = true;
            this.lblPkiCopyCertificate.Location = new System.Drawing.Point(18, 26);
            this.lblPkiCopyCertificate.Name = "lblPkiCopyCertificate";
            this.lblPkiCopyCertificate.Size = new System.Drawing.Size(388, 13);
            this.lblPkiCopyCertificate.TabIndex = 38;
            this.lblPkiCopyCertificate.Text = "If the certificate is not already available in your Windows certificate store, im" +
    "port it";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(223, 68);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 13);
            this.label2.TabIndex = 37;
            this.label2.Text = "- OR -";
            // 
            // btnInstallPkiCertificate
            // 
            this.btnInstallPkiCertificate.Location = new System.Drawing.Point(292, 61);
            this.btnInstallPkiCertificate.Name = "btnInstallPkiCertificate";
            this.btnInstallPkiCertificate.Size = new System.Drawing.Size(170, 30);
            this.btnInstallPkiCertificate.TabIndex = 3;
            this.btnInstallPkiCertificate.Text = "Copy PKI certificate";
            this.btnInstallPkiCertificate.UseVisualStyleBackColor = true;
            this.btnInstallPkiCertificate.Click += new System.EventHandler(this.btnInstallPkiCertificate_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.lblSelectedCert);
            this.groupBox2.Controls.Add(this.AddUserButton);
            this.groupBox2.Controls.Add(this.EntityIdListBox);
            this.groupBox2.Controls.Add(this.RemoveUserButton);
            this.groupBox2.Location = new System.Drawing.Point(13, 367);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(492, 122);
            this.groupBox2.TabIndex = 32;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Step 4. Manage User Entity ID(s)";
            // 
            // lblSelectedCert
            // 
            this.lblSelectedCert.AutoSize = true;
            this.lblSelectedCert.Location = new System.Drawing.Point(19, 19);
            this.lblSelectedCert.Name = "lblSelectedCert";
            this.lblSelectedCert.Size = new System.Drawing.Size(0, 13);
            this.lblSelectedCert.TabIndex = 24;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.lbCertificates);
            this.groupBox3.Location = new System.Drawing.Point(13, 236);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(492, 125);
            this.groupBox3.TabIndex = 33;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Step 3. Select Certificate to use for dorvaFen";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.rdbMedchartPrescriber);
            this.groupBox4.Controls.Add(this.rdbMedchartPharmacy);
            this.groupBox4.Controls.Add(this.rdbPrescriber);
            this.groupBox4.Controls.Add(this.rdbPharmacy);
            this.groupBox4.Controls.Add(this.label1);
            this.groupBox4.Location = new System.Drawing.Point(12, 12);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(492, 100);
            this.groupBox4.TabIndex = 34;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Step 1.  Select dorvaFen Users Type";
            // 
            // rdbMedchartPrescriber
            // 
            this.rdbMedchartPrescriber.AutoSize = true;
            this.rdbMedchartPrescriber.Location = new System.Drawing.Point(224, 68);
            this.rdbMedchartPrescriber.Name = "rdbMedchartPrescriber";
            this.rdbMedchartPrescriber.Size = new System.Drawing.Size(145, 17);
            this.rdbMedchartPrescriber.TabIndex = 4;
            this.rdbMedchartPrescriber.TabStop = true;
            this.rdbMedchartPrescriber.Text = "Prescriber with Medchart ";
            this.rdbMedchartPrescriber.UseVisualStyleBackColor = true;
            this.rdbMedchartPrescriber.CheckedChanged += new System.EventHandler(this.RdbPharmacy_CheckedChanged);
            // 
            // rdbMedchartPharmacy
            // 
            this.rdbMedchartPharmacy.AutoSize = true;
            this.rdbMedchartPharmacy.Location = new System.Drawing.Point(224, 42);
            this.rdbMedchartPharmacy.Name = "rdbMedchartPharmacy";
            this.rdbMedchartPharmacy.Size = new System.Drawing.Size(145, 17);
            this.rdbMedchartPharmacy.TabIndex = 3;
            this.rdbMedchartPharmacy.TabStop = true;
            this.rdbMedchartPharmacy.Text = "Pharmacy with Medchart ";
            this.rdbMedchartPharmacy.UseVisualStyleBackColor = true;
            this.rdbMedchartPharmacy.Visible = false;
            this.rdbMedchartPharmacy.CheckedChanged += new System.EventHandler(this.RdbPharmacy_CheckedChanged);
            // 
            // rdbPrescriber
            // 
            this.rdbPrescriber.AutoSize = true;
            this.rdbPrescriber.Location = new System.Drawing.Point(21, 68);
            this.rdbPrescriber.Name = "rdbPrescriber";
            this.rdbPrescriber.Size = new System.Drawing.Size(72, 17);
            this.rdbPrescriber.TabIndex = 1;
            this.rdbPrescriber.TabStop = true;
            this.rdbPrescriber.Text = "Prescriber";
            this.rdbPrescriber.UseVisualStyleBackColor = true;
            this.rdbPrescriber.CheckedChanged += new System.EventHandler(this.RdbPharmacy_CheckedChanged);
            // 
            // rdbPharmacy
            // 
            this.rdbPharmacy.AutoSize = true;
            this.rdbPharmacy.Location = new System.Drawing.Point(21, 42);
            this.rdbPharmacy.Name = "rdbPharmacy";
            this.rdbPharmacy.Size = new System.Drawing.Size(72, 17);
            this.rdbPharmacy.TabIndex = 0;
            this.rdbPharmacy.TabStop = true;
            this.rdbPharmacy.Text = "Pharmacy";
            this.rdbPharmacy.UseVisualStyleBackColor = true;
            this.rdbPharmacy.CheckedChanged += new System.EventHandler(this.RdbPharmacy_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(249, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Are you installing at a Pharmacy or for a Prescriber?";
            // 
            // chkUpdateCertOnGateway
            // 
            this.chkUpdateCertOnGateway.AutoSize = true;
            this.chkUpdateCertOnGateway.Location = new System.Drawing.Point(12, 498);
            this.chkUpdateCertOnGateway.Name = "chkUpdateCertOnGateway";
            this.chkUpdateCertOnGateway.Size = new System.Drawing.Size(192, 17);
            this.chkUpdateCertOnGateway.TabIndex = 8;
            this.chkUpdateCertOnGateway.Text = "Update certificate on dorvaFen Gateway";
            this.chkUpdateCertOnGateway.UseVisualStyleBackColor = true;
            // 
            // ServiceProviderConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(517, 529);
            this.Controls.Add(this.chkUpdateCertOnGateway);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.SaveButton);
            this.Controls.Add(this.groupBox1);
            this.Name = "ServiceProviderConfigForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "dorvaFen configuration";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.ServiceProviderConfigForm_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnInstallCertificate;
        private System.Windows.Forms.ListBox lbCertificates;
        private System.Windows.Forms.Button SaveButton;
        private System.Windows.Forms.Button RemoveUserButton;
        private System.Windows.Forms.ListBox EntityIdListBox;
        private System.Windows.Forms.Button AddUserButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label lblSelectedCert;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.RadioButton rdbPharmacy;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rdbPrescriber;
        private System.Windows.Forms.RadioButton rdbMedchartPrescriber;
        private System.Windows.Forms.RadioButton rdbMedchartPharmacy;
        private System.Windows.Forms.CheckBox chkUpdateCertOnGateway;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblPkiCopyCertificate;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnInstallPkiCertificate;
    }
}
