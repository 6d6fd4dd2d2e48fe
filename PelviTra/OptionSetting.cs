/*
 * Pairs one editor control with the name and value type of one application setting. The Options
 * form walks these pairs, uses ControlType to pick a load or save routine, and uses SettingType to
 * pick which typed getter and setter that routine calls.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace PelviTra {

  public class OptionSetting {

    public enum ControlType { Manual = 0, Textbox, Checkbox, Radiobox, SpinBox, ColorBox, SkinBox, DropdownBox };
    public enum SettingType { String = 0, Int, Bool, Double };

    public Control Control { get; private set; }
    public string SettingName { get; private set; }
    public ControlType controlType { get; private set; }
    public SettingType settingType { get; private set; }

    public OptionSetting(Control pControl, ControlType pControlType, string pSettingName, SettingType pSettingType) {
      Control = pControl;
      controlType = pControlType;
      SettingName = pSettingName;
      settingType = pSettingType;
    }

  }

}
