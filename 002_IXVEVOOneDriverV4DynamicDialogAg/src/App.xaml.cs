/*
 * Runs as a short-lived helper process. At startup it loads the driver's arguments from shared
 * memory into the AggregationModel singleton and picks a dialog by DialogType. It shows that
 * dialog modally, then releases the model and shuts the application down.
 */
namespace IXVEVO.OneDriver.V4.DynamicDialogAgent
{
    using System.Windows;
    using IXVEVO.OneDriver.V4.DynamicDialogAgent.Model;
    using IXVEVO.OneDriver.V4.DynamicDialogAgent.View;
    using IXVEVO.OneDriver.V4.DynamicDialogAgent.ViewModel;

    /// <summary>
    /// Reads the driver's arguments, shows the dialog they ask for and ends.
    /// </summary>
    public partial class App : Application
    {
        #region Event Handler

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // CreateInstance must run before Instance is read; DeleteInstance at the end pairs
            // with it.
            AggregationModel.CreateInstance();
            AggregationModel.Instance.ReadArgumentFromSharedMemory(e);

            if (AggregationModel.Instance.DialogType == AggregationModel.DialogTypeEnum.REQUEST)
            {
                var requestDialogViewModel = new RequestDialogViewModel();
                requestDialogViewModel.Update();
                // After Update the view model may decide no dialog is needed, and then neither
                // Confirm nor Cancel runs.
                if (requestDialogViewModel.ShouldShowDialog)
                {
                    // ShowDialog returns true only when the dialog set DialogResult to true;
                    // closing it any other way goes to Cancel.
                    if (new RequestDialog { DataContext = requestDialogViewModel }.ShowDialog() == true)
                    {
                        requestDialogViewModel.Confirm();
                    }
                    else
                    {
                        requestDialogViewModel.Cancel();
                    }
                }
            }
            else if (AggregationModel.Instance.DialogType == AggregationModel.DialogTypeEnum.INFO)
            {
                new ManualDuplexPopup { DataContext = new ManualDuplexPopupVM() }.ShowDialog();
            }

            // Any other DialogType shows nothing and reaches here directly.
            AggregationModel.DeleteInstance();
            this.Shutdown();
        }

        #endregion
    }
}
