using System.Windows.Forms;

namespace Controller
{
    /// <summary>Raised when a step of the program update is done; true once the installer started.</summary>
    public delegate void BackgroundWorkCompleted(bool success);

    /// <summary>
    /// The program's update check as the main window sees it: the text and state of its command,
    /// the next step, and whether it checks by itself at start.
    /// </summary>
    public interface IAutomaticUpdateManager
    {
        event BackgroundWorkCompleted UpdateStepCompleted;

        bool AutoUpdatesEnabled { get; set; }

        string UpdateStatus { get; }

        bool AllowForceCheck { get; }

        IWin32Window ParentWindow { get; set; }

        void doNextUpdateStep();
    }
}
