using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Holds no state; the constructor does nothing. It hides ProcessorLib.Helper from the program's
/// files, so it forwards the members they use to it and to the readers in Module1, and reads
/// curves.
/// </summary>
internal sealed partial class Helper
{
    public Helper()
    {
    }

    internal static int ReadAttributeInt(XmlReader reader, string expectedName)
    {
        return Module1.ReadAttributeInt(reader, expectedName);
    }

    internal static double ReadAttributeDouble(XmlReader reader, string expectedName)
    {
        return Module1.ReadAttributeDouble(reader, expectedName);
    }

    internal static double ReadAttributeDoubleV1(XmlReader reader, string expectedName)
    {
        return Module1.ReadAttributeDoubleV1(reader, expectedName);
    }

    internal static string ReadAttributeString(XmlReader reader, string expectedName)
    {
        return Module1.ReadAttributeString(reader, expectedName);
    }

    internal static bool TryReadAttributeString(XmlReader reader, string expectedName, ref string dest)
    {
        return Module1.TryReadAttributeString(reader, expectedName, ref dest);
    }

    internal static Dictionary<TKey, TValue> CloneSimpleDictionary<TKey, TValue>(Dictionary<TKey, TValue> src)
        where TValue : ICloneable
    {
        return ProcessorLib.Helper.CloneSimpleDictionary(src);
    }

    internal static Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, TValue>>> CloneSimpleDictionary<TKey1, TKey2, TKey3, TValue>(
        Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, TValue>>> src)
        where TValue : ICloneable
    {
        return ProcessorLib.Helper.CloneSimpleDictionary(src);
    }

    /// <summary>
    /// Reads what Module1.WriteXml(MeasurementCurve, XmlWriter) writes: the reader is on the
    /// element that holds the Version and Count attributes and one Point (F, M) per point, and is
    /// left past its end. Version 1 numbers may use a comma as the decimal separator.
    /// </summary>
    internal static unsafe void ReadXml(MeasurementCurve c, XmlReader reader)
    {
        reader.MoveToContent();
        int version = ReadAttributeInt(reader, "Version");
        if (version > 2)
            throw new XmlException("Unrecognized curve version");
        int count = ReadAttributeInt(reader, "Count");
        reader.MoveToElement();
        bool isEmpty = reader.IsEmptyElement;

        CCurve* curve = CCurve.Create(count);
        try
        {
            reader.ReadStartElement();
            int i = 0;
            if (!isEmpty)
            {
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    if (!reader.Name.Equals("Point") || i >= count)
                        throw new XmlException("Unexpected element: " + reader.Name);
                    if (version < 2)
                    {
                        curve->freqs.data[i] = ReadAttributeDoubleV1(reader, "F");
                        curve->mags.data[i] = ReadAttributeDoubleV1(reader, "M");
                    }
                    else
                    {
                        curve->freqs.data[i] = ReadAttributeDouble(reader, "F");
                        curve->mags.data[i] = ReadAttributeDouble(reader, "M");
                    }
                    reader.MoveToElement();
                    reader.Skip();
                    i++;
                }
                reader.ReadEndElement();
            }
            if (i != count)
                throw new XmlException("Invalid entry for Count");
        }
        catch
        {
            CCurve.Destroy(curve);
            throw;
        }
        c.reset(curve);
    }

    /// <summary>
    /// Turns one capture into a curve: the capture's magnitude spectrum (linear bins from 0 Hz to
    /// half its sample rate) is power-averaged into 1/24-octave bands from 10 Hz up, in dB. A band
    /// that holds no bin takes the nearest bin below it.
    /// </summary>
    internal static unsafe CCurve* ToCurve(std.NativeBuffer* nptr)
    {
        if (nptr == null || nptr->data == null || nptr->count < 2 || nptr->sampleRate == 0)
            throw new ArgumentException("Empty capture");
        double binHz = nptr->sampleRate * 0.5 / (nptr->count - 1);
        double fLow = Math.Max(10.0, binHz);
        CCurve* curve = CCurve.CreateLogGrid(fLow, nptr->sampleRate * 0.5, 24);
        double halfBand = Math.Pow(2.0, 1.0 / 48.0);
        for (int i = 0; i < curve->freqs.count; i++)
        {
            double f = curve->freqs.data[i];
            int first = (int)Math.Ceiling(f / halfBand / binHz);
            int last = Math.Min((int)Math.Floor(f * halfBand / binHz), nptr->count - 1);
            double sum = 0;
            int n = 0;
            for (int k = first; k <= last; k++)
            {
                sum += nptr->data[k] * nptr->data[k];
                n++;
            }
            if (n == 0)
            {
                double v = nptr->data[Math.Min((int)(f / binHz), nptr->count - 1)];
                sum = v * v;
                n = 1;
            }
            curve->mags.data[i] = 10.0 * Math.Log10(Math.Max(sum / n, 1e-20));
        }
        return curve;
    }
}

namespace std
{
    /// <summary>
    /// One capture from the microphone as the audio stream hands it over: the magnitude spectrum
    /// of the room's response to a sweep, count linear bins evenly spaced from 0 Hz to sampleRate
    /// / 2, in memory the capture owns.
    /// </summary>
    public unsafe struct NativeBuffer
    {
        public double* data;
        public int count;
        public uint sampleRate;
    }
}
