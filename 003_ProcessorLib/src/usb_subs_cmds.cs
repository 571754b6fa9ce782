/*
 * Converts filter stages into a packed byte layout for per-channel EQ. usb_subs_biquad holds one
 * stage's numerator a0 to a2 and denominator b1 and b2. It can scale its numerator by a gain and
 * writes itself as fixed-point values into a byte buffer at an offset that advances with each
 * write. usb_subs_chan_eq builds a list of these stages, either from a ChanEq or as pass-through
 * stages, and folds the overall gain into the first stage only.
 */
using System;
using System.Collections.Generic;
using ProcessorLib;

internal class usb_subs_biquad
{
  private double a0;
  private double a1;
  private double a2;
  private double b1;
  private double b2;

  public usb_subs_biquad(Biquad b)
  {
    a0 = b.A0;
    a1 = b.A1;
    a2 = b.A2;
    b1 = b.B1;
    b2 = b.B2;
  }

  /// <summary>
  /// A pure gain stage: the output is gain times the input, with no feedback.
  /// </summary>
  public usb_subs_biquad(double gain)
  {
    a0 = gain;
    a1 = 0.0;
    a2 = 0.0;
    b1 = 0.0;
    b2 = 0.0;
  }

  /// <summary>
  /// A pass-through stage with unity gain.
  /// </summary>
  public usb_subs_biquad()
  {
    a0 = 1.0;
    a1 = 0.0;
    a2 = 0.0;
    b1 = 0.0;
    b2 = 0.0;
  }

  /// <summary>
  /// Scales only the numerator, so the response scales by gain and the denominator is left
  /// unchanged.
  /// </summary>
  public void ApplyGain(double gain)
  {
    a0 = a0 * gain;
    a1 = a1 * gain;
    a2 = a2 * gain;
  }

  /// <summary>
  /// Each biquad takes 4 shorts plus 2 ints, which is 16 bytes (see GetCoeffs).
  /// </summary>
  public static int ByteCount = 4 * 4;

  public void GetCoeffs(byte[] dest, ref uint offset)
  {
    int shift = 0;
    double largest_coeff = Math.Max(Math.Max(Math.Abs(a0), Math.Abs(a1)), Math.Abs(a2));
    // The shift brings the largest numerator coefficient into [1, 2). For example, 3.0 gives shift
    // -1 and scale 4, so 3.0 packs as 0.75 * 32767. All-zero numerators keep shift 0.
    if (largest_coeff >= 2.0) //overflow
      shift = (int)(-Math.Ceiling(Math.Log(largest_coeff / 2.0) / Math.Log(2.0)));
    else if (largest_coeff < 1.0 && largest_coeff > 0.0) //underflow
      shift = (int)Math.Floor(-(Math.Log(largest_coeff / 2.0) / Math.Log(2.0)));
    // Underflow example: largest 0.3 gives log2(0.15) ≈ -2.74, so shift is 2 and scale 0.5, and
    // 0.3 packs as 0.6 * 32767.
    double scale = Math.Pow(2.0, 1 - shift);
    offset = FormatHelper.FillBytesLE(dest, offset, (ushort)(short)(int)(a2 / scale * 32767.0));
    offset = FormatHelper.FillBytesLE(dest, offset, (ushort)(short)(int)(a1 / scale * 32767.0));
    offset = FormatHelper.FillBytesLE(dest, offset, (ushort)(short)(int)(a0 / scale * 32767.0));
    offset = FormatHelper.FillBytesLE(dest, offset, (ushort)shift);
    // Denominators are stored negated and halved as signed 32-bit values, b2 first, through the
    // _HL writer. For example, b1 = -1.5 stores 0.75 * 2147483647.
    offset = FormatHelper.FillBytesLE_HL(dest, offset, (uint)(int)(b2 * -0.5 * 2147483647.0));
    offset = FormatHelper.FillBytesLE_HL(dest, offset, (uint)(int)(b1 * -0.5 * 2147483647.0));
  }
}

internal class usb_subs_chan_eq
{
  public List<usb_subs_biquad> biquads;

  /// <summary>
  /// The product of eq.gain and gain goes into the first biquad only, and the later stages keep
  /// their coefficients. An empty eq.biquads list gives no stages.
  /// </summary>
  public usb_subs_chan_eq(ChanEq eq, double gain)
  {
    double local_gain = eq.gain * gain;
    biquads = new List<usb_subs_biquad>(eq.biquads.Count);
    foreach (Biquad biq in eq.biquads)
      {
        usb_subs_biquad added = new usb_subs_biquad(biq);
        biquads.Add(added);
        // Resetting to 1.0 makes sure the gain is applied exactly once.
        if (local_gain != 1.0)
          {
            added.ApplyGain(local_gain);
            local_gain = 1.0;
          }
      }
  }

  /// <summary>
  /// Builds biqCount pass-through stages, and the first one carries the gain. A negative count
  /// makes the List constructor throw.
  /// </summary>
  public usb_subs_chan_eq(int biqCount, double gain)
  {
    int bc;
    double local_gain = gain;
    biquads = new List<usb_subs_biquad>(biqCount);
    for (bc = biqCount; bc > 0; bc--)
      {
        usb_subs_biquad added = new usb_subs_biquad();
        biquads.Add(added);
        if (local_gain != 1.0)
          {
            added.ApplyGain(local_gain);
            local_gain = 1.0;
          }
      }
  }

  public usb_subs_chan_eq(int biqCount)
  {
    biquads = new List<usb_subs_biquad>(biqCount);
    for (int bc = biqCount; bc > 0; bc--)
      biquads.Add(new usb_subs_biquad());
  }
}
