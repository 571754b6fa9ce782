/*
 * Holds one document's analysis state in memory: combined measurements, target curves generated
 * from them, an EQ solution, the correction curves derived from that solution, and print
 * information. The constructor rebuilds each stage from an ArcDoc.File only when the stage before
 * it was loaded, then fills any stage still missing with an empty object. The stages must run in
 * the order measurements, targets, EQ, correction, because GenerateTargets discards the EQ results
 * and the correction. The Get*Curves methods read the current stage objects by profile and then by
 * speaker, and return null at any missing level.
 */
using System;
using System.IO;
using System.Text;
using ARC2;
using ProcessorLib;
using CGraph;
using System.Windows.Forms;
using System.Collections.Generic;
using ArcDoc;
using System.Windows.Forms.DataVisualization.Charting;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

public partial class ArcDocument
{
    private int version;

    /// <summary>
    /// Taken from the source file, or replaced with a sanitized value by AcceptNewMeasurements.
    /// </summary>
    private string name;
    private string productName;


    //source and raw data
    private ArcDoc.File srcFile;
    /// <summary>
    /// Combined and balanced copy of the file's measurements; GenerateTargets and every
    /// GetMeasuredCurve* method read its combined results.
    /// </summary>
    private MeasResults measurements;

    //targets
    private Targets targets;

    //eq
    private Correction correction;
    /// <summary>
    /// Per profile, speaker and sample rate ChanEq data; GenerateCorrection turns its Data into
    /// correction curves.
    /// </summary>
    private SystemEq eqResults;

    private PrintInformation printInfo;

    /// <summary>
    /// Supplies the EqCaps used by GenerateTargets and is passed to CombineAndBalance; it must be
    /// set before either of them runs.
    /// </summary>
    private Processor proc;

    //Only to be used by a document factory
    public Processor Proc
    {
        get
        {
            return proc;
        }
        // Replacing the processor regenerates nothing; only later GenerateTargets calls use the
        // new caps.
        set
        {
            proc = value;
        }
    }

    public string Name
    {
        get { return name; }
    }

    public string ProductName
    {
        get
        {
            return productName;
        }
    }

    public MeasResults Measurements
    {
        get { return measurements; }
    }

    public Targets Targets
    {
        get { return targets; }
    }

    public Correction Correction
    {
        get { return correction; }
    }

    public SystemEq EqResults
    {
        get { return eqResults; }
    }

    public PrintInformation PrintInfo
    {
        get { return printInfo; }
    }

    /// <summary>
    /// parent is only passed on to CombineAndBalance. Example: a file with measurements and targets
    /// but no solution gets combined measurements and generated targets, the empty correction
    /// created below, and an empty EqSolution from the fallback at the end.
    /// </summary>
    public ArcDocument(ArcDoc.File srcFile, IWin32Window parent)
    {
        this.version = CUR_VERSION;
        this.srcFile = srcFile;
        this.measurements = null;
        this.targets = null;
        this.correction = null;
        this.eqResults = null;
        this.printInfo = null;

        // The starting empty correction; GenerateTargets replaces it, and GenerateCorrection
        // replaces it again when a solution is loaded.
        this.correction = new Correction();

        if (srcFile != null)
        {
            // proc is copied first because CombineAndBalance and GenerateTargets both need it.
            this.proc = srcFile.Proc;
            this.name = srcFile.name;
            this.productName = srcFile.productName;
            this.printInfo = srcFile.printInfo;

            if (srcFile.measurements != null)
                if (srcFile.measurements.GetOriginalSpeakerMeasurements() != null)
                {
                    //Measurements
                    this.measurements = new MeasResults(srcFile.measurements);
                    // Produces the combined results that GenerateTargets and the GetMeasuredCurve*
                    // methods read.
                    this.measurements.CombineAndBalance(parent, this.proc);

                    if (srcFile.targets != null)
                        if (srcFile.targets.TargetCustomizations != null)
                        {
                            //Targets
                            this.targets = new Targets(srcFile.targets);
                            // GenerateTargets resets correction and eqResults, so it has to run
                            // before the solution is assigned below, or the loaded solution would
                            // be lost.
                            this.GenerateTargets();

                            if (srcFile.solution != null)
                                if (srcFile.solution.Data != null)
                                {
                                    //Solution
                                    this.eqResults = srcFile.solution;
                                    // Uses the solution just loaded together with the
                                    // post-bass-manager curves generated above.
                                    this.GenerateCorrection();
                                }
                        }
                }
        }
        // After these fallbacks Measurements, Targets, EqResults and PrintInfo are never null, and
        // Correction is set by the line near the top; Name, ProductName and Proc stay null when
        // srcFile is null.
        if (this.measurements == null)
            this.measurements = new MeasResults(new Measurements());

        if (this.targets == null)
            this.targets = new Targets(new TargetInfo());

        if (this.eqResults == null)
            this.eqResults = new EqSolution();

        if (printInfo == null)
            printInfo = new PrintInfoFromUser();
    }

