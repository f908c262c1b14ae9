// Stands in for IXVEVO.OneDriver.MUILib.MUIHelper (the product's localisation library, not available here):
// reads strings from the "<assembly simple name>.Resources.Strings" resources of the assembly it is given.
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace IXVEVO.OneDriver.MUILib
{
    /// <summary>
    /// Localised strings of one assembly. GetString never returns null: an unknown key (or no
    /// resources at all) gives the key back.
    /// </summary>
    public class MUIHelper
    {
        private static readonly MUIHelper _Instance = new MUIHelper();
        private ResourceManager _Resources;
        private CultureInfo _Culture = CultureInfo.CurrentUICulture;

        public static MUIHelper Instance
        {
            get { return _Instance; }
        }

        public void Initialize(Assembly assembly, CultureInfo uiCulture, string name)
        {
            _Culture = uiCulture ?? CultureInfo.CurrentUICulture;
            _Resources = new ResourceManager(assembly.GetName().Name + ".Resources.Strings", assembly);
        }

        public string GetString(string key)
        {
            try
            {
                return _Resources?.GetString(key, _Culture) ?? key;
            }
            catch (MissingManifestResourceException)
            {
                return key;
            }
        }

        public bool IsRightToLeft()
        {
            return _Culture.TextInfo.IsRightToLeft;
        }
    }
}
