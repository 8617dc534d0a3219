/*
 * Holds a set of counters, sample arrays, a label map and a few scalar values, each exposed
 * through a parameterless getter and a same-named one-argument setter rather than properties. Most
 * members only store and return a field. HeadTotal, TailValue, Activity, Terminations and
 * IsLowFailureRate read back through the getters, so they reflect whatever was set last. Arrays
 * and the dictionary are stored by reference as passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Analysis
{
  public class SampleStats
  {
    private int hits;
    private int misses;
    private int errors;
    private int skips;
    private int pending;
    private int retries;
    private int opened;
    private int closed;
    private int failed;
    private int cancelled;
    private int[] samples;
    private int[] buckets;
    private int[] offsets;
    private int[] weights;
    private Dictionary<string, int> labels;
    private string tag;
    private double ratio;
    private int generation;
    private int revision;
    private DateTime stamp;

    public int Hits() => this.hits;

    public void Hits(int value) => this.hits = value;

    public int Misses() => this.misses;

    public void Misses(int value) => this.misses = value;

    public int Errors() => this.errors;

    public void Errors(int value) => this.errors = value;

    public int Skips() => this.skips;

    public void Skips(int value) => this.skips = value;

    public int Pending() => this.pending;

    public void Pending(int value) => this.pending = value;

    public int Retries() => this.retries;

    public void Retries(int value) => this.retries = value;

    /// <summary>
    /// Sums at most the first 22 samples, so a shorter array sums what it has and an empty one
    /// gives 0. LINQ's Take throws ArgumentNullException when no array was set.
    /// </summary>
    public int HeadTotal() => this.Samples().Take(22).Sum();

    /// <summary>
    /// Reads the 23rd sample, which is the first one left out of HeadTotal. An array of 22 or fewer
    /// elements makes the index throw IndexOutOfRangeException.
    /// </summary>
    public int TailValue() => this.Samples()[22];

    public int Opened() => this.opened;

    public void Opened(int value) => this.opened = value;

    public int Closed() => this.closed;

    public void Closed(int value) => this.closed = value;

    public int Failed() => this.failed;

    public void Failed(int value) => this.failed = value;

    public int Cancelled() => this.cancelled;

    public void Cancelled(int value) => this.cancelled = value;

    public int Activity() => this.Opened() + this.Closed();

    public int Terminations() => this.Failed() + this.Cancelled();

    /// <summary>
    /// Both counts are converted to double, so the division is not truncated: 1 failure out of 20
    /// terminations gives 0.05 and returns true. With no failures and no cancellations the division
    /// is 0/0, which is NaN, and the comparison returns false.
    /// </summary>
    public bool IsLowFailureRate() => (double) this.Failed() / (double) this.Terminations() < 0.1;

    public int[] Samples() => this.samples;

    public void Samples(int[] value) => this.samples = value;

    public int[] Buckets() => this.buckets;

    public void Buckets(int[] value) => this.buckets = value;

    public int[] Offsets() => this.offsets;

    public void Offsets(int[] value) => this.offsets = value;

    public int[] Weights() => this.weights;

    public void Weights(int[] value) => this.weights = value;

    public Dictionary<string, int> Labels() => this.labels;

    public void Labels(Dictionary<string, int> value) => this.labels = value;

    public string Tag() => this.tag;

    public void Tag(string value) => this.tag = value;

    public double Ratio() => this.ratio;

    public void Ratio(double value) => this.ratio = value;

    public int Generation() => this.generation;

    public void Generation(int value) => this.generation = value;

    public int Revision() => this.revision;

    public void Revision(int value) => this.revision = value;

    public DateTime Stamp() => this.stamp;

    public void Stamp(DateTime value) => this.stamp = value;
  }
}
