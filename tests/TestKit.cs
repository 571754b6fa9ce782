using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CGraph;
using ProcessorLib;

namespace Tests
{
    /// <summary>What the model families' tests share.</summary>
    static class TestKit
    {
        public static string[] Setters(IEnumerable<Command> cmds)
        {
            return cmds.Select(c => c.setter()).ToArray();
        }
    }

    /// <summary>An EQ solution the test fills.</summary>
    class Eq : SystemEq
    {
        public Eq() { Data = new Dictionary<Profile, Dictionary<Speaker, Dictionary<Frequency, ChanEq>>>(); }
    }

    /// <summary>A dialog's detector that counts the graphs asked for and detects nothing.</summary>
    class Detector : AutoDetector
    {
        public int curves;
        public bool getCurveData(IWin32Window parent, Profile profile, SpeakerCombination speaker, TargetCustomizationInfo cust, double refLevel, ref List<CurveData> data)
        {
            curves++;
            data = new List<CurveData>();
            return true;
        }
        public bool autoDetect(IWin32Window parent, Profile profile, List<uint> validCrossoverRange, List<uint> extendedFullRangeValues, TargetCustomizationInfo dest, double refLevel)
        {
            return true;
        }
    }
}
