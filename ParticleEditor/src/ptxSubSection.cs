using System.Windows.Forms;

namespace ParticleEditor
{
    /// <summary>
    /// A panel of a window whose height is kept in the config file under the panel's name.
    /// </summary>
    public class ptxSubSection : UserControl
    {
        public void LoadConfigData(Ini.IniFile ini)
        {
            Height = int.Parse(ini.IniReadValueDefault(Name, "HEIGHT", Height.ToString()));
        }

        public void SaveConfigData(Ini.IniFile ini)
        {
            ini.IniWriteValue(Name, "HEIGHT", Height.ToString());
        }
    }
}
