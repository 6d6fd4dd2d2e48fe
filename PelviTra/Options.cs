/*
 * Base settings dialog that subclasses extend with their own groups, pages and settings. On load
 * it registers the default General Settings group, lets the subclass add more, then builds a tree
 * with one root per group and one child per page. Each node is tagged with a tab index, so
 * focusing it switches the header-less tab control. UpdateData walks every registered
 * OptionSetting and hands it to a handler for its control type, which loads from App.Settings or
 * saves back. OK and Apply validate and then save; a change in a wired control marks the form
 * dirty, which enables Apply until the next load or save.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using NorroVio;

namespace PelviTra {
	public partial class Options : XtraForm {

    #region Protected-properties

    /// <summary>
    /// Filled once in Options_Load, in display order. Both the tree and UpdateData iterate it, so a
    /// setting is loaded and saved only if it sits on a page in one of these groups.
    /// </summary>
    protected List<OptionGroup> OptionGroups { get; private set; }
    protected OptionPage GeneralDisplay { get; private set; }

    /// <summary>
    /// Subclasses must override this; every handler reads and writes its setting through
    /// App.Settings.
    /// </summary>
    protected virtual BRASATECApp App {
      get {
        throw new NotImplementedException("Must implement Options.App.get!");
      }
    }

    #endregion

    #region Privates

    private bool __dirty = false;
		/// <summary>
		/// Backing flag mirrored into btnApply.Enabled on every assignment, so Apply is clickable
		/// only while there are unsaved changes.
		/// </summary>
		private bool _dirty {
			get {
				return __dirty;
			}
			set {
				__dirty = value;
				btnApply.Enabled = value;
			}
		}

		#endregion

		#region Construc/Destruc

		public Options() {
			InitializeComponent();

      OptionGroups = new List<OptionGroup>();
		}

		#endregion

		#region Event-Handlers

		private void Options_Load(object sender, EventArgs e) {
			// Skips the setup below when the form is opened in the designer.
			if(DesignMode) { return; }

      // Reading App here throws at once if a subclass has not overridden it, before any tree nodes
      // or controls are touched.
      var loApp = App;

      // The default group is added before the subclass hook, so it is always the first group and
      // its Display page is the first child node.
      AddDefaultOptionGroup();

      SetupGroupsAndPages();

      // Tab headers are hidden; the tree is the only way to switch pages.
      OptionsTabs.ShowTabHeader = DevExpress.Utils.DefaultBoolean.False;
      SKIN.Properties.Items.AddRange(AppLookAndFeel.GetSkins());

      foreach(OptionGroup loOptionGroup in OptionGroups) {
        var loTreeRootNode = PropertyTree.AppendNode(null, null);
        loTreeRootNode.SetValue("name", loOptionGroup.GroupName);
        // A group node carries its first page's index, so selecting the group shows that page; a
        // group therefore needs at least one page.
        loTreeRootNode.Tag = loOptionGroup.OptionPages[0].PageIndex;

        foreach (OptionPage loOption in loOptionGroup.OptionPages) {
          var loTreeChildNode = PropertyTree.AppendNode(null, loTreeRootNode);
          loTreeChildNode.SetValue("name", loOption.PageName);
          loTreeChildNode.Tag = loOption.PageIndex;
        }
      }

			PropertyTree.ExpandAll();
			// Focuses the Display page of the default group, which raises AfterFocusNode and
			// selects its tab.
			PropertyTree.SetFocusedNode(PropertyTree.Nodes[0].Nodes[0]);

      // Loads stored values into the controls before the form is shown; UpdateData clears the
      // dirty flag afterwards.
      UpdateData(false);
			UpdateButtons();
		}

    /// <summary>
    /// Registers the built-in skin setting. Its page index is looked up from the
    /// GeneralSettings_Default tab's position rather than fixed, so the tree and the tab control
    /// stay aligned if pages are reordered.
    /// </summary>
    protected void AddDefaultOptionGroup() {

      var loDefaultOptionGroup = new OptionGroup("General Settings");

      GeneralDisplay = new OptionPage("Display", OptionsTabs.TabPages.IndexOf(GeneralSettings_Default));

      GeneralDisplay.OptionSettings.Add(new OptionSetting(SKIN, OptionSetting.ControlType.SkinBox, "SKIN", OptionSetting.SettingType.String));

      loDefaultOptionGroup.OptionPages.Add(GeneralDisplay);

      OptionGroups.Add(loDefaultOptionGroup);
    }

    /// <summary>
    /// Hook for subclasses to append their own OptionGroup entries. It runs after the default group
    /// is added and before the tree is built.
    /// </summary>
    protected virtual void SetupGroupsAndPages() {
    }

    /// <summary>
    /// Gate for OK and Apply: returning false skips saving and, for OK, keeps the dialog open.
    /// </summary>
    protected virtual bool ValidateAllSettings() {
      return true;
    }

		protected virtual void btnOK_Click(object sender, EventArgs e) {
			if(ValidateAllSettings()) {
				UpdateData(true);
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// Closes without calling UpdateData, so values edited since the last Apply are not
		/// written.
		/// </summary>
		protected virtual void btnCancel_Click(object sender, EventArgs e) {
			Close();
		}

		/// <summary>
		/// Shared change handler. The designer wires SKIN's SelectedIndexChanged to it, and
		/// subclasses can wire their own controls.
		/// </summary>
		protected virtual void MakeDirty(object sender, EventArgs e) {
			_dirty = true;
			UpdateButtons();
		}

		/// <summary>
		/// Saves without closing; UpdateData resets the dirty flag, so Apply is disabled again.
		/// </summary>
		protected virtual void btnApply_Click(object sender, EventArgs e) {
			if(ValidateAllSettings()) {
				UpdateData(true);
			}
		}

    #endregion

    #region Overridables

    /// <summary>
    /// Called after load and after each change; the base form does nothing here.
    /// </summary>
    protected virtual void UpdateButtons() {
    }

		/// <summary>
		/// Any setting registered as ControlType.Manual needs this overridden, or loading the form
		/// throws.
		/// </summary>
		protected virtual void HandleManualControlType(OptionSetting pSetting, bool pSave) {
			throw new NotImplementedException("Must handle manual control type load/save in Options subclass!");
		}

		/// <summary>
		/// The cast requires a TextEdit or a subclass of it; only String settings are handled, and
		/// other types throw.
		/// </summary>
		protected virtual void HandleTextboxControlType(OptionSetting pSetting, bool pSave) {

			var tempControl = (TextEdit)pSetting.Control;

			if(pSetting.settingType == OptionSetting.SettingType.String) {
				if(pSave) App.Settings.SetSetting(pSetting.SettingName, tempControl.Text);
				else tempControl.Text = App.Settings.GetSetting(pSetting.SettingName);
			} else throw new NotImplementedException("NorroVioGUI.Options.HandleTextboxControlType() currently only accepts String Setting types; please enhance");

		}

		protected virtual void HandleCheckboxControlType(OptionSetting pSetting, bool pSave) {
			var tempControl = (CheckEdit)pSetting.Control;

			switch(pSetting.settingType) {
				case OptionSetting.SettingType.Bool:
					if(pSave) App.Settings.SetSetting(pSetting.SettingName, tempControl.Checked);
          else tempControl.Checked = App.Settings.GetSettingBool(pSetting.SettingName);
          break;
				default:
					throw new NotImplementedException("NorroVioGUI.Options.HandleCheckboxControlType() currently only accepts Bool Setting types; please enhance");
			}

		}

		/// <summary>
		/// Stores the selected item's position, not its text: in a group of three items, choosing
		/// the third saves 2.
		/// </summary>
		protected virtual void HandleRadioboxControlType(OptionSetting pSetting, bool pSave) {
			var tempControl = (RadioGroup)pSetting.Control;

			switch(pSetting.settingType) {
				case OptionSetting.SettingType.Int:
					if(pSave) App.Settings.SetSetting(pSetting.SettingName, tempControl.SelectedIndex);
					else tempControl.SelectedIndex = App.Settings.GetSettingInt(pSetting.SettingName);
					break;
				default:
					throw new NotImplementedException("NorroVioGUI.Options.HandleRadioboxControlType() currently only accepts Int Setting types; please enhance");
			}

		}

		/// <summary>
		/// EditValue is converted rather than cast. For an Int setting a spin value of 2.5 saves as
		/// 2, because Convert.ToInt32 rounds halves to even; for a Double setting it saves as 2.5.
		/// </summary>
		protected virtual void HandleSpinboxControlType(OptionSetting pSetting, bool pSave) {
			var tempControl = (SpinEdit)pSetting.Control;

			switch(pSetting.settingType) {
				case OptionSetting.SettingType.Int:
					if(pSave) App.Settings.SetSetting(pSetting.SettingName, Convert.ToInt32(tempControl.EditValue));
					else tempControl.EditValue = App.Settings.GetSettingInt(pSetting.SettingName);
					break;
				case OptionSetting.SettingType.Double:
					if(pSave) App.Settings.SetSetting(pSetting.SettingName, Convert.ToDouble(tempControl.EditValue));
					else tempControl.EditValue = App.Settings.GetSettingDouble(pSetting.SettingName);
					break;
				default:
					throw new NotImplementedException("NorroVioGUI.Options.HandleSpinboxControlType() currently only accepts Int Setting types; please enhance");
			}
		}

		/// <summary>
		/// The unboxing cast needs EditValue to hold an int. Loading writes the int read from
		/// settings back into EditValue.
		/// </summary>
		protected virtual void HandleColorboxControlType(OptionSetting pSetting, bool pSave) {
			var tempControl = (ColorEdit)pSetting.Control;

			switch(pSetting.settingType) {
				case OptionSetting.SettingType.Int:
					if(pSave) App.Settings.SetSetting(pSetting.SettingName, (int)tempControl.EditValue);
					else tempControl.EditValue = App.Settings.GetSettingInt(pSetting.SettingName);
					break;
				default:
					throw new NotImplementedException("NorroVioGUI.Options.HandleColorboxControlType() currently only accepts Int Setting types; please enhance");
			}

		}

		/// <summary>
		/// Ignores SettingType. Saving writes the chosen skin's name and applies that skin to the
		/// running look and feel at once. Loading always reads the "SKIN" key, which matches how
		/// the default page registers it.
		/// </summary>
		protected virtual void HandleSkinboxControlType(OptionSetting pSetting, bool pSave) {
			var tempControl = (ComboBoxEdit)pSetting.Control;

      if (pSave) {
        App.Settings.SetSetting(pSetting.SettingName, ((AppSkin)tempControl.SelectedItem).SkinName);
        AppLookAndFeel.CurrentSkin = (AppSkin)tempControl.SelectedItem;


      } else {

				tempControl.SelectedItem = AppLookAndFeel.FindSkin(App.Settings.GetSetting("SKIN"));

			}

		}

		/// <summary>
		/// Only Int and String settings are supported, in both directions. On load, a new item with
		/// an empty caption and the stored value is assigned, so which listed entry shows as
		/// selected depends on how that item type compares with the entries in the list.
		/// </summary>
		protected virtual void HandleDropdownBoxControlType(OptionSetting pSetting, bool pSave) {
			var tempControl = (ComboBoxEdit)pSetting.Control;

			if(pSave) {

				switch(pSetting.settingType) {
					case OptionSetting.SettingType.Int:
						App.Settings.SetSetting(pSetting.SettingName, ((DropdownItem)tempControl.SelectedItem).Value);
						break;
					case OptionSetting.SettingType.String:
						App.Settings.SetSetting(pSetting.SettingName, ((DropdownStringItem)tempControl.SelectedItem).Value);
						break;
					default:
						throw new Exception("Setting type not supported");
				}

			} else {

				switch(pSetting.settingType) {
					case OptionSetting.SettingType.Int:
						tempControl.SelectedItem = new DropdownItem("", App.Settings.GetSettingInt(pSetting.SettingName));
						break;
					case OptionSetting.SettingType.String:
						tempControl.SelectedItem = new DropdownStringItem("", App.Settings.GetSetting(pSetting.SettingName));
						break;
					default:
						throw new Exception("Setting type not supported");
				}

			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Visits settings in group, page and list order and dispatches each one by its control
		/// type; a ControlType value outside the cases is skipped. If a handler throws, the walk
		/// stops: earlier settings are already done and the dirty flag is left unchanged.
		/// </summary>
		protected virtual void UpdateData(bool bSave) {

      foreach(OptionGroup loOptionGroup in OptionGroups) {
        foreach (OptionPage loPage in loOptionGroup.OptionPages) {
          foreach (OptionSetting loOption in loPage.OptionSettings) {
            switch (loOption.controlType) {
              case OptionSetting.ControlType.Manual:
                HandleManualControlType(loOption, bSave);
                break;
              case OptionSetting.ControlType.Textbox:
                HandleTextboxControlType(loOption, bSave);
                break;
              case OptionSetting.ControlType.Checkbox:
                HandleCheckboxControlType(loOption, bSave);
                break;
              case OptionSetting.ControlType.Radiobox:
                HandleRadioboxControlType(loOption, bSave);
                break;
              case OptionSetting.ControlType.SpinBox:
                HandleSpinboxControlType(loOption, bSave);
                break;
              case OptionSetting.ControlType.ColorBox:
                HandleColorboxControlType(loOption, bSave);
                break;
              case OptionSetting.ControlType.SkinBox:
                HandleSkinboxControlType(loOption, bSave);
                break;
              case OptionSetting.ControlType.DropdownBox:
                HandleDropdownBoxControlType(loOption, bSave);
                break;
            }
          }
        }
      }

      // Cleared after the walk because loading can raise change events, such as SKIN's
      // SelectedIndexChanged calling MakeDirty; clearing it first would leave Apply enabled after
      // a fresh load.
      _dirty = false;
		}

    #endregion
    
		#region Event-Handlers

		private void PropertyTree_AfterFocusNode(object sender, NodeEventArgs e) {
			// Tags hold the tab index set in Options_Load; a node without a tag leaves the current
			// page showing.
			if(e.Node.Tag != null) {
				OptionsTabs.SelectedTabPageIndex = (int) e.Node.Tag;
			}
		}

		private void Options_Paint(object sender, PaintEventArgs e) {
			// Draws a dark grey rule along the bottom edge of the tab control, in form client
			// coordinates.
			e.Graphics.DrawLine(Pens.DarkGray, OptionsTabs.Left, OptionsTabs.Bottom, OptionsTabs.Right, OptionsTabs.Bottom);
		}

		#endregion

		#region Initialization

    private IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Options));
      this.PropertyTree = new SimpleTreeControl();
      this.OptionsTabs = new DevExpress.XtraTab.XtraTabControl();
      this.GeneralSettings_Default = new DevExpress.XtraTab.XtraTabPage();
      this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
      this.SKIN = new DevExpress.XtraEditors.ComboBoxEdit();
      this.btnApply = new DevExpress.XtraEditors.SimpleButton();
      this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
      this.btnOK = new DevExpress.XtraEditors.SimpleButton();
      ((System.ComponentModel.ISupportInitialize)(this.PropertyTree)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.OptionsTabs)).BeginInit();
      this.OptionsTabs.SuspendLayout();
      this.GeneralSettings_Default.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.SKIN.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // PropertyTree
      // 
      this.PropertyTree.Location = new System.Drawing.Point(12, 12);
      this.PropertyTree.Name = "PropertyTree";
      this.PropertyTree.OptionsBehavior.Editable = false;
      this.PropertyTree.OptionsView.ShowColumns = false;
      this.PropertyTree.OptionsView.ShowHorzLines = false;
      this.PropertyTree.OptionsView.ShowIndicator = false;
      this.PropertyTree.Size = new System.Drawing.Size(210, 350);
      this.PropertyTree.TabIndex = 0;
      this.PropertyTree.AfterFocusNode += new DevExpress.XtraTreeList.NodeEventHandler(this.PropertyTree_AfterFocusNode);
      // 
      // OptionsTabs
      // 
      this.OptionsTabs.AppearancePage.PageClient.Options.UseBorderColor = true;
      this.OptionsTabs.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
      this.OptionsTabs.BorderStylePage = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.OptionsTabs.Location = new System.Drawing.Point(228, 12);
      this.OptionsTabs.Name = "OptionsTabs";
      this.OptionsTabs.PaintStyleName = "Flat";
      this.OptionsTabs.SelectedTabPage = this.GeneralSettings_Default;
      this.OptionsTabs.ShowTabHeader = DevExpress.Utils.DefaultBoolean.True;
      this.OptionsTabs.Size = new System.Drawing.Size(484, 350);
      this.OptionsTabs.TabIndex = 1;
      this.OptionsTabs.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.GeneralSettings_Default});
      // 
      // GeneralSettings_Default
      // 
      this.GeneralSettings_Default.Appearance.PageClient.Options.UseBorderColor = true;
      this.GeneralSettings_Default.Controls.Add(this.labelControl1);
      this.GeneralSettings_Default.Controls.Add(this.SKIN);
      this.GeneralSettings_Default.Name = "GeneralSettings_Default";
      this.GeneralSettings_Default.Size = new System.Drawing.Size(482, 326);
      this.GeneralSettings_Default.Text = "General:Default";
      // 
      // labelControl1
      // 
      this.labelControl1.Location = new System.Drawing.Point(72, 157);
      this.labelControl1.Name = "labelControl1";
      this.labelControl1.Size = new System.Drawing.Size(60, 13);
      this.labelControl1.TabIndex = 7;
      this.labelControl1.Text = "Display Skin:";
      // 
      // SKIN
      // 
      this.SKIN.Location = new System.Drawing.Point(152, 154);
      this.SKIN.Name = "SKIN";
      this.SKIN.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.SKIN.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.SKIN.Size = new System.Drawing.Size(260, 20);
      this.SKIN.TabIndex = 6;
      this.SKIN.SelectedIndexChanged += new System.EventHandler(this.MakeDirty);
      // 
      // btnApply
      // 
      this.btnApply.Location = new System.Drawing.Point(637, 368);
      this.btnApply.Name = "btnApply";
      this.btnApply.Size = new System.Drawing.Size(75, 23);
      this.btnApply.TabIndex = 4;
      this.btnApply.Text = "Apply";
      this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(556, 368);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 3;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // btnOK
      // 
      this.btnOK.Location = new System.Drawing.Point(475, 368);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(75, 23);
      this.btnOK.TabIndex = 2;
      this.btnOK.Text = "OK";
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // Options
      // 
      this.AcceptButton = this.btnOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(718, 398);
      this.Controls.Add(this.btnApply);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.OptionsTabs);
      this.Controls.Add(this.PropertyTree);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "Options";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Options";
      this.Load += new System.EventHandler(this.Options_Load);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.Options_Paint);
      ((System.ComponentModel.ISupportInitialize)(this.PropertyTree)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.OptionsTabs)).EndInit();
      this.OptionsTabs.ResumeLayout(false);
      this.GeneralSettings_Default.ResumeLayout(false);
      this.GeneralSettings_Default.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.SKIN.Properties)).EndInit();
      this.ResumeLayout(false);

    }

		private SimpleTreeControl PropertyTree;

		private SimpleButton btnApply;
		private SimpleButton btnCancel;
		private SimpleButton btnOK;

    /// <summary>
    /// Protected so subclasses can add tab pages and register their controls as settings.
    /// </summary>
    protected DevExpress.XtraTab.XtraTabControl OptionsTabs;
    protected DevExpress.XtraEditors.LabelControl labelControl1;
    protected ComboBoxEdit SKIN;
    protected DevExpress.XtraTab.XtraTabPage GeneralSettings_Default;

    #endregion
  }

}
