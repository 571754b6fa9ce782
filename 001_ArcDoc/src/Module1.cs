/*
 * Static helpers shared by the program: pointer accessors into a CCurve's frequency and magnitude
 * vectors, which WriteXml walks to emit one Point element per index, and initializers that fill
 * shared static constants. SelectDevice fills its ref arguments from a device menu, and both
 * firmware routines call it first, then hand the device and processor to a ProgrammingWorker shown
 * in a modal worker window. The rest are a rectangle fitter, XML attribute readers, version
 * checks, and Main, which sets up a temp log, runs one window and then deletes the log.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using System.Xml;

internal partial class Module1
{
    /// <summary>
    /// The curve engine: the vectors of a CCurve and the items of a vector, as pointers into the
    /// memory the curve owns.
    /// </summary>
    internal static unsafe DbleVect* GetCurveFrequencies(CCurve* curve)
    {
        // Takes the address of the field inside the pointed-to struct, so the result points into
        // the curve's own memory rather than at a copy.
        return &curve->freqs;
    }

    internal static unsafe DbleVect* GetCurveMagnitudes(CCurve* curve)
    {
        return &curve->mags;
    }

    internal static unsafe int GetCurveSize(CCurve* curve)
    {
        // The size comes from the frequency vector alone; WriteXml reads magnitudes with the same
        // indices, so GetVectorItem throws if the magnitude vector is shorter.
        return curve->freqs.count;
    }

    /// <summary>
    /// Every writer of a CCurve keeps its vectors current, so there is nothing left to refresh.
    /// </summary>
    internal static unsafe void UpdateCurve(CCurve* curve)
    {
    }

    internal static unsafe double* GetVectorItem(DbleVect* vector, int index)
    {
        // With count 3, indices 0 to 2 pass and 3 or -1 throws.
        if (index < 0 || index >= vector->count)
            throw new IndexOutOfRangeException();
        // Pointer arithmetic scales the index by the size of a double.
        return vector->data + index;
    }

    /// <summary>
    /// x raised to the whole power exponent; a negative exponent gives the reciprocal.
    /// </summary>
    internal static double PowInt(double x, short exponent)
    {
        double result = 1.0;
        // Widening to int before Math.Abs keeps -32768 from overflowing, which Math.Abs on a short
        // would throw for.
        int n = Math.Abs((int)exponent);
        for (int i = 0; i < n; i++)
            result *= x;
        // PowInt(2, -3) multiplies three times to 8 and returns 0.125; exponent 0 returns 1.0 for
        // any x, including 0.
        return (exponent < 0) ? 1.0 / result : result;
    }

    internal static void InitDbToNepersFactor()
    {
        // ln(10)/20 is about 0.1151, so 20 dB times it gives ln(10), about 2.303 nepers.
        dbToNepersFactor = Math.Log(10.0) * 0.05;
    }

    internal static void InitRmsFromDbFactor()
    {
        // 20/ln(10) is about 8.686, the reciprocal of the decibel-to-neper factor, so their
        // product is 1.
        rmsFromDbFactor = 20.0 / Math.Log(10.0);
    }
    
    internal static void InitDbToNepersFactorAlt()
    {
        dbToNepersFactorAlt = Math.Log(10.0) * 0.05;
    }

    internal static void InitDbFromNepersFactor()
    {
        dbFromNepersFactor = 20.0 / Math.Log(10.0);
    }

    internal static void InitHalfLogFactor()
    {
        // ln(2)/2 is about 0.3466.
        halfLogFactor = Math.Log(2.0) * 0.5;
    }    

    internal static System.Windows.Forms.DialogResult ShowFirmwareUpdatePrompt([MarshalAs(UnmanagedType.U1)] bool allowAutoFwUpdate, IWin32Window window, ref ProcessorLib.Processor proc, ref DeviceComm.IDevice dev, ref string model)
    {
        // SelectDevice fills proc, dev and model through the ref arguments before anything below
        // reads them.
        if (System.Windows.Forms.DialogResult.OK != SelectDevice(window, ref proc, ref dev, ref model))
        {
            return System.Windows.Forms.DialogResult.Cancel;
        }
        ProcessorLib.ProcessorFirmware reprogrammer = proc.GetFirmwareReprogrammer();
        if ((allowAutoFwUpdate) && (reprogrammer != null))
        {
            ProgrammingWorker worker = new ProgrammingWorker(proc, dev, reprogrammer, false);
            ArcApp.IWorkerWindow.Create(worker).RunModal(window);
            // The value RunModal returns is ignored; whether the worker is still connected decides
            // OK or Cancel.
            return (worker.is_connected() ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel);
        }

        // Reached when auto update is off or the processor has no reprogrammer, so OK here means a
        // device was chosen, not that anything was updated. The device is not disconnected; it
        // goes back to the caller through dev.
        return System.Windows.Forms.DialogResult.OK;
    }

    internal static System.Windows.Forms.DialogResult RunFirmwareUpdate(IWin32Window window)
    {
        string model = null;
        DeviceComm.IDevice dev = null;
        ProcessorLib.Processor proc = null;

        if (System.Windows.Forms.DialogResult.OK != SelectDevice(window, ref proc, ref dev, ref model))
        {
            return System.Windows.Forms.DialogResult.Cancel;
        }

        ProcessorLib.ProcessorFirmware reprogrammer = proc.GetFirmwareReprogrammer();
        if (reprogrammer == null)
        {
            MessageBox.Show(window, string.Format("The {0} does not support firmware updates via ARC2", model), "Contoso Room Correction 2", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return System.Windows.Forms.DialogResult.Cancel;
        }

        System.Windows.Forms.DialogResult result;
        try
        {
            // Unlike ShowFirmwareUpdatePrompt, the result of the modal run is returned as is.
            result = ArcApp.IWorkerWindow.Create(new ProgrammingWorker(proc, dev, reprogrammer, true)).RunModal(window);
        }
        finally
        {
            // The finally block disconnects the device whether the run ends normally or throws.
            if (dev != null)
            {
                dev.disconnect();
            }
        }
        return result;
    }

    internal static System.Windows.Forms.DialogResult SelectDevice(IWin32Window window, ref ProcessorLib.Processor proc, ref DeviceComm.IDevice dev, ref string model)
    {
        // The using block disposes the menu on each return path below.
        using (ArcApp.SelectDeviceMenu menu = new ArcApp.SelectDeviceMenu())
        {
            if (System.Windows.Forms.DialogResult.OK != menu.ShowDialog(window))
            {
                return System.Windows.Forms.DialogResult.Cancel;
            }

            DeviceComm.IDevice device = menu.Device;
            if (device == null)
            {
                MessageBox.Show(window, "No device selected", "Contoso Room Correction 2", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return System.Windows.Forms.DialogResult.Cancel;
            }

            // model and proc are written before the processor check, so on the unrecognized-device
            // Cancel they have been overwritten while dev still holds its old value.
            model = device.Model;
            ProcessorLib.Processor processor = ProcessorLib.Processor.Lookup(device.Model);
            proc = processor;
            if (processor == null)
            {
                MessageBox.Show(window, string.Format("Unrecognized device selected: '{0}'", model), "Contoso Room Correction 2", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return System.Windows.Forms.DialogResult.Cancel;
            }

            // dev is only assigned once both the device and its processor are known.
            dev = device;
            return System.Windows.Forms.DialogResult.OK;
        }
    }

    internal static void InitDbToNepersFactorB()
    {
        dbToNepersFactorB = Math.Log(10.0) * 0.05;
    }

    internal static void InitDbFromNepersFactorB()
    {
        dbFromNepersFactorB = 20.0 / Math.Log(10.0);
    }

    internal static void InitDbToNepersFactorC()
    {
        dbToNepersFactorC = Math.Log(10.0) * 0.05;
    }

    internal static void InitDbFromNepersFactorC()
    {
        dbFromNepersFactorC = 20.0 / Math.Log(10.0);
    }

    internal static void InitDbToNepersFactorD()
    {
        dbToNepersFactorD = Math.Log(10.0) * 0.05;
    }

    internal static void InitDbFromNepersFactorD()
    {
        dbFromNepersFactorD = 20.0 / Math.Log(10.0);
    }
    
    internal static unsafe void WriteXml(MeasurementCurve measurement, System.Xml.XmlWriter writer)
    {
        int numPoints;
        int version = 2;

        // Attributes are written on whatever element the caller has open, so the caller must start
        // that element first.
        writer.WriteAttributeString("Version", version.ToString());

        CCurve* curve = measurement.GetCurve();

        // A null curve throws only after the Version attribute has already been written.
        if (curve != null)
        {
            UpdateCurve(curve);
            numPoints = GetCurveSize(curve);

            writer.WriteAttributeString("Count", numPoints.ToString());
            
            DbleVect* freqs = GetCurveFrequencies(curve);
            DbleVect* mags = GetCurveMagnitudes(curve);

            for (int i = 0; i < numPoints; i++)
            {
                writer.WriteStartElement("Point");

                writer.WriteStartAttribute("F");
                double* freq = GetVectorItem(freqs, i);
                // Each value is narrowed to float, keeping about seven significant digits.
                writer.WriteValue((float)*freq);
                writer.WriteEndAttribute();

                writer.WriteStartAttribute("M");
                double* mag = GetVectorItem(mags, i);
                writer.WriteValue((float)*mag);
                writer.WriteEndAttribute();

                writer.WriteEndElement();
            }
        }
        else
        {
            throw new System.ArgumentException("Can't serialize null Curve");
        }
    }

    internal static RectangleF FitRectangleKeepAspect(RectangleF dest, SizeF src, [MarshalAs(UnmanagedType.U1)] bool keepWidth, [MarshalAs(UnmanagedType.U1)] bool keepHeight, [MarshalAs(UnmanagedType.U1)] bool shiftX, [MarshalAs(UnmanagedType.U1)] bool shiftY)
    {
        float srcAspect;
        float widthScale;
        float heightScale;
        float offsetY;
        float offsetX;
        float destAspect;
        // Starting from dest keeps its X and Y, so any centering offset is relative to dest's
        // corner.
        RectangleF rectangleF = dest;
        // A zero source height gives an infinite aspect rather than an exception, since this is
        // float division.
        srcAspect = src.Width / src.Height;
        destAspect = dest.Width / dest.Height;
        // Source 400x100 (aspect 4) into dest 200x100 (aspect 2) takes this branch: width 200,
        // height 50.
        if (srcAspect > destAspect)
        {
            rectangleF.Width = dest.Width;
            rectangleF.Height = dest.Width / srcAspect;
            // With keepHeight the same example scales by 100/50 = 2 to 400x100, so the result
            // overflows dest's width.
            if (keepHeight)
            {
                heightScale = dest.Height / rectangleF.Height;
                rectangleF.Width = dest.Width * heightScale;
                rectangleF.Height = dest.Height;
            }
        }
        else
        {
            // Source 100x100 into dest 200x100 lands here: height 100, width 100.
            rectangleF.Height = dest.Height;
            rectangleF.Width = dest.Height * srcAspect;
            if (keepWidth)
            {
                widthScale = dest.Width / rectangleF.Width;
                rectangleF.Width = dest.Width;
                // widthScale is dest.Width over the fitted width; in that example 2, giving
                // 200x200, taller than dest.
                rectangleF.Height = dest.Height * widthScale;
            }
        }
        if (shiftY)
        {
            // Centers vertically; a 50-high result in a 100-high dest moves down 25. A result
            // larger than dest gives a negative offset.
            offsetY = (dest.Height - rectangleF.Height) * 0.5f;
        }
        else
        {
            offsetY = 0f;
        }
        if (shiftX)
        {
            offsetX = (dest.Width - rectangleF.Width) * 0.5f;
        }
        else
        {
            offsetX = 0f;
        }
        rectangleF.Offset(offsetX, offsetY);
        return rectangleF;
    }

    internal static void InitPeakLimit()
    {
        // 2 to the 14th is 16384.
        peakLimit = (int)PowInt(2.0, 14);
    }

    internal static void InitPi()
    {
        // atan(1) is pi/4, so times 4 gives pi and times 8 gives two pi.
        pi = Math.Atan(1.0) * 4.0;
    }

    internal static void InitTau()
    {
        tau = Math.Atan(1.0) * 8.0;
    }

    internal static void InitDbFromNepersFactorE()
    {
        dbFromNepersFactorE = 20.0 / Math.Log(10.0);
    }

    internal static void InitDbToNepersFactorE()
    {
        dbToNepersFactorE = Math.Log(10.0) * 0.05;
    }

    internal static void InitHalfLogFactorB()
    {
        halfLogFactorB = Math.Log(2.0) * 0.5;
    }
    
    internal static void InitSqrtTwo()
    {
        sqrtTwo = Math.Sqrt(2.0);
    }

    internal static void InitInvSqrtTwo()
    {
        invSqrtTwo = 1.0 / Math.Sqrt(2.0);
    }

    internal static int ReadAttributeInt(XmlReader reader, string expectedName)
    {
        // On success the reader is left positioned on the attribute, so the caller must move back
        // to the element before reading its content or children.
        if (reader.MoveToAttribute(expectedName))
        {
            return reader.ReadContentAsInt();
        }
        else
        {
            throw new XmlException("Invalid entry for " + expectedName);
        }
    }
    
    internal static double ReadAttributeDouble(XmlReader reader, string expectedName)
    {
        if (reader.MoveToAttribute(expectedName))
        {
            return reader.ReadContentAsDouble();
        }
        else
        {
            throw new XmlException("Invalid entry for " + expectedName);
        }
    }

    internal static double ReadAttributeDoubleV1(XmlReader reader, string expectedName)
    {
        if (reader.MoveToAttribute(expectedName))
        {
            string text = reader.ReadContentAsString();
            // Commas become dots before invariant parsing, so "1,5" reads as 1.5.
            text = text.Replace(",", ".");
            return XmlConvert.ToDouble(text);
        }
        else
        {
            throw new XmlException("Invalid entry for " + expectedName);
        }
    }

    internal static float ReadAttributeFloat(XmlReader reader, string expectedName)
    {
        if (reader.MoveToAttribute(expectedName))
        {
            return reader.ReadContentAsFloat();
        }
        else
        {
            throw new XmlException("Invalid entry for " + expectedName);
        }
    }

    internal static string ReadAttributeString(XmlReader reader, string expectedName)
    {
        if (reader.MoveToAttribute(expectedName))
        {
            return reader.ReadContentAsString();
        }
        else
        {
            throw new XmlException("Invalid entry for " + expectedName);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryReadAttributeString(XmlReader reader, string expectedName, ref string dest)
    {
        // On false, dest keeps whatever value the caller passed in.
        if (reader.MoveToAttribute(expectedName))
        {
            dest = reader.ReadContentAsString();
            return true;
        }       
        else
            return false;
    }
    
    
    internal static string ProductName()
    {
        return "Contoso Room Correction 2";
    }

    internal static string ProductVersion()
    {
        int major = 1;
        int minor = 9;
        int build = 7092;
        // Yields "1.9.7092".
        return string.Format("{0}.{1}.{2}", major.ToString(), minor.ToString(), build.ToString());
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CheckIfNewer(int major, int minor, int build)
    {
        if (major > 1)
            return true;
        if (major == 1)
        {
            if (minor > 9)
                return true;
            if (minor == 9)
            {
                if (build > 7092)
                    return true;
            }
        }
        return false;
    }

    [STAThread]
    internal static unsafe int Main(string[] args)
    {
        string logFilename = Path.GetTempPath() + "arclog.txt";
        bool isAutoMode = false;
        string inFilename = null;

        if ((args != null) && (args.Length > 0))
        {
            // Only the first argument is read; "/auto" in any letter case selects the automatic
            // window, and any other first argument is passed to the main window as a file name.
            if (args[0].Equals("/Auto", StringComparison.InvariantCultureIgnoreCase))
            {
                isAutoMode = true;
            }
            else
            {
                inFilename = args[0];
            }
        }

        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
       
        // The logger is disposed as soon as SetNativeLogFile has been called with the value it
        // returns.
        using (TraceLogger logger = new TraceLogger(logFilename))
        {
            SetNativeLogFile(logger.op_FunctionCall());
        }

        // An exception escaping the window's message loop is shown in a message box instead of
        // ending the process, and Main still goes on to clean up.
        try
        {
            if (isAutoMode)
            {
                Application.Run(new ArcApp.AutoWindow());
            }
            else
            {
                Application.Run(new ArcApp.MainWindow(inFilename, logFilename));
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.ToString(), "Uncaught exception!");
        }

        // Closes the log file that SetNativeLogFile opened, so it can be deleted.
        System.Diagnostics.Trace.Close();

        // Deletion is tried twice; a failure on the second try is swallowed by the outer catch, so
        // the log may remain.
        try
        {
            bool ok = false;

            try
            {
                File.Delete(logFilename);
                ok = true;
            }
            catch (Exception)
            {

            }

            if (!ok)
            {
                File.Delete(logFilename);
            }
        }
        catch (Exception)
        {

        }

        // The exit code is 0 even after an uncaught exception was reported.
        return 0;
    }
}
