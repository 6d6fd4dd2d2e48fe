using Microsoft.Win32;

namespace NorroVio
{
    /// <summary>
    /// One registry key; values are read and written in that key, and sub keys are nodes of their own.
    /// </summary>
    public class RALNode
    {
        protected RegistryKey _Key;

        public RALNode()
        {
        }

        public RALNode(RegistryKey pKey)
        {
            SetKey(pKey);
        }

        protected void SetKey(RegistryKey pKey)
        {
            _Key = pKey;
        }

        /// <summary>
        /// Creates the sub key if it is missing. This requires write access and a non-null key.
        /// </summary>
        public RALNode GetSubKeyNode(string pName)
        {
            return new RALNode(_Key.CreateSubKey(pName));
        }

        /// <summary>
        /// Stored values go through Convert.ToInt32, so a non-numeric string value throws
        /// FormatException.
        /// </summary>
        public int GetIntValue(string pName, int pDefault)
        {
            return System.Convert.ToInt32(_Key == null ? pDefault : _Key.GetValue(pName, pDefault));
        }

        /// <summary>
        /// The set methods need a non-null key opened writable.
        /// </summary>
        public void SetIntValue(string pName, int pValue)
        {
            _Key.SetValue(pName, pValue, RegistryValueKind.DWord);
        }

        public string GetStringValue(string pName, string pDefault)
        {
            return System.Convert.ToString(_Key == null ? pDefault : _Key.GetValue(pName, pDefault));
        }

        public void SetStringValue(string pName, string pValue)
        {
            _Key.SetValue(pName, pValue, RegistryValueKind.String);
        }

        /// <summary>
        /// Any non-zero value reads as true, negative ones included.
        /// </summary>
        public bool GetBoolValue(string pName, bool pDefault)
        {
            return 0 != GetIntValue(pName, pDefault ? 1 : 0);
        }
    }
}
