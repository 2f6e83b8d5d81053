/*
 * Main window of a tool that turns a picture into a reduced-colour image. The first tab crops and
 * resizes the loaded bitmap. The second tab sets colour depth, palette, saturation, contrast and
 * colour count. The third tab recolours, merges, adds and paints individual colours.
 * imageProcessor builds TargetImage and TargetHistogram from the original image and raises
 * ColorsChanged, after which the canvas and recolorer are pointed at the new target and
 * UpdateColors refreshes labels, slider range and the virtual colour list. recolorer edits that
 * same target with undo and raises ImageChanged, which only repaints and refreshes counts. The
 * chosen colours live as sorted ARGB ints in selectedColors, shared by the list clicks, the picker
 * and pen tools, and the replace and combine buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using RyijyApp.Properties;

using System.Drawing.Imaging;
using System.Diagnostics;
using System.Threading;

namespace RyijyApp 
{
    public class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Above this many target colours, UpdateColors disables the count controls and shows the
        /// error label. trackBarColors2_Scroll also stops passing values to the processor at that
        /// point.
        /// </summary>
        const int MaxReduceColors = 8192;


        /// <summary>
        /// Container for the components created with it in InitializeComponent, such as the binding
        /// sources, error provider, tooltip and timer. Dispose releases them together.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBoxLock;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxWidth;
        private System.Windows.Forms.TextBox textBoxHeight;
        private System.Windows.Forms.ComboBox comboBoxSizes;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.BindingSource sizesBindingSource;
        private System.Windows.Forms.BindingSource ryijyPropBindingSource;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Button buttonLoad;
        private System.Windows.Forms.Label labelColorsNow;
        private System.Windows.Forms.Label labelOrignalColors;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TrackBar trackBarColors2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.Button buttonClose;

        /// <summary>
        /// Created in the constructor before InitializeComponent, because the binding source and
        /// the size combo are filled from its RyijyProperties right after the controls exist.
        /// </summary>
        private ImageProcessor imageProcessor;
        /// <summary>
        /// Edits the processor's current target bitmap in place. It receives that bitmap and its
        /// histogram in imageProcessor_ColorsChanged, and Undo, Revert, SetPixel and RemapColors
        /// all act on it.
        /// </summary>
        private Recolorer recolorer = new Recolorer();
 
        private System.Windows.Forms.Label labelColorTarget;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button buttonUserReplace;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.Button buttonUserReset;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private SplitContainer splitContainer2;
        private Button buttonPrint;
        private GroupBox groupBox4;
        private ComboBox comboBoxColorPresets;
        private GroupBox groupBox5;
        private TextBox textBoxCropDown;
        private TextBox textBoxCropRight;
        private TextBox textBoxCropLeft;
        private TextBox textBoxCropUp;
        private Button buttonCombineColors;
        private Button buttonCrop;
        private Button buttonNoCrop;
        private ComboBox comboBoxSortColors;
        private Label label8;
        private Button buttonColorBack;
        private GroupBox groupBox6;
        private ComboBox comboBoxPalette;
        private Label label13;
        private ColumnHeader columnHeader2;
        private DrawingCanvas drawingCanvas1;
        private CheckBox checkBoxDraw;
        private Button buttonAddColor;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem printToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem contentsToolStripMenuItem;
        private ToolStripMenuItem indexToolStripMenuItem;
        private ToolStripMenuItem searchToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem toolStripDropDownButton2;
        private ToolStripMenuItem userManualToolStripMenuItem;
        private ToolStripMenuItem wwwToolStripMenuItem;
        private ToolStripMenuItem bugToolStripMenuItem;
        private ToolStripMenuItem languageToolStripMenuItem;
        private ToolStripMenuItem englishToolStripMenuItem;
        private ToolStripMenuItem finnishToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private TrackBar trackBarSaturation;
        private TrackBar trackBarContrast;
        private Label labelContrast;
        private Label labelSaturation;
        private ToolStripMenuItem testToolStripMenuItem;
        private ToolStripMenuItem colorTestToolStripMenuItem;

        /// <summary>
        /// The bitmap exactly as opened. It is null until the first successful open, which
        /// UpdateColors and labelKuva_Click test. buttonNoCrop_Click returns to it, and
        /// UpdateInfoBox reports its size.
        /// </summary>
        private Bitmap loadedImage;
        /// <summary>
        /// Base for the next crop. It is the same object as loadedImage until buttonCrop_Click
        /// replaces it with a new bitmap, so crops stack on top of each other.
        /// </summary>
        private Bitmap croppedImage;

        private Label labelKuva;
        private Button buttonResize;
        private ToolStripMenuItem histogramToolStripMenuItem;
        private ToolStripMenuItem distanceTestToolStripMenuItem;
        private TextBox textBoxColorTarget;
        private Label labelColorsError;

        private Label labelContrastValue;
        private Label labelSaturationValue;
        private ToolStripMenuItem dumpColorTreeToolStripMenuItem;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem paletteManaerToolStripMenuItem;
        private System.Windows.Forms.Timer timer1;
        private TableLayoutPanel tableLayoutPanel1;
        private Button buttonUpdateColorlist;
        private Label labelUpdateColorList;


        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            // Only the managed components in the container are released here, and only on an
            // explicit dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The zoom menu items carry their percentage in Tag for fitToolStripMenuItem_Click. The
        /// width and height boxes carry the field name shown in the size error message.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label label9;
            System.Windows.Forms.Label label12;
            System.Windows.Forms.Label label11;
            System.Windows.Forms.Label label10;
            System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
            System.Windows.Forms.ToolStripMenuItem toolStripMenuItem9;
            System.Windows.Forms.ToolStripMenuItem toolStripMenuItem10;
            System.Windows.Forms.ToolStripMenuItem toolStripMenuItem11;
            System.Windows.Forms.ToolStripMenuItem toolStripMenuItem12;
            System.Windows.Forms.ToolStripMenuItem toolStripMenuItem13;
            System.Windows.Forms.ToolStripMenuItem toolStripMenuItem14;
            System.Windows.Forms.ToolStripMenuItem toolStripMenuItem15;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.label13 = new System.Windows.Forms.Label();
            this.drawingCanvas1 = new DrawingCanvas();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.buttonNoCrop = new System.Windows.Forms.Button();
            this.buttonCrop = new System.Windows.Forms.Button();
            this.textBoxCropDown = new System.Windows.Forms.TextBox();
            this.textBoxCropRight = new System.Windows.Forms.TextBox();
            this.textBoxCropLeft = new System.Windows.Forms.TextBox();
            this.textBoxCropUp = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.labelKuva = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxLock = new System.Windows.Forms.CheckBox();
            this.buttonResize = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxWidth = new System.Windows.Forms.TextBox();
            this.textBoxHeight = new System.Windows.Forms.TextBox();
            this.comboBoxSizes = new System.Windows.Forms.ComboBox();
            this.sizesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.ryijyPropBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.labelColorsError = new System.Windows.Forms.Label();
            this.textBoxColorTarget = new System.Windows.Forms.TextBox();
            this.labelColorTarget = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.trackBarColors2 = new System.Windows.Forms.TrackBar();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.comboBoxColorPresets = new System.Windows.Forms.ComboBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.labelSaturationValue = new System.Windows.Forms.Label();
            this.labelContrastValue = new System.Windows.Forms.Label();
            this.labelSaturation = new System.Windows.Forms.Label();
            this.labelContrast = new System.Windows.Forms.Label();
            this.trackBarSaturation = new System.Windows.Forms.TrackBar();
            this.trackBarContrast = new System.Windows.Forms.TrackBar();
            this.comboBoxPalette = new System.Windows.Forms.ComboBox();
            this.labelColorsNow = new System.Windows.Forms.Label();
            this.labelOrignalColors = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.labelUpdateColorList = new System.Windows.Forms.Label();
            this.buttonUpdateColorlist = new System.Windows.Forms.Button();
            this.checkBoxDraw = new System.Windows.Forms.CheckBox();
            this.buttonAddColor = new System.Windows.Forms.Button();
            this.buttonColorBack = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.comboBoxSortColors = new System.Windows.Forms.ComboBox();
            this.buttonCombineColors = new System.Windows.Forms.Button();
            this.buttonUserReset = new System.Windows.Forms.Button();
            this.buttonUserReplace = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.buttonPrint = new System.Windows.Forms.Button();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButton2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.paletteManaerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.indexToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.userManualToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.languageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.englishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.finnishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.wwwToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.testToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.colorTestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.histogramToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.distanceTestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dumpColorTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            label9 = new System.Windows.Forms.Label();
            label12 = new System.Windows.Forms.Label();
            label11 = new System.Windows.Forms.Label();
            label10 = new System.Windows.Forms.Label();
            toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem9 = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem10 = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem11 = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem12 = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem13 = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem14 = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem15 = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sizesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ryijyPropBindingSource)).BeginInit();
            this.tabPage2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarColors2)).BeginInit();
            this.groupBox4.SuspendLayout();
            this.groupBox6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSaturation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarContrast)).BeginInit();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // label12
            // 
            resources.ApplyResources(label12, "label12");
            label12.Name = "label12";
            // 
            // label11
            // 
            resources.ApplyResources(label11, "label11");
            label11.Name = "label11";
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
            toolStripMenuItem1.Tag = "0";
            toolStripMenuItem1.Click += new System.EventHandler(this.fitToolStripMenuItem_Click);
            // 
            // toolStripMenuItem9
            // 
            toolStripMenuItem9.Name = "toolStripMenuItem9";
            resources.ApplyResources(toolStripMenuItem9, "toolStripMenuItem9");
            toolStripMenuItem9.Tag = "1600";
            toolStripMenuItem9.Click += new System.EventHandler(this.fitToolStripMenuItem_Click);
            // 
            // toolStripMenuItem10
            // 
            toolStripMenuItem10.Name = "toolStripMenuItem10";
            resources.ApplyResources(toolStripMenuItem10, "toolStripMenuItem10");
            toolStripMenuItem10.Tag = "800";
            toolStripMenuItem10.Click += new System.EventHandler(this.fitToolStripMenuItem_Click);
            // 
            // toolStripMenuItem11
            // 
            toolStripMenuItem11.Name = "toolStripMenuItem11";
            resources.ApplyResources(toolStripMenuItem11, "toolStripMenuItem11");
            toolStripMenuItem11.Tag = "400";
            toolStripMenuItem11.Click += new System.EventHandler(this.fitToolStripMenuItem_Click);
            // 
            // toolStripMenuItem12
            // 
            toolStripMenuItem12.Name = "toolStripMenuItem12";
            resources.ApplyResources(toolStripMenuItem12, "toolStripMenuItem12");
            toolStripMenuItem12.Tag = "50";
            toolStripMenuItem12.Click += new System.EventHandler(this.fitToolStripMenuItem_Click);
            // 
            // toolStripMenuItem13
            // 
            toolStripMenuItem13.Name = "toolStripMenuItem13";
            resources.ApplyResources(toolStripMenuItem13, "toolStripMenuItem13");
            toolStripMenuItem13.Tag = "25";
            toolStripMenuItem13.Click += new System.EventHandler(this.fitToolStripMenuItem_Click);
            // 
            // toolStripMenuItem14
            // 
            toolStripMenuItem14.Name = "toolStripMenuItem14";
            resources.ApplyResources(toolStripMenuItem14, "toolStripMenuItem14");
            toolStripMenuItem14.Tag = "100";
            toolStripMenuItem14.Click += new System.EventHandler(this.fitToolStripMenuItem_Click);
            // 
            // toolStripMenuItem15
            // 
            toolStripMenuItem15.Name = "toolStripMenuItem15";
            resources.ApplyResources(toolStripMenuItem15, "toolStripMenuItem15");
            toolStripMenuItem15.Tag = "200";
            toolStripMenuItem15.Click += new System.EventHandler(this.fitToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.label13);
            this.splitContainer1.Panel1.Controls.Add(this.drawingCanvas1);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // drawingCanvas1
            // 
            resources.ApplyResources(this.drawingCanvas1, "drawingCanvas1");
            this.drawingCanvas1.EmptySymbolColor = System.Drawing.Color.Empty;
            this.drawingCanvas1.FitToWindow = false;
            this.drawingCanvas1.GridLimit = 5;
            this.drawingCanvas1.GridStyle = DrawingCanvas.GridStyles.None;
            this.drawingCanvas1.ImageColorMatrix = null;
            this.drawingCanvas1.Name = "drawingCanvas1";
            this.drawingCanvas1.Picture = null;
            this.drawingCanvas1.PictureCursor = System.Windows.Forms.Cursors.Default;
            this.drawingCanvas1.SymbolDrawingMode = DrawingCanvas.SymbolMode.None;
            this.drawingCanvas1.Zoom = 1F;
            this.drawingCanvas1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.drawingCanvas1_MouseMove);
            this.drawingCanvas1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.drawingCanvas1_MouseClick);
            this.drawingCanvas1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.drawingCanvas1_MouseDown);
            this.drawingCanvas1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.drawingCanvas1_MouseUp);
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.tabControl1);
            this.splitContainer2.Panel2.Controls.Add(this.buttonPrint);
            this.splitContainer2.Panel2.Controls.Add(this.buttonLoad);
            this.splitContainer2.Panel2.Controls.Add(this.buttonClose);
            this.splitContainer2.Panel2.Controls.Add(this.buttonNext);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.tabPage1.Controls.Add(this.groupBox5);
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Click += new System.EventHandler(this.tabPage1_Click);
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.buttonNoCrop);
            this.groupBox5.Controls.Add(this.buttonCrop);
            this.groupBox5.Controls.Add(label12);
            this.groupBox5.Controls.Add(label11);
            this.groupBox5.Controls.Add(label10);
            this.groupBox5.Controls.Add(label9);
            this.groupBox5.Controls.Add(this.textBoxCropDown);
            this.groupBox5.Controls.Add(this.textBoxCropRight);
            this.groupBox5.Controls.Add(this.textBoxCropLeft);
            this.groupBox5.Controls.Add(this.textBoxCropUp);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // buttonNoCrop
            // 
            resources.ApplyResources(this.buttonNoCrop, "buttonNoCrop");
            this.buttonNoCrop.Name = "buttonNoCrop";
            this.toolTip1.SetToolTip(this.buttonNoCrop, resources.GetString("buttonNoCrop.ToolTip"));
            this.buttonNoCrop.UseVisualStyleBackColor = true;
            this.buttonNoCrop.Click += new System.EventHandler(this.buttonNoCrop_Click);
            // 
            // buttonCrop
            // 
            resources.ApplyResources(this.buttonCrop, "buttonCrop");
            this.buttonCrop.Name = "buttonCrop";
            this.toolTip1.SetToolTip(this.buttonCrop, resources.GetString("buttonCrop.ToolTip"));
            this.buttonCrop.UseVisualStyleBackColor = true;
            this.buttonCrop.Click += new System.EventHandler(this.buttonCrop_Click);
            // 
            // textBoxCropDown
            // 
            resources.ApplyResources(this.textBoxCropDown, "textBoxCropDown");
            this.textBoxCropDown.Name = "textBoxCropDown";
            this.toolTip1.SetToolTip(this.textBoxCropDown, resources.GetString("textBoxCropDown.ToolTip"));
            this.textBoxCropDown.Leave += new System.EventHandler(this.textBoxCropUp_Leave);
            this.textBoxCropDown.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxCropUp_Validating);
            // 
            // textBoxCropRight
            // 
            resources.ApplyResources(this.textBoxCropRight, "textBoxCropRight");
            this.textBoxCropRight.Name = "textBoxCropRight";
            this.toolTip1.SetToolTip(this.textBoxCropRight, resources.GetString("textBoxCropRight.ToolTip"));
            this.textBoxCropRight.Leave += new System.EventHandler(this.textBoxCropUp_Leave);
            this.textBoxCropRight.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxCropUp_Validating);
            // 
            // textBoxCropLeft
            // 
            resources.ApplyResources(this.textBoxCropLeft, "textBoxCropLeft");
            this.textBoxCropLeft.Name = "textBoxCropLeft";
            this.toolTip1.SetToolTip(this.textBoxCropLeft, resources.GetString("textBoxCropLeft.ToolTip"));
            this.textBoxCropLeft.Leave += new System.EventHandler(this.textBoxCropUp_Leave);
            this.textBoxCropLeft.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxCropUp_Validating);
            // 
            // textBoxCropUp
            // 
            resources.ApplyResources(this.textBoxCropUp, "textBoxCropUp");
            this.textBoxCropUp.Name = "textBoxCropUp";
            this.toolTip1.SetToolTip(this.textBoxCropUp, resources.GetString("textBoxCropUp.ToolTip"));
            this.textBoxCropUp.Leave += new System.EventHandler(this.textBoxCropUp_Leave);
            this.textBoxCropUp.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxCropUp_Validating);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.labelKuva);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // labelKuva
            // 
            resources.ApplyResources(this.labelKuva, "labelKuva");
            this.labelKuva.Name = "labelKuva";
            this.labelKuva.Click += new System.EventHandler(this.labelKuva_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.checkBoxLock);
            this.groupBox1.Controls.Add(this.buttonResize);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.textBoxWidth);
            this.groupBox1.Controls.Add(this.textBoxHeight);
            this.groupBox1.Controls.Add(this.comboBoxSizes);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // checkBoxLock
            // 
            resources.ApplyResources(this.checkBoxLock, "checkBoxLock");
            this.checkBoxLock.Checked = true;
            this.checkBoxLock.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxLock.Name = "checkBoxLock";
            this.toolTip1.SetToolTip(this.checkBoxLock, resources.GetString("checkBoxLock.ToolTip"));
            this.checkBoxLock.UseVisualStyleBackColor = true;
            this.checkBoxLock.CheckedChanged += new System.EventHandler(this.checkBoxLock_CheckedChanged);
            // 
            // buttonResize
            // 
            resources.ApplyResources(this.buttonResize, "buttonResize");
            this.buttonResize.Name = "buttonResize";
            this.toolTip1.SetToolTip(this.buttonResize, resources.GetString("buttonResize.ToolTip"));
            this.buttonResize.UseVisualStyleBackColor = true;
            this.buttonResize.Click += new System.EventHandler(this.buttonResize_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxWidth
            // 
            resources.ApplyResources(this.textBoxWidth, "textBoxWidth");
            this.textBoxWidth.Name = "textBoxWidth";
            this.textBoxWidth.Tag = "Leveys";
            this.toolTip1.SetToolTip(this.textBoxWidth, resources.GetString("textBoxWidth.ToolTip"));
            this.textBoxWidth.TextChanged += new System.EventHandler(this.textBoxWidth_TextChanged);
            this.textBoxWidth.Leave += new System.EventHandler(this.textBoxWidth_Leave);
            this.textBoxWidth.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxHeight_Validating);
            // 
            // textBoxHeight
            // 
            resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
            this.textBoxHeight.Name = "textBoxHeight";
            this.textBoxHeight.Tag = "Pituus";
            this.toolTip1.SetToolTip(this.textBoxHeight, resources.GetString("textBoxHeight.ToolTip"));
            this.textBoxHeight.Leave += new System.EventHandler(this.textBoxHeight_Leave);
            this.textBoxHeight.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxHeight_Validating);
            // 
            // comboBoxSizes
            // 
            resources.ApplyResources(this.comboBoxSizes, "comboBoxSizes");
            this.comboBoxSizes.DisplayMember = "Size";
            this.comboBoxSizes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSizes.FormattingEnabled = true;
            this.comboBoxSizes.Name = "comboBoxSizes";
            this.toolTip1.SetToolTip(this.comboBoxSizes, resources.GetString("comboBoxSizes.ToolTip"));
            this.comboBoxSizes.ValueMember = "Size";
            this.comboBoxSizes.SelectedIndexChanged += new System.EventHandler(this.comboBoxSizes_SelectedIndexChanged);
            // 
            // sizesBindingSource
            // 
            this.sizesBindingSource.DataMember = "Sizes";
            this.sizesBindingSource.DataSource = this.ryijyPropBindingSource;
            // 
            // ryijyPropBindingSource
            // 
            this.ryijyPropBindingSource.DataSource = typeof(RyijyProp);
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.tabPage2.Controls.Add(this.tableLayoutPanel1);
            this.tabPage2.Controls.Add(this.labelColorsNow);
            this.tabPage2.Controls.Add(this.labelOrignalColors);
            this.tabPage2.Controls.Add(this.label5);
            this.tabPage2.Controls.Add(this.label3);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Click += new System.EventHandler(this.tabPage2_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.groupBox3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.groupBox4, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupBox6, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.labelColorsError);
            this.groupBox3.Controls.Add(this.textBoxColorTarget);
            this.groupBox3.Controls.Add(this.labelColorTarget);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.trackBarColors2);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // labelColorsError
            // 
            this.labelColorsError.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.labelColorsError.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.labelColorsError, "labelColorsError");
            this.labelColorsError.Name = "labelColorsError";
            this.labelColorsError.Click += new System.EventHandler(this.labelColorsError_Click);
            // 
            // textBoxColorTarget
            // 
            this.textBoxColorTarget.AcceptsReturn = true;
            resources.ApplyResources(this.textBoxColorTarget, "textBoxColorTarget");
            this.textBoxColorTarget.Name = "textBoxColorTarget";
            this.textBoxColorTarget.TextChanged += new System.EventHandler(this.textBoxColorTarget_TextChanged);
            this.textBoxColorTarget.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.textBoxColorTarget_PreviewKeyDown);
            this.textBoxColorTarget.Leave += new System.EventHandler(this.textBoxColorTarget_Leave);
            // 
            // labelColorTarget
            // 
            resources.ApplyResources(this.labelColorTarget, "labelColorTarget");
            this.labelColorTarget.Name = "labelColorTarget";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // trackBarColors2
            // 
            resources.ApplyResources(this.trackBarColors2, "trackBarColors2");
            this.trackBarColors2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.trackBarColors2.LargeChange = 20;
            this.trackBarColors2.Maximum = 100;
            this.trackBarColors2.Minimum = 1;
            this.trackBarColors2.Name = "trackBarColors2";
            this.trackBarColors2.TickFrequency = 10;
            this.toolTip1.SetToolTip(this.trackBarColors2, resources.GetString("trackBarColors2.ToolTip"));
            this.trackBarColors2.Value = 100;
            this.trackBarColors2.ValueChanged += new System.EventHandler(this.trackBarColors2_ValueChanged);
            this.trackBarColors2.Scroll += new System.EventHandler(this.trackBarColors2_Scroll);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.comboBoxColorPresets);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // comboBoxColorPresets
            // 
            resources.ApplyResources(this.comboBoxColorPresets, "comboBoxColorPresets");
            this.comboBoxColorPresets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxColorPresets.FormattingEnabled = true;
            this.comboBoxColorPresets.Items.AddRange(new object[] {
            resources.GetString("comboBoxColorPresets.Items"),
            resources.GetString("comboBoxColorPresets.Items1"),
            resources.GetString("comboBoxColorPresets.Items2"),
            resources.GetString("comboBoxColorPresets.Items3"),
            resources.GetString("comboBoxColorPresets.Items4")});
            this.comboBoxColorPresets.Name = "comboBoxColorPresets";
            this.toolTip1.SetToolTip(this.comboBoxColorPresets, resources.GetString("comboBoxColorPresets.ToolTip"));
            this.comboBoxColorPresets.SelectedIndexChanged += new System.EventHandler(this.comboBoxColorPresets_SelectedIndexChanged);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.labelSaturationValue);
            this.groupBox6.Controls.Add(this.labelContrastValue);
            this.groupBox6.Controls.Add(this.labelSaturation);
            this.groupBox6.Controls.Add(this.labelContrast);
            this.groupBox6.Controls.Add(this.trackBarSaturation);
            this.groupBox6.Controls.Add(this.trackBarContrast);
            this.groupBox6.Controls.Add(this.comboBoxPalette);
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // labelSaturationValue
            // 
            resources.ApplyResources(this.labelSaturationValue, "labelSaturationValue");
            this.labelSaturationValue.Name = "labelSaturationValue";
            // 
            // labelContrastValue
            // 
            resources.ApplyResources(this.labelContrastValue, "labelContrastValue");
            this.labelContrastValue.Name = "labelContrastValue";
            // 
            // labelSaturation
            // 
            resources.ApplyResources(this.labelSaturation, "labelSaturation");
            this.labelSaturation.Name = "labelSaturation";
            // 
            // labelContrast
            // 
            resources.ApplyResources(this.labelContrast, "labelContrast");
            this.labelContrast.Name = "labelContrast";
            // 
            // trackBarSaturation
            // 
            resources.ApplyResources(this.trackBarSaturation, "trackBarSaturation");
            this.trackBarSaturation.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.trackBarSaturation.LargeChange = 10;
            this.trackBarSaturation.Maximum = 200;
            this.trackBarSaturation.Name = "trackBarSaturation";
            this.trackBarSaturation.TickFrequency = 50;
            this.toolTip1.SetToolTip(this.trackBarSaturation, resources.GetString("trackBarSaturation.ToolTip"));
            this.trackBarSaturation.Value = 100;
            this.trackBarSaturation.Scroll += new System.EventHandler(this.trackBar2_Scroll);
            // 
            // trackBarContrast
            // 
            resources.ApplyResources(this.trackBarContrast, "trackBarContrast");
            this.trackBarContrast.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.trackBarContrast.LargeChange = 10;
            this.trackBarContrast.Maximum = 200;
            this.trackBarContrast.Name = "trackBarContrast";
            this.trackBarContrast.TickFrequency = 50;
            this.toolTip1.SetToolTip(this.trackBarContrast, resources.GetString("trackBarContrast.ToolTip"));
            this.trackBarContrast.Value = 100;
            this.trackBarContrast.Scroll += new System.EventHandler(this.trackBarContrast_Scroll);
            // 
            // comboBoxPalette
            // 
            resources.ApplyResources(this.comboBoxPalette, "comboBoxPalette");
            this.comboBoxPalette.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPalette.FormattingEnabled = true;
            this.comboBoxPalette.Items.AddRange(new object[] {
            resources.GetString("comboBoxPalette.Items"),
            resources.GetString("comboBoxPalette.Items1"),
            resources.GetString("comboBoxPalette.Items2"),
            resources.GetString("comboBoxPalette.Items3"),
            resources.GetString("comboBoxPalette.Items4")});
            this.comboBoxPalette.Name = "comboBoxPalette";
            this.toolTip1.SetToolTip(this.comboBoxPalette, resources.GetString("comboBoxPalette.ToolTip"));
            this.comboBoxPalette.SelectedIndexChanged += new System.EventHandler(this.comboBoxPalette_SelectedIndexChanged);
            // 
            // labelColorsNow
            // 
            resources.ApplyResources(this.labelColorsNow, "labelColorsNow");
            this.labelColorsNow.Name = "labelColorsNow";
            // 
            // labelOrignalColors
            // 
            resources.ApplyResources(this.labelOrignalColors, "labelOrignalColors");
            this.labelOrignalColors.Name = "labelOrignalColors";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tabPage3
            // 
            this.tabPage3.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.tabPage3.Controls.Add(this.labelUpdateColorList);
            this.tabPage3.Controls.Add(this.buttonUpdateColorlist);
            this.tabPage3.Controls.Add(this.checkBoxDraw);
            this.tabPage3.Controls.Add(this.buttonAddColor);
            this.tabPage3.Controls.Add(this.buttonColorBack);
            this.tabPage3.Controls.Add(this.label8);
            this.tabPage3.Controls.Add(this.comboBoxSortColors);
            this.tabPage3.Controls.Add(this.buttonCombineColors);
            this.tabPage3.Controls.Add(this.buttonUserReset);
            this.tabPage3.Controls.Add(this.buttonUserReplace);
            this.tabPage3.Controls.Add(this.listView1);
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Enter += new System.EventHandler(this.tabPage3_Enter);
            // 
            // labelUpdateColorList
            // 
            resources.ApplyResources(this.labelUpdateColorList, "labelUpdateColorList");
            this.labelUpdateColorList.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.labelUpdateColorList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelUpdateColorList.Name = "labelUpdateColorList";
            // 
            // buttonUpdateColorlist
            // 
            resources.ApplyResources(this.buttonUpdateColorlist, "buttonUpdateColorlist");
            this.buttonUpdateColorlist.Name = "buttonUpdateColorlist";
            this.buttonUpdateColorlist.UseVisualStyleBackColor = true;
            this.buttonUpdateColorlist.Click += new System.EventHandler(this.buttonUpdateColorlist_Click);
            // 
            // checkBoxDraw
            // 
            resources.ApplyResources(this.checkBoxDraw, "checkBoxDraw");
            this.checkBoxDraw.Name = "checkBoxDraw";
            this.checkBoxDraw.UseVisualStyleBackColor = true;
            this.checkBoxDraw.CheckedChanged += new System.EventHandler(this.checkBoxDraw_CheckedChanged);
            // 
            // buttonAddColor
            // 
            resources.ApplyResources(this.buttonAddColor, "buttonAddColor");
            this.buttonAddColor.Name = "buttonAddColor";
            this.buttonAddColor.UseVisualStyleBackColor = true;
            this.buttonAddColor.Click += new System.EventHandler(this.buttonAddColor_Click);
            // 
            // buttonColorBack
            // 
            resources.ApplyResources(this.buttonColorBack, "buttonColorBack");
            this.buttonColorBack.Name = "buttonColorBack";
            this.toolTip1.SetToolTip(this.buttonColorBack, resources.GetString("buttonColorBack.ToolTip"));
            this.buttonColorBack.UseVisualStyleBackColor = true;
            this.buttonColorBack.Click += new System.EventHandler(this.button1_Click);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // comboBoxSortColors
            // 
            resources.ApplyResources(this.comboBoxSortColors, "comboBoxSortColors");
            this.comboBoxSortColors.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSortColors.FormattingEnabled = true;
            this.comboBoxSortColors.Items.AddRange(new object[] {
            resources.GetString("comboBoxSortColors.Items"),
            resources.GetString("comboBoxSortColors.Items1"),
            resources.GetString("comboBoxSortColors.Items2"),
            resources.GetString("comboBoxSortColors.Items3")});
            this.comboBoxSortColors.Name = "comboBoxSortColors";
            this.toolTip1.SetToolTip(this.comboBoxSortColors, resources.GetString("comboBoxSortColors.ToolTip"));
            this.comboBoxSortColors.SelectedIndexChanged += new System.EventHandler(this.comboBoxSortColors_SelectedIndexChanged);
            // 
            // buttonCombineColors
            // 
            resources.ApplyResources(this.buttonCombineColors, "buttonCombineColors");
            this.buttonCombineColors.Name = "buttonCombineColors";
            this.toolTip1.SetToolTip(this.buttonCombineColors, resources.GetString("buttonCombineColors.ToolTip"));
            this.buttonCombineColors.UseVisualStyleBackColor = true;
            this.buttonCombineColors.Click += new System.EventHandler(this.buttonCombineColors_Click);
            // 
            // buttonUserReset
            // 
            resources.ApplyResources(this.buttonUserReset, "buttonUserReset");
            this.buttonUserReset.Name = "buttonUserReset";
            this.toolTip1.SetToolTip(this.buttonUserReset, resources.GetString("buttonUserReset.ToolTip"));
            this.buttonUserReset.UseVisualStyleBackColor = true;
            this.buttonUserReset.Click += new System.EventHandler(this.buttonUserReset_Click);
            // 
            // buttonUserReplace
            // 
            resources.ApplyResources(this.buttonUserReplace, "buttonUserReplace");
            this.buttonUserReplace.Name = "buttonUserReplace";
            this.toolTip1.SetToolTip(this.buttonUserReplace, resources.GetString("buttonUserReplace.ToolTip"));
            this.buttonUserReplace.UseVisualStyleBackColor = true;
            this.buttonUserReplace.Click += new System.EventHandler(this.buttonUserReplace_Click);
            // 
            // listView1
            // 
            resources.ApplyResources(this.listView1, "listView1");
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView1.Name = "listView1";
            this.listView1.OwnerDraw = true;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.VirtualMode = true;
            this.listView1.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.listView1_DrawColumnHeader);
            this.listView1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseClick);
            this.listView1.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.listView1_DrawItem);
            this.listView1.VirtualItemsSelectionRangeChanged += new System.Windows.Forms.ListViewVirtualItemsSelectionRangeChangedEventHandler(this.listView1_VirtualItemsSelectionRangeChanged);
            this.listView1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseMove);
            this.listView1.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.listView1_RetrieveVirtualItem);
            this.listView1.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView1_ItemSelectionChanged);
            this.listView1.CacheVirtualItems += new System.Windows.Forms.CacheVirtualItemsEventHandler(this.listView1_CacheVirtualItems);
            this.listView1.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.listView1_DrawSubItem);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // buttonPrint
            // 
            resources.ApplyResources(this.buttonPrint, "buttonPrint");
            this.buttonPrint.Name = "buttonPrint";
            this.toolTip1.SetToolTip(this.buttonPrint, resources.GetString("buttonPrint.ToolTip"));
            this.buttonPrint.UseVisualStyleBackColor = true;
            this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
            // 
            // buttonLoad
            // 
            resources.ApplyResources(this.buttonLoad, "buttonLoad");
            this.buttonLoad.Name = "buttonLoad";
            this.toolTip1.SetToolTip(this.buttonLoad, resources.GetString("buttonLoad.ToolTip"));
            this.buttonLoad.UseVisualStyleBackColor = true;
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.Name = "buttonClose";
            this.toolTip1.SetToolTip(this.buttonClose, resources.GetString("buttonClose.ToolTip"));
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // buttonNext
            // 
            resources.ApplyResources(this.buttonNext, "buttonNext");
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "JPG";
            resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.toolStripDropDownButton2,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem,
            this.testToolStripMenuItem});
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.openToolStripMenuItem,
            this.toolStripSeparator,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.toolStripSeparator1,
            this.printToolStripMenuItem,
            this.toolStripSeparator2,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            // 
            // newToolStripMenuItem
            // 
            resources.ApplyResources(this.newToolStripMenuItem, "newToolStripMenuItem");
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            // 
            // openToolStripMenuItem
            // 
            resources.ApplyResources(this.openToolStripMenuItem, "openToolStripMenuItem");
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.buttonLoad_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            resources.ApplyResources(this.toolStripSeparator, "toolStripSeparator");
            // 
            // saveToolStripMenuItem
            // 
            resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            resources.ApplyResources(this.saveAsToolStripMenuItem, "saveAsToolStripMenuItem");
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // printToolStripMenuItem
            // 
            resources.ApplyResources(this.printToolStripMenuItem, "printToolStripMenuItem");
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.Click += new System.EventHandler(this.buttonPrint_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // toolStripDropDownButton2
            // 
            this.toolStripDropDownButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButton2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            toolStripMenuItem1,
            toolStripMenuItem9,
            toolStripMenuItem10,
            toolStripMenuItem11,
            toolStripMenuItem12,
            toolStripMenuItem13,
            toolStripMenuItem14,
            toolStripMenuItem15});
            resources.ApplyResources(this.toolStripDropDownButton2, "toolStripDropDownButton2");
            this.toolStripDropDownButton2.Name = "toolStripDropDownButton2";
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.paletteManaerToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            resources.ApplyResources(this.toolsToolStripMenuItem, "toolsToolStripMenuItem");
            // 
            // paletteManaerToolStripMenuItem
            // 
            this.paletteManaerToolStripMenuItem.Name = "paletteManaerToolStripMenuItem";
            resources.ApplyResources(this.paletteManaerToolStripMenuItem, "paletteManaerToolStripMenuItem");
            this.paletteManaerToolStripMenuItem.Click += new System.EventHandler(this.paletteManaerToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contentsToolStripMenuItem,
            this.indexToolStripMenuItem,
            this.searchToolStripMenuItem,
            this.userManualToolStripMenuItem,
            this.languageToolStripMenuItem,
            this.toolStripSeparator3,
            this.wwwToolStripMenuItem,
            this.bugToolStripMenuItem,
            this.toolStripSeparator5,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // contentsToolStripMenuItem
            // 
            this.contentsToolStripMenuItem.Name = "contentsToolStripMenuItem";
            resources.ApplyResources(this.contentsToolStripMenuItem, "contentsToolStripMenuItem");
            this.contentsToolStripMenuItem.Click += new System.EventHandler(this.contentsToolStripMenuItem_Click);
            // 
            // indexToolStripMenuItem
            // 
            this.indexToolStripMenuItem.Name = "indexToolStripMenuItem";
            resources.ApplyResources(this.indexToolStripMenuItem, "indexToolStripMenuItem");
            // 
            // searchToolStripMenuItem
            // 
            this.searchToolStripMenuItem.Name = "searchToolStripMenuItem";
            resources.ApplyResources(this.searchToolStripMenuItem, "searchToolStripMenuItem");
            // 
            // userManualToolStripMenuItem
            // 
            this.userManualToolStripMenuItem.Name = "userManualToolStripMenuItem";
            resources.ApplyResources(this.userManualToolStripMenuItem, "userManualToolStripMenuItem");
            this.userManualToolStripMenuItem.Click += new System.EventHandler(this.userManualToolStripMenuItem_Click);
            // 
            // languageToolStripMenuItem
            // 
            this.languageToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.englishToolStripMenuItem,
            this.finnishToolStripMenuItem});
            this.languageToolStripMenuItem.Name = "languageToolStripMenuItem";
            resources.ApplyResources(this.languageToolStripMenuItem, "languageToolStripMenuItem");
            // 
            // englishToolStripMenuItem
            // 
            this.englishToolStripMenuItem.Name = "englishToolStripMenuItem";
            resources.ApplyResources(this.englishToolStripMenuItem, "englishToolStripMenuItem");
            this.englishToolStripMenuItem.Click += new System.EventHandler(this.englishToolStripMenuItem_Click);
            // 
            // finnishToolStripMenuItem
            // 
            this.finnishToolStripMenuItem.Name = "finnishToolStripMenuItem";
            resources.ApplyResources(this.finnishToolStripMenuItem, "finnishToolStripMenuItem");
            this.finnishToolStripMenuItem.Click += new System.EventHandler(this.finnishToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // wwwToolStripMenuItem
            // 
            this.wwwToolStripMenuItem.Name = "wwwToolStripMenuItem";
            resources.ApplyResources(this.wwwToolStripMenuItem, "wwwToolStripMenuItem");
            this.wwwToolStripMenuItem.Click += new System.EventHandler(this.wwwToolStripMenuItem_Click);
            // 
            // bugToolStripMenuItem
            // 
            this.bugToolStripMenuItem.Name = "bugToolStripMenuItem";
            resources.ApplyResources(this.bugToolStripMenuItem, "bugToolStripMenuItem");
            this.bugToolStripMenuItem.Click += new System.EventHandler(this.bugToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // testToolStripMenuItem
            // 
            this.testToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.colorTestToolStripMenuItem,
            this.histogramToolStripMenuItem,
            this.distanceTestToolStripMenuItem,
            this.dumpColorTreeToolStripMenuItem});
            this.testToolStripMenuItem.Name = "testToolStripMenuItem";
            resources.ApplyResources(this.testToolStripMenuItem, "testToolStripMenuItem");
            // 
            // colorTestToolStripMenuItem
            // 
            this.colorTestToolStripMenuItem.Name = "colorTestToolStripMenuItem";
            resources.ApplyResources(this.colorTestToolStripMenuItem, "colorTestToolStripMenuItem");
            this.colorTestToolStripMenuItem.Click += new System.EventHandler(this.colorTestToolStripMenuItem_Click);
            // 
            // histogramToolStripMenuItem
            // 
            this.histogramToolStripMenuItem.Name = "histogramToolStripMenuItem";
            resources.ApplyResources(this.histogramToolStripMenuItem, "histogramToolStripMenuItem");
            this.histogramToolStripMenuItem.Click += new System.EventHandler(this.histogramToolStripMenuItem_Click);
            // 
            // distanceTestToolStripMenuItem
            // 
            this.distanceTestToolStripMenuItem.Name = "distanceTestToolStripMenuItem";
            resources.ApplyResources(this.distanceTestToolStripMenuItem, "distanceTestToolStripMenuItem");
            this.distanceTestToolStripMenuItem.Click += new System.EventHandler(this.distanceTestToolStripMenuItem_Click);
            // 
            // dumpColorTreeToolStripMenuItem
            // 
            this.dumpColorTreeToolStripMenuItem.Name = "dumpColorTreeToolStripMenuItem";
            resources.ApplyResources(this.dumpColorTreeToolStripMenuItem, "dumpColorTreeToolStripMenuItem");
            this.dumpColorTreeToolStripMenuItem.Click += new System.EventHandler(this.dumpColorTreeToolStripMenuItem_Click);
            // 
            // colorDialog1
            // 
            this.colorDialog1.AnyColor = true;
            this.colorDialog1.FullOpen = true;
            this.colorDialog1.SolidColorOnly = true;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "PNG";
            resources.ApplyResources(this.saveFileDialog1, "saveFileDialog1");
            // 
            // Form1
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.menuStrip1);
            this.DoubleBuffered = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sizesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ryijyPropBindingSource)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarColors2)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSaturation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarContrast)).EndInit();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion


        #region Color ordering stuff

        /// <summary>
        /// Values must follow the order of comboBoxSortColors items, because the selected index is
        /// cast straight to this enum.
        /// </summary>
        private enum ColorOrdering {
            SortByColor, SortByCount, SortByBrightness, SortBySaturation
        }
        /// <summary>
        /// Set from comboBoxSortColors or buttonSortColors_Click. Each rebuild passes it to a new
        /// MyComparer, so a change shows only after UpdateColorList(true).
        /// </summary>
        private ColorOrdering colorOrder;

        #endregion

        #region Drawing tool stuff

        /// <summary>
        /// The tools dictionary holds only Pen and Pick, so every lookup is guarded against None.
        /// </summary>
        private enum DrawingToolType { None, Pen, Pick };
        /// <summary>
        /// Starts as None, so canvas mouse events reach no tool until tabPage3_Enter or
        /// checkBoxDraw_CheckedChanged picks Pick or Pen.
        /// </summary>
        private DrawingToolType currentTool;
        /// <summary>
        /// Filled once by CreateTools. The mouse handlers index it with currentTool after checking
        /// for None.
        /// </summary>
        private Dictionary<DrawingToolType, DrawingTool> tools = new Dictionary<DrawingToolType, DrawingTool>();

        /// <summary>
        /// Called once from the constructor. A second call would throw, because Dictionary.Add
        /// rejects a key that is already present.
        /// </summary>
        private void CreateTools() 
        {
            DrawingTool tempTool;

            tempTool = new DrawingTool();
            tools.Add(DrawingToolType.Pick, tempTool);
            // checkBoxDraw_CheckedChanged copies this cursor to the canvas when the tool becomes
            // current.
            tempTool.Cursor = Cursors.Arrow;
            tempTool.OnClicked += new MouseEventHandler(Picker_OnClicked);

            tempTool = new DrawingTool();
            tools.Add(DrawingToolType.Pen, tempTool);
            tempTool.Cursor = Cursors.Cross;
            // The pen paints on both press and move, so dragging draws a stroke, while the picker
            // reacts only to clicks.
            tempTool.OnMoved += new MouseEventHandler(Pen_OnClicked);
            tempTool.OnDown += new MouseEventHandler(Pen_OnClicked);
        }

        /// <summary>
        /// Acts only on the colour-editing tab (index 2). It paints with selectedColors[0], the
        /// lowest ARGB value of the sorted list.
        /// </summary>
        private void Pen_OnClicked(object sender, MouseEventArgs e) {
            
            // The pen can stay the current tool while another tab is shown, so this guard keeps
            // clicks on other tabs from painting.
            if (tabControl1.SelectedIndex != 2)
                return;

            // With nothing selected there is no colour to paint with, and the stroke is ignored.
            if (selectedColors.Count == 0)
                return;
            
            Color targetColor = Color.FromArgb(selectedColors[0]);
            // The mouse position is in canvas coordinates. ConvertToImage maps it to a pixel of
            // the shown picture before the write.
            Point p = drawingCanvas1.ConvertToImage(e.Location);
            // The pixel goes through recolorer, which holds the same bitmap the canvas shows after
            // imageProcessor_ColorsChanged.
            recolorer.SetPixel(p.X, p.Y, targetColor);
        }

        /// <summary>
        /// Toggles the list item whose colour matches the clicked pixel and keeps selectedColors in
        /// step with its check.
        /// </summary>
        private void Picker_OnClicked(object sender, MouseEventArgs e) {
            if (tabControl1.SelectedIndex != 2)
                return;

            // Color.Empty from GetPixel is taken to mean no pixel was hit, and such clicks do
            // nothing.
            Color target = drawingCanvas1.GetPixel(e.Location);
            if (target != Color.Empty) {
                // Find and select the matching listview item
                int i = 0;

                // i counts positions in itemCache.Keys, which is the virtual list order, so
                // EnsureVisible(i) scrolls to this item.
                foreach (ListViewItem item in itemCache.Keys) {

                    // Only the first item with an equal colour is handled. Every branch below
                    // breaks out of the loop after it.
                    if (item.BackColor == target) {
                        listView1.EnsureVisible(i);
                        item.Checked = !item.Checked;
                        // The item is virtual, so the list must be told to repaint it for the
                        // marker drawn in listView1_DrawItem to change.
                        listView1.RedrawItems(i, i, true);
                        // BinarySearch is only correct because selectedColors is sorted after
                        // every Add here and in listView1_MouseClick.
                        bool targetExists = selectedColors.BinarySearch(target.ToArgb()) >= 0;
                        if (item.Checked && !targetExists) {
                            selectedColors.Add(target.ToArgb());
                            selectedColors.Sort();
                            break;
                        }
                        else if (!item.Checked && targetExists) {
                            selectedColors.Remove(target.ToArgb());
                            break;
                        }
                        // Check and selection already agree here, for example when a colour was
                        // selected but its item was unchecked by a rebuild. selectedColors is left
                        // alone.
                        break;
                    }
                    ++i;
                }
            }
        }
        #endregion

        /// <summary>
        /// Dotted outline for the focused row in listView1_DrawItem. Its dash style is set at the
        /// end of the constructor.
        /// </summary>
        Pen dotpen = new Pen(Color.Black, 1);

        /// <summary>
        /// The colour preset is set before ColorsChanged is subscribed, so that first change
        /// triggers no list refresh here.
        /// </summary>
        public Form1() 
        {
            imageProcessor = new ImageProcessor();

            // Every control is created here. The code below needs them to exist, and it needs
            // imageProcessor from the line above.
            InitializeComponent();

            // comboBoxSizes lists RyijyProperties.Sizes, and comboBoxSizes_SelectedIndexChanged
            // indexes the same list by SelectedIndex.
            ryijyPropBindingSource.DataSource = imageProcessor.RyijyProperties;
            // The sizes are listed as items rather than bound: Mono's bound combo box cannot keep
            // index -1, which marks a typed size.
            comboBoxSizes.Items.AddRange(imageProcessor.RyijyProperties.Sizes.ToArray());
            // This runs comboBoxSizes_SelectedIndexChanged, but SetAspectRatio and
            // buttonResize_Click both return because no image is loaded yet.
            comboBoxSizes.SelectedIndex = 0;
            // Initialize UI elements
            comboBoxColorPresets.SelectedIndex = 0;
            imageProcessor.ColorsChanged += new EventHandler(imageProcessor_ColorsChanged);
            // The handler sets colorOrder from index 0 and rebuilds the list with it, now that
            // ColorsChanged is subscribed.
            comboBoxSortColors.SelectedIndex = 0;
            // ResetHandler clears user colours and refreshes the original-size entry of the size
            // combo.
            imageProcessor.ResetHandler += new EventHandler(imageProcessor_ResetHandler);
            // The tools must exist before any canvas mouse event can index the dictionary.
            CreateTools();
            // The undo button's enabled state follows recolorer.CanUndo through this event.
            recolorer.CanUndoChanged += new EventHandler(recolorer_CanUndoChanged);
            recolorer.ImageChanged += new EventHandler(recolorer_ImageChanged);
            // The check marks show the UI culture the process runs with. SetLanguage changes the
            // stored choice only for the next start.
            finnishToolStripMenuItem.Checked = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "fi";
            englishToolStripMenuItem.Checked = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "en";
            dotpen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
        }

        /// <summary>
        /// Raised after a recolorer edit. The canvas repaints from the edited bitmap, and
        /// UpdateColors first tries the in-place count update before a full list rebuild.
        /// </summary>
        void recolorer_ImageChanged(object sender, EventArgs e) {
            drawingCanvas1.UpdateImage(false);
            UpdateColors();
        }

        /// <summary>
        /// Keeps the undo button usable only while recolorer has something to undo.
        /// </summary>
        void recolorer_CanUndoChanged(object sender, EventArgs e) {
            buttonColorBack.Enabled = recolorer.CanUndo;
        }

     

        #region User colors

        // User added colors to display
        List<Color> addedColors = new List<Color>();

        #endregion

        #region Custom palettes

        /// <summary>
        /// The order matches comboBoxPalette entries from index 5 on.
        /// </summary>
        List<CustomPalette> customPalettes = new List<CustomPalette>();

        #endregion

        #region Selected colors

        /// <summary>
        /// Holds ARGB values, kept sorted ascending.
        /// </summary>
        List<int> selectedColors = new List<int>();

        #endregion

        #region Event handlers

        /// <summary>
        /// Added colours are dropped because they were chosen for the previous image.
        /// selectedColors is left as it is.
        /// </summary>
        void imageProcessor_ResetHandler(object sender, EventArgs e)
        {
            addedColors.Clear();
            // OriginalImage wrote the new picture's size into the listed original-size entry.
            comboBoxSizes.Items[0] = imageProcessor.RyijyProperties.OriginalSize;
        }

        /// <summary>
        /// Order matters: the canvas gets the new target first, then recolorer receives the same
        /// image and histogram before the list is rebuilt, so edits act on the current target.
        /// </summary>
        void imageProcessor_ColorsChanged(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                // Make this event run in GUI thread
                this.Invoke(new EventHandler(imageProcessor_ColorsChanged), sender, e);
                // Invoke blocks until the re-posted call has finished on the UI thread. The return
                // stops the work from running twice.
                return;
            }
            // The canvas gets the new target first. The recolorer lines after it hand over the
            // same bitmap and histogram, so pen and remap edits act on what is shown.
            drawingCanvas1.Picture = imageProcessor.TargetImage;
            drawingCanvas1.UpdateImage(true);
            recolorer.Image = imageProcessor.TargetImage;
            recolorer.Histogram = imageProcessor.TargetHistogram;
            UpdateColors();
        }

        #endregion

        #region File actions


        /// <summary>
        /// Open image file
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        private void avaaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Nothing changes unless the user confirms a file.
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // If the Bitmap constructor cannot read the file, a message is shown and the
                // current image, title and settings stay as they were.
                try
                {
                    loadedImage = new Bitmap(openFileDialog1.FileName);
                }
                catch (Exception) {
                    MessageBox.Show(RyijyApp.Properties.Resources.ErrorOpenFailed);
                    return;
                }
                // Cropping starts from the whole loaded image. Both fields hold the same bitmap
                // until a crop makes a new one.
                croppedImage = loadedImage;
                // The title shows the full path followed by the application title.
                this.Text = openFileDialog1.FileName + " - " + RyijyApp.Properties.Resources.MainTitle;

                // Image processor needs to know this as well
                imageProcessor.OriginalImage = null;

                // OriginalImage was cleared just above so that the size combo and text changes
                // below return early in buttonResize_Click and SetAspectRatio and do not resize
                // the previous image. It is set again only after the UI is reset.
                drawingCanvas1.Picture = loadedImage;

                // These resets run while OriginalImage is null, so the handlers they raise do not
                // recompute the old image.
                comboBoxPalette.SelectedIndex = 0;
                comboBoxColorPresets.SelectedIndex = 0;
                // The slider is set to its current Maximum, the same no-reduction setting that
                // preset index 0 uses.
                trackBarColors2.Value = trackBarColors2.Maximum;
                // Update size information
                comboBoxSizes.SelectedIndex = 0;
                // Height and width boxes start at the file's own pixel size.
                textBoxHeight.Text = loadedImage.Height.ToString();
                textBoxWidth.Text = loadedImage.Width.ToString();
                // All four crop sides start at 0 percent, which UpdateCropCues treats as no crop.
                textBoxCropDown.Text = "0";                
                textBoxCropLeft.Text = "0";
                textBoxCropRight.Text = "0"; 
                textBoxCropUp.Text = "0";

                // Next becomes usable only once an image is loaded.
                buttonNext.Enabled = true;
                // label13 sits on the canvas panel and is hidden once a picture is shown.
                label13.Visible = false;
                // A newly opened image is fitted to the window, not shown at the last zoom.
                drawingCanvas1.FitToWindow = true;

                // Image processing can start now
                imageProcessor.OriginalImage = loadedImage;
                // UpdateInfoBox reads OriginalColors, so it must run after the processor has the
                // new image.
                UpdateInfoBox();
                // The save name is cleared so that Save derives a fresh default from the new file.
                saveFileDialog1.FileName = "";
            }
        }

        #endregion

        #region Sizing

        private void UpdateInfoBox()
        {
            // The resource string receives height first, then width, then the original colour
            // count.
            labelKuva.Text = string.Format(RyijyApp.Properties.Resources.ImagePropertiesText, loadedImage.Height, loadedImage.Width, imageProcessor.OriginalColors);
        }

        /// <summary>
        /// Index -1 means a user-typed size. A listed size fills the boxes, applies the aspect lock
        /// and resizes at once.
        /// </summary>
        private void comboBoxSizes_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index -1 is set by textBoxHeight_Validating when the user types a size. It is
            // skipped below, so typing never starts a resize by itself.
            int index = comboBoxSizes.SelectedIndex;
            if (index >= 0)
            {
                // The combo items were added from this same Sizes list in the same order, so the
                // index picks the matching size.
                textBoxHeight.Text = imageProcessor.RyijyProperties.Sizes[index].Height.ToString();
                textBoxWidth.Text = imageProcessor.RyijyProperties.Sizes[index].Width.ToString();
                if (checkBoxLock.Checked)
                {
                    // With the lock on, the listed height is kept and the width is recomputed from
                    // the image's proportions, so only the height of a listed size is used.
                    SetAspectRatio();
                }
                // Selecting a listed size applies it at once. buttonResize_Click returns early
                // while no image is loaded.
                buttonResize_Click(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A positive height is the fixed side, and width is derived from it. A height of 0 derives
        /// height from width instead, which is how textBoxWidth_Leave uses it. Example: for a
        /// 400x300 image, height 60 gives width 80, and width 90 gives height 68.
        /// </summary>
        private void SetAspectRatio()
        {
            // This is the processor's original image, which is the cropped copy after a crop, so
            // the ratio follows the crop.
            Bitmap img = imageProcessor.OriginalImage;
            // Without an image, or with a zero side, there is no ratio to keep and the boxes stay
            // as typed.
            if (img == null || img.Width == 0 || img.Height == 0) 
                return;
            // Text that is no integer is left for the validator to mark.
            int height, width;
            if (!int.TryParse(textBoxHeight.Text, out height) || !int.TryParse(textBoxWidth.Text, out width))
                return;
            if (height > 0)
            {
                // Convert.ToInt32 on a float rounds to nearest with halves to even. For example,
                // ratio 1.5 gives 67.5 for height 45, which becomes 68, and 70.5 for height 47,
                // which becomes 70.
                float ratio = Convert.ToSingle(img.Width) / img.Height;
                textBoxWidth.Text = (Convert.ToInt32(ratio * height)).ToString();
            }
            else
            {
                float ratio = Convert.ToSingle(img.Height) / img.Width;
                textBoxHeight.Text = (Convert.ToInt32(ratio * width)).ToString();
            }
        }

        /// <summary>
        /// Turning the lock on keeps the current height and derives the width. Turning it off
        /// changes nothing.
        /// </summary>
        private void checkBoxLock_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxLock.Checked)
            {
                SetAspectRatio();
            }
        }

        /// <summary>
        /// Leaving the height box with the lock on recomputes the width from the height just typed.
        /// </summary>
        private void textBoxHeight_Leave(object sender, EventArgs e)
        {
            if (checkBoxLock.Checked)
                SetAspectRatio();
        }

        private void textBoxWidth_TextChanged(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Leaving the width box is the only place the width drives the height.
        /// </summary>
        private void textBoxWidth_Leave(object sender, EventArgs e)
        {
            if (checkBoxLock.Checked)
            {
                // Zeroing height makes SetAspectRatio keep the width just typed.
                textBoxHeight.Text = "0";
                SetAspectRatio();
            }
        }

        /// <summary>
        /// Shared by the width and height boxes, and Tag supplies the field name for the message.
        /// Any integer above zero deselects the size combo, whose handler ignores index -1.
        /// </summary>
        private void textBoxHeight_Validating(object sender, CancelEventArgs e)
        {
            // The same handler serves both size boxes, so the box comes from sender.
            TextBox tb = (TextBox)sender;

            try
            {
                // Convert.ToInt32 throws on empty or non-numeric text and on values beyond int.
                // Values below 1 are routed to the same catch.
                int value = Convert.ToInt32(tb.Text);
                if (value < 1)
                    throw new FormatException();
                // ErrorProvider.Clear removes the marks from every control on the form, not only
                // this box.
                errorProvider1.Clear();
                // Setting -1 raises SelectedIndexChanged, and that handler ignores -1, so
                // validation alone never resizes.
                comboBoxSizes.SelectedIndex = -1; // User value
            }
            catch (Exception)
            {
                // Cancelling keeps focus in the box until a positive integer is entered.
                e.Cancel = true;
                errorProvider1.SetError(tb, String.Format(RyijyApp.Properties.Resources.ErrorSizeNotInteger, tb.Tag.ToString()));
            }
        }        


  
        /// <summary>
        /// After a resize, the palette, preset and slider go back to no reduction.
        /// </summary>
        private void buttonResize_Click(object sender, EventArgs e)
        {
            // Without an image there is nothing to resize. This also covers the size changes made
            // while a new file is being opened.
            if (imageProcessor.OriginalImage == null) 
                return;

            // The boxes are read as integers here. textBoxHeight_Validating is what keeps them in
            // that form.
            int height = Convert.ToInt32(textBoxHeight.Text);
            int width = Convert.ToInt32(textBoxWidth.Text);
            // Width is passed first, the reverse of the order in which the boxes are read.
            imageProcessor.ResizeImage(width, height);
            
            // Each of these three writes raises its own handler and may recompute the target
            // again.
            comboBoxPalette.SelectedIndex = 0;
            comboBoxColorPresets.SelectedIndex = 0;
            trackBarColors2.Value = trackBarColors2.Maximum;
        }
        #endregion

        #region Cropping


        /// <summary>
        /// Draws the crop rectangle for the percentages on the shown picture. Values outside 1..100
        /// mean no crop on that side. Example: height 200 with up 10 and down 20 gives Y 20 and
        /// Height 140. Non-numeric text or a null picture ends in the catch and leaves the previous
        /// cue.
        /// </summary>
        private void UpdateCropCues()
        {
            // The cue is measured on the picture the canvas shows, so it is in that picture's
            // pixels.
            Bitmap img = drawingCanvas1.Picture;
            Rectangle canvasRect = new Rectangle();

            try
            {
                // Example with width 400: left 10 gives X 40, right 20 gives a right edge at 80 *
                // 400 / 100 = 320, so the width is 280.
                int val = Convert.ToInt32(textBoxCropUp.Text);

                // Set up crop rectangle
                if (val > 0 && val <= 100)
                    canvasRect.Y = val * img.Height / 100;                
                else
                    canvasRect.Y = 0;

                val = Convert.ToInt32(textBoxCropDown.Text);
                if (val > 0 && val <= 100)
                {
                    // Down counts from the bottom, so it is first turned into the bottom edge and
                    // then into a height relative to the top already set.
                    val = (100 - val) * img.Height / 100;
                    canvasRect.Height = val - canvasRect.Top;
                }
                else
                    canvasRect.Height = img.Height - canvasRect.Top;

                // Left and right repeat the same pattern on the X axis.
                val = Convert.ToInt32(textBoxCropLeft.Text);
                if (val > 0 && val <= 100)
                    canvasRect.X = val * img.Width / 100;
                else
                    canvasRect.X = 0;

                val = Convert.ToInt32(textBoxCropRight.Text);
                if (val > 0 && val <= 100) {
                    val = (100 - val) * img.Width / 100;
                    canvasRect.Width = val - canvasRect.Left;
                }
                else
                    canvasRect.Width = img.Width - canvasRect.Left;
                // Only the cue changes here. The image is cut later, in buttonCrop_Click.
                drawingCanvas1.CropCue.CropRect = canvasRect;
                // The canvas repaints with the new cue. false is the same argument
                // recolorer_ImageChanged passes.
                drawingCanvas1.UpdateImage(false);
            }
            catch (Exception) 
            { }
        }

        #endregion

        private void pictureBox1_SizeChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Both the load button and the File menu's open item lead to the same open routine.
        /// </summary>
        private void buttonLoad_Click(object sender, EventArgs e)
        {
            avaaToolStripMenuItem_Click(sender, e);
        }

        #region Coloring

        /// <summary>
        /// Updates the color list
        /// </summary>
        private void UpdateColors()
        {
            // Before any image is opened there are no counts to show.
            if (loadedImage == null)
                return;

            // The original count is taken from the scaled image, not from the file as loaded.
            labelOrignalColors.Text = imageProcessor.ScaledColors.ToString();
            labelColorsNow.Text = imageProcessor.TargetColors.ToString();

            // The list is refreshed before the controls below, and the in-place count path is
            // tried first.
            UpdateColorList(false);

            // Above the limit the count controls are locked, and the error label offers a smaller
            // palette through labelColorsError_Click.
            if (imageProcessor.TargetColors > MaxReduceColors)
            {
                trackBarColors2.Enabled = false;
                textBoxColorTarget.Enabled = false;
                labelColorTarget.Visible = false;
                labelColorsError.Visible = true;
            }
            else
            {
                trackBarColors2.Enabled = true;
                textBoxColorTarget.Enabled = true;
                labelColorTarget.Visible = true;
                labelColorsError.Visible = false;
            }

            // The range is set before Value. Each Value write raises ValueChanged, which can push
            // RemovedColors back into the processor, so Value is written only when it differs.
            trackBarColors2.Minimum = imageProcessor.MinRemovedColors;
            trackBarColors2.Maximum = imageProcessor.MaxRemovedColors;
            // label7 shows the top of the slider range.
            label7.Text = trackBarColors2.Maximum.ToString();
            if (trackBarColors2.Value != imageProcessor.RemovedColors)
            {
                trackBarColors2.Value = imageProcessor.RemovedColors;
            }
            // The text box always shows the slider value that results after the range change.
            textBoxColorTarget.Text = trackBarColors2.Value.ToString();

            // The label is rebuilt from the final slider value.
            SetColorTargetLabel();
        }

        /// <summary>
        /// Keeps the label text up to and including the last ':' and appends the slider value. For
        /// example, "Colors: 32" becomes "Colors: 64". With no ':' the prefix is empty.
        /// </summary>
        private void SetColorTargetLabel() {
            string str = labelColorTarget.Text;
            // Any text after the last colon, including the previous number, is dropped before the
            // new value is appended.
            str = str.Substring(0, str.LastIndexOf(':')+1);
            labelColorTarget.Text = str + " " + trackBarColors2.Value;
        }

        /// <summary>
        /// This is the fast path. It rewrites the count text in place when the set of colours is
        /// unchanged. It returns false, forcing a full rebuild, when the item count differs or an
        /// item's colour is neither in the histogram nor among the added colours.
        /// </summary>
        private bool UpdateColorListCounts() {
            // Before the first build there are no items to update, so the caller rebuilds.
            if (itemCache == null)
                return false;

            // Added colours already present in the histogram have no separate item, so only the
            // others count towards the expected size.
            int addedColorCount = 0;
            foreach(Color color in addedColors){
                // Only added colours the histogram lacks have an item of their own and count
                // towards the expected size.
                if(!imageProcessor.TargetHistogram.ContainsKey(color))
                    ++addedColorCount;
            }

            // Example: 40 histogram colours and 2 added colours missing from it need exactly 42
            // items, or the list is rebuilt.
            if (imageProcessor.TargetHistogram.Count + addedColorCount != itemCache.Count)
                return false;

            int count;
            string countStr;

            int found = 0, addedColorFound = 0;
            foreach (ListViewItem item in itemCache.Keys) {
                count = 0;
                // The histogram's TryGetValue fills count by ref and reports whether the colour is
                // present.
                if (!imageProcessor.TargetHistogram.TryGetValue(item.BackColor, ref count))
                {
                    // An added colour missing from the histogram keeps a count of 0.
                    if (addedColors.Contains(item.BackColor)) {
                        count = 0;
                        ++addedColorFound;
                    }
                    else
                        return false; // Not found so can't update
                }
                else
                    ++found; 

                countStr = count.ToString();
                // The text is written only when it changes.
                if (item.SubItems[0].Text != countStr)
                    item.SubItems[0].Text = countStr;
            }

            // Both tallies must match. Otherwise a histogram colour may be without an item, and
            // the caller must rebuild.
            if (found == imageProcessor.TargetHistogram.Count && addedColorFound == addedColorCount)
            {
                // The items are changed in place, so a repaint is enough to show the new counts.
                listView1.Invalidate();
                return true;                
            }

            return false;
        }

        /// <summary>
        /// The list asks for items before any cache exists, and that first request builds it.
        /// </summary>
        private void listView1_CacheVirtualItems(object sender, CacheVirtualItemsEventArgs e)
        {
            if(itemCache == null)
                UpdateColorList(true);
        }

        /// <summary>
        /// The index is a position in itemCache. VirtualListSize was set from the same count, so it
        /// stays in range.
        /// </summary>
        private void listView1_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            e.Item = itemCache.Keys[e.ItemIndex];
        }


        /// <summary>
        /// The SortedList serves as an ordered set of list items, and its int value is always 0.
        /// Its order comes from MyComparer, and RetrieveVirtualItem reads items by position, so
        /// list index and sort position are the same.
        /// </summary>
        SortedList<ListViewItem, int> itemCache;

        /// <summary>
        /// Without manualUpdate the 10000-colour limit in the overload below applies.
        /// </summary>
        private void UpdateColorList(bool force)
        {
            UpdateColorList(force, false);
        }

        private void UpdateColorList(bool force, bool manualUpdate)
        {
            // force skips the in-place count path and always rebuilds, which also picks up a new
            // sort order.
            if (!force && UpdateColorListCounts())
                return;

            // With more than 10000 colours the list stays empty and disabled unless the update
            // button asked for it. An empty, non-null cache is kept so that code reading
            // itemCache.Keys still works.
            if (imageProcessor.TargetHistogram.Count > 10000 && !manualUpdate) {
                // Don't update list if its too large for performance reasons

                itemCache = new SortedList<ListViewItem, int>(0, new MyComparer(colorOrder));
                // A virtual size of 0 stops the list from asking RetrieveVirtualItem for items.
                listView1.VirtualListSize = 0;
                listView1.Invalidate();
                // The list stays disabled until buttonUpdateColorlist_Click asks for a forced
                // build.
                listView1.Enabled = false;
                buttonUpdateColorlist.Visible = true;
                labelUpdateColorList.Visible = true;
                return;
            }
            // Any path that gets past the limit re-enables the list and hides the prompt.
            listView1.Enabled = true;
            buttonUpdateColorlist.Visible = false;
            labelUpdateColorList.Visible = false;

            // Details view is what lets listView1_DrawSubItem draw each column's text.
            listView1.View = View.Details;

            // The capacity is preset to the histogram size. The comparer fixes the order for the
            // whole rebuild.
            itemCache = new SortedList<ListViewItem, int>(imageProcessor.TargetHistogram.Count, new MyComparer(colorOrder));
            
            foreach (KeyValuePair<Color, int> pair in imageProcessor.TargetHistogram)
            {
                // Without a palette the second column stays empty.
                string textContent = "";

                if (imageProcessor.CustomColorPalette != null) {
                    // In palette mode the second column and the tooltip show the palette's text
                    // for the colour.
                    textContent = imageProcessor.CustomColorPalette.GetTextAndName(pair.Key);
                }

                // An item for each color
                ListViewItem item = new ListViewItem(new string[]{
                    pair.Value.ToString(),
                    textContent
                });

                // Set background color of each item
                item.BackColor = pair.Key;

                // Change text color to white if background is darker
                if (item.BackColor.GetBrightness() < 0.4)
                    item.ForeColor = Color.White;

                item.ToolTipText = textContent;
                // The checked state is restored from selectedColors so that the selection survives
                // a rebuild.
                item.Checked = selectedColors.Contains(item.BackColor.ToArgb());

                // The value is a placeholder, and only the key's place in the order matters.
                itemCache.Add(item, 0);
            }
            // User-added colours follow with a count of 0. They use GetText, not GetTextAndName.
            foreach (Color color in addedColors) {

                string textContent = "";

                if (imageProcessor.CustomColorPalette != null) {
                    textContent = imageProcessor.CustomColorPalette.GetText(color);
                }

                // An item for each color
                ListViewItem item = new ListViewItem(new string[]{
                    "0",
                    textContent
                });

                // Set background color of each item
                item.BackColor = color;

                // Change text color to white if background is darker
                if (item.BackColor.GetBrightness() < 0.4)
                    item.ForeColor = Color.White;

                // As with the histogram items, the check comes from selectedColors.
                item.Checked = selectedColors.Contains(item.BackColor.ToArgb());

                // ContainsKey goes through MyComparer. An added colour that has since appeared in
                // the histogram is listed only once.
                if (!itemCache.ContainsKey(item)) {
                    itemCache.Add(item, 0);
                }
            }

            // This count bounds the indices the list may request from RetrieveVirtualItem.
            listView1.VirtualListSize = itemCache.Keys.Count;
            // The whole list is repainted, since every position may now hold a different item.
            listView1.Invalidate();
        }

        #endregion

        #region Color list events

        /// <summary>
        /// Called by the track bar and by trackBarColors2_ValueChanged with this as sender. The
        /// text box is synced only for the bar itself, and the processor is updated only while
        /// TargetDepthColors is at most MaxReduceColors.
        /// </summary>
        private void trackBarColors2_Scroll(object sender, EventArgs e)
        {
            // When called from trackBarColors2_ValueChanged, sender is the form and that handler
            // has already written the text.
            if (sender == trackBarColors2)
                if(textBoxColorTarget.Text != trackBarColors2.Value.ToString())
                    textBoxColorTarget.Text = trackBarColors2.Value.ToString();

            // The label changes only when the slider holds a value the processor does not have
            // yet.
            if(trackBarColors2.Value!=imageProcessor.RemovedColors)
                SetColorTargetLabel();

            // Above the limit the slider still moves, but the processor keeps its count.
            if (imageProcessor.TargetDepthColors <= MaxReduceColors)
            {
                int val = trackBarColors2.Value;
                if (val != imageProcessor.RemovedColors)
                {
                    // The wait cursor covers the assignment below, which is what changes the
                    // target.
                    Cursor = Cursors.WaitCursor;
                    imageProcessor.RemovedColors = val;
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Preset index maps to a palette index and a colour count. Math.Min caps the count at the
        /// slider maximum because TrackBar.Value throws outside Minimum..Maximum.
        /// </summary>
        private void comboBoxColorPresets_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The palette is set before the slider, so each Math.Min cap below uses the Maximum
            // left after the palette change.
            switch(comboBoxColorPresets.SelectedIndex)
            {
                case 0:
                    // Index 0 returns to 256-colour depth with the slider at its Maximum.
                    comboBoxPalette.SelectedIndex = 0; // No reduction
                    trackBarColors2.Value = trackBarColors2.Maximum;
                    break;
                case 1: 
                    comboBoxPalette.SelectedIndex = 2;
                    // Example: if the palette change leaves Maximum at 40, the slider gets 40
                    // instead of 64.
                    trackBarColors2.Value = Math.Min(64, trackBarColors2.Maximum); // 64 colors
                    break;
                case 2:
                    comboBoxPalette.SelectedIndex = 3;
                    trackBarColors2.Value = Math.Min(32, trackBarColors2.Maximum);// 32 colors
                    break;
                case 3:
                    comboBoxPalette.SelectedIndex = 3;
                    trackBarColors2.Value = Math.Min(16, trackBarColors2.Maximum);// 16 colors
                    break;
                case 4:
                    comboBoxPalette.SelectedIndex = 4;
                    // Index 4 selects the DMC palette entry with up to 32 colours.
                    trackBarColors2.Value = Math.Min(32, trackBarColors2.Maximum);// DMC
                    break;
            }
            // This is applied even when the slider already held the value, since ValueChanged is
            // not raised then.
            imageProcessor.RemovedColors = trackBarColors2.Value;
        }

        /// <summary>
        /// Reads dmc.txt beside the executable. If loading fails, a message is shown and an unnamed
        /// palette is returned.
        /// </summary>
        private CustomPalette LoadDMC() {
            // On failure the caller still gets a usable palette object, just without the name.
            CustomPalette palette = new CustomPalette();

            try {
                // StartupPath is the executable's folder, and the file name is joined with a
                // backslash.
                string filename = Application.StartupPath + @"\dmc.txt";
                if (!palette.Load(filename)) {
                    MessageBox.Show("Failed to load DMC palette");
                }
                else {
                    // Only a successful load gets the name.
                    palette.PaletteName = "DMC";
                }
            }
            catch (Exception) {
            }
            // Exceptions from Load are swallowed, so this line is reached in every case.
            return palette;
        }

        /// <summary>
        /// Indices 0-3 are fixed depths of 256, 32, 16 and 8. Index 4 is DMC, and indices from 5 on
        /// are user palettes appended by LoadPalettes. A negative count marks palette mode.
        /// </summary>
        private void comboBoxPalette_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selection there is nothing to apply.
            if (comboBoxPalette.SelectedIndex < 0)
                return;

            // Positive values are colour depths. The negative values only choose between the two
            // palette paths below and are never passed on as a depth.
            int colors = 0;
            switch (comboBoxPalette.SelectedIndex)
            {
                case 0:
                    colors = 256;
                    break;
                case 1:
                    colors = 32;
                    break;
                case 2:
                    colors = 16;
                    break;
                case 3:
                    colors = 8;
                    break;
                case 4:
                    colors = -1; // DMC
                    break;
                default:
                    colors = -2; // User 
                    break;
            }
            if (colors < 0)
            {
                Cursor = Cursors.WaitCursor;
                // This fresh palette is what the DMC path loads into.
                CustomPalette customPalette = new CustomPalette();

                try {

                    if (colors == -1) {
                        // DMC
                        string pathname = Application.StartupPath + @"\dmc.txt";
                        // If the DMC load fails, the processor keeps its previous palette and
                        // depth.
                        if (!customPalette.Load(pathname)) {
                            MessageBox.Show("Failed to load DMC palette");
                            Cursor = Cursors.Default;
                            return;
                        }
                    }
                    else {
                        // User 
                        foreach (CustomPalette palette in this.customPalettes) {
                            // User palettes are matched by name, and the first match wins. If no
                            // name matches, the empty CustomPalette created above is used.
                            if (palette.PaletteName == comboBoxPalette.SelectedItem.ToString()) {
                                customPalette = palette;
                                break;
                            }
                        }
                    }
                    // The palette is set before the depth, so the recompute triggered below uses
                    // it.
                    imageProcessor.CustomColorPalette = customPalette;
                    // Palette mode runs at depth 0. If the depth is already 0, it is not assigned
                    // again and the image is refreshed explicitly instead.
                    if (imageProcessor.TargetDepth != 0)
                            imageProcessor.TargetDepth = 0;
                    else
                        imageProcessor.UpdateTargetImage();                    
                }
                catch (Exception ex) {
                    // Any exception from loading or recomputing is shown as a message, and the
                    // cursor is still restored.
                    MessageBox.Show(ex.Message);
                }
                Cursor = Cursors.Default;
                return;
            }
            // Fixed-depth choices clear any palette before the depth changes.
            imageProcessor.CustomColorPalette = null;

            // An equal depth is not assigned again, so nothing is recomputed.
            if (imageProcessor.TargetDepth != colors)
            {
                Cursor = Cursors.WaitCursor;
                imageProcessor.TargetDepth = colors;
                Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Applies the slider count directly, but refuses when the current depth allows more than
        /// 3000 colours and moves focus to the palette choice.
        /// </summary>
        private void buttonRemove_Click(object sender, EventArgs e)
        {
            if (imageProcessor.TargetDepthColors > 3000)
            {
                MessageBox.Show(RyijyApp.Properties.Resources.ErrorTooLargePalette);
                comboBoxPalette.Focus();
                return;                
            }

            int val = trackBarColors2.Value;
            if (val != imageProcessor.RemovedColors)
            {
                Cursor = Cursors.WaitCursor;
                imageProcessor.RemovedColors = val;
                Cursor = Cursors.Default;
            }
        }

        #endregion


        #region Tabs

        /// <summary>
        /// The close button and the File menu's exit item both end here.
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion

        #region User selected colors
        private void buttonUserReplace_Click(object sender, EventArgs e)
        {
            // With no selected colours there is nothing to replace.
            if (selectedColors.Count == 0)
                return;

            Color target;
            // selCol holds the same colours as selectedColors, as Color values for RemapColors.
            List<Color> selCol = new List<Color>();
            
            int[] customColors = new int[selectedColors.Count];
            int index = 0;
            foreach (int val in selectedColors) {
                Color c = Color.FromArgb(val);
                selCol.Add(c);
                // ColorDialog.CustomColors takes Win32 COLORREF values laid out as 0x00BBGGRR, so
                // red and blue swap places and alpha is zeroed. For example, pure red FFFF0000
                // becomes 0x000000FF.
                customColors[index] = Color.FromArgb(0,c.B,c.G,c.R).ToArgb(); // To make color dialog understand right
                ++index;
            }

            // Show color picker
            if (imageProcessor.CustomColorPalette != null) {
                ColorForm cf = new ColorForm();
                cf.ColorPalette = imageProcessor.CustomColorPalette;
                if (cf.ShowDialog() != DialogResult.OK)         
                    return;
                target = cf.SelectedColor;
            }
            else {
                // The selected colours are offered as the dialog's custom colours.
                colorDialog1.CustomColors = customColors;

                if (colorDialog1.ShowDialog() != DialogResult.OK)
                    return;
                Color col = colorDialog1.Color;
                // Rebuilding from R, G and B gives an opaque colour without a known-color name.
                // Color equality compares names too, so this lets it match histogram colours by
                // value.
                target = Color.FromArgb(col.R, col.G, col.B);
            }
            // Every selected colour becomes target. selectedColors is kept here, unlike in
            // buttonCombineColors_Click.
            recolorer.RemapColors(selCol, target);
        }

        /// <summary>
        /// Drops user-added colours and reverts all recolouring edits.
        /// </summary>
        private void buttonUserReset_Click(object sender, EventArgs e)
        {
            // The cursor shows waiting while the revert runs.
            Cursor = Cursors.WaitCursor;
            // Added colours also leave the selection, because their items disappear with them.
            foreach (Color color in addedColors)
                selectedColors.Remove(color.ToArgb());
            addedColors.Clear();            
            recolorer.Revert();
            Cursor = Cursors.Default;
        }


        #endregion


        private void buttonNext_Click(object sender, EventArgs e)
        {
            // Changing the index raises tabControl1_SelectedIndexChanged, which also manages the
            // button. This handler checks again after the move.
            if (tabControl1.SelectedIndex < tabControl1.TabCount - 1)
                tabControl1.SelectedIndex += 1;

            if (tabControl1.SelectedIndex == tabControl1.TabCount - 1)
                buttonNext.Enabled = false;
        }

        private void tabPage2_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Print image
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        private void buttonPrint_Click(object sender, EventArgs e)
        {
            // The printed colour list is sorted by hue and then ARGB, regardless of the list view
            // order.
            if (imageProcessor.TargetImage == null)
                return;
            
            // The print form receives the processor's current target bitmap.
            PrintForm pf = new PrintForm(imageProcessor.TargetImage);
            
            // The colours come from the histogram, so they are exactly the colours in the target
            // image.
            List<Color> printColorsList = imageProcessor.TargetHistogram.GetColors();
            
            // Order colors
            printColorsList.Sort(new ColorComparer());

           
            pf.Colors = printColorsList;
            // This is null outside palette mode.
            pf.ColorPalette = imageProcessor.CustomColorPalette;
            pf.ShowDialog();
            
        }

        /// <summary>
        /// Orders list items by the chosen key with a 0.001 tolerance and breaks ties by ARGB
        /// value. Items with distinct ARGB values therefore never compare equal, and SortedList.Add
        /// only throws on duplicate keys.
        /// </summary>
        private class MyComparer : IComparer<ListViewItem>
        {
            /// <summary>
            /// The ordering is fixed for the life of the comparer, and a new one is made on each
            /// rebuild.
            /// </summary>
            private ColorOrdering mode;
            public MyComparer(ColorOrdering orderingMode) {
                mode = orderingMode;
            }

            public int Compare(ListViewItem x, ListViewItem y)
            {
                float x1, y1;

                switch (mode) {
                    // GetHue returns 0 for greys, black and white, so they sort among the reds and
                    // are then ordered by ARGB.
                    case ColorOrdering.SortByColor:
                        x1 = x.BackColor.GetHue();
                        y1 = y.BackColor.GetHue();
                        // Example: hues 120.0004 and 120.0009 differ by less than 0.001, so the
                        // ARGB tie-break decides.
                        if (Math.Abs(x1 - y1) > 0.001) {
                            if (x1 < y1)
                                return -1;
                            else if (x1 > y1)
                                return 1;
                        }
                        break;
                    case ColorOrdering.SortByBrightness:
                        x1 = x.BackColor.GetBrightness();
                        y1 = y.BackColor.GetBrightness();
                        if (Math.Abs(x1 - y1) > 0.001) {
                            if (x1 < y1)
                                return -1;
                            else if (x1 > y1)
                                return 1;
                        }
                        break;
                    case ColorOrdering.SortBySaturation:
                        x1 = x.BackColor.GetSaturation();
                        y1 = y.BackColor.GetSaturation();
                        if (Math.Abs(x1 - y1) > 0.001) {
                            if (x1 < y1)
                                return -1;
                            else if (x1 > y1)
                                return 1;
                        }
                        break;
                    // Count is parsed from the item text, which UpdateColorListCounts can rewrite.
                    // If the text does not parse, the order falls back to ARGB.
                    case ColorOrdering.SortByCount:
                        try {
                            // ListViewItem.Text is the first column, which holds the pixel count.
                            int i1 = Convert.ToInt32(x.Text);
                            int i2 = Convert.ToInt32(y.Text);
                            if (i1 < i2)
                                return -1;
                            else if (i1 > i2)
                                return 1;
                        }
                        catch (Exception) { }
                        break;
                }

                // Otherwise equal, sort by color value
                if (x.BackColor.ToArgb() < y.BackColor.ToArgb())
                    return -1;
                else if (x.BackColor.ToArgb() > y.BackColor.ToArgb())
                    return 1;
                else
                    return 0;                                
            }
        }

        /// <summary>
        /// Hue is in degrees, and hues within 0.01 count as equal before the ARGB tie-break.
        /// </summary>
        private class ColorComparer : IComparer<Color>
        {
            public int Compare(Color x, Color y)
            {
                // Sort by hue
                float x1 = x.GetHue();
                float y1 = y.GetHue();
                // Example: hues 200.004 and 200.009 count as equal, so the lower ARGB value comes
                // first.
                if (Math.Abs(x1 - y1) > 0.01) {
                    if (x1 < y1)
                        return -1;
                    else if (x1 > y1)
                        return 1;
                }

                // hue same, sort by color value
                if (x.ToArgb() < y.ToArgb())
                    return -1;
                else if (x.ToArgb() > y.ToArgb())
                    return 1;
                else
                    return 0;
            }
        }

        private void tabPage1_Click(object sender, EventArgs e)
        {

        }



      
        

        #region User selected colors
        /// <summary>
        /// The new colour is the pixel-count weighted mean of the selected colours. For example, 3
        /// px of (200,0,0) and 1 px of (0,0,100) give (150,0,25). Colours missing from the
        /// histogram add no weight but are still remapped.
        /// </summary>
        private void buttonCombineColors_Click(object sender, EventArgs e)
        {
            if (selectedColors.Count == 0)
                return;

            // selCol collects every selected colour for the remap, whether or not it adds weight
            // to the mean.
            List<Color> selCol = new List<Color>();
            int r = 0, g = 0, b = 0;
            float count = 0;

            foreach (int val in selectedColors) {
                Color c = Color.FromArgb(val);
                int targetCount = 0;
                // Only colours present in the histogram add their pixels. Each channel is weighted
                // by that colour's count.
                if (imageProcessor.TargetHistogram.TryGetValue(c, ref targetCount)) {
                    r += targetCount * c.R;
                    g += targetCount * c.G;
                    b += targetCount * c.B;
                    count += targetCount;
                }
                // Colours absent from the histogram, such as added colours, still join the remap.
                selCol.Add(c);
            }

            // With no counted pixels the sums are 0. A divisor of 1 then yields black instead of
            // dividing by zero.
            if (count < 1)
                count = 1;

            // Convert.ToInt32 rounds each mean to nearest with halves to even. Example: 3 px of
            // red 201 and 1 px of red 0 give 603 / 4 = 150.75, which becomes 151.
            Color target = Color.FromArgb(Convert.ToInt32(r / count), Convert.ToInt32(g / count), Convert.ToInt32(b / count));

            // The selection is cleared before the remap so that the merged colours are not left
            // selected.
            selectedColors.Clear();
            // The rows repaint with their markers, although the items' Checked state is only reset
            // at the next rebuild.
            listView1.Invalidate();

            Cursor = Cursors.WaitCursor;
            
            if (imageProcessor.CustomColorPalette != null)
            {
                // In palette mode the mean is snapped to a palette colour.
                target = imageProcessor.CustomColorPalette.FindMatch(target);
            }
            // All selected colours become the single target.
            recolorer.RemapColors(selCol, target);
            Cursor = Cursors.Default;
        }
        #endregion

        /// <summary>
        /// Crop values are percentages per side of croppedImage, so repeated crops compound.
        /// loadedImage is left intact for buttonNoCrop. Example: width 400 with left 10 and right
        /// 20 takes source x 40..320 into a 280 px wide image.
        /// </summary>
        private void buttonCrop_Click(object sender, EventArgs e)
        {
            // Before any image is opened there is nothing to crop.
            if (croppedImage == null)
                return;

            // The Validating handler limits each side to 0..99 when the user edits it. The clamps
            // below cover values above 100.
            int cropUp = Convert.ToInt32(textBoxCropUp.Text);
            int cropDown = Convert.ToInt32(textBoxCropDown.Text);
            int cropLeft = Convert.ToInt32(textBoxCropLeft.Text);
            int cropRight = Convert.ToInt32(textBoxCropRight.Text);

            if (cropUp > 100)
                cropUp = 100;
            if (cropDown > 100)
                cropDown = 100;
            if (cropLeft > 100)
                cropLeft = 100;
            if (cropRight > 100)
                cropRight = 100;
            
            // Avoid division by zero
            if (cropUp + cropDown >= 100) {
                // When opposite sides together reach 100, they are forced to 50 and 49, leaving 1%
                // of the image.
                cropUp = 50;
                // Example: up 60 and down 45 sum to 105 and become 50 and 49. For height 200 this
                // keeps rows 100 to 102, a bitmap 2 px high.
                cropDown = 49;
            }
            if (cropLeft + cropRight >= 100) {
                cropLeft = 50;
                cropRight = 49;
            }
            
            int width = croppedImage.Width;
            int height = croppedImage.Height;
            // Integer division truncates each edge towards zero.
            Rectangle canvasRect = Rectangle.FromLTRB(
                cropLeft * width / 100, 
                cropUp * height / 100, 
                (100-cropRight) * width / 100, 
                (100-cropDown) * height / 100);


            
            // The new size is computed from the percentages with the same truncation, so it
            // matches the source rectangle in the usual case.
            Bitmap newImg = new Bitmap(width * (100-cropLeft-cropRight) / 100, 
                height * (100 - cropUp - cropDown) / 100,
                PixelFormat.Format32bppArgb);
            // DrawImage with a source rectangle draws at physical size. Matching the resolution
            // keeps each source pixel at one target pixel.
            newImg.SetResolution(loadedImage.HorizontalResolution, loadedImage.VerticalResolution);
            
            using (Graphics canvas = Graphics.FromImage(newImg))
            {
                // The source rectangle is copied to the top-left corner of the new bitmap.
                canvas.DrawImage(croppedImage, 0, 0, 
                    canvasRect, 
                    GraphicsUnit.Pixel);
            }
            // From here on, the next crop cuts this new bitmap, not the loaded one.
            croppedImage = newImg;

            Cursor = Cursors.WaitCursor;
            textBoxCropDown.Text = "0";
            textBoxCropLeft.Text = "0";                
            textBoxCropRight.Text = "0";
            textBoxCropUp.Text = "0";

            // Palette, preset and slider return to no reduction, as after a resize.
            comboBoxPalette.SelectedIndex = 0;
            comboBoxColorPresets.SelectedIndex = 0;
            trackBarColors2.Value = trackBarColors2.Maximum;
            // The presets and slider are reset before the new image reaches the processor, and the
            // size boxes then show the cropped size.
            imageProcessor.OriginalImage = croppedImage;

            // An empty rectangle clears the cue from the canvas.
            drawingCanvas1.CropCue.CropRect = Rectangle.FromLTRB(0, 0, 0, 0);

            // Only the size boxes change here. Their change handlers start no resize.
            textBoxHeight.Text = croppedImage.Height.ToString();
            textBoxWidth.Text = croppedImage.Width.ToString();

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Discards all crops and returns to the loaded image.
        /// </summary>
        private void buttonNoCrop_Click(object sender, EventArgs e)
        {
            if (loadedImage == null)
                return;

            // The crop boxes go back to 0.
            textBoxCropDown.Text = "0";
            textBoxCropLeft.Text = "0";
            textBoxCropRight.Text = "0";
            textBoxCropUp.Text = "0";

            comboBoxPalette.SelectedIndex = 0;
            comboBoxColorPresets.SelectedIndex = 0;
            trackBarColors2.Value = trackBarColors2.Maximum;
            // The processor starts over from the uncropped pixels.
            imageProcessor.OriginalImage = loadedImage;

            // Later crops start from the whole image again.
            croppedImage = loadedImage;
            drawingCanvas1.CropCue.CropRect = Rectangle.FromLTRB(0, 0, 0, 0);
            textBoxHeight.Text = loadedImage.Height.ToString();
            textBoxWidth.Text = loadedImage.Width.ToString();
        }

        private void textBoxCropUp_Leave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each side accepts 0..99. Cancel keeps focus in the box until the value is valid.
        /// </summary>
        private void textBoxCropUp_Validating(object sender, CancelEventArgs e)
        {
            // One handler serves all four crop boxes, so the box comes from sender.
            TextBox tb = (TextBox)sender;
            int val = 0;

            try
            {
                val = Convert.ToInt32(tb.Text);

                // A single side cannot reach 100, so one side alone never removes the whole image.
                if (val < 0 || val >= 100)
                {
                    e.Cancel = true;

                    errorProvider1.SetError(tb, RyijyApp.Properties.Resources.ErrorCropNotValid1);
                    return;
                }
                // ErrorProvider.Clear removes marks from every control, including the size boxes.
                errorProvider1.Clear();

                // Cue in canvas
                UpdateCropCues();

            }
            catch (Exception)
            {
                // Non-numeric or empty text is refused the same way and keeps focus in the box.
                e.Cancel = true;
                errorProvider1.SetError(tb, RyijyApp.Properties.Resources.ErrorCropNotValid1);
            }
        }

        /// <summary>
        /// Steps colorOrder forward through the orderings. After SortBySaturation it wraps to
        /// SortByCount, not to SortByColor, then rebuilds.
        /// </summary>
        private void buttonSortColors_Click(object sender, EventArgs e)
        {
            if (colorOrder < ColorOrdering.SortBySaturation)
                colorOrder = colorOrder + 1;
            else
                colorOrder = ColorOrdering.SortByCount;
            UpdateColorList(true);
        }

        private void comboBoxSortColors_SelectedIndexChanged(object sender, EventArgs e) {
            colorOrder = (ColorOrdering)comboBoxSortColors.SelectedIndex;
            // force is needed, because the in-place count path would keep the old order.
            UpdateColorList(true);
        }

        #region List view color selections
        /// <summary>
        /// Clicking a row toggles its check. selectedColors is re-sorted after the Add for the
        /// BinarySearch in Picker_OnClicked.
        /// </summary>
        private void listView1_MouseClick(object sender, MouseEventArgs e)
        {
            // Every click on a row toggles it. The marker is drawn by hand and is not a real
            // checkbox.
            ListViewHitTestInfo hit = listView1.HitTest(e.Location);
            
            if (hit.Item != null) {
                hit.Item.Checked = !hit.Item.Checked;
                // Update selected items
                if (hit.Item.Checked) {
                    // This Add is followed by the Sort below, so selectedColors stays sorted.
                    selectedColors.Add(hit.Item.BackColor.ToArgb());
                }
                else {
                    selectedColors.Remove(hit.Item.BackColor.ToArgb());
                }

                // Virtual items need an explicit repaint for the marker to change.
                listView1.RedrawItems(hit.Item.Index, hit.Item.Index, true);
                selectedColors.Sort();
            }
        }

        #endregion


        /// <summary>
        /// Wired to buttonColorBack. The button is enabled only while recolorer.CanUndo is true.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;            
            recolorer.Undo();
            Cursor = Cursors.Default;
        }
    

        /// <summary>
        /// Clicking the info label before any image is loaded opens the file dialog.
        /// </summary>
        private void labelKuva_Click(object sender, EventArgs e)
        {
            if(loadedImage == null)
                buttonLoad_Click(sender, e);
        }

        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {

        }




        #region Drawing events

        /// <summary>
        /// tools has no entry for None, so the guard avoids a failed lookup.
        /// </summary>
        private void drawingCanvas1_MouseClick(object sender, MouseEventArgs e)
        {
            if (currentTool != DrawingToolType.None) {
                tools[currentTool].Clicked(sender, e);
            }
        }

        #endregion

        /// <summary>
        /// Pen mode keeps only the first checked item in list order as the paint colour and
        /// unchecks the rest. Pick mode leaves the selection alone.
        /// </summary>
        private void checkBoxDraw_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking Draw always selects the picker, never None.
            currentTool = checkBoxDraw.Checked ? DrawingToolType.Pen : DrawingToolType.Pick;

            if (currentTool == DrawingToolType.Pen) {
                // Select first selected color from list if manually selected some other ones
                selectedColors.Clear();
                
                bool first = true;
                // itemCache.Keys is in display order, so the first checked item is the topmost
                // checked row.
                foreach (ListViewItem item in itemCache.Keys) {
                    if (item.Checked) {
                        if (first) {
                            selectedColors.Add(item.BackColor.ToArgb());
                            first = false;
                            item.EnsureVisible();
                        }
                        else {
                            item.Checked = false;
                        }
                    }
                }
            }
            // Both Pen and Pick are in tools, so this lookup always succeeds.
            drawingCanvas1.PictureCursor = tools[currentTool].Cursor;
            listView1.Invalidate();
        }

        /// <summary>
        /// Adds a colour that the image does not contain yet, so it can be selected as a target.
        /// </summary>
        private void buttonAddColor_Click(object sender, EventArgs e)
        {
            Color c;
            if (imageProcessor.CustomColorPalette != null)
            {
                ColorForm cf = new ColorForm();
                cf.ColorPalette = imageProcessor.CustomColorPalette;
                if (cf.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                c = cf.SelectedColor;
            }
            else
            {                
                if (colorDialog1.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                Color col = colorDialog1.Color;
                // As in buttonUserReplace_Click, the colour is rebuilt from R, G and B to compare
                // by value with histogram colours.
                c = Color.FromArgb(col.R, col.G, col.B);
            }
            // A colour already listed or in the histogram is ignored. New ones are shown with a
            // count of 0.
            if (!addedColors.Contains(c) && !imageProcessor.TargetHistogram.ContainsKey(c))
            {
                addedColors.Add(c);
                // The new added colour makes the in-place count check fail, so this call ends in a
                // full rebuild.
                UpdateColorList(false);
            }
        }



        #region Drawing events

        /// <summary>
        /// The pen paints from the press, and the picker ignores it.
        /// </summary>
        private void drawingCanvas1_MouseDown(object sender, MouseEventArgs e)
        {
            if (currentTool != DrawingToolType.None)
            {
                tools[currentTool].Down(sender, e);
            }
        }

        /// <summary>
        /// Move events reach the current tool even with no button pressed.
        /// </summary>
        private void drawingCanvas1_MouseMove(object sender, MouseEventArgs e)
        {
            if (currentTool != DrawingToolType.None)
            {
                tools[currentTool].Moved(sender, e);
            }
        }

        /// <summary>
        /// Releases go to the current tool as well.
        /// </summary>
        private void drawingCanvas1_MouseUp(object sender, MouseEventArgs e)
        {
            if (currentTool != DrawingToolType.None)
            {
                tools[currentTool].Up(sender, e);
            }
        }

        #endregion

        private void toolStripDropDownButton1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Tag holds the zoom percentage as text and is divided by 100, so "50" gives 0.5. A bad
        /// Tag, or a non-menu item in the dropdown making the cast fail, lands in the catch and
        /// leaves zoom and checks unchanged.
        /// </summary>
        private void fitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Every zoom item shares this handler, and the zoom value comes from its Tag.
            ToolStripMenuItem i = sender as ToolStripMenuItem;
            if (i != null && i.Tag != null)
            {
                try
                {
                    int index = Convert.ToInt32(i.Tag);
                    drawingCanvas1.Zoom = index / 100f;

                    // Just one menu item is checked
                    foreach (ToolStripMenuItem item in this.toolStripDropDownButton2.DropDownItems)
                    {
                        item.Checked = false;
                    }
                    // The clicked item is checked after all the others are cleared.
                    i.Checked = true;
                }
                catch (Exception) { }
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox1 about = new AboutBox1();
            // The about box is modal.
            about.ShowDialog();
        }

        private void contentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void userManualToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HelpForm help = new HelpForm();
            // The help form is modeless, and each click opens a new one.
            help.Show();
        }

        /// <summary>
        /// The picker is the default tool on first entry to the editing tab.
        /// </summary>
        private void tabPage3_Enter(object sender, EventArgs e)
        {
            // Pick is set only when no tool is chosen, so an earlier Pen choice survives
            // re-entering the tab.
            if (currentTool == DrawingToolType.None) {
                // Default drawing mode is color picker
                currentTool = DrawingToolType.Pick;
            }
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Next is usable on every tab but the last. Leaving the last tab turns it back on.
            if (tabControl1.SelectedIndex < tabControl1.TabCount - 1)
            {
                if (!buttonNext.Enabled)
                {
                    buttonNext.Enabled = true;
                    return;
                }
            }
            else if (buttonNext.Enabled)
                buttonNext.Enabled = false;
        }

        /// <summary>
        /// The default name is the opened file's name with "_rsd.png" replacing its extension, so
        /// C:\pics\cat.jpg gives cat_rsd.png. A name already containing "_rsd." or having no dot is
        /// kept. The saved format comes from the bitmap itself, not from the chosen extension.
        /// </summary>
        private void Save() {
            // Save target size image if available
            if (imageProcessor.TargetImage == null)
                return;

            // A default name is built only when none is set. The file dialog keeps the last chosen
            // name until a new file is opened.
            if (saveFileDialog1.FileName == null || saveFileDialog1.FileName.Length == 0) {
                string filename = openFileDialog1.FileName;
                // Only a backslash is taken as the path separator here.
                int ind = filename.LastIndexOf('\\');

                if (ind > 0 && filename.Length>ind) {
                    // Remove extra path
                    filename = filename.Substring(ind+1);
                }
                
                if (filename.IndexOf("_rsd.") < 0) {
                    // Append _rsd 
                    int i = filename.LastIndexOf('.');
                    // A name whose only dot is at index 0, or with no dot, is left unchanged.
                    if (i > 0)
                        filename = filename.Substring(0, i) + "_rsd.png";
                }

                saveFileDialog1.FileName = filename;
            }
            if (saveFileDialog1.ShowDialog() == DialogResult.OK) {
                // The file is written only after the dialog is confirmed.
                imageProcessor.TargetImage.Save(saveFileDialog1.FileName);
            }

        }

        /// <summary>
        /// Save and Save As behave the same, and both always show the dialog.
        /// </summary>
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Save();
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Process.Start opens the target with the shell's default handler; on Linux, where Mono
        /// cannot start an address, xdg-open gets it. Only the shown error code is reported, and
        /// other Win32 errors pass silently.
        /// </summary>
        private void OpenWebPage(string target) {
            // The platform check picks xdg-open on Unix, and the shell default handler elsewhere.
            try {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    System.Diagnostics.Process.Start(new ProcessStartInfo("xdg-open", target) { UseShellExecute = false });
                else
                    System.Diagnostics.Process.Start(target);
            }
            catch (System.ComponentModel.Win32Exception os) {
                // If no browser installed
                if (os.ErrorCode == unchecked ((int)0x80004005)) {
                    MessageBox.Show(os.Message);
                }
            }
            catch (Exception ex) {
                // Any other failure is shown as a message.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens the project home page through OpenWebPage.
        /// </summary>
        private void wwwToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string target = "http://project.example/";
            OpenWebPage(target);
        }

        /// <summary>
        /// Opens the project issue list through OpenWebPage.
        /// </summary>
        private void bugToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string target = "http://project.example/issues/list";
            OpenWebPage(target);
        }

        /// <summary>
        /// The language is stored in settings and takes effect only after the restart. Cancel
        /// leaves it unchanged.
        /// </summary>
        private void SetLanguage(string lang) {
            // Cancel leaves both the stored setting and the running language unchanged.
            if (MessageBox.Show(RyijyApp.Properties.Resources.NeedsRestart, RyijyApp.Properties.Resources.MainTitle, MessageBoxButtons.OKCancel) == DialogResult.OK) {
                Settings.Default.Language = lang;
                Settings.Default.Save();
                // Application.Restart shuts this process down and starts a new one, which reads
                // the stored language.
                Application.Restart();
            }
        }
        private void englishToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetLanguage("en");
        }

        private void finnishToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetLanguage("fi");
        }

        #region Color matrix black magic
        /// <summary>
        /// Update color matrix of the current imageprocessor  
        /// </summary>
        private void UpdateColorMatrix()
        {
            // Update automatically after change

            if (trackBarSaturation.Value != 100 || trackBarContrast.Value != 100) {
                // Each slider runs 0..200 and is divided by 100, so 150 gives 1.5. With both
                // sliders at 100 the matrix is cleared, meaning no colour transform.
                imageProcessor.ColorMatrix = MyColorMatrix.GetColorMatrix(((float)trackBarSaturation.Value) / 100, ((float)trackBarContrast.Value) / 100);
            }
            else {
                // A null matrix means the processor applies no colour transform.
                imageProcessor.ColorMatrix = null;
            }
        }

        /// <summary>
        /// Both sliders rebuild the whole matrix from both current values.
        /// </summary>
        private void trackBarContrast_Scroll(object sender, EventArgs e)
        {
            UpdateColorMatrix();
            labelContrastValue.Text = trackBarContrast.Value.ToString();
        }

        /// <summary>
        /// Wired to the saturation slider. It refreshes the matrix and the saturation value label.
        /// </summary>
        private void trackBar2_Scroll(object sender, EventArgs e)
        {
            UpdateColorMatrix();
            labelSaturationValue.Text = trackBarSaturation.Value.ToString();
        }

        #endregion

        /// <summary>
        /// This test sweeps DiversityFactor from 0.0 to 1.0 in 11 steps on a 200x150 copy at depth
        /// 16.
        /// </summary>
        private void colorTestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A separate processor keeps the main image and its settings untouched.
            ImageProcessor ip = new ImageProcessor();
            GalleryForm fm = new GalleryForm();
            // The gallery shows the loaded image first, before the test results.
            fm.AddImage(loadedImage, "Loaded image");
            ip.OriginalImage = loadedImage;
            ip.ResizeImage(200, 150);
            ip.TargetDepth = 16;
            for (int i = 0; i < 11; ++i) {                
                // Example: step 3 sets 0.3. The same RemovedColors is applied at each step, so
                // only the factor changes.
                ip.DiversityFactor = ((double)i/10);
                ip.RemovedColors = 10;
                ip.UpdateTargetImage();
                string str = string.Format("{0}: {1} colors df={2}", i, ip.TargetColors, ip.DiversityFactor);
                fm.AddImage(ip.TargetImage, str);
            }
            fm.Show();
        }

        private void histogramToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void distanceTestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Runs every distance mode of ColorPicker on each listed file at 200x150 and depth 16,
            // and shows the results side by side.
            string[] filenames = new string[] {
@"C:\Users\Public\Pictures\Sample Pictures\Desert Landscape.jpg", 
@"C:\Users\Public\Pictures\Sample Pictures\Frangipani Flowers.jpg", 
@"C:\Users\Public\Pictures\Sample Pictures\Green Sea Turtle.jpg", 
@"C:\Users\Public\Pictures\Sample Pictures\Waterfall.jpg" 
            };
            ImageProcessor ip = new ImageProcessor();
            GalleryForm fm = new GalleryForm();
            foreach (string picfile in filenames)
            {
                // Each listed file is read directly from disk.
                Bitmap sourceImage = (Bitmap)Image.FromFile(picfile);
                fm.AddImage(sourceImage, "fn");
                ip.OriginalImage = sourceImage;
                ip.ResizeImage(200, 150);
                ip.TargetDepth = 16;
                ip.RemovedColors = 16;
                // Every mode starts from the same resized image and count, so only the distance
                // measure differs.
                foreach (ColorPicker.DistanceMode mode in Enum.GetValues(typeof(ColorPicker.DistanceMode)))
                {
                    ip.ColorDistanceMode = mode;
                    ip.UpdateTargetImage();
                    string str = mode.ToString() + " " + ip.TargetColors;
                    fm.AddImage(ip.TargetImage, str);
                }
            }



            // The gallery opens after all files are processed.
            fm.Show();
        }

        /// <summary>
        /// Strips non-digits and puts the caret where the first one was; for example, "1a2" becomes
        /// "12" with the caret at 1. Writing Text re-enters this handler, which then finds nothing
        /// to strip and stops. A non-digit at position 0 leaves the caret at 0.
        /// </summary>
        private void textBoxColorTarget_TextChanged(object sender, EventArgs e)
        {
            // Only accept number input
            string txt = textBoxColorTarget.Text;
            string res = "";
            // firstNotDigitIndex stays 0 until a non-digit is found past position 0, so 0 means
            // both "none found" and "found at the start".
            int firstNotDigitIndex = 0;
            for (int i = 0; i < txt.Length; ++i) {
                if (txt[i] >= '0' && txt[i] <= '9') {
                    res += txt[i];
                }
                else if (firstNotDigitIndex == 0) {
                    firstNotDigitIndex = i;
                }
            }
            if (res != txt) {
                textBoxColorTarget.Text = res;
                // The caret goes where the first removed character was.
                textBoxColorTarget.SelectionStart = firstNotDigitIndex;
            }
        }

        /// <summary>
        /// Enter applies the number and turns 0 into 1. Values outside the slider range make
        /// TrackBar.Value throw, and the catch ignores them.
        /// </summary>
        private void textBoxColorTarget_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Update only when the user finishes writing color number

            if(e.KeyCode == Keys.Return)
            {
                try
                {
                    // Empty or non-numeric text throws here and is ignored by the catch.
                    int val = Convert.ToInt32(textBoxColorTarget.Text);
                    if (val == 0) {
                        val = 1;
                        textBoxColorTarget.Text = val.ToString();
                    }
                    // Setting Value raises trackBarColors2_ValueChanged, which applies the count.
                    trackBarColors2.Value = val;
                }
                catch (Exception)
                {

                }
            }
            else if (e.KeyCode == Keys.Escape)
            {
                // Escape restores the count the processor holds.
                textBoxColorTarget.Text = imageProcessor.RemovedColors.ToString();
            }
        }

        /// <summary>
        /// On leaving, the same 0-to-1 rule applies. Empty, non-numeric or out-of-range text is
        /// replaced by the slider value.
        /// </summary>
        private void textBoxColorTarget_Leave(object sender, EventArgs e)
        {
            try
            {
                // Empty text makes Convert.ToInt32 throw, and the catch puts the slider value
                // back.
                int val = Convert.ToInt32(textBoxColorTarget.Text);
                if (val == 0) {
                    val = 1;
                    textBoxColorTarget.Text = val.ToString();
                }                
                // The value is assigned only when it differs, so leaving the box without a change
                // does not recompute.
                if (trackBarColors2.Value != val)
                    trackBarColors2.Value = val;
            }
            catch(Exception)
            {
                textBoxColorTarget.Text = trackBarColors2.Value.ToString();
            }
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // The test menu is hidden in every run.
            testToolStripMenuItem.Visible = false;

            // The value labels and text box start in step with their sliders' designer values.
            labelContrastValue.Text = trackBarContrast.Value.ToString();
            labelSaturationValue.Text = trackBarSaturation.Value.ToString();
            textBoxColorTarget.Text = trackBarColors2.Value.ToString();

            // User palettes are appended to the palette combo after its built-in entries.
            LoadPalettes();

            // Change buttons to left corners 100% in sidebar, when startup            
            if (buttonLoad.Left < 0) {
                // When the button panel starts with buttonLoad partly off to the left, the
                // splitter is moved to 99% of that edge converted into splitContainer1
                // coordinates.
                Point p = new Point(buttonLoad.Left, buttonLoad.Top);
                // The panel-relative point is converted to screen coordinates and then into
                // splitContainer1's client coordinates.
                splitContainer1.SplitterDistance = Convert.ToInt32(splitContainer1.PointToClient(splitContainer2.PointToScreen(p)).X * 0.99);
            }
        }

        /// <summary>
        /// Standalone builds read *_palette.txt beside the executable. Otherwise palettes are read
        /// from two named version subfolders and from the parent folder of UserAppDataPath, which
        /// is created if missing. Each palette is appended after the five built-in combo entries,
        /// and files that fail to load are skipped.
        /// </summary>
        private void LoadPalettes() {
            // Palette files are found by the pattern *_palette.txt in every location searched.
            string basePath = "";
            List<string> fileNames = new List<string>();

            if (Settings.Default.Standalone)
            {
                basePath = Application.StartupPath;
                fileNames.AddRange(Directory.GetFiles(Application.StartupPath, "*_palette.txt"));
            }
            else
            {
                basePath = Application.UserAppDataPath;
                // Cutting at the last separator gives the parent folder of UserAppDataPath.
                int slash = basePath.LastIndexOf(Path.DirectorySeparatorChar);
                // The two version subfolders below are searched under that parent folder.
                basePath = basePath.Substring(0, slash);

                string path = basePath + @"\1.3.2.0";
                if (Directory.Exists(path)) {
                    fileNames.AddRange(Directory.GetFiles(path, "*_palette.txt"));
                }
                path = basePath + @"\1.3.3.0";
                if (Directory.Exists(path)) {
                    fileNames.AddRange(Directory.GetFiles(path, "*_palette.txt"));
                }

                // The folder is created when missing, so GetFiles finds it.
                if (!Directory.Exists(basePath))
                {
                    Directory.CreateDirectory(basePath);
                }
                fileNames.AddRange(Directory.GetFiles(basePath, "*_palette.txt"));

            }

            foreach (string str in fileNames)
            {                

                try {
                    CustomPalette palette = new CustomPalette();
                    // A palette that fails to load is skipped. Exceptions are swallowed, and the
                    // loop goes on.
                    if (palette.Load(str))
                    {
                        palette.UserPalette = true;
                        customPalettes.Add(palette);
                        // Palettes and combo items are appended together, so combo index 5 plus
                        // the list position names the same palette.
                        comboBoxPalette.Items.Add(palette.PaletteName);
                    }
                }
                catch (Exception) { }
            }            
        }


        /// <summary>
        /// Text always follows the bar. The processor update is skipped when the value equals
        /// TargetColors.
        /// </summary>
        private void trackBarColors2_ValueChanged(object sender, EventArgs e)
        {
            // THIS seems to be the only safest way to update trackbar wait
            textBoxColorTarget.Text = trackBarColors2.Value.ToString();
            // Passing the form as sender tells trackBarColors2_Scroll the text is already synced.
            if (trackBarColors2.Value != imageProcessor.TargetColors)
                trackBarColors2_Scroll(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes to a relative path, so the file lands in the current working directory.
        /// </summary>
        private void dumpColorTreeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Builds a cube picker over the processor's palette histogram in ClippingBiasing mode
            // for the dump.
            ColorLib.CubePicker pickerTest = new ColorLib.CubePicker(imageProcessor.PaletteHistogram, ColorLib.CubePicker.CubeMode.ClippingBiasing);
            ColorLib.CubePicker.DumpVisitor dv = new ColorLib.CubePicker.DumpVisitor();
            pickerTest.Cube.Apply(dv);
            // The writer is disposed on leaving the block, which flushes the file.
            using (StreamWriter writer = new StreamWriter("cubedump2.txt"))
            {
                writer.Write(dv.Dump);
            }
        }

        /// <summary>
        /// The manager edits customPalettes in place. Afterwards the combo entries from index 5 are
        /// rewritten to match and extras are removed. A selected user palette is reset to index 0,
        /// since its index may now name another palette.
        /// </summary>
        private void paletteManaerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PaletteMgrForm mgr = new PaletteMgrForm();
            List<CustomPalette> systemPalettes = new List<CustomPalette>();
            // DMC is loaded again each time and passed as the only system palette.
            systemPalettes.Add(LoadDMC());

            mgr.UserPaletteList = customPalettes;
            mgr.SystemPaletteList = systemPalettes;
            // The dialog is modal, so the combo is updated only after it closes.
            mgr.ShowDialog();

            // Update ui
            const int defaultPalettesLength = 5;
            int customPalettesIndex = defaultPalettesLength;
            // A selected user palette is reset before the entries change under it, which reselects
            // the 256-colour depth.
            if (comboBoxPalette.SelectedIndex >= customPalettesIndex) {
                comboBoxPalette.SelectedIndex = 0;
            }
            foreach (CustomPalette palette in customPalettes) {
                if (comboBoxPalette.Items.Count > customPalettesIndex) {
                    // Existing entries are overwritten in place, and new ones are appended.
                    comboBoxPalette.Items[customPalettesIndex] = palette.PaletteName;
                }
                else {
                    comboBoxPalette.Items.Add(palette.PaletteName);
                }
                ++customPalettesIndex;
            }
            // Remove extra palettes
            while (comboBoxPalette.Items.Count > customPalettesIndex) {
                // Entries past the last palette are removed from the end of the list.
                comboBoxPalette.Items.RemoveAt(customPalettesIndex);
            }
        }

        /// <summary>
        /// Column headers use the system's default drawing even though the list is owner-drawn.
        /// </summary>
        private void listView1_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e) {
            e.DrawDefault = true;
        }

        /// <summary>
        /// The leftmost 8 px are a white strip holding a small box, filled when the item is
        /// checked. The focus rectangle starts after this strip.
        /// </summary>
        private void listView1_DrawItem(object sender, DrawListViewItemEventArgs e) {
    
            // The background is drawn in the item's BackColor, which is the colour the row stands
            // for.
            e.DrawBackground();

            e.Graphics.FillRectangle(Brushes.White, new Rectangle(e.Bounds.X, e.Bounds.Y, 8, e.Bounds.Height));

            if (e.Item.Checked)
            {
                // Example: a row 20 px high gets a 5x10 box starting 5 px down.
                e.Graphics.FillRectangle(Brushes.CornflowerBlue, new Rectangle(e.Bounds.X, e.Bounds.Y + e.Bounds.Height / 4, 5, e.Bounds.Height / 2));
            }
            if ((e.State & ListViewItemStates.Focused) != 0)
            {
                // Draw rectangle around focused item different than CornflowerBlue
                Rectangle rt = e.Bounds;
                if (rt.Width > 8)
                {
                    // Subtracting 9 from the width and 1 from the height keeps the outline inside
                    // the row, because DrawRectangle draws one pixel past its width and height.
                    e.Graphics.DrawRectangle(dotpen, e.Bounds.X + 8, e.Bounds.Y, e.Bounds.Width - 9, e.Bounds.Height - 1);
                }
            }
            
            // Buttonish look for checkbox
            e.Graphics.DrawRectangle(Pens.DarkGray, new Rectangle(e.Bounds.X, e.Bounds.Y + e.Bounds.Height / 4, 5, e.Bounds.Height / 2));

            // In Details view the text is drawn per column by listView1_DrawSubItem.
            if (listView1.View != View.Details)
            {
                e.DrawText(); //Pass single column list               
            }            
        }


        private void listView1_DrawSubItem(object sender, DrawListViewSubItemEventArgs e) {            
            // A new StringFormat is made for each cell and disposed after drawing.
            StringFormat drawFormat = new StringFormat();
            drawFormat.Trimming = StringTrimming.EllipsisCharacter;
            drawFormat.FormatFlags = StringFormatFlags.NoWrap;
            drawFormat.LineAlignment = StringAlignment.Center;

            // Select text brush depending of background color
            Brush brush = e.Item.BackColor.GetBrightness() < 0.4 ? Brushes.White : Brushes.Black;

            Rectangle bounds = e.Bounds;
            // The first column is shifted 8 px to clear the marker strip. The text turns white
            // below brightness 0.4, the same threshold used for ForeColor.
            if (e.ColumnIndex == 0) {
                // Reduce the offset
                bounds.Width = bounds.Width - 8;
                bounds.Offset(8, 0);
            }
            // The form's font is used for every cell.
            e.Graphics.DrawString(e.SubItem.Text, this.Font, brush, bounds, drawFormat);
            drawFormat.Dispose();
        }

        private void listView1_VirtualItemsSelectionRangeChanged(object sender, ListViewVirtualItemsSelectionRangeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Tag marks items already invalidated, so each row is repainted once. Rebuilt items start
        /// with a null Tag. X is fixed at 5 so the hit test finds the row anywhere along it.
        /// </summary>
        private void listView1_MouseMove(object sender, MouseEventArgs e)
        {
            // Hit testing at a fixed x finds the row wherever the mouse is along it.
            ListViewItem i = listView1.GetItemAt(5, e.Y);
            if (i != null) {
                // Update view to allow dotted borders to be drawn                
                if(i.Tag == null)
                {
                    listView1.Invalidate(i.Bounds);
                    // Any non-null Tag marks the row as repainted, and the value itself is not
                    // read.
                    i.Tag = "tag";
                }
            }
        }

        private void listView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e) {

        }

        /// <summary>
        /// Switches to a smaller fixed palette, 32 colours or 16 if 32 is already chosen, to bring
        /// the count under MaxReduceColors.
        /// </summary>
        private void labelColorsError_Click(object sender, EventArgs e)
        {
            // Index 1 is 32 colours and index 2 is 16, as set in
            // comboBoxPalette_SelectedIndexChanged.
            if (comboBoxPalette.SelectedIndex == 1)
            {
                comboBoxPalette.SelectedIndex = 2;
            }
            else
                comboBoxPalette.SelectedIndex = 1;
        }

        /// <summary>
        /// The manual update bypasses the 10000-colour limit in UpdateColorList.
        /// </summary>
        private void buttonUpdateColorlist_Click(object sender, EventArgs e)
        {
            // Building a very large list can take a while, so the wait cursor is shown.
            Cursor = Cursors.WaitCursor;
            UpdateColorList(true, true);
            Cursor = Cursors.Default;
        }

    }
}
