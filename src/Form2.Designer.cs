namespace GALVONEX
{
    partial class Form2
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.textBox7 = new System.Windows.Forms.TextBox();
            this.textBox10 = new System.Windows.Forms.TextBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.textBox5 = new System.Windows.Forms.TextBox();
            this.textBox8 = new System.Windows.Forms.TextBox();
            this.textBox11 = new System.Windows.Forms.TextBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.textBox6 = new System.Windows.Forms.TextBox();
            this.textBox9 = new System.Windows.Forms.TextBox();
            this.textBox12 = new System.Windows.Forms.TextBox();
            this.comboBox3 = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.textBox13 = new System.Windows.Forms.TextBox();
            this.button3 = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.textBox14 = new System.Windows.Forms.TextBox();
            this.button4 = new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.comboBox4 = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // label1
            //
            this.label1.Name = "label1";
            this.label1.Location = new System.Drawing.Point(10, 43);
            this.label1.Size = new System.Drawing.Size(150, 20);
            this.label1.Text = "Название";
            //
            // label2
            //
            this.label2.Name = "label2";
            this.label2.Location = new System.Drawing.Point(10, 73);
            this.label2.Size = new System.Drawing.Size(150, 20);
            this.label2.Text = "Единица измерения";
            //
            // label3
            //
            this.label3.Name = "label3";
            this.label3.Location = new System.Drawing.Point(10, 103);
            this.label3.Size = new System.Drawing.Size(150, 20);
            this.label3.Text = "Максимум";
            //
            // label4
            //
            this.label4.Name = "label4";
            this.label4.Location = new System.Drawing.Point(10, 133);
            this.label4.Size = new System.Drawing.Size(150, 20);
            this.label4.Text = "Минимум";
            //
            // label5
            //
            this.label5.Name = "label5";
            this.label5.Location = new System.Drawing.Point(10, 163);
            this.label5.Size = new System.Drawing.Size(150, 20);
            this.label5.Text = "Вертикальных линий";
            //
            // label6
            //
            this.label6.Name = "label6";
            this.label6.Location = new System.Drawing.Point(165, 12);
            this.label6.Size = new System.Drawing.Size(120, 20);
            this.label6.Text = "Канал 1";
            //
            // textBox1
            //
            this.textBox1.Name = "textBox1";
            this.textBox1.Location = new System.Drawing.Point(165, 40);
            this.textBox1.Size = new System.Drawing.Size(120, 24);
            //
            // textBox4
            //
            this.textBox4.Name = "textBox4";
            this.textBox4.Location = new System.Drawing.Point(165, 70);
            this.textBox4.Size = new System.Drawing.Size(120, 24);
            //
            // textBox7
            //
            this.textBox7.Name = "textBox7";
            this.textBox7.Location = new System.Drawing.Point(165, 100);
            this.textBox7.Size = new System.Drawing.Size(120, 24);
            //
            // textBox10
            //
            this.textBox10.Name = "textBox10";
            this.textBox10.Location = new System.Drawing.Point(165, 130);
            this.textBox10.Size = new System.Drawing.Size(120, 24);
            //
            // comboBox1
            //
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Items.AddRange(new object[] { "10", "20", "30" });
            this.comboBox1.Location = new System.Drawing.Point(165, 160);
            this.comboBox1.Size = new System.Drawing.Size(120, 24);
            //
            // label7
            //
            this.label7.Name = "label7";
            this.label7.Location = new System.Drawing.Point(295, 12);
            this.label7.Size = new System.Drawing.Size(120, 20);
            this.label7.Text = "Канал 2";
            //
            // textBox2
            //
            this.textBox2.Name = "textBox2";
            this.textBox2.Location = new System.Drawing.Point(295, 40);
            this.textBox2.Size = new System.Drawing.Size(120, 24);
            //
            // textBox5
            //
            this.textBox5.Name = "textBox5";
            this.textBox5.Location = new System.Drawing.Point(295, 70);
            this.textBox5.Size = new System.Drawing.Size(120, 24);
            //
            // textBox8
            //
            this.textBox8.Name = "textBox8";
            this.textBox8.Location = new System.Drawing.Point(295, 100);
            this.textBox8.Size = new System.Drawing.Size(120, 24);
            //
            // textBox11
            //
            this.textBox11.Name = "textBox11";
            this.textBox11.Location = new System.Drawing.Point(295, 130);
            this.textBox11.Size = new System.Drawing.Size(120, 24);
            //
            // comboBox2
            //
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.Items.AddRange(new object[] { "10", "20", "30" });
            this.comboBox2.Location = new System.Drawing.Point(295, 160);
            this.comboBox2.Size = new System.Drawing.Size(120, 24);
            //
            // label8
            //
            this.label8.Name = "label8";
            this.label8.Location = new System.Drawing.Point(425, 12);
            this.label8.Size = new System.Drawing.Size(120, 20);
            this.label8.Text = "Канал 3";
            //
            // textBox3
            //
            this.textBox3.Name = "textBox3";
            this.textBox3.Location = new System.Drawing.Point(425, 40);
            this.textBox3.Size = new System.Drawing.Size(120, 24);
            //
            // textBox6
            //
            this.textBox6.Name = "textBox6";
            this.textBox6.Location = new System.Drawing.Point(425, 70);
            this.textBox6.Size = new System.Drawing.Size(120, 24);
            //
            // textBox9
            //
            this.textBox9.Name = "textBox9";
            this.textBox9.Location = new System.Drawing.Point(425, 100);
            this.textBox9.Size = new System.Drawing.Size(120, 24);
            //
            // textBox12
            //
            this.textBox12.Name = "textBox12";
            this.textBox12.Location = new System.Drawing.Point(425, 130);
            this.textBox12.Size = new System.Drawing.Size(120, 24);
            //
            // comboBox3
            //
            this.comboBox3.Name = "comboBox3";
            this.comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox3.Items.AddRange(new object[] { "10", "20", "30" });
            this.comboBox3.Location = new System.Drawing.Point(425, 160);
            this.comboBox3.Size = new System.Drawing.Size(120, 24);
            //
            // label9
            //
            this.label9.Name = "label9";
            this.label9.Location = new System.Drawing.Point(10, 203);
            this.label9.Size = new System.Drawing.Size(150, 20);
            this.label9.Text = "Папка протоколов";
            //
            // textBox13
            //
            this.textBox13.Name = "textBox13";
            this.textBox13.Location = new System.Drawing.Point(165, 200);
            this.textBox13.Size = new System.Drawing.Size(340, 24);
            //
            // button3
            //
            this.button3.Name = "button3";
            this.button3.Location = new System.Drawing.Point(510, 199);
            this.button3.Size = new System.Drawing.Size(45, 26);
            this.button3.Text = "...";
            this.button3.Click += new System.EventHandler(this.buttonFolder_Click);
            //
            // label10
            //
            this.label10.Name = "label10";
            this.label10.Location = new System.Drawing.Point(10, 233);
            this.label10.Size = new System.Drawing.Size(150, 20);
            this.label10.Text = "Папка логов";
            //
            // textBox14
            //
            this.textBox14.Name = "textBox14";
            this.textBox14.Location = new System.Drawing.Point(165, 230);
            this.textBox14.Size = new System.Drawing.Size(340, 24);
            //
            // button4
            //
            this.button4.Name = "button4";
            this.button4.Location = new System.Drawing.Point(510, 229);
            this.button4.Size = new System.Drawing.Size(45, 26);
            this.button4.Text = "...";
            this.button4.Click += new System.EventHandler(this.buttonFolder_Click);
            //
            // checkBox1
            //
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Location = new System.Drawing.Point(165, 262);
            this.checkBox1.Size = new System.Drawing.Size(200, 24);
            this.checkBox1.Text = "Сохранять данные";
            //
            // label11
            //
            this.label11.Name = "label11";
            this.label11.Location = new System.Drawing.Point(10, 293);
            this.label11.Size = new System.Drawing.Size(150, 20);
            this.label11.Text = "Формат файлов";
            //
            // comboBox4
            //
            this.comboBox4.Name = "comboBox4";
            this.comboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox4.Items.AddRange(new object[] { "TXT", "XLS" });
            this.comboBox4.Location = new System.Drawing.Point(165, 290);
            this.comboBox4.Size = new System.Drawing.Size(120, 24);
            //
            // button1
            //
            this.button1.Name = "button1";
            this.button1.Location = new System.Drawing.Point(325, 330);
            this.button1.Size = new System.Drawing.Size(110, 28);
            this.button1.Text = "OK";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            //
            // button2
            //
            this.button2.Name = "button2";
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(445, 330);
            this.button2.Size = new System.Drawing.Size(110, 28);
            this.button2.Text = "Отмена";
            //
            // Form2
            //
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(565, 370);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.textBox4);
            this.Controls.Add(this.textBox7);
            this.Controls.Add(this.textBox10);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.textBox5);
            this.Controls.Add(this.textBox8);
            this.Controls.Add(this.textBox11);
            this.Controls.Add(this.comboBox2);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.textBox3);
            this.Controls.Add(this.textBox6);
            this.Controls.Add(this.textBox9);
            this.Controls.Add(this.textBox12);
            this.Controls.Add(this.comboBox3);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.textBox13);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.textBox14);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.comboBox4);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form2";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройки";
            this.Load += new System.EventHandler(this.Form2_Load);
            this.ResumeLayout(false);
        }

        #endregion

        public System.Windows.Forms.Label label1;
        public System.Windows.Forms.Label label2;
        public System.Windows.Forms.Label label3;
        public System.Windows.Forms.Label label4;
        public System.Windows.Forms.Label label5;
        public System.Windows.Forms.Label label6;
        public System.Windows.Forms.TextBox textBox1;
        public System.Windows.Forms.TextBox textBox4;
        public System.Windows.Forms.TextBox textBox7;
        public System.Windows.Forms.TextBox textBox10;
        public System.Windows.Forms.ComboBox comboBox1;
        public System.Windows.Forms.Label label7;
        public System.Windows.Forms.TextBox textBox2;
        public System.Windows.Forms.TextBox textBox5;
        public System.Windows.Forms.TextBox textBox8;
        public System.Windows.Forms.TextBox textBox11;
        public System.Windows.Forms.ComboBox comboBox2;
        public System.Windows.Forms.Label label8;
        public System.Windows.Forms.TextBox textBox3;
        public System.Windows.Forms.TextBox textBox6;
        public System.Windows.Forms.TextBox textBox9;
        public System.Windows.Forms.TextBox textBox12;
        public System.Windows.Forms.ComboBox comboBox3;
        public System.Windows.Forms.Label label9;
        public System.Windows.Forms.TextBox textBox13;
        public System.Windows.Forms.Button button3;
        public System.Windows.Forms.Label label10;
        public System.Windows.Forms.TextBox textBox14;
        public System.Windows.Forms.Button button4;
        public System.Windows.Forms.CheckBox checkBox1;
        public System.Windows.Forms.Label label11;
        public System.Windows.Forms.ComboBox comboBox4;
        public System.Windows.Forms.Button button1;
        public System.Windows.Forms.Button button2;
    }
}
