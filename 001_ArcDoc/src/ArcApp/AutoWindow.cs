namespace ArcApp
{
    /// <summary>
    /// The main window in automatic mode (/Auto): no document at start, and target customisation
    /// takes the model's automatic values (getAutoTargetCustomizationInfo) instead of its dialog.
    /// </summary>
    public class AutoWindow : MainWindow
    {
        public AutoWindow()
            : base(null, null)
        {
            this.autoMode = true;
        }
    }
}
