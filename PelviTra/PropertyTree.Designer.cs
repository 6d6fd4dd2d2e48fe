namespace PelviTra {
  partial class PropertyTree {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
			this.treeProperties = new SimpleTreeControl();
			((System.ComponentModel.ISupportInitialize)(this.treeProperties)).BeginInit();
			this.SuspendLayout();
			// 
			// treeProperties
			// 
			this.treeProperties.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.treeProperties.Location = new System.Drawing.Point(1, 1);
			this.treeProperties.Name = "treeProperties";
			this.treeProperties.OptionsBehavior.Editable = false;
			this.treeProperties.OptionsView.ShowColumns = false;
			this.treeProperties.OptionsView.ShowHorzLines = false;
			this.treeProperties.OptionsView.ShowIndicator = false;
			this.treeProperties.Size = new System.Drawing.Size(210, 350);
			this.treeProperties.TabIndex = 1;
			this.treeProperties.AfterFocusNode += new DevExpress.XtraTreeList.NodeEventHandler(this.treeProperties_AfterFocusNode);
			// 
			// PropertyTree
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.treeProperties);
			this.Name = "PropertyTree";
			this.Size = new System.Drawing.Size(212, 352);
			this.Load += new System.EventHandler(this.PropertyTree_Load);
			((System.ComponentModel.ISupportInitialize)(this.treeProperties)).EndInit();
			this.ResumeLayout(false);

		}

    public SimpleTreeControl treeProperties;
    #endregion
  }
}
