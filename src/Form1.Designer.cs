namespace GALVONEX
{
    partial class Form1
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
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.button9 = new System.Windows.Forms.Button();
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.label4 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.button10 = new System.Windows.Forms.Button();
            this.hScrollBar2 = new System.Windows.Forms.HScrollBar();
            this.label5 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.button11 = new System.Windows.Forms.Button();
            this.hScrollBar3 = new System.Windows.Forms.HScrollBar();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.textBox5 = new System.Windows.Forms.TextBox();
            this.textBox6 = new System.Windows.Forms.TextBox();
            this.textBox7 = new System.Windows.Forms.TextBox();
            this.textBox8 = new System.Windows.Forms.TextBox();
            this.comboBox4 = new System.Windows.Forms.ComboBox();
            this.button5 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.button7 = new System.Windows.Forms.Button();
            this.button8 = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            //
            // pictureBox2
            //
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Location = new System.Drawing.Point(10, 15);
            this.pictureBox2.Size = new System.Drawing.Size(814, 171);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox2.Visible = false;
            //
            // pictureBox3
            //
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Location = new System.Drawing.Point(10, 183);
            this.pictureBox3.Size = new System.Drawing.Size(814, 171);
            this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox3.Visible = false;
            //
            // pictureBox4
            //
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Location = new System.Drawing.Point(10, 351);
            this.pictureBox4.Size = new System.Drawing.Size(814, 171);
            this.pictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox4.Visible = false;
            //
            // pictureBox1
            //
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Location = new System.Drawing.Point(10, 10);
            this.pictureBox1.Size = new System.Drawing.Size(814, 512);
            //
            // label3
            //
            this.label3.Name = "label3";
            this.label3.Location = new System.Drawing.Point(10, 536);
            this.label3.Size = new System.Drawing.Size(150, 20);
            //
            // label6
            //
            this.label6.Name = "label6";
            this.label6.Location = new System.Drawing.Point(170, 536);
            this.label6.Size = new System.Drawing.Size(150, 20);
            //
            // label9
            //
            this.label9.Name = "label9";
            this.label9.Location = new System.Drawing.Point(330, 536);
            this.label9.Size = new System.Drawing.Size(150, 20);
            //
            // button9
            //
            this.button9.Name = "button9";
            this.button9.Location = new System.Drawing.Point(490, 532);
            this.button9.Size = new System.Drawing.Size(100, 26);
            this.button9.Text = "Пауза";
            this.button9.Enabled = false;
            this.button9.Click += new System.EventHandler(this.PauseButton_Click);
            //
            // hScrollBar1
            //
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Location = new System.Drawing.Point(600, 535);
            this.hScrollBar1.Size = new System.Drawing.Size(224, 20);
            this.hScrollBar1.LargeChange = 1;
            this.hScrollBar1.Enabled = false;
            this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar_Scroll);
            //
            // label4
            //
            this.label4.Name = "label4";
            this.label4.Location = new System.Drawing.Point(10, 568);
            this.label4.Size = new System.Drawing.Size(150, 20);
            //
            // label7
            //
            this.label7.Name = "label7";
            this.label7.Location = new System.Drawing.Point(170, 568);
            this.label7.Size = new System.Drawing.Size(150, 20);
            //
            // label10
            //
            this.label10.Name = "label10";
            this.label10.Location = new System.Drawing.Point(330, 568);
            this.label10.Size = new System.Drawing.Size(150, 20);
            //
            // button10
            //
            this.button10.Name = "button10";
            this.button10.Location = new System.Drawing.Point(490, 564);
            this.button10.Size = new System.Drawing.Size(100, 26);
            this.button10.Text = "Пауза";
            this.button10.Enabled = false;
            this.button10.Click += new System.EventHandler(this.PauseButton_Click);
            //
            // hScrollBar2
            //
            this.hScrollBar2.Name = "hScrollBar2";
            this.hScrollBar2.Location = new System.Drawing.Point(600, 567);
            this.hScrollBar2.Size = new System.Drawing.Size(224, 20);
            this.hScrollBar2.LargeChange = 1;
            this.hScrollBar2.Enabled = false;
            this.hScrollBar2.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar_Scroll);
            //
            // label5
            //
            this.label5.Name = "label5";
            this.label5.Location = new System.Drawing.Point(10, 600);
            this.label5.Size = new System.Drawing.Size(150, 20);
            //
            // label8
            //
            this.label8.Name = "label8";
            this.label8.Location = new System.Drawing.Point(170, 600);
            this.label8.Size = new System.Drawing.Size(150, 20);
            //
            // label11
            //
            this.label11.Name = "label11";
            this.label11.Location = new System.Drawing.Point(330, 600);
            this.label11.Size = new System.Drawing.Size(150, 20);
            //
            // button11
            //
            this.button11.Name = "button11";
            this.button11.Location = new System.Drawing.Point(490, 596);
            this.button11.Size = new System.Drawing.Size(100, 26);
            this.button11.Text = "Пауза";
            this.button11.Enabled = false;
            this.button11.Click += new System.EventHandler(this.PauseButton_Click);
            //
            // hScrollBar3
            //
            this.hScrollBar3.Name = "hScrollBar3";
            this.hScrollBar3.Location = new System.Drawing.Point(600, 599);
            this.hScrollBar3.Size = new System.Drawing.Size(224, 20);
            this.hScrollBar3.LargeChange = 1;
            this.hScrollBar3.Enabled = false;
            this.hScrollBar3.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar_Scroll);
            //
            // label12
            //
            this.label12.Name = "label12";
            this.label12.Location = new System.Drawing.Point(840, 13);
            this.label12.Size = new System.Drawing.Size(145, 20);
            this.label12.Text = "COM-порт";
            //
            // label13
            //
            this.label13.Name = "label13";
            this.label13.Location = new System.Drawing.Point(840, 41);
            this.label13.Size = new System.Drawing.Size(145, 20);
            this.label13.Text = "Скорость";
            //
            // label14
            //
            this.label14.Name = "label14";
            this.label14.Location = new System.Drawing.Point(840, 69);
            this.label14.Size = new System.Drawing.Size(145, 20);
            this.label14.Text = "Адрес";
            //
            // label15
            //
            this.label15.Name = "label15";
            this.label15.Location = new System.Drawing.Point(840, 171);
            this.label15.Size = new System.Drawing.Size(145, 20);
            this.label15.Text = "Усреднение";
            //
            // label16
            //
            this.label16.Name = "label16";
            this.label16.Location = new System.Drawing.Point(840, 199);
            this.label16.Size = new System.Drawing.Size(145, 20);
            this.label16.Text = "Такт измерений";
            //
            // label17
            //
            this.label17.Name = "label17";
            this.label17.Location = new System.Drawing.Point(840, 227);
            this.label17.Size = new System.Drawing.Size(145, 20);
            this.label17.Text = "Адрес прибора";
            //
            // label18
            //
            this.label18.Name = "label18";
            this.label18.Location = new System.Drawing.Point(840, 255);
            this.label18.Size = new System.Drawing.Size(145, 20);
            this.label18.Text = "Скорость прибора";
            //
            // label19
            //
            this.label19.Name = "label19";
            this.label19.Location = new System.Drawing.Point(840, 331);
            this.label19.Size = new System.Drawing.Size(145, 20);
            this.label19.Text = "Старт опроса";
            //
            // label20
            //
            this.label20.Name = "label20";
            this.label20.Location = new System.Drawing.Point(840, 355);
            this.label20.Size = new System.Drawing.Size(145, 20);
            this.label20.Text = "Время опроса";
            //
            // comboBox1
            //
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Location = new System.Drawing.Point(990, 10);
            this.comboBox1.Size = new System.Drawing.Size(230, 24);
            //
            // comboBox2
            //
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.Items.AddRange(new object[] { "2400", "4800", "9600", "19200", "38400", "57600", "115200" });
            this.comboBox2.Location = new System.Drawing.Point(990, 38);
            this.comboBox2.Size = new System.Drawing.Size(120, 24);
            //
            // textBox1
            //
            this.textBox1.Name = "textBox1";
            this.textBox1.Location = new System.Drawing.Point(990, 66);
            this.textBox1.Size = new System.Drawing.Size(120, 24);
            //
            // button2
            //
            this.button2.Name = "button2";
            this.button2.Location = new System.Drawing.Point(840, 96);
            this.button2.Size = new System.Drawing.Size(140, 28);
            this.button2.Text = "Поиск";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            //
            // button3
            //
            this.button3.Name = "button3";
            this.button3.Location = new System.Drawing.Point(990, 96);
            this.button3.Size = new System.Drawing.Size(140, 28);
            this.button3.Text = "Стоп поиска";
            this.button3.Enabled = false;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            //
            // button4
            //
            this.button4.Name = "button4";
            this.button4.Location = new System.Drawing.Point(840, 128);
            this.button4.Size = new System.Drawing.Size(140, 28);
            this.button4.Text = "Подключить";
            this.button4.Click += new System.EventHandler(this.button4_Click);
            //
            // button1
            //
            this.button1.Name = "button1";
            this.button1.Location = new System.Drawing.Point(990, 128);
            this.button1.Size = new System.Drawing.Size(140, 28);
            this.button1.Text = "Отключить";
            this.button1.Enabled = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            //
            // textBox2
            //
            this.textBox2.Name = "textBox2";
            this.textBox2.Location = new System.Drawing.Point(990, 168);
            this.textBox2.Size = new System.Drawing.Size(70, 24);
            this.textBox2.Enabled = false;
            this.textBox2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSetting_KeyDown);
            //
            // textBox3
            //
            this.textBox3.Name = "textBox3";
            this.textBox3.Location = new System.Drawing.Point(1070, 168);
            this.textBox3.Size = new System.Drawing.Size(70, 24);
            this.textBox3.Enabled = false;
            this.textBox3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSetting_KeyDown);
            //
            // textBox4
            //
            this.textBox4.Name = "textBox4";
            this.textBox4.Location = new System.Drawing.Point(1150, 168);
            this.textBox4.Size = new System.Drawing.Size(70, 24);
            this.textBox4.Enabled = false;
            this.textBox4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSetting_KeyDown);
            //
            // textBox5
            //
            this.textBox5.Name = "textBox5";
            this.textBox5.Location = new System.Drawing.Point(990, 196);
            this.textBox5.Size = new System.Drawing.Size(70, 24);
            this.textBox5.Enabled = false;
            this.textBox5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSetting_KeyDown);
            //
            // textBox6
            //
            this.textBox6.Name = "textBox6";
            this.textBox6.Location = new System.Drawing.Point(1070, 196);
            this.textBox6.Size = new System.Drawing.Size(70, 24);
            this.textBox6.Enabled = false;
            this.textBox6.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSetting_KeyDown);
            //
            // textBox7
            //
            this.textBox7.Name = "textBox7";
            this.textBox7.Location = new System.Drawing.Point(1150, 196);
            this.textBox7.Size = new System.Drawing.Size(70, 24);
            this.textBox7.Enabled = false;
            this.textBox7.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSetting_KeyDown);
            //
            // textBox8
            //
            this.textBox8.Name = "textBox8";
            this.textBox8.Location = new System.Drawing.Point(990, 224);
            this.textBox8.Size = new System.Drawing.Size(70, 24);
            this.textBox8.Enabled = false;
            this.textBox8.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSetting_KeyDown);
            //
            // comboBox4
            //
            this.comboBox4.Name = "comboBox4";
            this.comboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox4.Items.AddRange(new object[] { "2400", "4800", "9600", "19200", "38400", "57600", "115200" });
            this.comboBox4.Location = new System.Drawing.Point(990, 252);
            this.comboBox4.Size = new System.Drawing.Size(120, 24);
            this.comboBox4.Enabled = false;
            this.comboBox4.SelectionChangeCommitted += new System.EventHandler(this.comboBox4_SelectionChangeCommitted);
            //
            // button5
            //
            this.button5.Name = "button5";
            this.button5.Location = new System.Drawing.Point(840, 290);
            this.button5.Size = new System.Drawing.Size(140, 28);
            this.button5.Text = "Старт опроса";
            this.button5.Enabled = false;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            //
            // button6
            //
            this.button6.Name = "button6";
            this.button6.Location = new System.Drawing.Point(990, 290);
            this.button6.Size = new System.Drawing.Size(140, 28);
            this.button6.Text = "Стоп опроса";
            this.button6.Enabled = false;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            //
            // label1
            //
            this.label1.Name = "label1";
            this.label1.Location = new System.Drawing.Point(990, 331);
            this.label1.Size = new System.Drawing.Size(120, 20);
            this.label1.Text = "--:--:--";
            //
            // label2
            //
            this.label2.Name = "label2";
            this.label2.Location = new System.Drawing.Point(990, 355);
            this.label2.Size = new System.Drawing.Size(120, 20);
            this.label2.Text = "--:--:--";
            //
            // button7
            //
            this.button7.Name = "button7";
            this.button7.Location = new System.Drawing.Point(840, 382);
            this.button7.Size = new System.Drawing.Size(140, 28);
            this.button7.Text = "Настройки";
            this.button7.Click += new System.EventHandler(this.button7_Click);
            //
            // button8
            //
            this.button8.Name = "button8";
            this.button8.Location = new System.Drawing.Point(990, 382);
            this.button8.Size = new System.Drawing.Size(140, 28);
            this.button8.Text = "Сохранить лог";
            this.button8.Click += new System.EventHandler(this.button8_Click);
            //
            // listBox1
            //
            this.listBox1.Name = "listBox1";
            this.listBox1.HorizontalScrollbar = true;
            this.listBox1.Location = new System.Drawing.Point(840, 418);
            this.listBox1.Size = new System.Drawing.Size(400, 336);
            //
            // Form1
            //
            this.ClientSize = new System.Drawing.Size(1250, 764);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.pictureBox4);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.button9);
            this.Controls.Add(this.hScrollBar1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.button10);
            this.Controls.Add(this.hScrollBar2);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.button11);
            this.Controls.Add(this.hScrollBar3);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.label17);
            this.Controls.Add(this.label18);
            this.Controls.Add(this.label19);
            this.Controls.Add(this.label20);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.comboBox2);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.textBox3);
            this.Controls.Add(this.textBox4);
            this.Controls.Add(this.textBox5);
            this.Controls.Add(this.textBox6);
            this.Controls.Add(this.textBox7);
            this.Controls.Add(this.textBox8);
            this.Controls.Add(this.comboBox4);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.button6);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button7);
            this.Controls.Add(this.button8);
            this.Controls.Add(this.listBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ЭнИ-751";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
        }

        #endregion

        public System.Windows.Forms.PictureBox pictureBox2;
        public System.Windows.Forms.PictureBox pictureBox3;
        public System.Windows.Forms.PictureBox pictureBox4;
        public System.Windows.Forms.PictureBox pictureBox1;
        public System.Windows.Forms.Label label3;
        public System.Windows.Forms.Label label6;
        public System.Windows.Forms.Label label9;
        public System.Windows.Forms.Button button9;
        public System.Windows.Forms.HScrollBar hScrollBar1;
        public System.Windows.Forms.Label label4;
        public System.Windows.Forms.Label label7;
        public System.Windows.Forms.Label label10;
        public System.Windows.Forms.Button button10;
        public System.Windows.Forms.HScrollBar hScrollBar2;
        public System.Windows.Forms.Label label5;
        public System.Windows.Forms.Label label8;
        public System.Windows.Forms.Label label11;
        public System.Windows.Forms.Button button11;
        public System.Windows.Forms.HScrollBar hScrollBar3;
        public System.Windows.Forms.Label label12;
        public System.Windows.Forms.Label label13;
        public System.Windows.Forms.Label label14;
        public System.Windows.Forms.Label label15;
        public System.Windows.Forms.Label label16;
        public System.Windows.Forms.Label label17;
        public System.Windows.Forms.Label label18;
        public System.Windows.Forms.Label label19;
        public System.Windows.Forms.Label label20;
        public System.Windows.Forms.ComboBox comboBox1;
        public System.Windows.Forms.ComboBox comboBox2;
        public System.Windows.Forms.TextBox textBox1;
        public System.Windows.Forms.Button button2;
        public System.Windows.Forms.Button button3;
        public System.Windows.Forms.Button button4;
        public System.Windows.Forms.Button button1;
        public System.Windows.Forms.TextBox textBox2;
        public System.Windows.Forms.TextBox textBox3;
        public System.Windows.Forms.TextBox textBox4;
        public System.Windows.Forms.TextBox textBox5;
        public System.Windows.Forms.TextBox textBox6;
        public System.Windows.Forms.TextBox textBox7;
        public System.Windows.Forms.TextBox textBox8;
        public System.Windows.Forms.ComboBox comboBox4;
        public System.Windows.Forms.Button button5;
        public System.Windows.Forms.Button button6;
        public System.Windows.Forms.Label label1;
        public System.Windows.Forms.Label label2;
        public System.Windows.Forms.Button button7;
        public System.Windows.Forms.Button button8;
        public System.Windows.Forms.ListBox listBox1;
    }
}
