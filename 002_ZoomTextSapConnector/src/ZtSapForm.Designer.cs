using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZoomTextSapConnector
{
    public partial class ZtSapForm : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The text set below in these labels and the button is fixed, while the button text later
        /// comes from resources through ToggleConnectButton.
        /// </summary>
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.Label Label1;
        private System.Windows.Forms.Button buttonConnect;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are disposed here, and only when disposing is true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Label2 = new System.Windows.Forms.Label();
            this.Label1 = new System.Windows.Forms.Label();
            this.buttonConnect = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(11, 31);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(154, 13);
            this.Label2.TabIndex = 3;
            this.Label2.Text = "Copyright (c) Example Software 2011 .";
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(12, 9);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(240, 13);
            this.Label1.TabIndex = 2;
            this.Label1.Text = "ZoomText support for the SAP GUI for Windows. ";
            // 
            // buttonConnect
            // 
            this.buttonConnect.Location = new System.Drawing.Point(52, 60);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Size = new System.Drawing.Size(183, 23);
            this.buttonConnect.TabIndex = 4;
            this.buttonConnect.Text = "Connect to SAP GUI for Windows";
            this.buttonConnect.UseVisualStyleBackColor = true;
            this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
            // 
            // ZtSapForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 95);
            this.Controls.Add(this.buttonConnect);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.Label1);
            this.Name = "ZtSapForm";
            this.Text = "ZoomText SAP Connector";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
