using System;
using System.Collections.Generic;

namespace PelviTra
{
    /// <summary>
    /// ovladani skinu
    /// </summary>
    public class AppLookAndFeel
    {
        /// <summary>
        /// aktualni skin
        /// </summary>
        public static AppSkin CurrentSkin
        {
            get {
                // Builds a new AppSkin from the active DevExpress look-and-feel on every read, so
                // it never returns an entry of the skins list and comparing it by reference to a
                // FindSkin result is false.
                return new AppSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel.Style, DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel.SkinName);
            }
            set {
                // A null assignment is ignored and leaves the current theme unchanged.
                if (null!=value) value.SetDefault();
            }
        }
        #region STATIC FUNCTIONS

        /// <summary>
        /// Filled once when the class is first used, so skins registered with SkinManager after
        /// that do not appear.
        /// </summary>
        static AppSkins skins = new AppSkins(true);

        /// <summary>
        /// vrati seznam skinu
        /// </summary>
        public static AppSkins GetSkins() {
            // Returns clones so callers can change or reorder their list without touching the
            // shared static one.
            return skins.Copy();
        }

        /// <summary>
        /// vrati skin podle jmena
        /// </summary>
        public static AppSkin FindSkin(string pName) {
            foreach (AppSkin o in skins) {
                // Exact, case-sensitive match on SkinName; returns the shared instance, not a
                // copy.
                if (pName==o.SkinName) return o;
            }
            return null;
        }


        #endregion STATIC FUNCTIONS
    }

    /// <summary>
    /// seznam skinu
    /// </summary>
    public class AppSkins : List<AppSkin> {
        /// <summary>
        /// konstruktor, pri pFill naplni seznam vsemi moznymi skiny od devexpress
        /// </summary>
        public AppSkins(bool pFill) {
            if (pFill) Fill();
        }

        /// <summary>
        /// naplni seznam zakladnimi styly a vsemi skiny od devexpress
        /// </summary>
        public void Fill() {
            this.Add(new AppSkin(DevExpress.LookAndFeel.LookAndFeelStyle.Flat, "Flat"));
            this.Add(new AppSkin(DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat, "Ultra Flat"));
            this.Add(new AppSkin(DevExpress.LookAndFeel.LookAndFeelStyle.Style3D, "Style 3D"));
            this.Add(new AppSkin(DevExpress.LookAndFeel.LookAndFeelStyle.Office2003, "Office 2003"));
            foreach (DevExpress.Skins.SkinContainer cont in DevExpress.Skins.SkinManager.Default.Skins) {
                this.Add(new AppSkin(DevExpress.LookAndFeel.LookAndFeelStyle.Skin, cont.SkinName));
            }
            // Relies on AppSkin being comparable; Sort throws if it is not.
            this.Sort();
        }

        /// <summary>
        /// vrati kopii seznamu
        /// </summary>
        public AppSkins Copy() {
            AppSkins res = new AppSkins(false);
            foreach (AppSkin o in this) {
                res.Add(o.Clone());
            }
            return res;
        }
    }
}
