/*
 * Backs the request window: each change in either password box copies its text into the view
 * model's JobSecureModeControlVM, and the OK button ends the dialog with a true result.
 */
namespace IXVEVO.OneDriver.V4.DynamicDialogAgent.View
{
    using System.Windows;
    using IXVEVO.OneDriver.V4.DynamicDialogAgent.ViewModel;

    /// <summary>
    /// The request window: job-accounting code and secure-job password.
    /// </summary>
    public partial class RequestDialog : Window
    {
        #region Constructor

        public RequestDialog()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// The cast throws if DataContext is of another type, and a null DataContext fails on the
        /// property access.
        /// </summary>
        private void Password1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((RequestDialogViewModel)this.DataContext).JobSecureModeControlVM.InputPassword1 = this.Password1.Password;
        }

        private void Password2_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((RequestDialogViewModel)this.DataContext).JobSecureModeControlVM.InputPassword2 = this.Password2.Password;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // This closes a window opened with ShowDialog, and ShowDialog then returns true.
            this.DialogResult = true;
        }

        #endregion
    }
}
