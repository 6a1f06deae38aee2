using Nito.Collections;

namespace Quarovel.Utilities;

/// <summary>
/// Compute a <see href="https://en.wikipedia.org/wiki/Moving_average#Simple_moving_average">simple moving average</see>.
/// </summary>
public sealed class MovingAverage
{
  /// <summary>
  /// Smallest magnitudes (moving averages) in the queue.
  /// </summary>
  private readonly Deque<Sample> minMagnitudes;

  /// <summary>
  /// Greatest magnitudes (moving averages) in the queue.
  /// </summary>
  private readonly Deque<Sample> maxMagnitudes;

  /// <summary>
  /// Current array where next value should be put.
  /// </summary>
  private int index;

  /// <summary>
  /// Number of currently stored values.
  /// </summary>
  private int count;

  /// <summary>
  /// Sum of all values in array window.
  /// </summary>
  private double sum;

  /// <summary>
  /// SMA value. 
  /// </summary>
  private double average;

  /// <summary>
  /// Time counter (number of pushed values excluding NaNs).
  /// </summary>
  private int time;

  /// <summary>
  /// Backing storage for last pushed values.
  /// </summary>
  private readonly double[] values;

  /// <summary>
  /// Size of the moving average (adding more than this value starts to push out old values).
  /// </summary>
  private readonly long nSize;

  /// <summary>
  /// Value returned in <see cref="Current"/> if we don't have enough samples.
  /// </summary>
  private bool zeroIfNotMature;

  /// <summary>
  /// If set to <c>true</c>, then <see cref="Current"/> returns zero if Length is less than array length.
  /// If set to <c>false</c>, immature mean is always returned (i.e. sum == 0 and count != 0 ==> return NaN).
  /// By default this is set to <c>false</c>. 
  /// </summary>
  public bool ZeroIfNotMature { get => zeroIfNotMature; set => zeroIfNotMature = value; }

  /// <summary>
  /// Returns <c>true</c> if we have pushed more values in than the size of the moving average; <c>false</c> otherwise.
  /// </summary>
  public bool Mature => count == values.Length;

  /// <summary>
  /// Length of the moving average.
  /// </summary>
  public long Length => nSize;

  /// <summary>
  /// Current mean value.
  /// </summary>
  public double Current
  {
    // Average is zero before the first push, and after that it is the mean of however many values
    // are stored, up to Length.
    get
    {
      // Return 0 if there are not yet nSize values and this mode is enabled
      if (zeroIfNotMature && !Mature)
      {
        return 0;
      }

      return average;
    }
  }

  /// <summary>
  /// Smallest value in the window.
  /// </summary>
  public double? Min
  {
    get
    {
      try
      {
        // The front of each deque always holds the window extreme, because the back is trimmed
        // before each add; it is null until the first push.
        return minMagnitudes.Count > 0 ? minMagnitudes[0].Value : null;
      }
      catch (System.InvalidCastException)
      {
        return null;
      }
    }
  }

