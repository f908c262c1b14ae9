/*
 * Lazily created single instance that initializes the shared MUI string helper for this assembly,
 * using the calling thread's current UI culture and this class's name.
 */
using System.Reflection;
using System.Threading;
using System.Globalization;
using IXVEVO.OneDriver.MUILib;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    public class MUIInteroper
    {
        #region - Private member variables
        private static readonly System.Lazy<MUIInteroper> _Instance = new System.Lazy<MUIInteroper>(() => { return new MUIInteroper(); });

        #endregion

        #region - public Property

        /// <summary>
        /// Get Singleton instance
        /// </summary>
        public static MUIInteroper Instance
        {
            get { return MUIInteroper._Instance.Value; }
        }

        public void InitializeMUIHelper()
        {
            CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;
            // Each call initializes again with the culture of the thread that makes it.
            MUIHelper.Instance.Initialize(Assembly.GetExecutingAssembly(), currentUICulture, this.GetType().Name);
        }
        #endregion
    }
}
