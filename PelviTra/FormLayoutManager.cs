/*
 * Stores a form's window state, position and size as integer values under a child node of a given
 * RALNode, and restores them later. The node is looked up once at construction, named by an
 * explicit string or by the form's type name, and the static helpers build a throwaway manager
 * around the same instance calls. Loading must run position before size, because LoadSize acts on
 * the WindowState that LoadPosition has just set.
 */
using System.Drawing; 
using System.Windows.Forms;
using NorroVio;

namespace PelviTra
{
    public class FormLayoutManager
    {
        /// <summary>
        /// Child node that holds this form's values; SavePosition and both Load methods do nothing
        /// when it is null.
        /// </summary>
        RALNode _RALNode = null;

        public FormLayoutManager(RALNode pParentNode, string pFormName)
        {
            _RALNode = pParentNode.GetSubKeyNode(pFormName); 
        }


        public FormLayoutManager(RALNode pParentNode, Form pForm)
        {
            // Keys by the runtime type name, so every instance of one form class shares one stored
            // layout.
            _RALNode = pParentNode.GetSubKeyNode(pForm.GetType().Name);
        }

        public static void SaveSizeAndPosition(RALNode pParentNode, Form pForm)
        {
            SaveSizeAndPosition(pParentNode, pForm.GetType().Name, pForm);
        }


        /// <summary>
        /// Position is saved first, which also writes WindowState, and then size; both skip the
        /// coordinates unless the form is Normal.
        /// </summary>
        public static void SaveSizeAndPosition(RALNode pParentNode, string pFormName, Form pForm)
        {
            FormLayoutManager pFormLayoutManager = new FormLayoutManager(pParentNode, pFormName); 
            pFormLayoutManager.SavePosition(pForm); 
            pFormLayoutManager.SaveSize(pForm); 
        }

        public static void LoadSizeAndPosition(RALNode pParentNode, Form pForm)
        {
            LoadSizeAndPosition(pParentNode, pForm.GetType().Name, pForm);
        }

        public static void LoadSizeAndPosition(RALNode pParentNode, string pFormName, Form pForm)
        { 
            FormLayoutManager pFormLayoutManager = new FormLayoutManager(pParentNode, pFormName);
            pFormLayoutManager.LoadPosition(pForm);
            pFormLayoutManager.LoadSize(pForm);
        }



        public void SaveSizeAndPosition(Form pForm)
        {
            SavePosition(pForm); 
            SaveSize(pForm); 
        }


        public void LoadSizeAndPosition(Form pForm)
        {
            LoadPosition(pForm);
            LoadSize(pForm); 
        }

        public void SavePosition(Form pForm)
        {
            if (null != _RALNode)
            {

                // NOTE: 
                // If you intend to close the form, save and resore the position,
                // then change WindowState to Normal in OnFormClosing. Otherwise the form will 
                // maximize when opened. 

                _RALNode.SetIntValue("WindowState", (int)pForm.WindowState);

                // A maximized or minimized form's bounds are not its restored bounds, so top and
                // left keep whatever was last saved while the form was Normal.
                if (pForm.WindowState == FormWindowState.Normal)
                {
                    _RALNode.SetIntValue("top", pForm.Top);
                    _RALNode.SetIntValue("left", pForm.Left);
                }
            }
        }


        public void LoadPosition(Form pForm)
        {
            if (null == _RALNode)
                return;

            // The form's current state is passed as the fallback for a missing WindowState value.
            FormWindowState pDefaultState = (FormWindowState)_RALNode.GetIntValue("WindowState", (int)pForm.WindowState);

            switch (pDefaultState)
            {
                // A saved Minimized state (1) is restored as Normal, with the saved top and left,
                // so the form does not reopen minimized.
                case FormWindowState.Minimized:
                case FormWindowState.Normal:
                    {
                        pForm.WindowState = FormWindowState.Normal;

                        // Coordinates are applied only when top differs from -1, the fallback
                        // passed here, and from -32000; StartPosition becomes Manual so Windows
                        // Forms keeps the assigned Top and Left when the form is shown.
                        if (-1 != _RALNode.GetIntValue("top", -1) && -32000 != _RALNode.GetIntValue("top", -1))
                        {
                            pForm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                            pForm.Top = _RALNode.GetIntValue("top", pForm.Top);
                            pForm.Left = _RALNode.GetIntValue("left", pForm.Left); 

                        }
                    }
                    break;

                // Maximized is reapplied as it is, and the stored top and left are ignored.
                case FormWindowState.Maximized:
                    {
                        pForm.WindowState = pDefaultState;
                    }
                    break;
            }
        }


        #region Size

        public void SaveSize(Form pForm)
        {
            // NOTE: 
            // If you intend to close the form, save and resore the position,
            // then change WindowState to Normal in OnFormClosing. Otherwise the form will 
            // maximize when opened. 

            // If the form is normal, save the size of the window in case it becomes non-resizable 
            if (pForm.WindowState == FormWindowState.Normal)
            {
                _RALNode.SetIntValue("width", pForm.Width);
                _RALNode.SetIntValue("height", pForm.Height);
            }
        }

        public void LoadSize(Form pForm)
        {
            if (null == _RALNode)
                return;


            // Reads the state that LoadPosition may already have set, so a maximized form returns
            // here and keeps its default size.
            switch (pForm.WindowState) // as is. 
            {
                case FormWindowState.Minimized:
                case FormWindowState.Normal:
                    {
                        // Nothing. we want to restore non-resizable windows to their proper values.
                    }
                    break;

                default:

                    return;
            }

            pForm.WindowState = FormWindowState.Normal;

            // Height is applied only together with width and is keyed on width alone; a stored 800
            // by 600 resizes the form to 800 by 600.
            if (-1 != _RALNode.GetIntValue("width", -1))
            {
                pForm.Width = _RALNode.GetIntValue("width", pForm.Width);
                pForm.Height = _RALNode.GetIntValue("height", pForm.Height);
            }
        }


        #endregion
    }

}
