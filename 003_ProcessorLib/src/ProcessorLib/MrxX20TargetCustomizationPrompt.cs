/*
 * Lets the user edit per-profile target customisation (crossovers, full-range flags, high-pass
 * orders, subwoofer settings, room gain, maximum EQ frequency and name), and shows a graph for the
 * profile in view. The constructor works on a clone of each profile's TargetCustomizationInfo, or
 * on defaults when the profile has none. It also finds up to two subwoofer combinations per
 * profile and builds the crossover and order choice lists. It then creates the form, calls
 * initControls and does a first refresh through updateControls_impl. That refresh checks every
 * working copy against the X20 rules, writes the values and enabled states into the controls, and
 * asks the auto-detector for curve data. The custInfo working copies, the per-profile control
 * lookups and the updatingControls flag are shared by these steps, and GetCustInfo hands the
 * copies back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ProcessorLib
{
    internal partial class MrxX20TargetCustomizationPrompt : Form
    {
        /// <summary>
        /// Model passed in by the caller; it selects the crossover range, where every model other
        /// than STR gets six extra values from 170 to 250 Hz.
        /// </summary>
        private X20ModelType type;
        /// <summary>
        /// True while code rather than the user is setting controls; set before initControls and
        /// cleared in the finally of updateControls_impl, including when that method throws.
        /// </summary>
        private bool updatingControls;
        /// <summary>
        /// Choice list from the valid crossover range: "120 Hz" alone for a soundbar, otherwise 13
        /// or 19 entries depending on the model type.
        /// </summary>
        private readonly GenericCrossoverList crossoverStrings;
        /// <summary>
        /// Built from the same range as crossoverStrings, but MakeCrossoverStrings returns a new
        /// list per call, so the two are separate instances.
        /// </summary>
        private readonly GenericCrossoverList crossoverStringsFronts;
        /// <summary>
        /// Extended lists: 15 to 35 Hz in steps of 5, with 40 to 160 Hz appended on a soundbar; the
        /// fronts list is again its own instance.
        /// </summary>
        private readonly GenericCrossoverList crossoverStringsExtended;
        private readonly GenericCrossoverList crossoverStringsFrontsExtended;
        /// <summary>
        /// Labels for high-pass orders, one entry per enum value from AUTO up to but not including
        /// LAST.
        /// </summary>
        private readonly GenericSubOrderList hpOrderSub;
        private readonly GenericSpkrOrderList hpOrderSpkr;
        /// <summary>
        /// Profile whose current combination the graph shows; it starts at config1.
        /// </summary>
        private Profile curProfileView;
        /// <summary>
        /// Per profile, the first subwoofer combination found in spkrList; subwoofers2 gets the
        /// second, and any later one replaces that second entry.
        /// </summary>
        private Dictionary<Profile, SpeakerCombination> subwoofers1;
        private Dictionary<Profile, SpeakerCombination> subwoofers2;
        /// <summary>
        /// Per profile, the BasicSpeaker (Subwoofer, Subwoofer1 or Subwoofer2) whose Combination
        /// equals the stored sub combination; there is no entry if none matches.
        /// </summary>
        private Dictionary<Profile, Speaker> subwoofer1;
        private Dictionary<Profile, Speaker> subwoofer2;
        private TabControl tabControl;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private CGraph.CGraphControl graph;
        private TextBox pf2Sub1Level;
        private TextBox pf2FlLevel;
        private TextBox pf2BrLevel;
        private TextBox pf2BlLevel;
        private TextBox pf2SrLevel;
        private TextBox pf2SlLevel;
        private TextBox pf2CLevel;
        private TextBox pf2FrLevel;
        private TextBox pf2Name;
        private NumericUpDown pf2Subwoofer1HighPassFrequency;
        private NumericUpDown pf2Subwoofer1MinimumEqFrequency;
        private NumericUpDown pf2RoomGain;
        private NumericUpDown pf2MaximumEqFrequency;
        private ComboBox pf2FrontCrossover;
        private CheckBox pf2BacksFullRange;
        private ComboBox pf2CenterCrossover;
        private ComboBox pf2SurroundCrossover;
        private ComboBox pf2BackCrossover;
        private CheckBox pf2SurroundsFullRange;
        private ComboBox pf2Subwoofer1Crossover;
        private CheckBox pf2CenterFullRange;
        private CheckBox pf2FrontFullRange;
        private ComboBox pf2Subwoofer1HighPassOrder;
        /// <summary>
        /// When true, the dialog covers config1 alone and both crossover range lists change.
        /// </summary>
        private bool soundbar;
        /// <summary>
        /// May be null; updateControls_impl then leaves the graph untouched.
        /// </summary>
        private AutoDetector autoDetector;
        /// <summary>
        /// Working copies owned by the dialog, one per shown profile: clones of the caller's
        /// entries or fresh defaults.
        /// </summary>
        private Dictionary<Profile, TargetCustomizationInfo> custInfo;
        /// <summary>
        /// Null arguments become empty dictionaries. A profile missing from refLevel is graphed
        /// with level 0, the default that TryGetValue yields.
        /// </summary>
        private Dictionary<Profile, double> refLevel;
        private Dictionary<Profile, double> refLevelOffset;
        private Dictionary<Profile, Dictionary<Speaker, double>> spkrLevels;
        /// <summary>
        /// Caller's speaker combinations per profile; it must hold every shown profile or the
        /// constructor throws.
        /// </summary>
        private Dictionary<Profile, List<SpeakerCombination>> spkrList;
        /// <summary>
        /// Shortcuts to the working copies in custInfo; on a soundbar pf2 to pf4 stay null because
        /// TryGetValue finds no entry for them.
        /// </summary>
        private TargetCustomizationInfo pf1;
        private TargetCustomizationInfo pf2;
        private TargetCustomizationInfo pf3;
        private TargetCustomizationInfo pf4;
        /// <summary>
        /// Per profile and combination, the crossover combo, an optional full-range check box and
        /// an optional order combo; updateControls_impl skips a profile with no entry here.
        /// </summary>
        private readonly Dictionary<Profile, Dictionary<SpeakerCombination, SpkrComboInfo>> spkrInfo;
        private readonly Dictionary<Profile, Dictionary<SpeakerCombination, SubComboInfo>> subInfo;
        private readonly Dictionary<Profile, MrxX20ProfileEnables> pfs;
        /// <summary>
        /// Per-profile lookups into the controls. updateControls_impl indexes them for every shown
        /// profile, so each needs an entry or a KeyNotFoundException follows.
        /// </summary>
        private readonly Dictionary<Profile, NumericUpDown> maximumEqFrequency;
        private readonly Dictionary<Profile, NumericUpDown> roomGain;
        private readonly Dictionary<Profile, TextBox> name;
        /// <summary>
        /// Combination the graph should show for each profile, fronts at first; lastCombination
        /// records the one last passed to the auto-detector.
        /// </summary>
        private readonly Dictionary<Profile, SpeakerCombination> curCombination;
        private readonly Dictionary<Profile, SpeakerCombination> lastCombination;
        /// <summary>
        /// Curve set last handed to the graph; it is replaced only when getCurveData succeeds.
        /// </summary>
        private List<CGraph.CurveData> graphCurveData;
        /// <summary>
        /// Profiles in the order config1 to config4, or config1 alone for a soundbar.
        /// </summary>
        private readonly List<Profile> profiles;
        private TextBox pf2CalLevel;
        private Button cancelBtn;
        private Button okBtn;
        private Button autoDetectButton;
        private Label pf2CalLevelLabel;
        private Label pf2Sub1LevelLabel;
        private Label pf2FlLevelLabel;
        private Label pf2BlLevelLabel;
        private Label pf2FrLevelLabel;
        private Label pf2SlLevelLabel;
        private Label pf2BrLevelLabel;
        private Label pf2CLevelLabel;
        private Label pf2SrLevelLabel;
        private Label label28;
        private Label pf2CenterLabel;
        private Label pf2Subwoofer1Label;
        private Label pf2SurroundLabel;
        private Label pf2BackLabel;
        private Label pf2Sub1MinEqLabel;
        private Label pf2Sub1HighPassLabel;
        private Label label36;
        private Label label37;
        private Label label38;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel3;
        private Label label42;
        private TextBox pf2H1lLevel;
        private TextBox pf2H1rLevel;
        private TextBox pf2H2lLevel;
        private TextBox pf2H2rLevel;
        private Label pf2H1lLevelLabel;
        private Label pf2H1rLevelLabel;
        private Label pf2H2lLevelLabel;
        private Label pf2H2rLevelLabel;
        private Label pf2Height1Label;
        private Label pf2Height2Label;
        private ComboBox pf2Height1Crossover;
        private ComboBox pf2Height2Crossover;
        private TabPage tabPage3;
        private TabPage tabPage4;
        private TabPage tabPage5;
        private TabPage tabPage6;
        private TabPage tabPage7;
        private TabPage tabPage8;
        private TableLayoutPanel tableLayoutPanel4;
        private Label pf2Sub1Label;
        private TableLayoutPanel tableLayoutPanel6;
        private Label pf1CalLevelLabel;
        private Label pf1FlLevelLabel;
        private Label pf1FrLevelLabel;
        private Label pf1CLevelLabel;
        private Label pf1SlLevelLabel;
        private Label pf1SrLevelLabel;
        private Label pf1BlLevelLabel;
        private Label pf1BrLevelLabel;
        private Label pf1H1lLevelLabel;
        private Label pf1H1rLevelLabel;
        private Label pf1H2lLevelLabel;
        private Label pf1H2rLevelLabel;
        private Label pf1Sub1LevelLabel;
        private TextBox pf1CalLevel;
        private TextBox pf1FlLevel;
        private TextBox pf1FrLevel;
        private TextBox pf1CLevel;
        private TextBox pf1SlLevel;
        private TextBox pf1Sub1Level;
        private TextBox pf1SrLevel;
        private TextBox pf1BlLevel;
        private TextBox pf1BrLevel;
        private TextBox pf1H1lLevel;
        private TextBox pf1H1rLevel;
        private TextBox pf1H2lLevel;
        private TextBox pf1H2rLevel;
        private TableLayoutPanel tableLayoutPanel7;
        private Label pf3CalLevelLabel;
        private Label pf3FlLevelLabel;
        private Label pf3FrLevelLabel;
        private Label pf3CLevelLabel;
        private Label pf3SlLevelLabel;
        private Label pf3SrLevelLabel;
        private Label pf3BlLevelLabel;
        private Label pf3BrLevelLabel;
        private Label pf3H1lLevelLabel;
        private Label pf3H1rLevelLabel;
        private Label pf3H2lLevelLabel;
        private Label pf3H2rLevelLabel;
        private Label pf3Sub1LevelLabel;
        private TextBox pf3CalLevel;
        private TextBox pf3FlLevel;
        private TextBox pf3FrLevel;
        private TextBox pf3CLevel;
        private TextBox pf3SlLevel;
        private TextBox pf3Sub1Level;
        private TextBox pf3SrLevel;
        private TextBox pf3BlLevel;
        private TextBox pf3BrLevel;
        private TextBox pf3H1lLevel;
        private TextBox pf3H1rLevel;
        private TextBox pf3H2lLevel;
        private TextBox pf3H2rLevel;
        private TableLayoutPanel tableLayoutPanel8;
        private Label pf4CalLevelLabel;
        private Label pf4FlLevelLabel;
        private Label pf4FrLevelLabel;
        private Label pf4CLevelLabel;
        private Label pf4SlLevelLabel;
        private Label pf4SrLevelLabel;
        private Label pf4BlLevelLabel;
        private Label pf4BrLevelLabel;
        private Label pf4H1lLevelLabel;
        private Label pf4H1rLevelLabel;
        private Label pf4H2lLevelLabel;
        private Label pf4H2rLevelLabel;
        private Label pf4Sub1LevelLabel;
        private TextBox pf4CalLevel;
        private TextBox pf4FlLevel;
        private TextBox pf4FrLevel;
        private TextBox pf4CLevel;
        private TextBox pf4SlLevel;
        private TextBox pf4Sub1Level;
        private TextBox pf4SrLevel;
        private TextBox pf4BlLevel;
        private TextBox pf4BrLevel;
        private TextBox pf4H1lLevel;
        private TextBox pf4H1rLevel;
        private TextBox pf4H2lLevel;
        private TableLayoutPanel tableLayoutPanel10;
        private NumericUpDown pf1RoomGain;
        private Label label1;
        private Label pf1Subwoofer1Label;
        private NumericUpDown pf1Subwoofer1MinimumEqFrequency;
        private Label pf1Sub1MinEqLabel;
        private ComboBox pf1Subwoofer1Crossover;
        private CheckBox pf1BacksFullRange;
        private Label pf1Sub1HighPassLabel;
        private ComboBox pf1FrontCrossover;
        private ComboBox pf1BackCrossover;
        private ComboBox pf1SurroundCrossover;
        private CheckBox pf1SurroundsFullRange;
        private ComboBox pf1CenterCrossover;
        private Label pf1BackLabel;
        private Label label11;
        private Label label12;
        private Label pf1CenterLabel;
        private Label pf1SurroundLabel;
        private CheckBox pf1CenterFullRange;
        private TextBox pf1Name;
        private Label label43;
        private Label label44;
        private CheckBox pf1FrontFullRange;
        private NumericUpDown pf1MaximumEqFrequency;
        private Label pf1Height1Label;
        private Label pf1Height2Label;
        private ComboBox pf1Height1Crossover;
        private ComboBox pf1Height2Crossover;
        private Label pf1Sub1Label;
        private NumericUpDown pf1Subwoofer1HighPassFrequency;
        private ComboBox pf1Subwoofer1HighPassOrder;
        private TableLayoutPanel tableLayoutPanel5;
        private NumericUpDown pf3RoomGain;
        private Label label2;
        private Label pf3Subwoofer1Label;
        private NumericUpDown pf3Subwoofer1MinimumEqFrequency;
        private Label pf3Sub1MinEqLabel;
        private ComboBox pf3Subwoofer1Crossover;
        private CheckBox pf3BacksFullRange;
        private Label pf3Sub1HighPassLabel;
        private ComboBox pf3FrontCrossover;
        private ComboBox pf3BackCrossover;
        private ComboBox pf3SurroundCrossover;
        private CheckBox pf3SurroundsFullRange;
        private ComboBox pf3CenterCrossover;
        private Label pf3BackLabel;
        private Label label13;
        private Label label14;
        private Label pf3CenterLabel;
        private Label pf3SurroundLabel;
        private CheckBox pf3CenterFullRange;
        private TextBox pf3Name;
        private Label label17;
        private Label label18;
        private CheckBox pf3FrontFullRange;
        private NumericUpDown pf3MaximumEqFrequency;
        private Label pf3Height1Label;
        private Label pf3Height2Label;
        private ComboBox pf3Height1Crossover;
        private ComboBox pf3Height2Crossover;
        private Label pf3Sub1Label;
        private NumericUpDown pf3Subwoofer1HighPassFrequency;
        private ComboBox pf3Subwoofer1HighPassOrder;
        private TableLayoutPanel tableLayoutPanel9;
        private NumericUpDown pf4RoomGain;
        private Label label22;
        private Label pf4Subwoofer1Label;
        private NumericUpDown pf4Subwoofer1MinimumEqFrequency;
        private Label pf4Sub1MinEqLabel;
        private ComboBox pf4Subwoofer1Crossover;
        private CheckBox pf4BacksFullRange;
        private Label pf4Sub1HighPassLabel;
        private ComboBox pf4FrontCrossover;
        private ComboBox pf4BackCrossover;
        private ComboBox pf4SurroundCrossover;
        private CheckBox pf4SurroundsFullRange;
        private ComboBox pf4CenterCrossover;
        private Label pf4BackLabel;
        private Label label27;
        private Label label29;
        private Label pf4CenterLabel;
        private Label pf4SurroundLabel;
        private CheckBox pf4CenterFullRange;
        private TextBox pf4Name;
        private Label label32;
        private Label label33;
        private CheckBox pf4FrontFullRange;
        private NumericUpDown pf4MaximumEqFrequency;
        private Label pf4Height1Label;
        private Label pf4Height2Label;
        private ComboBox pf4Height1Crossover;
        private ComboBox pf4Height2Crossover;
        private Label pf4Sub1Label;
        private NumericUpDown pf4Subwoofer1HighPassFrequency;
        private ComboBox pf4Subwoofer1HighPassOrder;
        private ComboBox pf1BackHpOrder;
        private ComboBox pf1SurroundHpOrder;
        private ComboBox pf1CenterHpOrder;
        private ComboBox pf1FrontHpOrder;
        private ComboBox pf2FrontHpOrder;
        private ComboBox pf2CenterHpOrder;
        private ComboBox pf2SurroundHpOrder;
        private ComboBox pf2BackHpOrder;
        private ComboBox pf3BackHpOrder;
        private ComboBox pf3SurroundHpOrder;
        private ComboBox pf3CenterHpOrder;
        private ComboBox pf3FrontHpOrder;
        private ComboBox pf4BackHpOrder;
        private ComboBox pf4SurroundHpOrder;
        private ComboBox pf4CenterHpOrder;
        private ComboBox pf4FrontHpOrder;
        private Label pf1Subwoofer2Label;
        private Label pf1Sub2Label;
        private Label pf1Sub2MinEqLabel;
        private Label pf1Sub2HighPassLabel;
        private Label pf2Subwoofer2Label;
        private ComboBox pf2Subwoofer2Crossover;
        private Label pf2Sub2Label;
        private Label pf2Sub2HighPassLabel;
        private Label pf2Sub2MinEqLabel;
        private NumericUpDown pf2Subwoofer2HighPassFrequency;
        private NumericUpDown pf2Subwoofer2MinimumEqFrequency;
        private ComboBox pf2Subwoofer2HighPassOrder;
        private ComboBox pf1Subwoofer2Crossover;
        private NumericUpDown pf1Subwoofer2HighPassFrequency;
        private NumericUpDown pf1Subwoofer2MinimumEqFrequency;
        private ComboBox pf1Subwoofer2HighPassOrder;
        private Label pf3Subwoofer2Label;
        private Label pf3Sub2Label;
        private Label pf3Sub2HighPassLabel;
        private Label pf3Sub2MinEqLabel;
        private ComboBox pf3Subwoofer2Crossover;
        private NumericUpDown pf3Subwoofer2HighPassFrequency;
        private NumericUpDown pf3Subwoofer2MinimumEqFrequency;
        private ComboBox pf3Subwoofer2HighPassOrder;
        private Label pf4Sub2MinEqLabel;
        private Label pf4Sub2HighPassLabel;
        private Label pf4Sub2Label;
        private Label pf4Subwoofer2Label;
        private ComboBox pf4Subwoofer2Crossover;
        private NumericUpDown pf4Subwoofer2HighPassFrequency;
        private NumericUpDown pf4Subwoofer2MinimumEqFrequency;
        private ComboBox pf4Subwoofer2HighPassOrder;
        private Label pf1Sub2LevelLabel;
        private TextBox pf1Sub2Level;
        private Label pf2Sub2LevelLabel;
        private TextBox pf2Sub2Level;
        private Label pf3Sub2LevelLabel;
        private TextBox pf3Sub2Level;
        private Label pf4Sub2LevelLabel;
        private TextBox pf4Sub2Level;
        private TextBox pf4H2rLevel;
        /// <summary>
        /// Designer container, released by DisposeComponents.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The dialog edits copies of the caller's customisations (defaults for a profile that has
        /// none); GetCustInfo hands them back. A soundbar has Config1 only, every other model all
        /// four profiles.
        /// </summary>
        public MrxX20TargetCustomizationPrompt(X20ModelType type, bool soundbar, Dictionary<Profile, List<SpeakerCombination>> spkrList, AutoDetector autoDetector, Dictionary<Profile, TargetCustomizationInfo> custInfo, Dictionary<Profile, double> refLevel, Dictionary<Profile, double> refLevelOffset, Dictionary<Profile, Dictionary<Speaker, double>> spkrLevels)
        {
            this.type = type;
            this.soundbar = soundbar;
            this.spkrList = spkrList;
            this.autoDetector = autoDetector;
            // An empty dictionary stands in for null, so the later TryGetValue calls need no null
            // checks.
            this.refLevel = refLevel ?? new Dictionary<Profile, double>();
            this.refLevelOffset = refLevelOffset ?? new Dictionary<Profile, double>();
            this.spkrLevels = spkrLevels ?? new Dictionary<Profile, Dictionary<Speaker, double>>();
            crossoverStrings = MakeCrossoverStrings(GetMrxX20ValidCrossoverRange(type, soundbar));
            crossoverStringsFronts = MakeCrossoverStrings(GetMrxX20ValidCrossoverRange(type, soundbar));
            crossoverStringsExtended = MakeCrossoverStrings(GetMrxX20ExtendedCrossoverRange(soundbar));
            crossoverStringsFrontsExtended = MakeCrossoverStrings(GetMrxX20ExtendedCrossoverRange(soundbar));
            hpOrderSub = new GenericSubOrderList();
            // Sub orders: AUTO reads "Auto", FLAT reads "Flat", and any other value is named by
            // its integer minus one, so an enum value of 3 reads "2nd order".
            for (SubInfo.ORDER o = SubInfo.ORDER.AUTO; o < SubInfo.ORDER.LAST; o++)
                hpOrderSub.Add(o, o == SubInfo.ORDER.AUTO ? "Auto" : o == SubInfo.ORDER.FLAT ? "Flat" : OrderName((int)o - 1));
            hpOrderSpkr = new GenericSpkrOrderList();
            // Speaker orders have no Flat entry and are named by the integer itself, so a value of
            // 3 reads "3rd order".
            for (SpkrInfo.ORDER o = SpkrInfo.ORDER.AUTO; o < SpkrInfo.ORDER.LAST; o++)
                hpOrderSpkr.Add(o, o == SpkrInfo.ORDER.AUTO ? "Auto" : OrderName((int)o));
            spkrInfo = new Dictionary<Profile, Dictionary<SpeakerCombination, SpkrComboInfo>>();
            subInfo = new Dictionary<Profile, Dictionary<SpeakerCombination, SubComboInfo>>();
            pfs = new Dictionary<Profile, MrxX20ProfileEnables>();
            maximumEqFrequency = new Dictionary<Profile, NumericUpDown>();
            roomGain = new Dictionary<Profile, NumericUpDown>();
            name = new Dictionary<Profile, TextBox>();
            curCombination = new Dictionary<Profile, SpeakerCombination>();
            lastCombination = new Dictionary<Profile, SpeakerCombination>();
            subwoofers1 = new Dictionary<Profile, SpeakerCombination>();
            subwoofers2 = new Dictionary<Profile, SpeakerCombination>();
            subwoofer1 = new Dictionary<Profile, Speaker>();
            subwoofer2 = new Dictionary<Profile, Speaker>();
            profiles = new List<Profile>();
            this.custInfo = new Dictionary<Profile, TargetCustomizationInfo>();
            // A soundbar uses config1 only; other profiles in spkrList are then ignored.
            foreach (Profile p in soundbar ? new Profile[] { config1 } : new Profile[] { config1, config2, config3, config4 })
            {
                // Checked before anything is stored for the profile, so a missing profile stops
                // construction with ArgumentException.
                if (!spkrList.ContainsKey(p))
                    throw new ArgumentException("Must include all profiles in the customization window");
                profiles.Add(p);
                // The clone keeps the dialog's edits off the caller's object. A profile absent
                // from custInfo, or a null custInfo, gets defaults built from its speaker list and
                // name.
                this.custInfo[p] = (custInfo != null && custInfo.ContainsKey(p)) ? custInfo[p].Clone() : MrxX20Helper.MakeDefaultCustomizationInfo(spkrList[p], p.Name, soundbar);
                foreach (SpeakerCombination s in spkrList[p])
                {
                    if (!s.IsSub)
                        continue;
                    // The first sub fills the first slot. Once that slot holds this profile, every
                    // further sub goes to the second slot, so with three subs the third replaces
                    // the second.
                    Dictionary<Profile, SpeakerCombination> subs = subwoofers1.ContainsKey(p) ? subwoofers2 : subwoofers1;
                    Dictionary<Profile, Speaker> sub = subwoofers1.ContainsKey(p) ? subwoofer2 : subwoofer1;
                    subs[p] = s;
                    // If several of these speakers share the combination, the last one in this
                    // array wins.
                    foreach (BasicSpeaker b in new BasicSpeaker[] { BasicSpeaker.Subwoofer, BasicSpeaker.Subwoofer1, BasicSpeaker.Subwoofer2 })
                        if (b.Combination == s)
                            sub[p] = b;
                }
                // Every profile opens on the fronts combination.
                curCombination[p] = fronts;
            }
            this.custInfo.TryGetValue(config1, out pf1);
            this.custInfo.TryGetValue(config2, out pf2);
            this.custInfo.TryGetValue(config3, out pf3);
            this.custInfo.TryGetValue(config4, out pf4);
            curProfileView = config1;
            // The controls must exist before initControls and the refresh touch them.
            InitializeComponent();
            // Set before initControls, so control events raised while the controls are filled are
            // held off; updateControls_impl clears the flag at its end.
            updatingControls = true;
            initControls();
            // First refresh: checks the working copies, fills the controls and draws the graph.
            updateControls_impl(true);
        }

        /// <summary>
        /// Each value becomes an entry labelled with its frequency, so 80 becomes "80 Hz"; a new
        /// list is built on each call.
        /// </summary>
        private static GenericCrossoverList MakeCrossoverStrings(List<uint> values)
        {
            GenericCrossoverList list = new GenericCrossoverList();
            foreach (uint v in values)
                list.Add(v, v + " Hz");
            return list;
        }

        /// <summary>
        /// The suffix depends on the exact value: 1 gives st, 2 gives nd, 3 gives rd and anything
        /// else th, so 4 gives "4th order".
        /// </summary>
        private static string OrderName(int n)
        {
            return n + (n == 1 ? "st" : n == 2 ? "nd" : n == 3 ? "rd" : "th") + " order";
        }

        /// <summary>
        /// Applies the X20 rules to every profile, then shows each one's values and which controls
        /// the rules leave enabled; the graph shows the current combination of the current profile.
        /// Handlers are held off while the controls are set.
        /// </summary>
        private unsafe void updateControls_impl(bool firstTime)
        {
            // Set here as well, so control events raised by the writes below are held off; the
            // finally clears it even if a write throws.
            updatingControls = true;
            try
            {
                foreach (Profile p in profiles)
                {
                    TargetCustomizationInfo ci = custInfo[p];
                    // Runs before any value is read from ci, so the controls show the values after
                    // the checker has run.
                    MrxX20Checker.CheckValues(ci, spkrList[p]);
                    if (spkrInfo.ContainsKey(p))
                    {
                        foreach (KeyValuePair<SpeakerCombination, SpkrComboInfo> kv in spkrInfo[p])
                        {
                            bool comboEnable, checkEnable, orderEnable;
                            // EnabledState writes its three results through pointers to these
                            // locals, which is why the method is unsafe.
                            MrxX20Checker.EnabledState(ci, kv.Key, &comboEnable, &checkEnable, &orderEnable);
                            SpkrComboInfo info = kv.Value;
                            // For a sub, the stored isFullRange is kept rather than read from ci.
                            if (!kv.Key.IsSub)
                                info.isFullRange = ci.get_IsFullRange(kv.Key);
                            info.updateComboValues(ci.get_Crossover(kv.Key));
                            info.combo.Enabled = comboEnable;
                            if (info.check != null)
                            {
                                info.check.Checked = info.isFullRange;
                                info.check.Enabled = checkEnable;
                            }
                            if (info.order != null)
                            {
                                // If the stored order is not in the list, the selection stays as
                                // it was.
                                object entry = info.FindByValue(ci[kv.Key].hpOrder);
                                if (entry != null)
                                    info.order.SelectedIndex = ((GenericSpkrOrderList.Entry)entry).index;
                                info.order.Enabled = orderEnable;
                            }
                        }
                    }
                    // Sub controls are set after the speaker loop, once for each of the two sub
                    // slots.
                    SetSubInfo(p, GetSubwoofers1(p));
                    SetSubInfo(p, GetSubwoofers2(p));
                    name[p].Text = ci.Name;
                    // Clamped to the control's range because NumericUpDown.Value throws outside
                    // Minimum to Maximum. For example, a room gain of 12 with a maximum of 10
                    // shows 10, while ci still holds 12.
                    roomGain[p].Value = Math.Max(roomGain[p].Minimum, Math.Min(roomGain[p].Maximum, (decimal)ci.RoomGain));
                    // The same clamp applies to the maximum EQ frequency; ci itself is not
                    // changed.
                    maximumEqFrequency[p].Value = Math.Max(maximumEqFrequency[p].Minimum, Math.Min(maximumEqFrequency[p].Maximum, ci.MaxEqFs));
                    // Sub levels include the room gain, so they follow its changes.
                    if (GetSubwoofer1(p) != null)
                        SetText(p, GetSubwoofer1(p));
                    if (GetSubwoofer2(p) != null)
                        SetText(p, GetSubwoofer2(p));
                }
                // Only the profile in view is graphed.
                SpeakerCombination cur = curCombination[curProfileView];
                // Curves are requested only when there is a detector and a current combination
                // that the profile's info contains.
                if (autoDetector != null && cur != null && custInfo[curProfileView].contains(cur))
                {
                    List<CGraph.CurveData> data = new List<CGraph.CurveData>();
                    double level;
                    refLevel.TryGetValue(curProfileView, out level);
                    // On false, the graph keeps its previous curves.
                    if (autoDetector.getCurveData(this, curProfileView, cur, custInfo[curProfileView], level, ref data))
                    {
                        graphCurveData = data;
                        graph.SetData(graphCurveData, null);
                    }
                    // Recorded even when getCurveData fails.
                    lastCombination[curProfileView] = cur;
                }
            }
            finally
            {
                updatingControls = false;
            }
        }

        /// <summary>
        /// The destructor's part of Dispose: the designer's components.
        /// </summary>
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// A soundbar ignores the type and offers 120 Hz alone.
        /// </summary>
        public static List<uint> GetMrxX20ValidCrossoverRange(X20ModelType type, bool is_soundbar)
        {
            if (!is_soundbar)
                return GetMrxX20ValidCrossoverRange(type);

            return new List<uint>() { 
                120 
            };
        } // method GetMrxX20ValidCrossoverRange

        /// <summary>
        /// The base list is 40 to 160 Hz in 10 Hz steps, 13 values; every type other than STR adds
        /// 170, 180, 190, 200, 225 and 250, giving 19. A new list is built on each call, so callers
        /// may change it.
        /// </summary>
        public static List<uint> GetMrxX20ValidCrossoverRange(X20ModelType type)
        {
            List<uint> crossovers = new List<uint>()
            {
                40,
                50,
                60,
                70,
                80,
                90,
                100,
                110,
                120,
                130,
                140,
                150,
                160
            };

            if (type != X20ModelType.STR)
            {
                crossovers.Add(170);
                crossovers.Add(180);
                crossovers.Add(190);
                crossovers.Add(200);

                // Above 200 the step widens to 25 Hz.
                crossovers.Add(225);
                crossovers.Add(250);
            }
           
            return crossovers;
        } // method GetMrxX20ValidCrossoverRange

        /// <summary>
        /// Without a soundbar this returns the five low values from 15 to 35; with one it appends
        /// 40 to 160 Hz, giving 18 ascending values.
        /// </summary>
        public static List<uint> GetMrxX20ExtendedCrossoverRange(bool is_soundbar)
        {
            // The low crossover values come first.
            List<uint> crossovers = GetMrxX20ExtendedCrossoverRange();

            if (is_soundbar)
            {
                crossovers.Add(40);
                crossovers.Add(50);
                crossovers.Add(60);
                crossovers.Add(70);
                crossovers.Add(80);
                crossovers.Add(90);
                crossovers.Add(100);
                crossovers.Add(110);
                crossovers.Add(120);
                crossovers.Add(130);
                crossovers.Add(140);
                crossovers.Add(150);
                crossovers.Add(160);
            }

            return crossovers;
        } // method GetMrxX20ExtendedCrossoverRange

        /// <summary>
        /// A fresh list is built on each call, so the soundbar overload can append to it without
        /// changing later results.
        /// </summary>
        public static List<uint> GetMrxX20ExtendedCrossoverRange()
        {
            List<uint> crossovers = new List<uint>()
            {
                // The low crossover values
                15,
                20,
                25,
                30,
                35
            };

            return crossovers;
        } // method GetMrxX20ExtendedCrossoverRange


        /// <summary>
        /// Returns the dialog's own dictionary of working copies, not the caller's. On a soundbar
        /// it holds config1 only, and later edits made in the dialog show through it.
        /// </summary>
        public Dictionary<Profile, TargetCustomizationInfo> GetCustInfo()
        {
            return custInfo;
        }
    } // partial class MrxX20TargetCustomizationPrompt
} // namespace ProcessorLib
