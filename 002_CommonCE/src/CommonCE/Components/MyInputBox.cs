/*
 * Modal single-line text prompt. ShowBox sets the caption, centres the form on the primary screen,
 * shows it, and returns the entered text only when the dialog ends with OK; otherwise it returns
 * an empty string. OK or F7 copies the text box into result before closing, and Cancel closes with
 * Cancel. F12 in the text box removes the last character, and once the box is empty it cancels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace Sydevia.ParkMaster.Common.Components
{
    public class MyInputBox : System.Windows.Forms.Form 
    {
        private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		/// <summary>
		/// Filled only when the dialog is accepted, so it stays empty after a cancel; ShowBox reads
		/// it after ShowDialog returns and before the form is disposed.
		/// </summary>
		public string result = "";
        public MyInputBox()
       {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
        }       
          
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only a managed dispose releases the designer container; base.Dispose runs either
            // way.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(19, 77);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(190, 58);
            this.button1.TabIndex = 0;
            this.button1.Text = "Ок";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(232, 77);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(190, 58);
            this.button2.TabIndex = 1;
            this.button2.Text = "Отмена";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(56, 28);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(323, 23);
            this.textBox1.TabIndex = 0;
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
            // 
            // MyInputBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(447, 150);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Menu = this.mainMenu1;
            this.Name = "MyInputBox";
            this.Text = "MyInputBox";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        public System.Windows.Forms.TextBox textBox1;

        private void button2_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.result = this.textBox1.Text;
            Close();
        }

        static public string ShowBox(string header)
        {
            // The using block disposes the form after result has been read, and on cancel as well.
            using (MyInputBox myd = new MyInputBox())
            {
                myd.Text = header;
                // Centres the form from the primary screen bounds and the form's size set in
                // InitializeComponent.
                myd.Left = (Screen.PrimaryScreen.Bounds.Width - myd.Width) / 2;
                myd.Top = (Screen.PrimaryScreen.Bounds.Height - myd.Height) / 2;
                if (myd.ShowDialog() == DialogResult.OK)
                {
                    return myd.result;
                }
            }
            // Cancel and an accepted empty entry both yield an empty string.
            return "";
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyData == Keys.F12)
                {
                    // On an empty box F12 cancels; otherwise it removes the last character of the
                    // text, whatever the caret position.
                    if (textBox1.Text.Length == 0)
                    {
                        this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                        Close();
                    }
                    else
                        textBox1.Text = textBox1.Text.Substring(0, textBox1.Text.Length - 1);
                }
                else
                    if (e.KeyData == Keys.F7)
                    {
                        // F7 accepts the dialog just as the OK button does.
                        this.DialogResult = System.Windows.Forms.DialogResult.OK;
                        this.result = this.textBox1.Text;
                        Close();
                    }
            }
            catch
            {
            }              
        }
   }
}
