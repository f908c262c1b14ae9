/*
 * Dialog with a localized title built from a format string and the application name; it closes
 * with DialogResult true on OK and false on Cancel, and exposes its always-display checkbox to the
 * caller.
 */
using System;
using System.Windows;
using IXVEVO.OneDriver.MUILib;
using ELROTOR.OneDriver.ClientInterfaceExtLib;


namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// HelpCotentDialog.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class HelpCotentDialog : Window
    {
        #region - Constructor

        public HelpCotentDialog()
        {
            InitializeComponent();
            // MUI must be initialized before the GetString calls below.
            MUIInteroper.Instance.InitializeMUIHelper();

            string titleFormatString = MUIHelper.Instance.GetString("FMT_SPD_DIALOG");
            string appName = MUIHelper.Instance.GetString("HP_SMART_PRINTING");

            ui_Title.Text = String.Format(titleFormatString, appName);

            IXVEVO.RALSATO.V4.Ext.Lib.Converters.AutomationIdContaniner.Instance.Print();
        }

        #endregion
        #region - public method

        public bool IsAlwaysDisplayChecked
        {
            // IsChecked is a nullable bool, so an unset or indeterminate box reads as false.
            get { return ui_CheckShowAlways.IsChecked == true; }
        }


        #endregion

        #region - private Event handler

        private void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnOKClicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        #endregion
    }
}
