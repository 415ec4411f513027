namespace BMDSchnittstelle
{
    partial class frmBMDSchnittstelle
    {
        private void InitializeComponent()
        {
this.components = new System.ComponentModel.Container();
DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
DevExpress.Utils.ToolTipItem toolTipItem1 = new DevExpress.Utils.ToolTipItem();
this.btnLoadProps = new DevExpress.XtraEditors.SimpleButton();
this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
this.btnBuchungsstapelKurzformErzeugen = new DevExpress.XtraEditors.SimpleButton();
this.btnLaufendeDatenProbeKurzform = new DevExpress.XtraEditors.SimpleButton();
this.btnBuchungsstapelKurzformProbe = new DevExpress.XtraEditors.SimpleButton();
this.btnBuchungsstapelKurzform = new DevExpress.XtraEditors.SimpleButton();
this.btnExportSachkonten = new DevExpress.XtraEditors.SimpleButton();
this.btnPreCheckData = new DevExpress.XtraEditors.SimpleButton();
this.btnLaufendeDatenProbe = new DevExpress.XtraEditors.SimpleButton();
this.cbMandantenAuswahl = new DevExpress.XtraEditors.ComboBoxEdit();
this.btnBankUndKassenabgleich = new DevExpress.XtraEditors.SimpleButton();
this.btnBankundKassenabgleichProbe = new DevExpress.XtraEditors.SimpleButton();
this.btnOpenKontenrahmen = new DevExpress.XtraEditors.SimpleButton();
this.btnGenerateStammdaten = new DevExpress.XtraEditors.SimpleButton();
this.btnBuchungsstapelProbe = new DevExpress.XtraEditors.SimpleButton();
this.cboBuchungsJahre = new DevExpress.XtraEditors.ComboBoxEdit();
this.cboBuchungsMonat = new DevExpress.XtraEditors.ComboBoxEdit();
this.btnBuchungsstapelerzeugen = new DevExpress.XtraEditors.SimpleButton();
this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
this.layoutControlGroupKonfig = new DevExpress.XtraLayout.LayoutControlGroup();
this.layoutControlItembtnLoadProps = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItembtnOpenKontenrahmen = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlGroupDSErzeugen = new DevExpress.XtraLayout.LayoutControlGroup();
this.layoutControlItemcboBuchungsJahre = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItemcboBuchungsMonat = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItembtnBuchungsstapelerzeugen = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItembtnBuchungsstapelProbe = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItembtnBankUndKassenabgleich = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItembtnBankundKassenabgleichProbe = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItembtnGenerateStammdaten = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItembtnPreCheckData = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItem13btnExportSachkonten = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItembtnBuchungsstapelKurzform = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItembtnBuchungsstapelKurzformProbe = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItembtnLaufendeDatenProbeKurzform = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItembtnLaufendeDatenProbe = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItemcbMandantenAuswahl = new DevExpress.XtraLayout.LayoutControlItem();
this.layoutControlItemKursformErzeugen = new DevExpress.XtraLayout.LayoutControlItem();
this.xpCollection1 = new DevExpress.Xpo.XPCollection(this.components);
this.btnSaveStammdaten = new DevExpress.XtraEditors.SimpleButton();
this.btnBuchungsstapelSpeichern = new DevExpress.XtraEditors.SimpleButton();
this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
this.btnBuchungsstapelProbeSpeichern = new DevExpress.XtraEditors.SimpleButton();
this.btnAktuellenMonatexportieren = new DevExpress.XtraEditors.SimpleButton();
((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
this.layoutControl1.SuspendLayout();
((System.ComponentModel.ISupportInitialize)(this.cbMandantenAuswahl.Properties)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.cboBuchungsJahre.Properties)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.cboBuchungsMonat.Properties)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupKonfig)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnLoadProps)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnOpenKontenrahmen)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupDSErzeugen)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcboBuchungsJahre)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcboBuchungsMonat)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBuchungsstapelerzeugen)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBuchungsstapelProbe)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBankUndKassenabgleich)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBankundKassenabgleichProbe)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnGenerateStammdaten)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnPreCheckData)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13btnExportSachkonten)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBuchungsstapelKurzform)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBuchungsstapelKurzformProbe)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnLaufendeDatenProbeKurzform)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnLaufendeDatenProbe)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcbMandantenAuswahl)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItemKursformErzeugen)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.xpCollection1)).BeginInit();
this.SuspendLayout();
// 
// btnLoadProps
// 
this.btnLoadProps.Location = new System.Drawing.Point(24, 69);
this.btnLoadProps.Name = "btnLoadProps";
this.btnLoadProps.Size = new System.Drawing.Size(407, 22);
this.btnLoadProps.StyleController = this.layoutControl1;
this.btnLoadProps.TabIndex = 0;
this.btnLoadProps.Text = "Einstellungen BMD";
this.btnLoadProps.Click += new System.EventHandler(this.btnLoadProps_Click);
// 
// layoutControl1
// 
this.layoutControl1.Controls.Add(this.btnBuchungsstapelKurzformErzeugen);
this.layoutControl1.Controls.Add(this.btnLaufendeDatenProbeKurzform);
this.layoutControl1.Controls.Add(this.btnBuchungsstapelKurzformProbe);
this.layoutControl1.Controls.Add(this.btnBuchungsstapelKurzform);
this.layoutControl1.Controls.Add(this.btnExportSachkonten);
this.layoutControl1.Controls.Add(this.btnPreCheckData);
this.layoutControl1.Controls.Add(this.btnLaufendeDatenProbe);
this.layoutControl1.Controls.Add(this.cbMandantenAuswahl);
this.layoutControl1.Controls.Add(this.btnBankUndKassenabgleich);
this.layoutControl1.Controls.Add(this.btnBankundKassenabgleichProbe);
this.layoutControl1.Controls.Add(this.btnOpenKontenrahmen);
this.layoutControl1.Controls.Add(this.btnGenerateStammdaten);
this.layoutControl1.Controls.Add(this.btnBuchungsstapelProbe);
this.layoutControl1.Controls.Add(this.btnLoadProps);
this.layoutControl1.Controls.Add(this.cboBuchungsJahre);
this.layoutControl1.Controls.Add(this.cboBuchungsMonat);
this.layoutControl1.Controls.Add(this.btnBuchungsstapelerzeugen);
this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
this.layoutControl1.Location = new System.Drawing.Point(0, 0);
this.layoutControl1.Name = "layoutControl1";
this.layoutControl1.Root = this.layoutControlGroup1;
this.layoutControl1.Size = new System.Drawing.Size(803, 370);
this.layoutControl1.TabIndex = 15;
this.layoutControl1.Text = "layoutControl1";
// 
// btnBuchungsstapelKurzformErzeugen
// 
this.btnBuchungsstapelKurzformErzeugen.Location = new System.Drawing.Point(12, 334);
this.btnBuchungsstapelKurzformErzeugen.Name = "btnBuchungsstapelKurzformErzeugen";
this.btnBuchungsstapelKurzformErzeugen.Size = new System.Drawing.Size(779, 22);
this.btnBuchungsstapelKurzformErzeugen.StyleController = this.layoutControl1;
this.btnBuchungsstapelKurzformErzeugen.TabIndex = 22;
this.btnBuchungsstapelKurzformErzeugen.Text = "Buchungsstapel Kurzform erzeugen";
this.btnBuchungsstapelKurzformErzeugen.Click += new System.EventHandler(this.btnBuchungsstapelKurzformErzeugen_Click);
// 
// btnLaufendeDatenProbeKurzform
// 
this.btnLaufendeDatenProbeKurzform.Location = new System.Drawing.Point(507, 192);
this.btnLaufendeDatenProbeKurzform.Name = "btnLaufendeDatenProbeKurzform";
this.btnLaufendeDatenProbeKurzform.Size = new System.Drawing.Size(259, 22);
this.btnLaufendeDatenProbeKurzform.StyleController = this.layoutControl1;
this.btnLaufendeDatenProbeKurzform.TabIndex = 21;
this.btnLaufendeDatenProbeKurzform.Text = "Laufende Daten Kurzform Probe";
this.btnLaufendeDatenProbeKurzform.Click += new System.EventHandler(this.btnLaufendeDatenProbeKurzform_Click);
// 
// btnBuchungsstapelKurzformProbe
// 
this.btnBuchungsstapelKurzformProbe.Location = new System.Drawing.Point(507, 166);
this.btnBuchungsstapelKurzformProbe.Name = "btnBuchungsstapelKurzformProbe";
this.btnBuchungsstapelKurzformProbe.Size = new System.Drawing.Size(259, 22);
this.btnBuchungsstapelKurzformProbe.StyleController = this.layoutControl1;
this.btnBuchungsstapelKurzformProbe.TabIndex = 20;
this.btnBuchungsstapelKurzformProbe.Text = "Buchungsstapel Kurzform Probe erzeugen";
this.btnBuchungsstapelKurzformProbe.Click += new System.EventHandler(this.btnBuchungsstapelKurzformProbe_Click);
// 
// btnBuchungsstapelKurzform
// 
this.btnBuchungsstapelKurzform.Location = new System.Drawing.Point(507, 140);
this.btnBuchungsstapelKurzform.Name = "btnBuchungsstapelKurzform";
this.btnBuchungsstapelKurzform.Size = new System.Drawing.Size(259, 22);
this.btnBuchungsstapelKurzform.StyleController = this.layoutControl1;
this.btnBuchungsstapelKurzform.TabIndex = 19;
this.btnBuchungsstapelKurzform.Text = "Buchungsstapel Kurzform erzeugen";
this.btnBuchungsstapelKurzform.Click += new System.EventHandler(this.btnBuchungsstapelKurzform_Click);
// 
// btnExportSachkonten
// 
this.btnExportSachkonten.Location = new System.Drawing.Point(24, 296);
this.btnExportSachkonten.Name = "btnExportSachkonten";
this.btnExportSachkonten.Size = new System.Drawing.Size(742, 22);
this.btnExportSachkonten.StyleController = this.layoutControl1;
this.btnExportSachkonten.TabIndex = 18;
this.btnExportSachkonten.Text = "Sachkonten Exportieren";
this.btnExportSachkonten.Click += new System.EventHandler(this.btnExportSachkonten_Click);
// 
// btnPreCheckData
// 
this.btnPreCheckData.Location = new System.Drawing.Point(24, 220);
this.btnPreCheckData.Name = "btnPreCheckData";
this.btnPreCheckData.Size = new System.Drawing.Size(326, 22);
this.btnPreCheckData.StyleController = this.layoutControl1;
this.btnPreCheckData.TabIndex = 17;
this.btnPreCheckData.Text = "PreCheck";
this.btnPreCheckData.Click += new System.EventHandler(this.btnPreCheckData_Click);
// 
// btnLaufendeDatenProbe
// 
this.btnLaufendeDatenProbe.Location = new System.Drawing.Point(354, 192);
this.btnLaufendeDatenProbe.Name = "btnLaufendeDatenProbe";
this.btnLaufendeDatenProbe.Size = new System.Drawing.Size(149, 22);
this.btnLaufendeDatenProbe.StyleController = this.layoutControl1;
this.btnLaufendeDatenProbe.TabIndex = 16;
this.btnLaufendeDatenProbe.Text = "Laufende Daten Probe";
this.btnLaufendeDatenProbe.Click += new System.EventHandler(this.btnLaufendeDatenProbe_Click);
// 
// cbMandantenAuswahl
// 
this.cbMandantenAuswahl.Location = new System.Drawing.Point(143, 12);
this.cbMandantenAuswahl.Name = "cbMandantenAuswahl";
this.cbMandantenAuswahl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
this.cbMandantenAuswahl.Size = new System.Drawing.Size(635, 20);
this.cbMandantenAuswahl.StyleController = this.layoutControl1;
this.cbMandantenAuswahl.TabIndex = 15;
this.cbMandantenAuswahl.SelectedIndexChanged += new System.EventHandler(this.cbMandantenAuswahl_SelectedIndexChanged);
// 
// btnBankUndKassenabgleich
// 
this.btnBankUndKassenabgleich.Enabled = false;
this.btnBankUndKassenabgleich.Location = new System.Drawing.Point(354, 218);
this.btnBankUndKassenabgleich.Name = "btnBankUndKassenabgleich";
this.btnBankUndKassenabgleich.Size = new System.Drawing.Size(412, 22);
this.btnBankUndKassenabgleich.StyleController = this.layoutControl1;
this.btnBankUndKassenabgleich.TabIndex = 13;
this.btnBankUndKassenabgleich.Text = "Bank und Kassenabgleich";
this.btnBankUndKassenabgleich.Click += new System.EventHandler(this.btnBankUndKassenabgleich_Click);
// 
// btnBankundKassenabgleichProbe
// 
this.btnBankundKassenabgleichProbe.Enabled = false;
this.btnBankundKassenabgleichProbe.Location = new System.Drawing.Point(354, 244);
this.btnBankundKassenabgleichProbe.Name = "btnBankundKassenabgleichProbe";
this.btnBankundKassenabgleichProbe.Size = new System.Drawing.Size(412, 22);
this.btnBankundKassenabgleichProbe.StyleController = this.layoutControl1;
this.btnBankundKassenabgleichProbe.TabIndex = 14;
this.btnBankundKassenabgleichProbe.Text = "Bank und Kassenabgleich Probe";
this.btnBankundKassenabgleichProbe.Click += new System.EventHandler(this.btnBankundKassenabgleichProbe_Click);
// 
// btnOpenKontenrahmen
// 
this.btnOpenKontenrahmen.Location = new System.Drawing.Point(435, 69);
this.btnOpenKontenrahmen.Name = "btnOpenKontenrahmen";
this.btnOpenKontenrahmen.Size = new System.Drawing.Size(331, 22);
this.btnOpenKontenrahmen.StyleController = this.layoutControl1;
this.btnOpenKontenrahmen.TabIndex = 11;
this.btnOpenKontenrahmen.Text = "Einstellungen Kontenrahmen";
this.btnOpenKontenrahmen.Click += new System.EventHandler(this.btnOpenKontenrahmen_Click);
// 
// btnGenerateStammdaten
// 
this.btnGenerateStammdaten.Location = new System.Drawing.Point(24, 270);
this.btnGenerateStammdaten.Name = "btnGenerateStammdaten";
this.btnGenerateStammdaten.Size = new System.Drawing.Size(742, 22);
this.btnGenerateStammdaten.StyleController = this.layoutControl1;
this.btnGenerateStammdaten.TabIndex = 1;
this.btnGenerateStammdaten.Text = "Stammdaten erzeugen";
this.btnGenerateStammdaten.Visible = false;
this.btnGenerateStammdaten.Click += new System.EventHandler(this.btnGenerateStammdaten_Click);
// 
// btnBuchungsstapelProbe
// 
this.btnBuchungsstapelProbe.Location = new System.Drawing.Point(354, 166);
this.btnBuchungsstapelProbe.Name = "btnBuchungsstapelProbe";
this.btnBuchungsstapelProbe.Size = new System.Drawing.Size(149, 22);
this.btnBuchungsstapelProbe.StyleController = this.layoutControl1;
this.btnBuchungsstapelProbe.TabIndex = 9;
this.btnBuchungsstapelProbe.Text = "Buchungsstapel Probe";
this.btnBuchungsstapelProbe.Click += new System.EventHandler(this.btnBuchungsstapelProbe_Click);
// 
// cboBuchungsJahre
// 
this.cboBuchungsJahre.Location = new System.Drawing.Point(24, 156);
this.cboBuchungsJahre.Name = "cboBuchungsJahre";
this.cboBuchungsJahre.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
this.cboBuchungsJahre.Properties.DropDownItemHeight = 20;
this.cboBuchungsJahre.Size = new System.Drawing.Size(326, 20);
this.cboBuchungsJahre.StyleController = this.layoutControl1;
this.cboBuchungsJahre.TabIndex = 6;
this.cboBuchungsJahre.SelectedIndexChanged += new System.EventHandler(this.cboBuchungsJahre_SelectedIndexChanged);
// 
// cboBuchungsMonat
// 
this.cboBuchungsMonat.Location = new System.Drawing.Point(24, 196);
this.cboBuchungsMonat.Name = "cboBuchungsMonat";
this.cboBuchungsMonat.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
this.cboBuchungsMonat.Size = new System.Drawing.Size(326, 20);
this.cboBuchungsMonat.StyleController = this.layoutControl1;
this.cboBuchungsMonat.TabIndex = 4;
this.cboBuchungsMonat.SelectedIndexChanged += new System.EventHandler(this.cboBuchungsMonat_SelectedIndexChanged);
// 
// btnBuchungsstapelerzeugen
// 
this.btnBuchungsstapelerzeugen.Location = new System.Drawing.Point(354, 140);
this.btnBuchungsstapelerzeugen.Name = "btnBuchungsstapelerzeugen";
this.btnBuchungsstapelerzeugen.Size = new System.Drawing.Size(149, 22);
this.btnBuchungsstapelerzeugen.StyleController = this.layoutControl1;
this.btnBuchungsstapelerzeugen.TabIndex = 3;
this.btnBuchungsstapelerzeugen.Text = "Buchungsstapel erzeugen";
this.btnBuchungsstapelerzeugen.Click += new System.EventHandler(this.Create_Buchungsstapel);
// 
// layoutControlGroup1
// 
this.layoutControlGroup1.CustomizationFormText = "layoutControlGroup1";
this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
this.layoutControlGroup1.GroupBordersVisible = false;
this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
this.emptySpaceItem1,
this.layoutControlGroupKonfig,
this.layoutControlGroupDSErzeugen,
this.layoutControlItemcbMandantenAuswahl,
this.layoutControlItemKursformErzeugen});
this.layoutControlGroup1.Name = "layoutControlGroup1";
this.layoutControlGroup1.Size = new System.Drawing.Size(803, 370);
this.layoutControlGroup1.TextVisible = false;
// 
// emptySpaceItem1
// 
this.emptySpaceItem1.AllowHotTrack = false;
this.emptySpaceItem1.CustomizationFormText = "emptySpaceItem1";
this.emptySpaceItem1.Location = new System.Drawing.Point(770, 0);
this.emptySpaceItem1.Name = "emptySpaceItem1";
this.emptySpaceItem1.Size = new System.Drawing.Size(13, 322);
this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
// 
// layoutControlGroupKonfig
// 
this.layoutControlGroupKonfig.CustomizationFormText = "Einstellungen";
this.layoutControlGroupKonfig.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
this.layoutControlItembtnLoadProps,
this.layoutControlItembtnOpenKontenrahmen});
this.layoutControlGroupKonfig.Location = new System.Drawing.Point(0, 24);
this.layoutControlGroupKonfig.Name = "layoutControlGroupKonfig";
this.layoutControlGroupKonfig.Size = new System.Drawing.Size(770, 71);
this.layoutControlGroupKonfig.Text = "Einstellungen";
// 
// layoutControlItembtnLoadProps
// 
this.layoutControlItembtnLoadProps.Control = this.btnLoadProps;
this.layoutControlItembtnLoadProps.CustomizationFormText = "layoutControlItembtnLoadProps";
this.layoutControlItembtnLoadProps.Location = new System.Drawing.Point(0, 0);
this.layoutControlItembtnLoadProps.Name = "layoutControlItembtnLoadProps";
this.layoutControlItembtnLoadProps.Size = new System.Drawing.Size(411, 26);
this.layoutControlItembtnLoadProps.TextSize = new System.Drawing.Size(0, 0);
this.layoutControlItembtnLoadProps.TextVisible = false;
// 
// layoutControlItembtnOpenKontenrahmen
// 
this.layoutControlItembtnOpenKontenrahmen.Control = this.btnOpenKontenrahmen;
this.layoutControlItembtnOpenKontenrahmen.CustomizationFormText = "layoutControlItembtnOpenKontenrahmen";
this.layoutControlItembtnOpenKontenrahmen.Location = new System.Drawing.Point(411, 0);
this.layoutControlItembtnOpenKontenrahmen.Name = "layoutControlItembtnOpenKontenrahmen";
this.layoutControlItembtnOpenKontenrahmen.Size = new System.Drawing.Size(335, 26);
this.layoutControlItembtnOpenKontenrahmen.TextSize = new System.Drawing.Size(0, 0);
this.layoutControlItembtnOpenKontenrahmen.TextVisible = false;
// 
// layoutControlGroupDSErzeugen
// 
this.layoutControlGroupDSErzeugen.CustomizationFormText = "Datensätze erzeugen";
this.layoutControlGroupDSErzeugen.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
this.layoutControlItemcboBuchungsJahre,
this.layoutControlItemcboBuchungsMonat,
this.layoutControlItembtnBuchungsstapelerzeugen,
this.layoutControlItembtnBuchungsstapelProbe,
this.layoutControlItembtnBankUndKassenabgleich,
this.layoutControlItembtnBankundKassenabgleichProbe,
this.layoutControlItembtnGenerateStammdaten,
this.layoutControlItembtnPreCheckData,
this.layoutControlItem13btnExportSachkonten,
this.layoutControlItembtnBuchungsstapelKurzform,
this.layoutControlItembtnBuchungsstapelKurzformProbe,
this.layoutControlItembtnLaufendeDatenProbeKurzform,
this.layoutControlItembtnLaufendeDatenProbe});
this.layoutControlGroupDSErzeugen.Location = new System.Drawing.Point(0, 95);
this.layoutControlGroupDSErzeugen.Name = "layoutControlGroupDSErzeugen";
this.layoutControlGroupDSErzeugen.Size = new System.Drawing.Size(770, 227);
this.layoutControlGroupDSErzeugen.Text = "Datensätze erzeugen";
// 
// layoutControlItemcboBuchungsJahre
// 
this.layoutControlItemcboBuchungsJahre.Control = this.cboBuchungsJahre;
this.layoutControlItemcboBuchungsJahre.CustomizationFormText = "Buchungsjahr auswählen";
this.layoutControlItemcboBuchungsJahre.Location = new System.Drawing.Point(0, 0);
this.layoutControlItemcboBuchungsJahre.Name = "layoutControlItemcboBuchungsJahre";
this.layoutControlItemcboBuchungsJahre.Size = new System.Drawing.Size(330, 40);
this.layoutControlItemcboBuchungsJahre.Text = "Buchungsjahr auswählen";
this.layoutControlItemcboBuchungsJahre.TextLocation = DevExpress.Utils.Locations.Left;
this.layoutControlItemcboBuchungsJahre.TextSize = new System.Drawing.Size(119, 13);
// 
// layoutControlItemcboBuchungsMonat
// 
this.layoutControlItemcboBuchungsMonat.Control = this.cboBuchungsMonat;
this.layoutControlItemcboBuchungsMonat.CustomizationFormText = "Monat auswählen";
this.layoutControlItemcboBuchungsMonat.Location = new System.Drawing.Point(0, 40);
this.layoutControlItemcboBuchungsMonat.Name = "layoutControlItemcboBuchungsMonat";
this.layoutControlItemcboBuchungsMonat.Size = new System.Drawing.Size(330, 40);
this.layoutControlItemcboBuchungsMonat.Text = "Monat auswählen";
this.layoutControlItemcboBuchungsMonat.TextLocation = DevExpress.Utils.Locations.Left;
this.layoutControlItemcboBuchungsMonat.TextSize = new System.Drawing.Size(119, 13);
// 
// layoutControlItembtnBuchungsstapelerzeugen
// 
this.layoutControlItembtnBuchungsstapelerzeugen.Control = this.btnBuchungsstapelerzeugen;
this.layoutControlItembtnBuchungsstapelerzeugen.CustomizationFormText = "layoutControlItembtnBuchungsstapelerzeugen";
this.layoutControlItembtnBuchungsstapelerzeugen.Location = new System.Drawing.Point(330, 0);
this.layoutControlItembtnBuchungsstapelerzeugen.Name = "layoutControlItembtnBuchungsstapelerzeugen";
this.layoutControlItembtnBuchungsstapelerzeugen.Size = new System.Drawing.Size(153, 26);
this.layoutControlItembtnBuchungsstapelerzeugen.TextSize = new System.Drawing.Size(0, 0);
this.layoutControlItembtnBuchungsstapelerzeugen.TextVisible = false;
// 
// layoutControlItembtnBuchungsstapelProbe
// 
this.layoutControlItembtnBuchungsstapelProbe.Control = this.btnBuchungsstapelProbe;
this.layoutControlItembtnBuchungsstapelProbe.CustomizationFormText = "layoutControlItembtnBuchungsstapelProbe";
this.layoutControlItembtnBuchungsstapelProbe.Location = new System.Drawing.Point(330, 26);
this.layoutControlItembtnBuchungsstapelProbe.Name = "layoutControlItembtnBuchungsstapelProbe";
this.layoutControlItembtnBuchungsstapelProbe.Size = new System.Drawing.Size(153, 26);
this.layoutControlItembtnBuchungsstapelProbe.TextSize = new System.Drawing.Size(0, 0);
this.layoutControlItembtnBuchungsstapelProbe.TextVisible = false;
// 
// layoutControlItembtnBankUndKassenabgleich
// 
this.layoutControlItembtnBankUndKassenabgleich.Control = this.btnBankUndKassenabgleich;
this.layoutControlItembtnBankUndKassenabgleich.CustomizationFormText = "layoutControlItembtnBankUndKassenabgleich";
this.layoutControlItembtnBankUndKassenabgleich.Location = new System.Drawing.Point(330, 78);
this.layoutControlItembtnBankUndKassenabgleich.Name = "layoutControlItembtnBankUndKassenabgleich";
this.layoutControlItembtnBankUndKassenabgleich.Size = new System.Drawing.Size(416, 26);
this.layoutControlItembtnBankUndKassenabgleich.TextSize = new System.Drawing.Size(0, 0);
this.layoutControlItembtnBankUndKassenabgleich.TextVisible = false;
// 
// layoutControlItembtnBankundKassenabgleichProbe
// 
this.layoutControlItembtnBankundKassenabgleichProbe.Control = this.btnBankundKassenabgleichProbe;
this.layoutControlItembtnBankundKassenabgleichProbe.CustomizationFormText = "layoutControlItembtnBankundKassenabgleichProbe";
this.layoutControlItembtnBankundKassenabgleichProbe.Location = new System.Drawing.Point(330, 104);
this.layoutControlItembtnBankundKassenabgleichProbe.Name = "layoutControlItembtnBankundKassenabgleichProbe";
this.layoutControlItembtnBankundKassenabgleichProbe.Size = new System.Drawing.Size(416, 26);
this.layoutControlItembtnBankundKassenabgleichProbe.TextSize = new System.Drawing.Size(0, 0);
this.layoutControlItembtnBankundKassenabgleichProbe.TextVisible = false;
// 
// layoutControlItembtnGenerateStammdaten
// 
this.layoutControlItembtnGenerateStammdaten.Control = this.btnGenerateStammdaten;
this.layoutControlItembtnGenerateStammdaten.CustomizationFormText = "layoutControlItembtnGenerateStammdaten";
this.layoutControlItembtnGenerateStammdaten.Location = new System.Drawing.Point(0, 130);
this.layoutControlItembtnGenerateStammdaten.Name = "layoutControlItembtnGenerateStammdaten";
this.layoutControlItembtnGenerateStammdaten.Size = new System.Drawing.Size(746, 26);
this.layoutControlItembtnGenerateStammdaten.TextSize = new System.Drawing.Size(0, 0);
this.layoutControlItembtnGenerateStammdaten.TextVisible = false;
// 
// layoutControlItembtnPreCheckData
// 
this.layoutControlItembtnPreCheckData.Control = this.btnPreCheckData;
this.layoutControlItembtnPreCheckData.Location = new System.Drawing.Point(0, 80);
this.layoutControlItembtnPreCheckData.Name = "layoutControlItembtnPreCheckData";
this.layoutControlItembtnPreCheckData.Size = new System.Drawing.Size(330, 50);
this.layoutControlItembtnPreCheckData.TextSize = new System.Drawing.Size(0, 0);
this.layoutControlItembtnPreCheckData.TextVisible = false;
// 
// layoutControlItem13btnExportSachkonten
// 
this.layoutControlItem13btnExportSachkonten.Control = this.btnExportSachkonten;
this.layoutControlItem13btnExportSachkonten.Location = new System.Drawing.Point(0, 156);
this.layoutControlItem13btnExportSachkonten.Name = "layoutControlItem13btnExportSachkonten";
this.layoutControlItem13btnExportSachkonten.Size = new System.Drawing.Size(746, 26);
this.layoutControlItem13btnExportSachkonten.TextSize = new System.Drawing.Size(0, 0);
this.layoutControlItem13btnExportSachkonten.TextVisible = false;
// 
// layoutControlItembtnBuchungsstapelKurzform
// 
this.layoutControlItembtnBuchungsstapelKurzform.Control = this.btnBuchungsstapelKurzform;
this.layoutControlItembtnBuchungsstapelKurzform.Location = new System.Drawing.Point(483, 0);
this.layoutControlItembtnBuchungsstapelKurzform.Name = "layoutControlItembtnBuchungsstapelKurzform";
this.layoutControlItembtnBuchungsstapelKurzform.Size = new System.Drawing.Size(263, 26);
this.layoutControlItembtnBuchungsstapelKurzform.TextSize = new System.Drawing.Size(0, 0);
this.layoutControlItembtnBuchungsstapelKurzform.TextVisible = false;
// 
// layoutControlItembtnBuchungsstapelKurzformProbe
// 
this.layoutControlItembtnBuchungsstapelKurzformProbe.Control = this.btnBuchungsstapelKurzformProbe;
this.layoutControlItembtnBuchungsstapelKurzformProbe.Location = new System.Drawing.Point(483, 26);
this.layoutControlItembtnBuchungsstapelKurzformProbe.Name = "layoutControlItembtnBuchungsstapelKurzformProbe";
this.layoutControlItembtnBuchungsstapelKurzformProbe.Size = new System.Drawing.Size(263, 26);
this.layoutControlItembtnBuchungsstapelKurzformProbe.TextSize = new System.Drawing.Size(0, 0);
this.layoutControlItembtnBuchungsstapelKurzformProbe.TextVisible = false;
// 
// layoutControlItembtnLaufendeDatenProbeKurzform
// 
this.layoutControlItembtnLaufendeDatenProbeKurzform.Control = this.btnLaufendeDatenProbeKurzform;
this.layoutControlItembtnLaufendeDatenProbeKurzform.Location = new System.Drawing.Point(483, 52);
this.layoutControlItembtnLaufendeDatenProbeKurzform.Name = "layoutControlItembtnLaufendeDatenProbeKurzform";
this.layoutControlItembtnLaufendeDatenProbeKurzform.Size = new System.Drawing.Size(263, 26);
this.layoutControlItembtnLaufendeDatenProbeKurzform.TextSize = new System.Drawing.Size(0, 0);
this.layoutControlItembtnLaufendeDatenProbeKurzform.TextVisible = false;
// 
// layoutControlItembtnLaufendeDatenProbe
// 
this.layoutControlItembtnLaufendeDatenProbe.Control = this.btnLaufendeDatenProbe;
this.layoutControlItembtnLaufendeDatenProbe.Location = new System.Drawing.Point(330, 52);
this.layoutControlItembtnLaufendeDatenProbe.Name = "layoutControlItembtnLaufendeDatenProbe";
this.layoutControlItembtnLaufendeDatenProbe.Size = new System.Drawing.Size(153, 26);
this.layoutControlItembtnLaufendeDatenProbe.TextSize = new System.Drawing.Size(0, 0);
this.layoutControlItembtnLaufendeDatenProbe.TextVisible = false;
// 
// layoutControlItemcbMandantenAuswahl
// 
this.layoutControlItemcbMandantenAuswahl.Control = this.cbMandantenAuswahl;
this.layoutControlItemcbMandantenAuswahl.CustomizationFormText = "Mandantenauswahl";
this.layoutControlItemcbMandantenAuswahl.Location = new System.Drawing.Point(0, 0);
this.layoutControlItemcbMandantenAuswahl.Name = "layoutControlItemcbMandantenAuswahl";
this.layoutControlItemcbMandantenAuswahl.Size = new System.Drawing.Size(770, 24);
this.layoutControlItemcbMandantenAuswahl.Text = "Mandantenauswahl";
this.layoutControlItemcbMandantenAuswahl.TextSize = new System.Drawing.Size(119, 13);
// 
// layoutControlItemKursformErzeugen
// 
this.layoutControlItemKursformErzeugen.Control = this.btnBuchungsstapelKurzformErzeugen;
this.layoutControlItemKursformErzeugen.Location = new System.Drawing.Point(0, 322);
this.layoutControlItemKursformErzeugen.Name = "layoutControlItemKursformErzeugen";
this.layoutControlItemKursformErzeugen.Size = new System.Drawing.Size(783, 28);
this.layoutControlItemKursformErzeugen.TextSize = new System.Drawing.Size(0, 0);
this.layoutControlItemKursformErzeugen.TextVisible = false;
// 
// btnSaveStammdaten
// 
this.btnSaveStammdaten.Location = new System.Drawing.Point(212, 284);
this.btnSaveStammdaten.Name = "btnSaveStammdaten";
this.btnSaveStammdaten.Size = new System.Drawing.Size(194, 23);
this.btnSaveStammdaten.TabIndex = 2;
this.btnSaveStammdaten.Text = "Stammdaten speichern";
this.btnSaveStammdaten.Visible = false;
this.btnSaveStammdaten.Click += new System.EventHandler(this.btnSaveStammdaten_Click);
// 
// btnBuchungsstapelSpeichern
// 
this.btnBuchungsstapelSpeichern.Location = new System.Drawing.Point(210, 313);
this.btnBuchungsstapelSpeichern.Name = "btnBuchungsstapelSpeichern";
this.btnBuchungsstapelSpeichern.Size = new System.Drawing.Size(194, 23);
this.btnBuchungsstapelSpeichern.TabIndex = 5;
this.btnBuchungsstapelSpeichern.Text = "Buchungsstapel Speichern";
this.btnBuchungsstapelSpeichern.Visible = false;
this.btnBuchungsstapelSpeichern.Click += new System.EventHandler(this.btnBuchungsstapelSpeichern_Click);
// 
// labelControl1
// 
this.labelControl1.AllowHtmlString = true;
this.labelControl1.Appearance.Options.UseTextOptions = true;
this.labelControl1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
this.labelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
this.labelControl1.Location = new System.Drawing.Point(34, 199);
this.labelControl1.Name = "labelControl1";
this.labelControl1.Size = new System.Drawing.Size(0, 0);
this.labelControl1.TabIndex = 7;
// 
// labelControl2
// 
this.labelControl2.Location = new System.Drawing.Point(287, 89);
this.labelControl2.Name = "labelControl2";
this.labelControl2.Size = new System.Drawing.Size(119, 13);
this.labelControl2.TabIndex = 8;
this.labelControl2.Text = "Buchungsjahr auswählen";
// 
// btnBuchungsstapelProbeSpeichern
// 
this.btnBuchungsstapelProbeSpeichern.Location = new System.Drawing.Point(212, 244);
this.btnBuchungsstapelProbeSpeichern.Name = "btnBuchungsstapelProbeSpeichern";
this.btnBuchungsstapelProbeSpeichern.Size = new System.Drawing.Size(194, 23);
this.btnBuchungsstapelProbeSpeichern.TabIndex = 10;
this.btnBuchungsstapelProbeSpeichern.Text = "Probe Datei Speichern";
this.btnBuchungsstapelProbeSpeichern.Visible = false;
this.btnBuchungsstapelProbeSpeichern.Click += new System.EventHandler(this.btnBuchungsstapelProbeSpeichern_Click);
// 
// btnAktuellenMonatexportieren
// 
this.btnAktuellenMonatexportieren.Location = new System.Drawing.Point(212, 199);
this.btnAktuellenMonatexportieren.Name = "btnAktuellenMonatexportieren";
this.btnAktuellenMonatexportieren.Size = new System.Drawing.Size(150, 23);
toolTipTitleItem1.Text = "aktuellen Monat exportieren";
toolTipItem1.LeftIndent = 6;
toolTipItem1.Text = "mit dieser Option können Sie Daten des laufenden Monats auslesen.\r\nDer endgültig" +
"e Export erfolgt allerdings erst nach Monatsende mit der Option: Buchungsstapel e" +
"rzeugen.";
superToolTip1.Items.Add(toolTipTitleItem1);
superToolTip1.Items.Add(toolTipItem1);
this.btnAktuellenMonatexportieren.SuperTip = superToolTip1;
this.btnAktuellenMonatexportieren.TabIndex = 12;
this.btnAktuellenMonatexportieren.Text = "aktuellen Monat exportieren";
this.btnAktuellenMonatexportieren.Click += new System.EventHandler(this.btnAktuellenMonatexportieren_Click);
// 
// frmBMDSchnittstelle
// 
this.Appearance.Options.UseFont = true;
this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
this.ClientSize = new System.Drawing.Size(803, 370);
this.Controls.Add(this.layoutControl1);
this.Controls.Add(this.btnAktuellenMonatexportieren);
this.Controls.Add(this.btnBuchungsstapelProbeSpeichern);
this.Controls.Add(this.labelControl2);
this.Controls.Add(this.labelControl1);
this.Controls.Add(this.btnBuchungsstapelSpeichern);
this.Controls.Add(this.btnSaveStammdaten);
this.Font = new System.Drawing.Font("Segoe UI", 8F);
this.Name = "frmBMDSchnittstelle";
this.Text = "BMD Schnittstelle";
this.VisibleChanged += new System.EventHandler(this.frmBMDSchnittstelle_VisibleChanged);
((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
this.layoutControl1.ResumeLayout(false);
((System.ComponentModel.ISupportInitialize)(this.cbMandantenAuswahl.Properties)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.cboBuchungsJahre.Properties)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.cboBuchungsMonat.Properties)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupKonfig)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnLoadProps)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnOpenKontenrahmen)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupDSErzeugen)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcboBuchungsJahre)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcboBuchungsMonat)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBuchungsstapelerzeugen)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBuchungsstapelProbe)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBankUndKassenabgleich)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBankundKassenabgleichProbe)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnGenerateStammdaten)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnPreCheckData)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13btnExportSachkonten)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBuchungsstapelKurzform)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBuchungsstapelKurzformProbe)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnLaufendeDatenProbeKurzform)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnLaufendeDatenProbe)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcbMandantenAuswahl)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.layoutControlItemKursformErzeugen)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.xpCollection1)).EndInit();
this.ResumeLayout(false);
this.PerformLayout();
        }

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.SimpleButton btnLoadProps;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraEditors.SimpleButton btnBuchungsstapelKurzformErzeugen;
        private DevExpress.XtraEditors.SimpleButton btnLaufendeDatenProbeKurzform;
        private DevExpress.XtraEditors.SimpleButton btnBuchungsstapelKurzformProbe;
        private DevExpress.XtraEditors.SimpleButton btnBuchungsstapelKurzform;
        private DevExpress.XtraEditors.SimpleButton btnExportSachkonten;
        private DevExpress.XtraEditors.SimpleButton btnPreCheckData;
        private DevExpress.XtraEditors.SimpleButton btnLaufendeDatenProbe;
        private DevExpress.XtraEditors.ComboBoxEdit cbMandantenAuswahl;
        private DevExpress.XtraEditors.SimpleButton btnBankUndKassenabgleich;
        private DevExpress.XtraEditors.SimpleButton btnBankundKassenabgleichProbe;
        private DevExpress.XtraEditors.SimpleButton btnOpenKontenrahmen;
        private DevExpress.XtraEditors.SimpleButton btnGenerateStammdaten;
        private DevExpress.XtraEditors.SimpleButton btnBuchungsstapelProbe;
        private DevExpress.XtraEditors.ComboBoxEdit cboBuchungsJahre;
        private DevExpress.XtraEditors.ComboBoxEdit cboBuchungsMonat;
        private DevExpress.XtraEditors.SimpleButton btnBuchungsstapelerzeugen;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupKonfig;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnLoadProps;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnOpenKontenrahmen;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupDSErzeugen;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemcboBuchungsJahre;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemcboBuchungsMonat;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnBuchungsstapelerzeugen;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnBuchungsstapelProbe;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnBankUndKassenabgleich;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnBankundKassenabgleichProbe;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnGenerateStammdaten;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnPreCheckData;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem13btnExportSachkonten;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnBuchungsstapelKurzform;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnBuchungsstapelKurzformProbe;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnLaufendeDatenProbeKurzform;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnLaufendeDatenProbe;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemcbMandantenAuswahl;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemKursformErzeugen;
        private DevExpress.Xpo.XPCollection xpCollection1;
        private DevExpress.XtraEditors.SimpleButton btnSaveStammdaten;
        private DevExpress.XtraEditors.SimpleButton btnBuchungsstapelSpeichern;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.SimpleButton btnBuchungsstapelProbeSpeichern;
        private DevExpress.XtraEditors.SimpleButton btnAktuellenMonatexportieren;
    }
}
