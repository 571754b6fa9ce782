/// <summary>
/// Holds the owner, calibrator and notes texts for printing. Each starts as an empty string and
/// each setter turns a null into an empty string, so the getters never return null.
/// </summary>
public class PrintInformation
{
    private string systemOwner;
    private string systemCalibrator;
    private string notes;

    protected PrintInformation()
    {
        string empty = "";
        systemOwner = empty;
        systemCalibrator = empty;
        notes = empty;
    }

    public string SystemOwner
    {
        get { return systemOwner; }
        set
        {
            if (value == null)
                value = string.Empty;
            systemOwner = value;
        }
    }

    public string SystemCalibrator
    {
        get { return systemCalibrator; }
        set
        {
            if (value == null)
                value = string.Empty;
            systemCalibrator = value;
        }
    }

    public string Notes
    {
        get { return notes; }
        set
        {
            if (value == null)
                value = string.Empty;
            notes = value;
        }
    }
}
