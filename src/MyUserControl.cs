/*
 * A WinForms control that shows the pictures of an unmanaged collection one at a time, along with
 * their properties, three filter lists and a pager. UpdatePictureFromDocumentStorage is the single
 * refresh path. The Next, Prev and picture-click handlers and the filter picks each change
 * m_iPictureCurrentIndex and then call it. It clamps the index, rebuilds the filter lists, decodes
 * the picture bytes and refreshes every label, the scale and the index. The collection pointer is
 * public and is never assigned in this control, so until it is set a refresh shows only the
 * no-image message.
 */
namespace AtomMediaVisualizer
{
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.IO;

using AtomNET;

    public partial class MyUserControl : UserControl
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel_Main;
        private PictureBox pictureBoxMain;
        private TableLayoutPanel tableLayoutPanel2;
        private Button buttonExport;
        private Button buttonOptions;
        private TableLayoutPanel tableLayoutPanelBottom;
        private Button buttonOriginal;
        private Label labelImageSize;
        private Button buttonClipboard;
        private Label labelImageScale;
        private ImageList imageListScales;
        private Panel panelMain;
        private Label label_NoImage;
        private TableLayoutPanel tableLayoutPanelFilter;
        private ComboBox comboBoxName;
        private ComboBox comboBoxSource;
        private ComboBox comboBoxGroup;
        private TableLayoutPanel tableLayoutPanelPager;
        private Button buttonPrev;
        private Button buttonNext;
        private Label labelIndex;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label5;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label6;
        private Label label7;
        private TextBox textBoxComment;
        private Label labelDate;
        private Label labelSource;
        private Label labelGroup;
        private Label labelName;
        private Label labelFormat;
        private Label labelSize;
        private SaveFileDialog saveFileDialogExportTODO;
        private SaveFileDialog saveFileDialogExport;
        private ImageList imageListButtons22px;
        private Label labelPixelPosition;
        private Label labelPixelColor;
        private Label labelPixelIntensity;
        private ImageList imageListButtons;

        /// <summary>
        /// Prefix for the options file path. It is concatenated directly with "ini\\...", so it has
        /// to end with a path separator.
        /// </summary>
        public string sExePath;
        /// <summary>
        /// Fixes the decimal separator to '.' whatever the current culture, so the size label
        /// reads, for example, "1.5 КБ" for 1536 bytes.
        /// </summary>
        public NumberFormatInfo m_NumberProvider = new NumberFormatInfo(){ NumberDecimalSeparator = "." };

        public MiddleMan m_pMiddleMan;

        public readonly TOptions m_Options = new TOptions();

        public OptionsForm m_pOptionsForm = null;

        public bool m_bFormLoaded = false;

        /// <summary>
        /// Unmanaged collection of pictures; null counts as no pictures. The index starts at -1 and
        /// is clamped to 0 on the first refresh that finds pictures.
        /// </summary>
        public unsafe CItemForStorageCollection *m_pPicturesCollection = null;
        public int m_iPictureCurrentIndex = -1;

        /// <summary>
        /// The three filter lists are rebuilt on each refresh, with one entry per distinct value
        /// and NumberOf counting the pictures that share it.
        /// </summary>
        public List<TNameTitlePair> m_ListSources = new List<TNameTitlePair>();
        public List<TNameTitlePair> m_ListGroups = new List<TNameTitlePair>();
        public List<TNameTitlePair> m_ListNames = new List<TNameTitlePair>();

        /// <summary>
        /// Set while the filter combo boxes are refilled by code. Without it, assigning
        /// SelectedIndex would fire comboBoxFilter_SelectedIndexChanged and re-enter the refresh.
        /// </summary>
        protected bool m_bComboBoxesInternalChange = false;

        public MyUserControl()
        {
            InitializeComponent();
        }

        private void DisposeComponents()
        {
            if (components != null)
            components.Dispose();
        }

