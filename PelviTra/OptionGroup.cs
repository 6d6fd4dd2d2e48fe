using System.Collections.Generic;

namespace PelviTra
{
    /// <summary>
    /// A root node of the Options tree; its pages are the child nodes.
    /// </summary>
    public class OptionGroup
    {
        public string GroupName { get; private set; }
        public List<OptionPage> OptionPages { get; } = new List<OptionPage>();

        public OptionGroup(string pGroupName)
        {
            GroupName = pGroupName;
        }
    }

    /// <summary>
    /// One page of Options: the index of its tab page, and the settings its controls hold.
    /// </summary>
    public class OptionPage
    {
        public string PageName { get; private set; }
        public int PageIndex { get; private set; }
        public List<OptionSetting> OptionSettings { get; } = new List<OptionSetting>();

        public OptionPage(string pPageName, int pPageIndex)
        {
            PageName = pPageName;
            PageIndex = pPageIndex;
        }
    }
}