  /// <summary>
  /// Greatest value in the window.
  /// </summary>
  public double? Max
  {
    get
    {
      try
      {
        return maxMagnitudes.Count > 0 ? maxMagnitudes[0].Value : null;
      }
      catch (System.InvalidCastException)
      {
        return null;
      }
    }
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="MovingAverage" /> class.
  /// </summary>
  /// <param name="size">Size of the moving average (i.e. size of window of averaged values).</param>
  /// <exception cref="System.ArgumentException">If size is less than one.</exception>
  public MovingAverage(long size)
  {
    // Both deques are monotonic: min is increasing and max is decreasing from front to back, each
    // holding only unexpired samples.
    minMagnitudes = new Deque<Sample>();
    maxMagnitudes = new Deque<Sample>();
    zeroIfNotMature = false;

    // A size of zero would make the values array empty and the index wrap use -1.
    if (size < 1)
    {
      throw new System.ArgumentException("Size must be greater than zero.", "size");
    }

    nSize = size;

    // The ring buffer is allocated once; its length equals Length, and Mature compares count
    // against it.
    values = new double[Length];
  }

  /// <summary>
  /// Pushes a new value into queue.
  /// </summary>
  /// <param name="value">Value to push in.</param>
  /// <exception cref="System.ArgumentException">If <paramref name="value"/> is <c>NaN</c>.</exception>
  public void Push(double value)
  {
    // do not accept non-numbers in
    if (double.IsNaN(value))
    {
      // NaN is rejected because it would make the sum, and so the average, NaN for good;
      // infinities are not rejected.
      throw new System.ArgumentException("Value is not a number.", "value");
    }

    // remove old magnitudes in the queue
    while (minMagnitudes.Count > 0)
    {
      // Sequence is the first time the sample has left the window. With Length 3, a value pushed
      // at time 5 has Sequence 8 and is dropped on the push at time 8.
      if (time >= minMagnitudes[0].Sequence)
      {
        minMagnitudes.RemoveFromFront();
      }
      else
      {
        break;
      }
    }

    // remove all larger elements from the rest of list
    while (minMagnitudes.Count > 0)
    {
      // Using >= drops equal values too, so with duplicates only the newest is kept, which also
      // expires last.
      if (minMagnitudes[^1].Value >= value)
      {
        minMagnitudes.RemoveFromBack();
      }
      else
      {
        break;
      }
    }

    // Added after trimming, so the new value is always in the window and the deque is never empty
    // after a push.
    minMagnitudes.AddToBack(new Sample
    {
      Sequence = time + Length,
      Value = value
    });

    // remove old magnitudes in the queue
    while (maxMagnitudes.Count > 0)
    {
      // Same expiry rule as the min deque, checked against the time before this push increments
      // it.
      if (time >= maxMagnitudes[0].Sequence)
      {
        maxMagnitudes.RemoveFromFront();
      }
      else
      {
        break;
      }
    }

    // remove all smaller elements from the rest of list
    while (maxMagnitudes.Count > 0)
    {
      // Older values no greater than the new one can never be the maximum again while the new one
      // is in the window.
      if (maxMagnitudes[^1].Value <= value)
      {
        maxMagnitudes.RemoveFromBack();
      }
      else
      {
        break;
      }
    }

    maxMagnitudes.AddToBack(new Sample
    {
      Sequence = time + Length,
      Value = value
    });

    // make sure time is updated
    time++;

    // check if we can remove old data (start using cyclic buffer)
    if (count >= Length)
    {
      // When full, the slot about to be overwritten holds the oldest value, so it is removed from
      // the sum first.
      sum -= values[index];
    }

    // keep increasing count until it reaches array length (then everything gets complicated)
    if (count < Length)
    {
      // Count stops at Length, so before maturity the average divides only by the number of values
      // actually pushed.
      count++;
    }

    // save new value and increase sum and time
    sum += value;
    // The sum is updated incrementally and never recomputed, so floating-point rounding can build
    // up over long runs.
    values[index] = value;

    // increment and reset index if we need to
    index = (index == Length - 1) ? 0 : (index + 1);

    // re-calculate moving average
    average = sum / count;
  }

  /// <summary>
  /// Pushes a list of values into queue.
  /// </summary>
  /// <param name="values">List of values to push in.</param>
  /// <exception cref="System.ArgumentException">If something from <paramref name="values"/> is <c>NaN</c>.</exception>
  public void Push(IEnumerable<double> values)
  {
    if (values != null)
    {
      using var enumerator = values.GetEnumerator();
      while (enumerator.MoveNext())
      {
        // Stops at the first NaN with an exception; values pushed before it stay in the window.
        Push(enumerator.Current);
      }
    }
  }

  /// <summary>
  /// Empties the window, as if no value had been pushed.
  /// </summary>
  public void Clear()
  {
    index = 0;
    count = 0;
    sum = 0;
    average = 0;
    time = 0;
    minMagnitudes.Clear();
    maxMagnitudes.Clear();
    System.Array.Clear(values);
  }

  /// <summary>
  /// Internal data structure which stores magnitudes.
  /// </summary>
  internal struct Sample
  {
    /// <summary>
    /// Time of the magnitude.
    /// </summary>
    public long Sequence { get; set; }

    /// <summary>
    /// The magnitude value itself.
    /// </summary>
    public double Value { get; set; }
  }
}