        /// <summary>
        /// Builds the six-row main table: toolbar, filter row, picture panel (the percent row takes
        /// the remaining height), pager, property table and status bar. label_NoImage is added to
        /// panelMain before pictureBoxMain, so it sits in front of the picture box in z-order and
        /// shows whenever it is visible. The pixel readout labels start hidden until the pointer is
        /// over the picture.
        /// </summary>
        protected void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MyUserControl));
            this.components = new Container();
            this.imageListButtons = new ImageList(this.components);
            this.tableLayoutPanel_Main = new TableLayoutPanel();
            this.panelMain = new Panel();
            this.label_NoImage = new Label();
            this.pictureBoxMain = new PictureBox();
            this.tableLayoutPanelBottom = new TableLayoutPanel();
            this.labelImageSize = new Label();
            this.buttonOriginal = new Button();
            this.imageListScales = new ImageList(this.components);
            this.labelImageScale = new Label();
            this.labelPixelPosition = new Label();
            this.labelPixelColor = new Label();
            this.labelPixelIntensity = new Label();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.buttonClipboard = new Button();
            this.buttonOptions = new Button();
            this.buttonExport = new Button();
            this.tableLayoutPanelFilter = new TableLayoutPanel();
            this.comboBoxName = new ComboBox();
            this.comboBoxSource = new ComboBox();
            this.comboBoxGroup = new ComboBox();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.labelDate = new Label();
            this.labelSource = new Label();
            this.labelGroup = new Label();
            this.labelName = new Label();
            this.label5 = new Label();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.textBoxComment = new TextBox();
            this.labelFormat = new Label();
            this.labelSize = new Label();
            this.tableLayoutPanelPager = new TableLayoutPanel();
            this.buttonPrev = new Button();
            this.imageListButtons22px = new ImageList(this.components);
            this.buttonNext = new Button();
            this.labelIndex = new Label();
            this.saveFileDialogExportTODO = new SaveFileDialog();
            this.saveFileDialogExport = new SaveFileDialog();
            this.tableLayoutPanel_Main.SuspendLayout();
            this.panelMain.SuspendLayout();
            ((ISupportInitialize)(this.pictureBoxMain)).BeginInit();
            this.tableLayoutPanelBottom.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanelFilter.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanelPager.SuspendLayout();
            this.SuspendLayout();

            this.imageListButtons.ImageStream = ((ImageListStreamer)(resources.GetObject("imageListButtons.ImageStream")));
            this.imageListButtons.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListButtons.Images.SetKeyName(0, "options");
            this.imageListButtons.Images.SetKeyName(1, "fileexport");
            this.imageListButtons.Images.SetKeyName(2, "clipboard");

            this.tableLayoutPanel_Main.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));

            this.tableLayoutPanel_Main.ColumnCount = 1;
            this.tableLayoutPanel_Main.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            this.tableLayoutPanel_Main.Controls.Add(this.panelMain, 0, 2);
            this.tableLayoutPanel_Main.Controls.Add(this.tableLayoutPanelBottom, 0, 5);
            this.tableLayoutPanel_Main.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel_Main.Controls.Add(this.tableLayoutPanelFilter, 0, 1);
            this.tableLayoutPanel_Main.Controls.Add(this.tableLayoutPanel1, 0, 4);
            this.tableLayoutPanel_Main.Controls.Add(this.tableLayoutPanelPager, 0, 3);

            this.tableLayoutPanel_Main.Location = new Point(0, 0);
            this.tableLayoutPanel_Main.Margin = new Padding(0);
            this.tableLayoutPanel_Main.Name = "tableLayoutPanel_Main";
            this.tableLayoutPanel_Main.RowCount = 6;

            this.tableLayoutPanel_Main.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel_Main.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel_Main.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel_Main.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            this.tableLayoutPanel_Main.RowStyles.Add(new RowStyle(SizeType.Absolute, 120F));
            this.tableLayoutPanel_Main.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel_Main.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));

            this.tableLayoutPanel_Main.Size = new Size(426, 462);
            this.tableLayoutPanel_Main.TabIndex = 1;
            this.panelMain.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));

            this.panelMain.Controls.Add(this.label_NoImage);
            this.panelMain.Controls.Add(this.pictureBoxMain);

            this.panelMain.Location = new Point(0, 60);
            this.panelMain.Margin = new Padding(0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new Size(426, 222);
            this.panelMain.TabIndex = 10;
            this.label_NoImage.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.label_NoImage.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label_NoImage.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label_NoImage.ForeColor = System.Drawing.SystemColors.Control;

            this.label_NoImage.Location = new Point(3, 93);
            this.label_NoImage.Name = "label_NoImage";
            this.label_NoImage.Size = new Size(420, 39);
            this.label_NoImage.TabIndex = 0;

            this.label_NoImage.Text = "В текущем спектре отсутствует\r\nприкреплённое изображение";
            this.label_NoImage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.pictureBoxMain.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));

            this.pictureBoxMain.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pictureBoxMain.Cursor = Cursors.Hand;

            this.pictureBoxMain.Location = new Point(0, 0);
            this.pictureBoxMain.Margin = new Padding(0);
            this.pictureBoxMain.Name = "pictureBoxMain";
            this.pictureBoxMain.Size = new Size(426, 222);
            this.pictureBoxMain.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBoxMain.TabIndex = 8;

            this.pictureBoxMain.TabStop = false;
            this.pictureBoxMain.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxMain_MouseMove);
            this.pictureBoxMain.Click += new System.EventHandler(this.pictureBoxMain_Click);
            this.pictureBoxMain.SizeChanged += new System.EventHandler(this.pictureBoxMain_SizeChanged);
            this.tableLayoutPanelBottom.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));

            this.tableLayoutPanelBottom.CellBorderStyle = TableLayoutPanelCellBorderStyle.Outset;

            this.tableLayoutPanelBottom.ColumnCount = 7;
            this.tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90F));
            this.tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            this.tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            this.tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90F));
            this.tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle());

            this.tableLayoutPanelBottom.Controls.Add(this.labelImageSize, 0, 0);
            this.tableLayoutPanelBottom.Controls.Add(this.buttonOriginal, 6, 0);
            this.tableLayoutPanelBottom.Controls.Add(this.labelImageScale, 1, 0);
            this.tableLayoutPanelBottom.Controls.Add(this.labelPixelPosition, 5, 0);
            this.tableLayoutPanelBottom.Controls.Add(this.labelPixelColor, 3, 0);
            this.tableLayoutPanelBottom.Controls.Add(this.labelPixelIntensity, 4, 0);

            this.tableLayoutPanelBottom.Location = new Point(0, 438);
            this.tableLayoutPanelBottom.Margin = new Padding(0);
            this.tableLayoutPanelBottom.Name = "tableLayoutPanelBottom";
            this.tableLayoutPanelBottom.RowCount = 1;
            this.tableLayoutPanelBottom.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelBottom.Size = new Size(426, 24);
            this.tableLayoutPanelBottom.TabIndex = 9;
            this.labelImageSize.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.labelImageSize.AutoSize = true;

            this.labelImageSize.Location = new Point(5, 4);
            this.labelImageSize.Name = "labelImageSize";
            this.labelImageSize.Size = new Size(84, 16);
            this.labelImageSize.TabIndex = 4;

            this.labelImageSize.Text = "320 x 240";
            this.labelImageSize.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.buttonOriginal.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));

            this.buttonOriginal.FlatStyle = FlatStyle.Flat;
            this.buttonOriginal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));

            this.buttonOriginal.ImageKey = "orinigal";
            this.buttonOriginal.ImageList = this.imageListScales;
            this.buttonOriginal.Location = new Point(374, 2);

            this.buttonOriginal.Margin = new Padding(0);
            this.buttonOriginal.Name = "buttonOriginal";
            this.buttonOriginal.Size = new Size(50, 20);
            this.buttonOriginal.TabIndex = 0;
            this.buttonOriginal.UseVisualStyleBackColor = true;
            this.buttonOriginal.Click += new System.EventHandler(this.buttonOriginal_Click);
            this.imageListScales.ImageStream = ((ImageListStreamer)(resources.GetObject("imageListScales.ImageStream")));
            this.imageListScales.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListScales.Images.SetKeyName(0, "orinigal");
            this.labelImageScale.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.labelImageScale.AutoSize = true;

            this.labelImageScale.Location = new Point(97, 4);
            this.labelImageScale.Name = "labelImageScale";
            this.labelImageScale.Size = new Size(54, 16);
            this.labelImageScale.TabIndex = 7;

            this.labelImageScale.Text = "100%";
            this.labelImageScale.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelPixelPosition.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.labelPixelPosition.AutoSize = true;

            this.labelPixelPosition.Location = new Point(285, 4);
            this.labelPixelPosition.Name = "labelPixelPosition";
            this.labelPixelPosition.Size = new Size(84, 16);
            this.labelPixelPosition.TabIndex = 8;

            this.labelPixelPosition.Text = "(700; 1024)";
            this.labelPixelPosition.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelPixelPosition.Visible = false;
            this.labelPixelColor.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));

            this.labelPixelColor.BackColor = System.Drawing.Color.Red;

            this.labelPixelColor.Location = new Point(208, 2);
            this.labelPixelColor.Margin = new Padding(0);
            this.labelPixelColor.Name = "labelPixelColor";
            this.labelPixelColor.Size = new Size(20, 20);
            this.labelPixelColor.TabIndex = 9;

            this.labelPixelColor.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelPixelColor.Visible = false;
            this.labelPixelIntensity.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.labelPixelIntensity.AutoSize = true;

            this.labelPixelIntensity.Location = new Point(233, 4);
            this.labelPixelIntensity.Name = "labelPixelIntensity";
            this.labelPixelIntensity.Size = new Size(44, 16);
            this.labelPixelIntensity.TabIndex = 8;

            this.labelPixelIntensity.Text = "i: 252";
            this.labelPixelIntensity.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelPixelIntensity.Visible = false;
            this.tableLayoutPanel2.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.tableLayoutPanel2.ColumnCount = 4;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.buttonClipboard, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonOptions, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonExport, 3, 0);
            this.tableLayoutPanel2.Location = new Point(0, 0);
            this.tableLayoutPanel2.Margin = new Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new Size(426, 30);
            this.tableLayoutPanel2.TabIndex = 5;
            this.buttonClipboard.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonClipboard.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));

            this.buttonClipboard.ImageKey = "clipboard";
            this.buttonClipboard.ImageList = this.imageListButtons;
            this.buttonClipboard.Location = new Point(197, 3);
            this.buttonClipboard.Name = "buttonClipboard";
            this.buttonClipboard.Size = new Size(110, 24);
            this.buttonClipboard.TabIndex = 7;

            this.buttonClipboard.Text = "В буфер";
            this.buttonClipboard.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonClipboard.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.buttonClipboard.UseVisualStyleBackColor = true;
            this.buttonClipboard.Click += new System.EventHandler(this.buttonClipboard_Click);
            this.buttonOptions.Enabled = false;
            this.buttonOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));

            this.buttonOptions.ImageKey = "options";
            this.buttonOptions.ImageList = this.imageListButtons;
            this.buttonOptions.Location = new Point(3, 3);
            this.buttonOptions.Name = "buttonOptions";
            this.buttonOptions.Size = new Size(110, 24);
            this.buttonOptions.TabIndex = 5;

            this.buttonOptions.Text = "Настройки";
            this.buttonOptions.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonOptions.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.buttonOptions.UseVisualStyleBackColor = true;
            this.buttonExport.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonExport.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));

            this.buttonExport.ImageKey = "fileexport";
            this.buttonExport.ImageList = this.imageListButtons;
            this.buttonExport.Location = new Point(313, 3);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new Size(110, 24);
            this.buttonExport.TabIndex = 6;

            this.buttonExport.Text = "Экспорт";
            this.buttonExport.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonExport.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            this.tableLayoutPanelFilter.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.tableLayoutPanelFilter.BackColor = System.Drawing.SystemColors.Control;

            this.tableLayoutPanelFilter.ColumnCount = 3;
            this.tableLayoutPanelFilter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanelFilter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanelFilter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));

            this.tableLayoutPanelFilter.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));

            this.tableLayoutPanelFilter.Controls.Add(this.comboBoxName, 2, 0);
            this.tableLayoutPanelFilter.Controls.Add(this.comboBoxSource, 0, 0);
            this.tableLayoutPanelFilter.Controls.Add(this.comboBoxGroup, 1, 0);
            this.tableLayoutPanelFilter.Location = new Point(0, 30);
            this.tableLayoutPanelFilter.Margin = new Padding(0);
            this.tableLayoutPanelFilter.Name = "tableLayoutPanelFilter";
            this.tableLayoutPanelFilter.RowCount = 1;
            this.tableLayoutPanelFilter.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelFilter.Size = new Size(426, 30);
            this.tableLayoutPanelFilter.TabIndex = 11;
            this.comboBoxName.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.comboBoxName.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxName.FormattingEnabled = true;

            this.comboBoxName.Location = new Point(287, 3);
            this.comboBoxName.Name = "comboBoxName";
            this.comboBoxName.Size = new Size(136, 24);
            this.comboBoxName.TabIndex = 3;
            this.comboBoxName.SelectedIndexChanged += new System.EventHandler(this.comboBoxFilter_SelectedIndexChanged);
            this.comboBoxSource.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.comboBoxSource.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSource.FormattingEnabled = true;

            this.comboBoxSource.Location = new Point(3, 3);
            this.comboBoxSource.Name = "comboBoxSource";
            this.comboBoxSource.Size = new Size(136, 24);
            this.comboBoxSource.TabIndex = 2;
            this.comboBoxSource.SelectedIndexChanged += new System.EventHandler(this.comboBoxFilter_SelectedIndexChanged);
            this.comboBoxGroup.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.comboBoxGroup.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxGroup.FormattingEnabled = true;

            this.comboBoxGroup.Location = new Point(145, 3);
            this.comboBoxGroup.Name = "comboBoxGroup";
            this.comboBoxGroup.Size = new Size(136, 24);
            this.comboBoxGroup.TabIndex = 1;
            this.comboBoxGroup.SelectedIndexChanged += new System.EventHandler(this.comboBoxFilter_SelectedIndexChanged);
            this.tableLayoutPanel1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.labelDate, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelSource, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelGroup, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelName, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label5, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.label4, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.label6, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.label7, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.textBoxComment, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelFormat, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelSize, 1, 2);
            this.tableLayoutPanel1.Location = new Point(3, 321);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(420, 114);
            this.tableLayoutPanel1.TabIndex = 14;
            this.labelDate.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));

            this.labelDate.Location = new Point(300, 46);
            this.labelDate.Margin = new Padding(0, 2, 0, 0);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new Size(120, 20);
            this.labelDate.TabIndex = 13;
            this.labelDate.Text = "<Текст>";
            this.labelDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelSource.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));

            this.labelSource.Location = new Point(300, 24);
            this.labelSource.Margin = new Padding(0, 2, 0, 0);
            this.labelSource.Name = "labelSource";
            this.labelSource.Size = new Size(120, 20);
            this.labelSource.TabIndex = 12;
            this.labelSource.Text = "<Текст>";
            this.labelSource.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelGroup.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));

            this.labelGroup.Location = new Point(300, 2);
            this.labelGroup.Margin = new Padding(0, 2, 0, 0);
            this.labelGroup.Name = "labelGroup";
            this.labelGroup.Size = new Size(120, 20);
            this.labelGroup.TabIndex = 11;
            this.labelGroup.Text = "<Текст>";
            this.labelGroup.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelName.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));

            this.labelName.Location = new Point(90, 2);
            this.labelName.Margin = new Padding(0, 2, 0, 0);
            this.labelName.Name = "labelName";
            this.labelName.Size = new Size(120, 20);
            this.labelName.TabIndex = 8;
            this.labelName.Text = "<Текст>";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label5.AutoSize = true;

            this.label5.Location = new Point(210, 24);
            this.label5.Margin = new Padding(0, 2, 0, 0);
            this.label5.Name = "label5";
            this.label5.Size = new Size(74, 16);
            this.label5.TabIndex = 4;
            this.label5.Text = "Источник:";
            this.label1.AutoSize = true;

            this.label1.Location = new Point(0, 2);
            this.label1.Margin = new Padding(0, 2, 0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(77, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Название:";
            this.label2.AutoSize = true;

            this.label2.Location = new Point(0, 24);
            this.label2.Margin = new Padding(0, 2, 0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(62, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "Формат:";
            this.label3.AutoSize = true;

            this.label3.Location = new Point(0, 46);
            this.label3.Margin = new Padding(0, 2, 0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new Size(61, 16);
            this.label3.TabIndex = 2;
            this.label3.Text = "Размер:";
            this.label4.AutoSize = true;

            this.label4.Location = new Point(210, 2);
            this.label4.Margin = new Padding(0, 2, 0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(58, 16);
            this.label4.TabIndex = 3;
            this.label4.Text = "Группа:";
            this.label6.AutoSize = true;

            this.label6.Location = new Point(0, 68);
            this.label6.Margin = new Padding(0, 2, 0, 0);
            this.label6.Name = "label6";
            this.label6.Size = new Size(76, 16);
            this.label6.TabIndex = 5;
            this.label6.Text = "Описание:";
            this.label7.AutoSize = true;

            this.label7.Location = new Point(210, 46);
            this.label7.Margin = new Padding(0, 2, 0, 0);
            this.label7.Name = "label7";
            this.label7.Size = new Size(43, 16);
            this.label7.TabIndex = 6;
            this.label7.Text = "Дата:";
            this.textBoxComment.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.tableLayoutPanel1.SetColumnSpan(this.textBoxComment, 3);

            this.textBoxComment.Location = new Point(93, 69);
            this.textBoxComment.Multiline = true;
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.ReadOnly = true;
            this.tableLayoutPanel1.SetRowSpan(this.textBoxComment, 2);
            this.textBoxComment.ScrollBars = ScrollBars.Vertical;

            this.textBoxComment.Size = new Size(324, 42);
            this.textBoxComment.TabIndex = 7;
            this.labelFormat.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));

            this.labelFormat.Location = new Point(90, 24);
            this.labelFormat.Margin = new Padding(0, 2, 0, 0);
            this.labelFormat.Name = "labelFormat";
            this.labelFormat.Size = new Size(120, 20);
            this.labelFormat.TabIndex = 9;
            this.labelFormat.Text = "<Текст>";
            this.labelFormat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelSize.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));

            this.labelSize.Location = new Point(90, 46);
            this.labelSize.Margin = new Padding(0, 2, 0, 0);
            this.labelSize.Name = "labelSize";
            this.labelSize.Size = new Size(120, 20);
            this.labelSize.TabIndex = 10;
            this.labelSize.Text = "<Текст>";
            this.labelSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tableLayoutPanelPager.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.tableLayoutPanelPager.BackColor = System.Drawing.SystemColors.Control;
            this.tableLayoutPanelPager.ColumnCount = 3;
            this.tableLayoutPanelPager.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanelPager.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            this.tableLayoutPanelPager.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanelPager.Controls.Add(this.buttonPrev, 0, 0);
            this.tableLayoutPanelPager.Controls.Add(this.buttonNext, 2, 0);
            this.tableLayoutPanelPager.Controls.Add(this.labelIndex, 1, 0);
            this.tableLayoutPanelPager.Location = new Point(0, 282);
            this.tableLayoutPanelPager.Margin = new Padding(0);
            this.tableLayoutPanelPager.Name = "tableLayoutPanelPager";
            this.tableLayoutPanelPager.RowCount = 1;
            this.tableLayoutPanelPager.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelPager.Size = new Size(426, 36);
            this.tableLayoutPanelPager.TabIndex = 12;
            this.buttonPrev.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Right)));

            this.buttonPrev.ImageKey = "prev";
            this.buttonPrev.ImageList = this.imageListButtons22px;
            this.buttonPrev.Location = new Point(24, 3);
            this.buttonPrev.Name = "buttonPrev";
            this.buttonPrev.Size = new Size(136, 30);
            this.buttonPrev.TabIndex = 1;

            this.buttonPrev.Text = "Предыдущая";
            this.buttonPrev.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonPrev.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.buttonPrev.UseVisualStyleBackColor = true;
            this.buttonPrev.Click += new System.EventHandler(this.buttonPrev_Click);
            this.imageListButtons22px.ImageStream = ((ImageListStreamer)(resources.GetObject("imageListButtons22px.ImageStream")));
            this.imageListButtons22px.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListButtons22px.Images.SetKeyName(0, "prev");
            this.imageListButtons22px.Images.SetKeyName(1, "next");
            this.buttonNext.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)));

            this.buttonNext.ImageKey = "next";
            this.buttonNext.ImageList = this.imageListButtons22px;
            this.buttonNext.Location = new Point(266, 3);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new Size(136, 30);
            this.buttonNext.TabIndex = 0;

            this.buttonNext.Text = "Следующая";
            this.buttonNext.TextImageRelation = TextImageRelation.TextBeforeImage;
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            this.labelIndex.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.labelIndex.AutoSize = true;
            this.labelIndex.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));

            this.labelIndex.Location = new Point(166, 8);
            this.labelIndex.Name = "labelIndex";
            this.labelIndex.Size = new Size(94, 20);
            this.labelIndex.TabIndex = 2;
            this.labelIndex.Text = "2 из 7";
            this.labelIndex.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.saveFileDialogExportTODO.Filter = "Все изображения|*.png,*.jpg,*.jpeg,*.bmp|PNG изображения|*.png|JPEG изображения|*." +
                "jpeg,*.jpeg|BMP изображения|*.bmp";
            this.saveFileDialogExportTODO.Title = "Экспорт изображения";
            this.saveFileDialogExport.DefaultExt = "jpeg";
            this.saveFileDialogExport.Filter = "JPEG изображения|*.jpeg,*.jpeg";
            this.saveFileDialogExport.Title = "Экспорт изображения";

            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel_Main);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));

            this.MinimumSize = new Size(430, 100);
            this.Name = "MyUserControl";
            this.Size = new Size(430, 462);
            this.Load += new System.EventHandler(this.MyUserControl_Load);
            this.tableLayoutPanel_Main.ResumeLayout(false);
            this.panelMain.ResumeLayout(false);
            ((ISupportInitialize)(this.pictureBoxMain)).EndInit();
            this.tableLayoutPanelBottom.ResumeLayout(false);
            this.tableLayoutPanelBottom.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanelFilter.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanelPager.ResumeLayout(false);
            this.tableLayoutPanelPager.PerformLayout();
            this.ResumeLayout(false);

        }

        
        /// <summary>
        /// Returns true with no checks, so it never holds up closing.
        /// </summary>
        public bool ATOM_FormClosing()
        {
            return true;
        }

        /// <summary>
        /// Writes the options to a fixed file under sExePath. The result is always true.
        /// </summary>
        private bool SaveOptions()
        {
            m_Options.SaveOptions(sExePath + "ini\\MediaVisualizer_options.xml");
            return true;
        }

        /// <summary>
        /// Reads the options from the same fixed file SaveOptions writes. The result is always
        /// true.
        /// </summary>
        private bool LoadOptions()
        {
            m_Options.LoadOptions(sExePath + "ini\\MediaVisualizer_options.xml");
            return true;
        }

        private void MyUserControl_Load(object sender, EventArgs e)
        {
            // Records that the Load event has run.
            m_bFormLoaded = true;
        }

        public void Options_UpdatePreviewFunction()
        {
        }

        private void buttonOptions_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Merges by Name: on a match, the pair's count is added to the existing entry; otherwise
        /// the pair object itself is appended. For example, sources "A", "B", "A" give [A:2, B:1].
        /// It returns false only for a null list. Each add is a linear scan.
        /// </summary>
        protected bool ListNameTitlePair_CleverAdd(List<TNameTitlePair> list, TNameTitlePair pair)
        {
            if (list == null)
                return false;

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Name == pair.Name)
                {
                    // This changes the stored object in place. That compiles only because
                    // TNameTitlePair is a reference type; a struct returned by the indexer could
                    // not be modified this way.
                    list[i].NumberOf += pair.NumberOf;
                    return true;
                }
            }

            list.Add(pair);
            return true;
        }

        /// <summary>
        /// Exact, case-sensitive match on Name through string ==. A null list yields false.
        /// </summary>
        protected bool ListNameTitlePair_ContainsName(List<TNameTitlePair> list, string name)
        {
            if (list == null)
                return false;

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the current picture of the attached collection with its properties, and fills the
        /// filter lists from the whole collection. An index outside the collection shows the first
        /// picture; with no picture the no-image message is shown.
        /// </summary>
        public unsafe void UpdatePictureFromDocumentStorage()
        {
            CItemForStorage item = null;
            m_ListSources.Clear();
            m_ListGroups.Clear();
            m_ListNames.Clear();
            // With a null or empty collection, item stays null, the filter lists stay empty, and
            // every field below is blanked.
            if (m_pPicturesCollection != null && m_pPicturesCollection->Size() > 0)
            {
                // An out-of-range index, including the initial -1, falls back to the first picture
                // rather than failing.
                if (m_iPictureCurrentIndex < 0 || m_iPictureCurrentIndex >= m_pPicturesCollection->Size())
                {
                    m_iPictureCurrentIndex = 0;
                }
                // The filter lists cover the whole collection, not just the pictures that match
                // the current selection.
                for (int i = 0; i < m_pPicturesCollection->Size(); i++)
                {
                    CItemForStorage picture = m_pPicturesCollection->Item(i);
                    ListNameTitlePair_CleverAdd(m_ListSources, new TNameTitlePair { Name = picture.Source, Title = picture.Source, NumberOf = 1 });
                    ListNameTitlePair_CleverAdd(m_ListGroups, new TNameTitlePair { Name = picture.Group, Title = picture.Group, NumberOf = 1 });
                    ListNameTitlePair_CleverAdd(m_ListNames, new TNameTitlePair { Name = picture.Name, Title = picture.Name, NumberOf = 1 });
                }
                item = m_pPicturesCollection->Item(m_iPictureCurrentIndex);
            }

            // The MemoryStream is not disposed here; GDI+ needs the stream that backs an Image for
            // as long as the image is in use.
            pictureBoxMain.Image = item == null ? null : Image.FromStream(new MemoryStream(item.Data));
            label_NoImage.Visible = item == null;
            labelName.Text = item == null ? "" : item.Name;
            labelGroup.Text = item == null ? "" : item.Group;
            labelSource.Text = item == null ? "" : item.Source;
            textBoxComment.Text = item == null ? "" : item.Description;
            // Invariant culture fixes the pattern as day.month.year and 24-hour hours:minutes,
            // independent of the machine's locale.
            labelDate.Text = item == null ? "" : item.Date.ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture);
            // The format name comes from the decoded image's RawFormat, for example "Jpeg" or
            // "Png", not from any stored field, so the image must be assigned first.
            labelFormat.Text = item == null ? "" : new ImageFormatConverter().ConvertToString(pictureBoxMain.Image.RawFormat);
            // The byte count is shown in kilobytes to one decimal place: 2560 bytes gives 2.5 and
            // "2.5 КБ".
            labelSize.Text = item == null ? "" : (item.Data.Length / 1024.0).ToString("0.0", m_NumberProvider) + " КБ";
            labelImageSize.Text = item == null ? "" : pictureBoxMain.Image.Width + " x " + pictureBoxMain.Image.Height;

            // The shown picture's entries are selected as an internal change, not as a user's pick.
            m_bComboBoxesInternalChange = true;
            // When there is no item the name is null, FindIndex returns -1 and the selection
            // clears.
            UpdateFilterComboBox(comboBoxSource, m_ListSources, item == null ? null : item.Source);
            UpdateFilterComboBox(comboBoxGroup, m_ListGroups, item == null ? null : item.Group);
            UpdateFilterComboBox(comboBoxName, m_ListNames, item == null ? null : item.Name);
            m_bComboBoxesInternalChange = false;

            // Both steps read pictureBoxMain.Image, so they run after it has been replaced.
            UpdatePictureScale();
            UpdateIndexLabel();
        }

        /// <summary>
        /// The items are the pair objects themselves, so the drop-down shows each pair's ToString
        /// text. A name that is not in the list gives index -1, which leaves nothing selected.
        /// </summary>
        private static void UpdateFilterComboBox(ComboBox comboBox, List<TNameTitlePair> list, string name)
        {
            comboBox.Items.Clear();
            comboBox.Items.AddRange(list.ToArray());
            comboBox.SelectedIndex = list.FindIndex(pair => pair.Name == name);
        }

        /// <summary>
        /// A user's pick in a filter list shows the first picture whose source, group or name (as
        /// the list is) is the picked entry.
        /// </summary>
        private unsafe void comboBoxFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores changes made by UpdatePictureFromDocumentStorage itself.
            if (m_bComboBoxesInternalChange)
                return;

            string name = ((TNameTitlePair)((ComboBox)sender).SelectedItem).Name;
            // Scans from the start and stops at the first match. If nothing matches, the index
            // stays as it was and the refresh reshows the same picture.
            for (int i = 0; i < m_pPicturesCollection->Size(); i++)
            {
                CItemForStorage picture = m_pPicturesCollection->Item(i);
                // The property compared depends on the sender: source for comboBoxSource, group
                // for comboBoxGroup, and name for any other sender.
                if ((sender == comboBoxSource ? picture.Source : sender == comboBoxGroup ? picture.Group : picture.Name) == name)
                {
                    m_iPictureCurrentIndex = i;
                    break;
                }
            }
            UpdatePictureFromDocumentStorage();
        }

        /// <summary>
        /// The factor the picture is drawn at: 1 at original size, in Zoom the largest that fits the box.
        /// </summary>
        private double GetPictureScale(Image image)
        {
            if (pictureBoxMain.SizeMode != PictureBoxSizeMode.Zoom)
                return 1;
            // The smaller of the two ratios lets the whole image fit. For a 426x222 box and a
            // 640x480 image, the ratios are 0.666 and 0.4625, so 0.4625 is used.
            return Math.Min((double)pictureBoxMain.ClientSize.Width / image.Width, (double)pictureBoxMain.ClientSize.Height / image.Height);
        }

        private void UpdatePictureScale()
        {
            Image image = pictureBoxMain.Image;
            // The percentage is truncated, not rounded: 0.4625 × 100 = 46.25 is shown as "46%".
            labelImageScale.Text = image == null ? "" : (int)(GetPictureScale(image) * 100) + "%";
        }

        /// <summary>
        /// Tells the picture's pixel under the pointer: the picture is drawn centred in the box at
        /// the scale GetPictureScale gives. Off the picture the readout is hidden.
        /// </summary>
        private void pictureBoxMain_MouseMove(object sender, MouseEventArgs e)
        {
            // Only Bitmap images get a readout. An image of any other kind, or no image, keeps the
            // labels hidden.
            Bitmap bitmap = pictureBoxMain.Image as Bitmap;
            bool overPicture = false;
            if (bitmap != null)
            {
                double scale = GetPictureScale(bitmap);
                // The offset (box size minus drawn size) / 2 uses integer division, then the
                // result is divided by the scale and floored. For a 426-wide box and a 640-wide
                // image at 0.4625, the drawn width is 296, the offset is 65, and e.X = 165 maps to
                // floor(100 / 0.4625) = 216.
                int x = (int)Math.Floor((e.X - (pictureBoxMain.ClientSize.Width - (int)(bitmap.Width * scale)) / 2) / scale);
                int y = (int)Math.Floor((e.Y - (pictureBoxMain.ClientSize.Height - (int)(bitmap.Height * scale)) / 2) / scale);
                // The test also catches the margins around the drawn image. Negative values or
                // values past the size mean the pointer is off the picture.
                overPicture = x >= 0 && y >= 0 && x < bitmap.Width && y < bitmap.Height;
                if (overPicture)
                {
                    Color color = bitmap.GetPixel(x, y);
                    labelPixelPosition.Text = "(" + x + "; " + y + ")";
                    labelPixelColor.BackColor = color;
                    // Intensity is the integer mean of the three channels, in the range 0..255;
                    // pure red (255,0,0) gives 85.
                    labelPixelIntensity.Text = "i: " + (color.R + color.G + color.B) / 3;
                }
            }
            labelPixelPosition.Visible = labelPixelColor.Visible = labelPixelIntensity.Visible = overPicture;
        }

        private void buttonClipboard_Click(object sender, EventArgs e)
        {
            // With no picture shown, the clipboard is left unchanged.
            if (pictureBoxMain.Image != null)
            {
                Clipboard.SetImage(pictureBoxMain.Image);
            }
        }

        private void UpdateScaleButtons()
        {
            // The button is highlighted while the picture is shown at original size (CenterImage).
            if (this.pictureBoxMain.SizeMode == PictureBoxSizeMode.CenterImage)
            {
                this.buttonOriginal.BackColor = System.Drawing.SystemColors.Highlight;
            }
            else
            {
                this.buttonOriginal.BackColor = System.Drawing.SystemColors.Control;
            }
        }

        private void buttonOriginal_Click(object sender, EventArgs e)
        {
            // Toggles between fitting the box (Zoom) and original size. The scale label is
            // recomputed because GetPictureScale returns 1 outside Zoom.
            if (this.pictureBoxMain.SizeMode == PictureBoxSizeMode.Zoom)
            {
                pictureBoxMain.SizeMode = PictureBoxSizeMode.CenterImage;
            }
            else
            {
                pictureBoxMain.SizeMode = PictureBoxSizeMode.Zoom;
            }
            
            UpdatePictureScale();
            UpdateScaleButtons();
        }

        private void pictureBoxMain_SizeChanged(object sender, EventArgs e)
        {
            // In Zoom the factor depends on the box size, so a resize changes the percentage
            // shown.
            UpdatePictureScale();
        }

        private unsafe void pictureBoxMain_Click(object sender, EventArgs e)
        {
            // Clicking the picture advances like Next and wraps to 0 after the last picture or
            // when there is no collection.
            m_iPictureCurrentIndex++;
            if (m_pPicturesCollection == null || m_iPictureCurrentIndex >= m_pPicturesCollection->Size())
            {
                m_iPictureCurrentIndex = 0;
            }
            UpdatePictureFromDocumentStorage();
        }

        private unsafe void buttonNext_Click(object sender, EventArgs e)
        {
            m_iPictureCurrentIndex++;
            if (m_pPicturesCollection == null || m_iPictureCurrentIndex >= m_pPicturesCollection->Size())
            {
                m_iPictureCurrentIndex = 0;
            }

            UpdatePictureFromDocumentStorage();
        }

        private unsafe void buttonPrev_Click(object sender, EventArgs e)
        {
            // From the first picture, or from the initial -1, it wraps to the last picture: with 5
            // pictures, index 0 becomes 4.
            if (m_iPictureCurrentIndex <= 0)
            {
                if (m_pPicturesCollection == null || m_pPicturesCollection->Size() == 0)
                {
                    m_iPictureCurrentIndex = 0;
                }
                else
                {
                    m_iPictureCurrentIndex = (int)m_pPicturesCollection->Size() - 1;
                }
            }
            else
            {
                m_iPictureCurrentIndex--;
            }
            UpdatePictureFromDocumentStorage();
        }

        public unsafe void UpdateIndexLabel()
        {
            if (m_pPicturesCollection == null || pictureBoxMain.Image == null)
            {
                labelIndex.Text = "";
                return;
            }
            // The index shown is 1-based: index 1 of 7 pictures reads "2 из 7". The label is empty
            // whenever no image is shown.
            labelIndex.Text = (m_iPictureCurrentIndex + 1).ToString() + " из " + m_pPicturesCollection->Size();
        }


        private void buttonExport_Click(object sender, EventArgs e)
        {
            if (pictureBoxMain == null)
                return;
            if (pictureBoxMain.Image == null)
                return;

            // Cancelling the dialog leaves nothing written.
            if (saveFileDialogExport.ShowDialog() != DialogResult.OK)
                return;

            // Image.Save(string) picks the encoding itself and does not look at the extension
            // chosen in the dialog.
            pictureBoxMain.Image.Save(saveFileDialogExport.FileName);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block ensures the base control is disposed even if disposing the
                // components throws.
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else base.Dispose(false);
        }
    }
}
