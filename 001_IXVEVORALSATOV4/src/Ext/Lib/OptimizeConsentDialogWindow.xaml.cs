using System.Windows;
using IXVEVO.OneDriver.MUILib;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// Asks whether a remote printer may be optimized for this job. The owner is asked to
    /// optimize it, a tenant only to go on. Yes gives DialogResult true, No or closing false.
    /// </summary>
    public partial class OptimizeConsentDialogWindow : Window
    {
        #region - Constructor

        public OptimizeConsentDialogWindow()
        {
            InitializeComponent();
            MUIInteroper.Instance.InitializeMUIHelper();
            FlowDirection = MUIHelper.Instance.IsRightToLeft() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            Title = MUIHelper.Instance.GetString("TITLE_OPTIMIZE_CONSENT");
            YesButton.Content = MUIHelper.Instance.GetString("YES");
            NoButton.Content = MUIHelper.Instance.GetString("NO");
            Loaded += OnLoaded;
        }

        #endregion

        #region - public Property

        /// <summary>
        /// Set after construction (object initializer), so the message is chosen on Loaded.
        /// </summary>
        public bool IsTenent { get; set; }

        #endregion

        #region - private Event handler

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ui_Message.Text = MUIHelper.Instance.GetString(IsTenent ? "DESC_OPTIMIZE_CONSENT_TENANT" : "DESC_OPTIMIZE_CONSENT_OWNER");
        }

        private void OnYesClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnNoClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion
    }
}
