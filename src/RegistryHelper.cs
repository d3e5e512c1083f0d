using Microsoft.Win32;

namespace BelneLia.ATUDFEEquationEditor
{
    public class RegistryHelper
    {
        /// <summary>
        /// Reads valueName under root\keyPath into value. Where the key or the value is missing,
        /// value keeps what it held.
        /// </summary>
        public static void ReadRegistry(RegistryKey root, string keyPath, string valueName, ref object value)
        {
            using (RegistryKey key = root.OpenSubKey(keyPath))
            {
                if (key != null)
                {
                    value = key.GetValue(valueName, value);
                }
            }
        }
    }
}
