namespace Dorvafen.StandardAdapter.Configuration.UI
{
    partial class ServiceTestForm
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
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblSaveConfig = new System.Windows.Forms.Label();
            this.lblStartService = new System.Windows.Forms.Label();
            this.lblTestPing = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblUpdateGateway = new System.Windows.Forms.Label();
            this.lblRollback = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(35, 23);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(404, 23);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 0;
            // 
            // lblSaveConfig
            // 
            this.lblSaveConfig.AutoSize = true;
            this.lblSaveConfig.Location = new System.Drawing.Point(43, 95);
            this.lblSaveConfig.Name = "lblSaveConfig";
            this.lblSaveConfig.Size = new System.Drawing.Size(0, 13);
            this.lblSaveConfig.TabIndex = 2;
            // 
            // lblStartService
            // 
            this.lblStartService.AutoSize = true;
            this.lblStartService.Location = new System.Drawing.Point(43, 127);
            this.lblStartService.Name = "lblStartService";
            this.lblStartService.Size = new System.Drawing.Size(0, 13);
            this.lblStartService.TabIndex = 3;
            // 
            // lblTestPing
            // 
            this.lblTestPing.AutoSize = true;
            this.lblTestPing.Location = new System.Drawing.Point(43, 159);
            this.lblTestPing.Name = "lblTestPing";
            this.lblTestPing.Size = new System.Drawing.Size(0, 13);
            this.lblTestPing.TabIndex = 4;
            // 
            // btnClose
            // 
            this.btnClose.Enabled = false;
            this.btnClose.Location = new System.Drawing.Point(364, 210);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // lblUpdateGateway
            // 
            this.lblUpdateGateway.AutoSize = true;
            this.lblUpdateGateway.Location = new System.Drawing.Point(43, 65);
            this.lblUpdateGateway.Name = "lblUpdateGateway";
            this.lblUpdateGateway.Size = new System.Drawing.Size(0, 13);
            this.lblUpdateGateway.TabIndex = 6;
            // 
            // lblRollback
            // 
            this.lblRollback.AutoSize = true;
            this.lblRollback.Location = new System.Drawing.Point(43, 191);
            this.lblRollback.Name = "lblRollback";
            this.lblRollback.Size = new System.Drawing.Size(0, 13);
            this.lblRollback.TabIndex = 7;
            // 
            // ServiceTestForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(478, 255);
            this.Controls.Add(this.lblRollback);
            this.Controls.Add(this.lblUpdateGateway);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblTestPing);
            this.Controls.Add(this.lblStartService);
            this.Controls.Add(this.lblSaveConfig);
            this.Controls.Add(this.progressBar);
            this.Name = "ServiceTestForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "dorvaFen Configuration";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label lblSaveConfig;
        private System.Windows.Forms.Label lblStartService;
        private System.Windows.Forms.Label lblTestPing;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label lblUpdateGateway;
        private System.Windows.Forms.Label lblRollback;
	}
}