    /// <summary>
    /// Recomputes target and post-bass-manager curves from the current combined measurements.
    /// Existing correction and EQ results are discarded, because they were derived from the old
    /// targets. proc, measurements and targets must not be null.
    /// </summary>
    public void GenerateTargets()
    {
        MeasResults m;

        EqCaps caps = this.proc.getCaps();
        m = this.measurements;
        // The generator works from the combined curves, the stored target customizations, the
        // processor's caps and the measurement reference level and offset.
        TargetGenerator tg = new TargetGenerator(measurements.GetCombinedResults(), targets.Base.TargetCustomizations,
            caps, m.GetRefLevel(), m.GetRefLevelOffset());

        this.targets.TargetCurves = tg.GenerateTargets();
        this.targets.PostBmCurves = tg.GeneratePostBassManagerCurves();

        // Old correction and EQ results are dropped here so they cannot be shown against the new
        // targets.
        this.correction = new Correction();
        this.eqResults = new EqSolution();
    }

    /// <summary>
    /// Recomputes the correction from eqResults: for each profile, speaker and sample rate the
    /// response of its ChanEq on the frequencies of the speaker's post-bass-manager curve (of its
    /// combined measurement when there is none), and, at the speaker's highest sample rate, that
    /// curve with the response added. Speakers with no measured curve are left out.
    /// </summary>
    public unsafe void GenerateCorrection()
    {
        // Results are built in a new object and assigned only at the end, so an exception part way
        // through leaves the previous correction in place.
        Correction c = new Correction();
        c.CorrectedCurves = new Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>>();
        c.CorrectionCurves = new Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>>();
        c.AllCorrectionCurves = new Dictionary<Profile, Dictionary<Speaker, Dictionary<Frequency, MeasurementCurve>>>();

        if (this.eqResults != null && this.eqResults.Data != null)
            foreach (KeyValuePair<Profile, Dictionary<Speaker, Dictionary<Frequency, ChanEq>>> byP in this.eqResults.Data)
                foreach (KeyValuePair<Speaker, Dictionary<Frequency, ChanEq>> byS in byP.Value)
                {
                    // The post-bass-manager curve is used when there is one; otherwise the
                    // combined measurement for the same profile and speaker.
                    MeasurementCurve measured = this.GetMeasuredCurvePostBm(byP.Key, byS.Key);
                    if (measured == null)
                        measured = this.GetMeasuredCurve(byP.Key, byS.Key);
                    if (measured == null || measured.GetCurve() == null)
                        continue;

                    Dictionary<Frequency, MeasurementCurve> byF = new Dictionary<Frequency, MeasurementCurve>();
                    MeasurementCurve main = null;
                    uint mainFs = 0;
                    // Keeps every sample rate's response in byF, and keeps the one with the
                    // highest Hertz as main; e.g. EQs at 44100 and 48000 give main = the 48000
                    // response.
                    foreach (KeyValuePair<Frequency, ChanEq> kvp in byS.Value)
                    {
                        // Each response is evaluated on the measured curve, which lets the
                        // magnitudes be added index by index below.
                        MeasurementCurve response = Correction.Response(kvp.Value, kvp.Key.Hertz, measured.GetCurve());
                        byF.Add(kvp.Key, response);
                        if (main == null || kvp.Key.Hertz > mainFs)
                        {
                            main = response;
                            mainFs = kvp.Key.Hertz;
                        }
                    }
                    // A speaker with an empty ChanEq dictionary gets no response and is left out
                    // of all three results.
                    if (main == null)
                        continue;

                    // Works on a copy so the measured curve stays unchanged. The loop indexes
                    // main's magnitudes with the copy's count, so the response must have at least
                    // as many points; a point at -3 with a response of +2 becomes -1.
                    CCurve* corrected = CCurve.Copy(measured.GetCurve());
                    for (int i = 0; i < corrected->mags.count; i++)
                        corrected->mags.data[i] += main.GetCurve()->mags.data[i];

                    // All three per-profile dictionaries are created together, so a profile is
                    // either in all of them or in none.
                    if (!c.AllCorrectionCurves.ContainsKey(byP.Key))
                    {
                        c.AllCorrectionCurves.Add(byP.Key, new Dictionary<Speaker, Dictionary<Frequency, MeasurementCurve>>());
                        c.CorrectionCurves.Add(byP.Key, new Dictionary<Speaker, MeasurementCurve>());
                        c.CorrectedCurves.Add(byP.Key, new Dictionary<Speaker, MeasurementCurve>());
                    }
                    c.AllCorrectionCurves[byP.Key].Add(byS.Key, byF);
                    c.CorrectionCurves[byP.Key].Add(byS.Key, main);
                    c.CorrectedCurves[byP.Key].Add(byS.Key, new MeasurementCurve(corrected));
                }
        this.correction = c;
    }

