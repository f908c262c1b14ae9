namespace IXVEVO.OneDriver.V4.DynamicDialogAgent.View
{
    using System.Windows;

    /// <summary>
    /// The manual-duplex instructions: two texts and up to three images.
    /// </summary>
    public partial class ManualDuplexPopup : Window
    {
        public ManualDuplexPopup()
        {
            this.InitializeComponent();
        }
    }
}
