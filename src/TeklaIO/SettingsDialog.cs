/*
 * Edits a TeklaIOPlugin.CSettings object that the caller assigns to settings before showing the
 * dialog. On Shown, each flag is copied into its check box, the registry is scanned for installed
 * Tekla Structures versions to enable matching radio buttons, and a version is preselected, either
 * the newest enabled one or the one stored in settings.ChoosenVersion. OK copies the check boxes
 * and the selected version string back into the same object, and Cancel leaves it untouched. Radio
 * buttons are looked up by name, so version strings and control names are tied: "2017i" maps to
 * rb_TeklaIO20171 and "21.1" maps to rb_TeklaIO211.
 */
using System;
using System.Windows.Forms;

namespace TeklaIO
{
    public partial class SettingsDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ToolTip ToolTip1;
        /// <summary>
        /// Set to true by SearchRegistry_Enable once a registry location exists. A caller may set
        /// it beforehand to skip the scan, which leaves the radio buttons at their designer Enabled
        /// states.
        /// </summary>
        public bool SearchedForInstalledVersions;
        private System.Windows.Forms.CheckBox cb_CleanGridsFirst;
        private System.Windows.Forms.CheckBox cb_IncludeRebar;
        private System.Windows.Forms.CheckBox cb_ExportWithDefaults;
        private System.Windows.Forms.RadioButton rb_TeklaIO20161;
        private System.Windows.Forms.RadioButton rb_TeklaIO2017;
        private System.Windows.Forms.RadioButton rb_TeklaIO20181;
        private System.Windows.Forms.RadioButton rb_TeklaIO2018;
        private System.Windows.Forms.RadioButton rb_TeklaIO20171;
        /// <summary>
        /// Must be assigned before the dialog is shown, because SettingsDialog_Shown closes the
        /// dialog when it is null. b_OK_Click writes into this same instance.
        /// </summary>
        public TeklaIOPlugin.CSettings settings;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button b_OK;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.CheckBox cb_UseActualsAsStartNumber;
        private System.Windows.Forms.CheckBox cb_TryToSetMainPart;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.CheckBox cb_DisplayTextOutput;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox cb_IncludeWeld;
        private System.Windows.Forms.CheckBox cb_IncludeBolt;
        private System.Windows.Forms.CheckBox cb_IncludeGrid;
        private System.Windows.Forms.CheckBox cb_IncludeSolid;
        private System.Windows.Forms.CheckBox cb_IncludePlate;
        private System.Windows.Forms.CheckBox cb_IncludeProfile;
        private System.Windows.Forms.GroupBox groupBox2;
        /// <summary>
        /// Public, unlike the other controls. Its CheckedChanged handler is attached only in
        /// SettingsDialog_Shown.
        /// </summary>
        public System.Windows.Forms.CheckBox cb_AutomaticChoose;
        private System.Windows.Forms.RadioButton rb_TeklaIO211;
        private System.Windows.Forms.RadioButton rb_TeklaIO210;
        private System.Windows.Forms.RadioButton rb_TeklaIO181;
        private System.Windows.Forms.RadioButton rb_TeklaIO191;
        private System.Windows.Forms.RadioButton rb_TeklaIO201;
        private System.Windows.Forms.RadioButton rb_TeklaIO180;
        private System.Windows.Forms.RadioButton rb_TeklaIO190;
        private System.Windows.Forms.RadioButton rb_TeklaIO200;
        private System.Windows.Forms.RadioButton rb_TeklaIO2016;
        private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// If InitializeComponent or the field setup throws, initialized stays false and the partly
		/// built form is disposed before the exception leaves the constructor.
		/// </summary>
		public SettingsDialog()
		{
			//
			// Required for Windows Form Designer support
			//
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                // Left null here, so a caller that never assigns settings gets a dialog that
                // closes itself on Shown.
                this.settings = null;
                this.SearchedForInstalledVersions = false;
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }			
		}
		

		private void DisposeComponents() {
			if (this.components != null) {
				this.components.Dispose();
			}
		}
		/// <summary>
		/// Builds three tabs (General, Importing, Exporting). All version radio buttons share
		/// groupBox2, so at most one is checked; v20.0 is checked by default, and v21.0, v19.1 and
		/// v18.1 start disabled. b_OK and b_Cancel carry DialogResult values that end a modal
		/// ShowDialog with OK or Cancel; only b_OK has a Click handler.
		/// </summary>
		private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rb_TeklaIO2017 = new System.Windows.Forms.RadioButton();
            this.rb_TeklaIO20161 = new System.Windows.Forms.RadioButton();
            this.cb_AutomaticChoose = new System.Windows.Forms.CheckBox();
            this.rb_TeklaIO2016 = new System.Windows.Forms.RadioButton();
            this.rb_TeklaIO211 = new System.Windows.Forms.RadioButton();
            this.rb_TeklaIO210 = new System.Windows.Forms.RadioButton();
            this.rb_TeklaIO181 = new System.Windows.Forms.RadioButton();
            this.rb_TeklaIO191 = new System.Windows.Forms.RadioButton();
            this.rb_TeklaIO201 = new System.Windows.Forms.RadioButton();
            this.rb_TeklaIO180 = new System.Windows.Forms.RadioButton();
            this.rb_TeklaIO190 = new System.Windows.Forms.RadioButton();
            this.rb_TeklaIO200 = new System.Windows.Forms.RadioButton();
            this.cb_DisplayTextOutput = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cb_IncludeRebar = new System.Windows.Forms.CheckBox();
            this.cb_IncludeWeld = new System.Windows.Forms.CheckBox();
            this.cb_IncludeBolt = new System.Windows.Forms.CheckBox();
            this.cb_IncludeGrid = new System.Windows.Forms.CheckBox();
            this.cb_IncludeSolid = new System.Windows.Forms.CheckBox();
            this.cb_IncludePlate = new System.Windows.Forms.CheckBox();
            this.cb_IncludeProfile = new System.Windows.Forms.CheckBox();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.cb_CleanGridsFirst = new System.Windows.Forms.CheckBox();
            this.cb_TryToSetMainPart = new System.Windows.Forms.CheckBox();
            this.cb_UseActualsAsStartNumber = new System.Windows.Forms.CheckBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.cb_ExportWithDefaults = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.b_OK = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.rb_TeklaIO20171 = new System.Windows.Forms.RadioButton();
            this.rb_TeklaIO20181 = new System.Windows.Forms.RadioButton();
            this.rb_TeklaIO2018 = new System.Windows.Forms.RadioButton();
            this.tabControl1.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(367, 496);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.groupBox2);
            this.tabPage3.Controls.Add(this.cb_DisplayTextOutput);
            this.tabPage3.Controls.Add(this.groupBox1);
            this.tabPage3.Location = new System.Drawing.Point(4, 25);
            this.tabPage3.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPage3.Size = new System.Drawing.Size(359, 467);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "General";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rb_TeklaIO20181);
            this.groupBox2.Controls.Add(this.rb_TeklaIO2018);
            this.groupBox2.Controls.Add(this.rb_TeklaIO20171);
            this.groupBox2.Controls.Add(this.rb_TeklaIO2017);
            this.groupBox2.Controls.Add(this.rb_TeklaIO20161);
            this.groupBox2.Controls.Add(this.cb_AutomaticChoose);
            this.groupBox2.Controls.Add(this.rb_TeklaIO2016);
            this.groupBox2.Controls.Add(this.rb_TeklaIO211);
            this.groupBox2.Controls.Add(this.rb_TeklaIO210);
            this.groupBox2.Controls.Add(this.rb_TeklaIO181);
            this.groupBox2.Controls.Add(this.rb_TeklaIO191);
            this.groupBox2.Controls.Add(this.rb_TeklaIO201);
            this.groupBox2.Controls.Add(this.rb_TeklaIO180);
            this.groupBox2.Controls.Add(this.rb_TeklaIO190);
            this.groupBox2.Controls.Add(this.rb_TeklaIO200);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox2.Location = new System.Drawing.Point(4, 47);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox2.Size = new System.Drawing.Size(351, 239);
            this.groupBox2.TabIndex = 10;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Tekla Structures";
            // 
            // rb_TeklaIO2017
            // 
            this.rb_TeklaIO2017.AutoSize = true;
            this.rb_TeklaIO2017.Location = new System.Drawing.Point(123, 58);
            this.rb_TeklaIO2017.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rb_TeklaIO2017.Name = "rb_TeklaIO2017";
            this.rb_TeklaIO2017.Size = new System.Drawing.Size(68, 21);
            this.rb_TeklaIO2017.TabIndex = 14;
            this.rb_TeklaIO2017.Text = "v2017";
            this.rb_TeklaIO2017.UseVisualStyleBackColor = true;
            // 
            // rb_TeklaIO20161
            // 
            this.rb_TeklaIO20161.AutoSize = true;
            this.rb_TeklaIO20161.Location = new System.Drawing.Point(248, 88);
            this.rb_TeklaIO20161.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rb_TeklaIO20161.Name = "rb_TeklaIO20161";
            this.rb_TeklaIO20161.Size = new System.Drawing.Size(71, 21);
            this.rb_TeklaIO20161.TabIndex = 13;
            this.rb_TeklaIO20161.Text = "v2016i";
            this.rb_TeklaIO20161.UseVisualStyleBackColor = true;
            // 
            // cb_AutomaticChoose
            // 
            this.cb_AutomaticChoose.AutoSize = true;
            this.cb_AutomaticChoose.Location = new System.Drawing.Point(129, 0);
            this.cb_AutomaticChoose.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cb_AutomaticChoose.Name = "cb_AutomaticChoose";
            this.cb_AutomaticChoose.Size = new System.Drawing.Size(165, 21);
            this.cb_AutomaticChoose.TabIndex = 11;
            this.cb_AutomaticChoose.Text = "Choose Automatically";
            this.cb_AutomaticChoose.UseVisualStyleBackColor = true;
            // 
            // rb_TeklaIO2016
            // 
            this.rb_TeklaIO2016.AutoSize = true;
            this.rb_TeklaIO2016.Location = new System.Drawing.Point(123, 88);
            this.rb_TeklaIO2016.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rb_TeklaIO2016.Name = "rb_TeklaIO2016";
            this.rb_TeklaIO2016.Size = new System.Drawing.Size(68, 21);
            this.rb_TeklaIO2016.TabIndex = 12;
            this.rb_TeklaIO2016.Text = "v2016";
            this.rb_TeklaIO2016.UseVisualStyleBackColor = true;
            // 
            // rb_TeklaIO211
            // 
            this.rb_TeklaIO211.AutoSize = true;
            this.rb_TeklaIO211.Location = new System.Drawing.Point(248, 116);
            this.rb_TeklaIO211.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rb_TeklaIO211.Name = "rb_TeklaIO211";
            this.rb_TeklaIO211.Size = new System.Drawing.Size(64, 21);
            this.rb_TeklaIO211.TabIndex = 11;
            this.rb_TeklaIO211.Text = "v21.1";
            this.rb_TeklaIO211.UseVisualStyleBackColor = true;
            // 
            // rb_TeklaIO210
            // 
            this.rb_TeklaIO210.AutoSize = true;
            this.rb_TeklaIO210.Enabled = false;
            this.rb_TeklaIO210.Location = new System.Drawing.Point(123, 116);
            this.rb_TeklaIO210.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rb_TeklaIO210.Name = "rb_TeklaIO210";
            this.rb_TeklaIO210.Size = new System.Drawing.Size(64, 21);
            this.rb_TeklaIO210.TabIndex = 10;
            this.rb_TeklaIO210.Text = "v21.0";
            this.rb_TeklaIO210.UseVisualStyleBackColor = true;
            // 
            // rb_TeklaIO181
            // 
            this.rb_TeklaIO181.AutoSize = true;
            this.rb_TeklaIO181.Enabled = false;
            this.rb_TeklaIO181.Location = new System.Drawing.Point(248, 201);
            this.rb_TeklaIO181.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rb_TeklaIO181.Name = "rb_TeklaIO181";
            this.rb_TeklaIO181.Size = new System.Drawing.Size(64, 21);
            this.rb_TeklaIO181.TabIndex = 9;
            this.rb_TeklaIO181.Text = "v18.1";
            this.rb_TeklaIO181.UseVisualStyleBackColor = true;
            // 
            // rb_TeklaIO191
            // 
            this.rb_TeklaIO191.AutoSize = true;
            this.rb_TeklaIO191.Enabled = false;
            this.rb_TeklaIO191.Location = new System.Drawing.Point(248, 173);
            this.rb_TeklaIO191.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rb_TeklaIO191.Name = "rb_TeklaIO191";
            this.rb_TeklaIO191.Size = new System.Drawing.Size(64, 21);
            this.rb_TeklaIO191.TabIndex = 8;
            this.rb_TeklaIO191.Text = "v19.1";
            this.rb_TeklaIO191.UseVisualStyleBackColor = true;
            // 
            // rb_TeklaIO201
            // 
            this.rb_TeklaIO201.AutoSize = true;
            this.rb_TeklaIO201.Location = new System.Drawing.Point(248, 145);
            this.rb_TeklaIO201.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rb_TeklaIO201.Name = "rb_TeklaIO201";
            this.rb_TeklaIO201.Size = new System.Drawing.Size(64, 21);
            this.rb_TeklaIO201.TabIndex = 7;
            this.rb_TeklaIO201.Text = "v20.1";
            this.rb_TeklaIO201.UseVisualStyleBackColor = true;
            // 
            // rb_TeklaIO180
            // 
            this.rb_TeklaIO180.AutoSize = true;
            this.rb_TeklaIO180.Location = new System.Drawing.Point(123, 201);
            this.rb_TeklaIO180.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rb_TeklaIO180.Name = "rb_TeklaIO180";
            this.rb_TeklaIO180.Size = new System.Drawing.Size(64, 21);
            this.rb_TeklaIO180.TabIndex = 6;
            this.rb_TeklaIO180.Text = "v18.0";
            this.rb_TeklaIO180.UseVisualStyleBackColor = true;
            // 
            // rb_TeklaIO190
            // 
            this.rb_TeklaIO190.AutoSize = true;
            this.rb_TeklaIO190.Location = new System.Drawing.Point(123, 173);
            this.rb_TeklaIO190.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rb_TeklaIO190.Name = "rb_TeklaIO190";
            this.rb_TeklaIO190.Size = new System.Drawing.Size(64, 21);
            this.rb_TeklaIO190.TabIndex = 5;
            this.rb_TeklaIO190.Text = "v19.0";
            this.rb_TeklaIO190.UseVisualStyleBackColor = true;
            // 
            // rb_TeklaIO200
            // 
            this.rb_TeklaIO200.AutoSize = true;
            this.rb_TeklaIO200.Checked = true;
            this.rb_TeklaIO200.Location = new System.Drawing.Point(123, 145);
            this.rb_TeklaIO200.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rb_TeklaIO200.Name = "rb_TeklaIO200";
            this.rb_TeklaIO200.Size = new System.Drawing.Size(64, 21);
            this.rb_TeklaIO200.TabIndex = 4;
            this.rb_TeklaIO200.TabStop = true;
            this.rb_TeklaIO200.Text = "v20.0";
            this.rb_TeklaIO200.UseVisualStyleBackColor = true;
            // 
            // cb_DisplayTextOutput
            // 
            this.cb_DisplayTextOutput.AutoSize = true;
            this.cb_DisplayTextOutput.Location = new System.Drawing.Point(11, 18);
            this.cb_DisplayTextOutput.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cb_DisplayTextOutput.Name = "cb_DisplayTextOutput";
            this.cb_DisplayTextOutput.Size = new System.Drawing.Size(264, 21);
            this.cb_DisplayTextOutput.TabIndex = 4;
            this.cb_DisplayTextOutput.Text = "Display errors/warnings on the dialog";
            this.cb_DisplayTextOutput.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cb_IncludeRebar);
            this.groupBox1.Controls.Add(this.cb_IncludeWeld);
            this.groupBox1.Controls.Add(this.cb_IncludeBolt);
            this.groupBox1.Controls.Add(this.cb_IncludeGrid);
            this.groupBox1.Controls.Add(this.cb_IncludeSolid);
            this.groupBox1.Controls.Add(this.cb_IncludePlate);
            this.groupBox1.Controls.Add(this.cb_IncludeProfile);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox1.Location = new System.Drawing.Point(4, 286);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox1.Size = new System.Drawing.Size(351, 177);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Objects Filter";
            // 
            // cb_IncludeRebar
            // 
            this.cb_IncludeRebar.AutoSize = true;
            this.cb_IncludeRebar.Location = new System.Drawing.Point(123, 105);
            this.cb_IncludeRebar.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cb_IncludeRebar.Name = "cb_IncludeRebar";
            this.cb_IncludeRebar.Size = new System.Drawing.Size(69, 21);
            this.cb_IncludeRebar.TabIndex = 7;
            this.cb_IncludeRebar.Text = "Rebar";
            this.cb_IncludeRebar.UseVisualStyleBackColor = true;
            // 
            // cb_IncludeWeld
            // 
            this.cb_IncludeWeld.AutoSize = true;
            this.cb_IncludeWeld.Location = new System.Drawing.Point(249, 48);
            this.cb_IncludeWeld.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cb_IncludeWeld.Name = "cb_IncludeWeld";
            this.cb_IncludeWeld.Size = new System.Drawing.Size(62, 21);
            this.cb_IncludeWeld.TabIndex = 6;
            this.cb_IncludeWeld.Text = "Weld";
            this.cb_IncludeWeld.UseVisualStyleBackColor = true;
            // 
            // cb_IncludeBolt
            // 
            this.cb_IncludeBolt.AutoSize = true;
            this.cb_IncludeBolt.Location = new System.Drawing.Point(249, 20);
            this.cb_IncludeBolt.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cb_IncludeBolt.Name = "cb_IncludeBolt";
            this.cb_IncludeBolt.Size = new System.Drawing.Size(54, 21);
            this.cb_IncludeBolt.TabIndex = 5;
            this.cb_IncludeBolt.Text = "Bolt";
            this.cb_IncludeBolt.UseVisualStyleBackColor = true;
            // 
            // cb_IncludeGrid
            // 
            this.cb_IncludeGrid.AutoSize = true;
            this.cb_IncludeGrid.Location = new System.Drawing.Point(249, 76);
            this.cb_IncludeGrid.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cb_IncludeGrid.Name = "cb_IncludeGrid";
            this.cb_IncludeGrid.Size = new System.Drawing.Size(57, 21);
            this.cb_IncludeGrid.TabIndex = 4;
            this.cb_IncludeGrid.Text = "Grid";
            this.cb_IncludeGrid.UseVisualStyleBackColor = true;
            // 
            // cb_IncludeSolid
            // 
            this.cb_IncludeSolid.AutoSize = true;
            this.cb_IncludeSolid.Location = new System.Drawing.Point(123, 76);
            this.cb_IncludeSolid.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cb_IncludeSolid.Name = "cb_IncludeSolid";
            this.cb_IncludeSolid.Size = new System.Drawing.Size(61, 21);
            this.cb_IncludeSolid.TabIndex = 3;
            this.cb_IncludeSolid.Text = "Solid";
            this.cb_IncludeSolid.UseVisualStyleBackColor = true;
            // 
            // cb_IncludePlate
            // 
            this.cb_IncludePlate.AutoSize = true;
            this.cb_IncludePlate.Location = new System.Drawing.Point(123, 48);
            this.cb_IncludePlate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cb_IncludePlate.Name = "cb_IncludePlate";
            this.cb_IncludePlate.Size = new System.Drawing.Size(62, 21);
            this.cb_IncludePlate.TabIndex = 2;
            this.cb_IncludePlate.Text = "Plate";
            this.cb_IncludePlate.UseVisualStyleBackColor = true;
            // 
            // cb_IncludeProfile
            // 
            this.cb_IncludeProfile.AutoSize = true;
            this.cb_IncludeProfile.Location = new System.Drawing.Point(123, 20);
            this.cb_IncludeProfile.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cb_IncludeProfile.Name = "cb_IncludeProfile";
            this.cb_IncludeProfile.Size = new System.Drawing.Size(70, 21);
            this.cb_IncludeProfile.TabIndex = 1;
            this.cb_IncludeProfile.Text = "Profile";
            this.cb_IncludeProfile.UseVisualStyleBackColor = true;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.cb_CleanGridsFirst);
            this.tabPage1.Controls.Add(this.cb_TryToSetMainPart);
            this.tabPage1.Controls.Add(this.cb_UseActualsAsStartNumber);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPage1.Size = new System.Drawing.Size(359, 430);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Importing";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // cb_CleanGridsFirst
            // 
            this.cb_CleanGridsFirst.AutoSize = true;
            this.cb_CleanGridsFirst.Location = new System.Drawing.Point(11, 82);
            this.cb_CleanGridsFirst.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cb_CleanGridsFirst.Name = "cb_CleanGridsFirst";
            this.cb_CleanGridsFirst.Size = new System.Drawing.Size(284, 21);
            this.cb_CleanGridsFirst.TabIndex = 3;
            this.cb_CleanGridsFirst.Text = "Clean old grids if new ones are available";
            this.cb_CleanGridsFirst.UseVisualStyleBackColor = true;
            // 
            // cb_TryToSetMainPart
            // 
            this.cb_TryToSetMainPart.AutoSize = true;
            this.cb_TryToSetMainPart.Location = new System.Drawing.Point(11, 54);
            this.cb_TryToSetMainPart.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cb_TryToSetMainPart.Name = "cb_TryToSetMainPart";
            this.cb_TryToSetMainPart.Size = new System.Drawing.Size(163, 21);
            this.cb_TryToSetMainPart.TabIndex = 2;
            this.cb_TryToSetMainPart.Text = "Try to Set Main Parts";
            this.cb_TryToSetMainPart.UseVisualStyleBackColor = true;
            // 
            // cb_UseActualsAsStartNumber
            // 
            this.cb_UseActualsAsStartNumber.AutoSize = true;
            this.cb_UseActualsAsStartNumber.Location = new System.Drawing.Point(11, 26);
            this.cb_UseActualsAsStartNumber.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cb_UseActualsAsStartNumber.Name = "cb_UseActualsAsStartNumber";
            this.cb_UseActualsAsStartNumber.Size = new System.Drawing.Size(266, 21);
            this.cb_UseActualsAsStartNumber.TabIndex = 0;
            this.cb_UseActualsAsStartNumber.Text = "Use Actual Numbers as Start Number";
            this.cb_UseActualsAsStartNumber.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.cb_ExportWithDefaults);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPage2.Size = new System.Drawing.Size(359, 430);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Exporting";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // cb_ExportWithDefaults
            // 
            this.cb_ExportWithDefaults.AutoSize = true;
            this.cb_ExportWithDefaults.Location = new System.Drawing.Point(11, 26);
            this.cb_ExportWithDefaults.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cb_ExportWithDefaults.Name = "cb_ExportWithDefaults";
            this.cb_ExportWithDefaults.Size = new System.Drawing.Size(190, 21);
            this.cb_ExportWithDefaults.TabIndex = 2;
            this.cb_ExportWithDefaults.Text = "Export with default values";
            this.cb_ExportWithDefaults.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.b_OK);
            this.panel1.Controls.Add(this.b_Cancel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 447);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(367, 49);
            this.panel1.TabIndex = 1;
            // 
            // b_OK
            // 
            this.b_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.b_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.b_OK.Location = new System.Drawing.Point(147, 12);
            this.b_OK.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.b_OK.Name = "b_OK";
            this.b_OK.Size = new System.Drawing.Size(100, 28);
            this.b_OK.TabIndex = 1;
            this.b_OK.Text = "OK";
            this.b_OK.UseVisualStyleBackColor = true;
            this.b_OK.Click += new System.EventHandler(this.b_OK_Click);
            // 
            // b_Cancel
            // 
            this.b_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Location = new System.Drawing.Point(255, 12);
            this.b_Cancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.Size = new System.Drawing.Size(100, 28);
            this.b_Cancel.TabIndex = 0;
            this.b_Cancel.Text = "Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // rb_TeklaIO20171
            // 
            this.rb_TeklaIO20171.AutoSize = true;
            this.rb_TeklaIO20171.Location = new System.Drawing.Point(248, 58);
            this.rb_TeklaIO20171.Margin = new System.Windows.Forms.Padding(4);
            this.rb_TeklaIO20171.Name = "rb_TeklaIO20171";
            this.rb_TeklaIO20171.Size = new System.Drawing.Size(71, 21);
            this.rb_TeklaIO20171.TabIndex = 15;
            this.rb_TeklaIO20171.Text = "v2017i";
            this.rb_TeklaIO20171.UseVisualStyleBackColor = true;
            // 
            // rb_TeklaIO20181
            // 
            this.rb_TeklaIO20181.AutoSize = true;
            this.rb_TeklaIO20181.Location = new System.Drawing.Point(249, 29);
            this.rb_TeklaIO20181.Margin = new System.Windows.Forms.Padding(4);
            this.rb_TeklaIO20181.Name = "rb_TeklaIO20181";
            this.rb_TeklaIO20181.Size = new System.Drawing.Size(71, 21);
            this.rb_TeklaIO20181.TabIndex = 17;
            this.rb_TeklaIO20181.Text = "v2018i";
            this.rb_TeklaIO20181.UseVisualStyleBackColor = true;
            // 
            // rb_TeklaIO2018
            // 
            this.rb_TeklaIO2018.AutoSize = true;
            this.rb_TeklaIO2018.Location = new System.Drawing.Point(124, 29);
            this.rb_TeklaIO2018.Margin = new System.Windows.Forms.Padding(4);
            this.rb_TeklaIO2018.Name = "rb_TeklaIO2018";
            this.rb_TeklaIO2018.Size = new System.Drawing.Size(68, 21);
            this.rb_TeklaIO2018.TabIndex = 16;
            this.rb_TeklaIO2018.Text = "v2018";
            this.rb_TeklaIO2018.UseVisualStyleBackColor = true;
            // 
            // SettingsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(367, 496);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.tabControl1);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "SettingsDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.SettingsDialog_Load);
            this.Shown += new System.EventHandler(this.SettingsDialog_Shown);
            this.tabControl1.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Runs after SettingsDialog_Load, so translated texts are already applied when the values
        /// are loaded here.
        /// </summary>
        private void SettingsDialog_Shown(object sender, System.EventArgs e)
        {
            if (settings == null)
            {
                base.Close();
            }
            else
            {
                this.cb_ExportWithDefaults.Visible = false;
                // The box is hidden but still loaded and saved, so OK writes settings.IncludeRebar
                // back unchanged.
                this.cb_IncludeRebar.Visible = false;
                this.cb_DisplayTextOutput.Checked = this.settings.DisplayTextOutput;
                this.cb_UseActualsAsStartNumber.Checked = this.settings.UseActualsAsStartNumber;
                this.cb_TryToSetMainPart.Checked = this.settings.TryToSetMainParts;
                this.cb_IncludeProfile.Checked = this.settings.IncludeProfile;
                this.cb_IncludePlate.Checked = this.settings.IncludePlate;
                this.cb_IncludeSolid.Checked = this.settings.IncludeSolid;
                this.cb_IncludeBolt.Checked = this.settings.IncludeBolt;
                this.cb_IncludeWeld.Checked = this.settings.IncludeWeld;
                this.cb_IncludeGrid.Checked = this.settings.IncludeGrid;
                this.cb_IncludeRebar.Checked = this.settings.IncludeRebar;
                this.cb_CleanGridsFirst.Checked = this.settings.CleanGridsFirst;
                this.cb_AutomaticChoose.Checked = this.settings.AutomaticChoose;
                // Choose runs before the CheckedChanged handler is attached, so setting the box
                // from settings does not clear settings.ChoosenVersion through that handler.
                this.Choose();
                this.cb_AutomaticChoose.CheckedChanged += new System.EventHandler(this.cb_AutomaticChoose_CheckedChanged);
                // A stored version overrides the automatic pick made by Choose. For example,
                // "2018i" becomes "20181" and finds rb_TeklaIO20181, searching nested controls.
                if (this.settings.ChoosenVersion != "")
                {
                    Control[] foundControls = base.Controls.Find("rb_TeklaIO" + this.settings.ChoosenVersion.Replace("i", "1"), true);
                    if (foundControls != null && foundControls.Length > 0)
                    {
                        (foundControls[0] as System.Windows.Forms.RadioButton).Checked = true;
                    }
                    else
                    {
                        // A stored version with no matching radio button leaves the earlier
                        // selection in place.
                        MessageBox.Show("Found Tekla Structures v" + this.settings.ChoosenVersion + " is not supported!");
                    }
                }
            }
        }
		
		/// <summary>
		/// Copies every control back into settings.
		/// </summary>
		private void b_OK_Click(object sender, System.EventArgs e) {
			// Without settings there is nothing to write to, and the dialog still closes with OK.
			if (this.settings != null) {
				this.settings.DisplayTextOutput = this.cb_DisplayTextOutput.Checked;
				this.settings.AutomaticChoose = this.cb_AutomaticChoose.Checked;
				this.settings.UseActualsAsStartNumber = this.cb_UseActualsAsStartNumber.Checked;
				this.settings.TryToSetMainParts = this.cb_TryToSetMainPart.Checked;
				this.settings.IncludeProfile = this.cb_IncludeProfile.Checked;
				this.settings.IncludePlate = this.cb_IncludePlate.Checked;
				this.settings.IncludeSolid = this.cb_IncludeSolid.Checked;
				this.settings.IncludeBolt = this.cb_IncludeBolt.Checked;
				this.settings.IncludeWeld = this.cb_IncludeWeld.Checked;
				this.settings.IncludeGrid = this.cb_IncludeGrid.Checked;
				this.settings.IncludeRebar = this.cb_IncludeRebar.Checked;
				this.settings.CleanGridsFirst = this.cb_CleanGridsFirst.Checked;
				// Stores "Undefined" when no radio button is checked.
				this.settings.ChoosenVersion = this.GetChoosenVersion();
			}
		}
		
		/// <summary>
		/// The eight older buttons are disabled before the Wow6432Node scan, and the six year-named
		/// buttons only after it. This means only the second location can enable the year-named
		/// ones, while either location can enable the older ones.
		/// </summary>
		private void SearchInstalledVersions() {
			if (!this.SearchedForInstalledVersions) {
				this.rb_TeklaIO211.Enabled = false;
				this.rb_TeklaIO210.Enabled = false;
				this.rb_TeklaIO201.Enabled = false;
				this.rb_TeklaIO200.Enabled = false;
				this.rb_TeklaIO191.Enabled = false;
				this.rb_TeklaIO190.Enabled = false;
				this.rb_TeklaIO181.Enabled = false;
				this.rb_TeklaIO180.Enabled = false;
				this.SearchRegistry_Enable("SOFTWARE\\Wow6432Node\\Tekla\\Structures");
				this.rb_TeklaIO2016.Enabled = false;
				this.rb_TeklaIO20161.Enabled = false;
				this.rb_TeklaIO2017.Enabled = false;
				this.rb_TeklaIO20171.Enabled = false;
				this.rb_TeklaIO2018.Enabled = false;
				this.rb_TeklaIO20181.Enabled = false;
				this.SearchRegistry_Enable("SOFTWARE\\Tekla\\Structures");
			}
		}
		
		/// <summary>
		/// For each version subkey, the button is enabled only when setup\AppDir is non-empty,
		/// AppDir\&lt;version&gt;\nt\bin\TeklaStructures.exe exists, and TeklaIO&lt;version without
		/// dots&gt;.dll sits next to the application. For example, "21.1" needs TeklaIO211.dll and
		/// enables rb_TeklaIO211, and "2017i" needs TeklaIO2017i.dll and enables rb_TeklaIO20171.
		/// </summary>
		private void SearchRegistry_Enable(string RegLocation) {
            Microsoft.Win32.RegistryKey versionsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegLocation);
            if (versionsKey != null)
            {
                foreach (string version in versionsKey.GetSubKeyNames())
                {
                    Microsoft.Win32.RegistryKey setupKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegLocation + "\\" + version + "\\setup");
                    if (setupKey != null)
                    {
                        object appDir = setupKey.GetValue("AppDir");
                        if (appDir != null)
                        {
                            string appDirPath = appDir.ToString();
                            if (appDirPath.Length > 0)
                            {
                                if (System.IO.File.Exists(appDirPath + "\\" + version + "\\nt\\bin\\TeklaStructures.exe") && System.IO.File.Exists(Application.StartupPath + "\\TeklaIO" + version.Replace(".", "") + ".dll"))
                                {
                                    // The "i" to "1" replacement applies only to the version part,
                                    // so the "rb_TeklaIO" prefix is unaffected. A version with no
                                    // matching control is skipped.
                                    Control[] foundControls = base.Controls.Find("rb_TeklaIO" + version.Replace(".", "").Replace("i", "1"), true);
                                    if (foundControls != null && foundControls.Length > 0)
                                    {
                                        foundControls[0].Enabled = true;
                                    }
                                }
                            }
                        }
                        setupKey.Close();
                    }
                }
                versionsKey.Close();
                // Set only when the location exists. If neither location exists, the search
                // repeats on every Choose call.
                this.SearchedForInstalledVersions = true;
            }
		}
		
		/// <summary>
		/// Returns the version string of the first checked button in this order. Strings keep the
		/// "i" suffix and drop dots ("21.1" becomes "211"), matching what SettingsDialog_Shown maps
		/// back to control names.
		/// </summary>
		public string GetChoosenVersion() {
			if (this.rb_TeklaIO20181.Checked) {
				return "2018i";
			}
			if (this.rb_TeklaIO2018.Checked) {
				return "2018";
			}
			if (this.rb_TeklaIO20171.Checked) {
				return "2017i";
			}
			if (this.rb_TeklaIO2017.Checked) {
				return "2017";
			}
			if (this.rb_TeklaIO20161.Checked) {
				return "2016i";
			}
			if (this.rb_TeklaIO2016.Checked) {
				return "2016";
			}
			if (this.rb_TeklaIO211.Checked) {
				return "211";
			}
			if (this.rb_TeklaIO210.Checked) {
				return "210";
			}
			if (this.rb_TeklaIO200.Checked) {
				return "200";
			}
			if (this.rb_TeklaIO201.Checked) {
				return "201";
			}
			if (this.rb_TeklaIO190.Checked) {
				return "190";
			}
			if (this.rb_TeklaIO191.Checked) {
				return "191";
			}
			if (this.rb_TeklaIO180.Checked) {
				return "180";
			}
			if (this.rb_TeklaIO181.Checked) {
				return "181";
			}
			// Reached only when no radio button in groupBox2 is checked.
			return "Undefined";
		}
		
		/// <summary>
		/// Attached only after settings was checked to be non-null. Clearing ChoosenVersion drops
		/// the stored choice. Unchecking the box keeps the current radio selection, since Choose
		/// then only repeats the search.
		/// </summary>
		private void cb_AutomaticChoose_CheckedChanged(object sender, System.EventArgs e) {
			this.settings.ChoosenVersion = "";
			this.Choose();
		}
		
		/// <summary>
		/// Enables the installed versions and, when choosing automatically, checks the newest of them.
		/// </summary>
		private void Choose() {
			this.SearchInstalledVersions();
			if (this.cb_AutomaticChoose.Checked) {
				// Ordered newest first, from 2018i down to 18.0. The first enabled button wins; if
				// none is enabled, the current selection stays.
				System.Windows.Forms.RadioButton[] newestFirst = { this.rb_TeklaIO20181, this.rb_TeklaIO2018, this.rb_TeklaIO20171, this.rb_TeklaIO2017, this.rb_TeklaIO20161, this.rb_TeklaIO2016, this.rb_TeklaIO211, this.rb_TeklaIO210, this.rb_TeklaIO201, this.rb_TeklaIO200, this.rb_TeklaIO191, this.rb_TeklaIO190, this.rb_TeklaIO181, this.rb_TeklaIO180 };
				foreach (System.Windows.Forms.RadioButton button in newestFirst) {
					if (button.Enabled) {
						button.Checked = true;
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Applies the texts of the current UI culture from the assembly's resources to the form and
		/// to each of its controls; where no translation is shipped the texts stay as they are.
		/// </summary>
		private void uiTranslation() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsDialog));
			resources.ApplyResources(this, "$this");
			// Visits controls depth-first, each before its children, keyed by control.Name.
			// Renaming a control therefore detaches its resource entries.
			this.ApplyResources(resources, base.Controls);
		}
		
		private void ApplyResources(System.ComponentModel.ComponentResourceManager resources, Control.ControlCollection controls) {
			foreach (Control control in controls) {
				resources.ApplyResources(control, control.Name);
				this.ApplyResources(resources, control.Controls);
			}
		}
		
		/// <summary>
		/// Runs before Shown. The tooltip has no texts assigned in the code shown.
		/// </summary>
		private void SettingsDialog_Load(object sender, System.EventArgs e) {
			this.ToolTip1 = new System.Windows.Forms.ToolTip();
			this.uiTranslation();
			// Disabling the Exporting tab makes its only check box unusable, in addition to Shown
			// hiding that box.
			this.tabPage2.Enabled = false;
		}

		/// <summary>
		/// With disposing true, base.Dispose(true) runs in finally, so the form is still released
		/// if disposing components throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					this.DisposeComponents();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}
	}
}