    public void Validate()
    {
    }

    /// <summary>
    /// Marshals the bool return as a single byte for callers across interop; the same applies to
    /// the two checks below.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool HasValidMeasurements()
    {
        // The three Has* checks build on each other: each one also requires everything the one
        // before it requires.
        return (this.measurements != null && this.measurements.GetCombinedResults() != null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool HasValidTargetsAndMeasurements()
    {
        return (this.HasValidMeasurements() && this.targets != null && this.targets.TargetCurves != null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool HasValidEqResults()
    {
        // True only when combined measurements, target curves and EQ data are all present.
        return (this.HasValidTargetsAndMeasurements() && this.eqResults != null && this.eqResults.Data != null);
    }

    /// <summary>
    /// Replaces the characters Windows forbids in file names, and also '.', with '_'; e.g. "Room 1:
    /// v2.0" becomes "Room 1_ v2_0".
    /// </summary>
    public string SanitizeFilename(string name)
    {
        StringBuilder builder = new StringBuilder(name);
        builder.Replace('<', '_');
        builder.Replace('>', '_');
        builder.Replace(':', '_');
        builder.Replace('"', '_');
        builder.Replace('/', '_');
        builder.Replace('\\', '_');
        builder.Replace('|', '_');
        builder.Replace('?', '_');
        builder.Replace('*', '_');
        builder.Replace('.', '_');
        return builder.ToString();
    }

    /// <summary>
    /// Only the measurements and names change; targets, EQ results and correction are not
    /// regenerated here.
    /// </summary>
    public void AcceptNewMeasurements(MeasResults newMeasurements, string productName, string name)
    {
        measurements = newMeasurements;
        this.productName = productName;
        //This is a short term hack to bypass any filename.
        //Eventually a filename should not be imposed from the document.
        this.name = SanitizeFilename(name);
    }

    /// <summary>
    /// Both are stored as given; the correction is not rebuilt from eqResults, unlike the
    /// constructor path, which calls GenerateCorrection.
    /// </summary>
    public void AcceptEq(SystemEq eqResults, Correction newCorrection)
    {
        this.eqResults = eqResults;
        this.correction = newCorrection;
    }

    /// <summary>
    /// The per-profile overloads return null when the document-level dictionary is null or has no
    /// entry for p; a null p makes TryGetValue throw instead.
    /// </summary>
    public Dictionary<Speaker, MeasurementCurve> GetMeasuredCurves(Profile p)
    {
        Dictionary<Speaker, MeasurementCurve> curves = null;
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> getcomputedresults = this.GetMeasuredCurves();
        curves = null;
        if ((getcomputedresults != null) && getcomputedresults.TryGetValue(p, out curves))
            return curves;
        return null;
    }
    /// <summary>
    /// Reads the combined results from CombineAndBalance, not the original per-speaker
    /// measurements.
    /// </summary>
    public Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> GetMeasuredCurves()
    {
        if (this.measurements != null)
            return this.measurements.GetCombinedResults();
        return null;
    }
    /// <summary>
    /// Returns null when either the profile or the speaker is missing; the other single-curve
    /// getters follow the same two-step lookup.
    /// </summary>
    public MeasurementCurve GetMeasuredCurve(Profile p, Speaker s)
    {
        Dictionary<Speaker, MeasurementCurve> curves;
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> getcomputedresults = this.GetMeasuredCurves();
        Dictionary<Speaker, MeasurementCurve> outv = null;
        if ((getcomputedresults != null) && getcomputedresults.TryGetValue(p, out outv))
            curves = outv;
        else
            curves = null;
        MeasurementCurve curve = null;
        if ((curves != null) && curves.TryGetValue(s, out curve))
            return curve;
        return null;
    }

    public Dictionary<Speaker, MeasurementCurve> GetTargetCurves(Profile p)
    {
        Dictionary<Speaker, MeasurementCurve> curves = null;
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> computedresults = this.GetTargetCurves();
        curves = null;
        if ((computedresults != null) && computedresults.TryGetValue(p, out curves))
            return curves;
        return null;
    }
    /// <summary>
    /// Target curves exist only after GenerateTargets has run.
    /// </summary>
    public Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> GetTargetCurves()
    {
        if (this.targets != null)
            return this.targets.TargetCurves;
        return null;
    }
    public MeasurementCurve GetTargetCurve(Profile p, Speaker s)
    {
        Dictionary<Speaker, MeasurementCurve> curves;
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> computedresults = this.GetTargetCurves();
        Dictionary<Speaker, MeasurementCurve> outv = null;
        if ((computedresults != null) && computedresults.TryGetValue(p, out outv))
            curves = outv;
        else
            curves = null;
        MeasurementCurve curve = null;
        if ((curves != null) && curves.TryGetValue(s, out curve))
            return curve;
        return null;
    }

    public Dictionary<Speaker, MeasurementCurve> GetCorrectedCurves(Profile p)
    {
        Dictionary<Speaker, MeasurementCurve> curves = null;
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> computedresults = this.GetCorrectedCurves();
        curves = null;
        if ((computedresults != null) && computedresults.TryGetValue(p, out curves))
            return curves;
        return null;
    }
    /// <summary>
    /// Corrected curves are the measured curve plus the highest-sample-rate response, as built by
    /// GenerateCorrection.
    /// </summary>
    public Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> GetCorrectedCurves()
    {
        if (this.correction != null)
            return this.correction.CorrectedCurves;
        return null;
    }
    public MeasurementCurve GetCorrectedCurve(Profile p, Speaker s)
    {
        Dictionary<Speaker, MeasurementCurve> curves;
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> computedresults = this.GetCorrectedCurves();
        Dictionary<Speaker, MeasurementCurve> outv = null;
        if ((computedresults != null) && computedresults.TryGetValue(p, out outv))
            curves = outv;
        else
            curves = null;
        MeasurementCurve curve = null;
        if ((curves != null) && curves.TryGetValue(s, out curve))
            return curve;
        return null;
    }

    public Dictionary<Speaker, MeasurementCurve> GetCorrectionCurves(Profile p)
    {
        Dictionary<Speaker, MeasurementCurve> curves = null;
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> computedresults = this.GetCorrectionCurves();
        curves = null;
        if ((computedresults != null) && computedresults.TryGetValue(p, out curves))
            return curves;
        return null;
    }
    /// <summary>
    /// One response curve per speaker: the one at that speaker's highest sample rate.
    /// </summary>
    public Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> GetCorrectionCurves()
    {
        if (this.correction != null)
            return this.correction.CorrectionCurves;
        return null;
    }
    public MeasurementCurve GetCorrectionCurve(Profile p, Speaker s)
    {
        Dictionary<Speaker, MeasurementCurve> curves;
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> computedresults = this.GetCorrectionCurves();
        Dictionary<Speaker, MeasurementCurve> outv = null;
        if ((computedresults != null) && computedresults.TryGetValue(p, out outv))
            curves = outv;
        else
            curves = null;
        MeasurementCurve curve = null;
        if ((curves != null) && curves.TryGetValue(s, out curve))
            return curve;
        return null;
    }
    /// <summary>
    /// Every sample rate's response for one speaker, keyed by Frequency.
    /// </summary>
    public Dictionary<Frequency, MeasurementCurve> GetAllCorrectionCurves(Profile p, Speaker s)
    {
        Dictionary<Speaker, Dictionary<Frequency, MeasurementCurve>> curves;
        Dictionary<Profile, Dictionary<Speaker, Dictionary<Frequency, MeasurementCurve>>> computedresults = this.GetAllCorrectionCurves();
        Dictionary<Speaker, Dictionary<Frequency, MeasurementCurve>> outv = null;
        if ((computedresults != null) && computedresults.TryGetValue(p, out outv))
            curves = outv;
        else
            curves = null;
        Dictionary<Frequency, MeasurementCurve> curve = null;
        if ((curves != null) && curves.TryGetValue(s, out curve))
            return curve;
        return null;
    }
    public Dictionary<Speaker, Dictionary<Frequency, MeasurementCurve>> GetAllCorrectionCurves(Profile p)
    {
        Dictionary<Speaker, Dictionary<Frequency, MeasurementCurve>> curves = null;
        Dictionary<Profile, Dictionary<Speaker, Dictionary<Frequency, MeasurementCurve>>> computedresults = this.GetAllCorrectionCurves();
        curves = null;
        if ((computedresults != null) && computedresults.TryGetValue(p, out curves))
            return curves;
        return null;
    }
    public Dictionary<Profile, Dictionary<Speaker, Dictionary<Frequency, MeasurementCurve>>> GetAllCorrectionCurves()
    {
        if (this.correction != null)
            return this.correction.AllCorrectionCurves;
        return null;
    }

    public Dictionary<Speaker, MeasurementCurve> GetMeasuredCurvesPostBm(Profile p)
    {
        Dictionary<Speaker, MeasurementCurve> curves = null;
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> computedresults = this.GetMeasuredCurvesPostBm();
        curves = null;
        if ((computedresults != null) && computedresults.TryGetValue(p, out curves))
            return curves;
        return null;
    }
    /// <summary>
    /// Set by GenerateTargets; GenerateCorrection reads these curves first.
    /// </summary>
    public Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> GetMeasuredCurvesPostBm()
    {
        if (this.targets != null)
            return this.targets.PostBmCurves;
        return null;
    }
    public MeasurementCurve GetMeasuredCurvePostBm(Profile p, Speaker s)
    {
        Dictionary<Speaker, MeasurementCurve> curves;
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> computedresults = this.GetMeasuredCurvesPostBm();
        Dictionary<Speaker, MeasurementCurve> outv = null;
        if ((computedresults != null) && computedresults.TryGetValue(p, out outv))
            curves = outv;
        else
            curves = null;
        MeasurementCurve curve = null;
        if ((curves != null) && curves.TryGetValue(s, out curve))
            return curve;
        return null;
    }
    /// <summary>
    /// Stored in version by the constructor.
    /// </summary>
    static int CUR_VERSION = 1;
};
