/*
 * Declares an empty GUITools class with only a parameterless constructor.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository; 

namespace PelviTra
{
    public class GUITools
    {
        public GUITools()
        {
        }
    }
}
