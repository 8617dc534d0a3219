using System;
using System.Collections.Generic;
using App.Strings;

namespace Analysis
{
  public class Record
  {
    private string _position;
    private int _positionNumber;
    private string _genotype;
    private string _rsid;
    private string _chromosome;
    private int _genotypeCode;
    private bool _isNoCall;
    private bool _isHomozygous;
    private bool? _isCalled;
    private bool _isIndel;
    private bool _isHomozygousIndel;
    private double _centimorgans;

    private string RawPosition { get => this._position; set => this._position = value; }

    private int PositionNumberValue { get => this._positionNumber; set => this._positionNumber = value; }

    public string GenotypeValue { get => this._genotype; set => this._genotype = value; }

    public string Rsid { get => this._rsid; set => this._rsid = value; }

    public string Chromosome { get => this._chromosome; set => this._chromosome = value; }

    public int GenotypeCode { get => this._genotypeCode; set => this._genotypeCode = value; }

    public bool IsNoCall { get => this._isNoCall; set => this._isNoCall = value; }

    public bool IsHomozygous { get => this._isHomozygous; set => this._isHomozygous = value; }

    public bool IsNotHomozygous => !this.IsHomozygous;

    /// <summary>
    /// Computed from Genotype on the first read and then cached. Setting Genotype afterwards does not reset
    /// the cached value.
    /// </summary>
    public bool IsCalled
    {
      get
      {
        if (!this._isCalled.HasValue)
          this._isCalled = new bool?(!NameRules.IsBlankOrNoCall(this.Genotype));
        return this._isCalled.Value;
      }
    }

    public bool IsIndel { get => this._isIndel; set => this._isIndel = value; }

    public bool IsHomozygousIndel { get => this._isHomozygousIndel; set => this._isHomozygousIndel = value; }

    public string FirstAllele => this.Genotype.Length < 1 ? string.Empty : this.Genotype[0].ToString();

    public string SecondAllele => this.Genotype.Length < 2 ? string.Empty : this.Genotype[1].ToString();

    public Column Column => NameRules.ToColumn(this.Chromosome);

    /// <summary>
    /// int.TryParse sets the result to 0 on failure, so null or non-numeric Position gives PositionNumber 0,
    /// not -1.
    /// </summary>
    public string Position
    {
      get => this.RawPosition;
      set
      {
        this.RawPosition = value;
        int result = -1;
        int.TryParse(this.Position, out result);
        this.PositionNumberValue = result;
      }
    }

    public string Genotype
    {
      get => this.GenotypeValue;
      set
      {
        // A blank or no-call genotype clears the homozygous and indel flags. Otherwise each flag is
        // recomputed from the new value.
        this.GenotypeValue = value;
        this.IsNoCall = NameRules.IsBlankOrNoCall(value);
        if (!this.IsNoCall)
        {
          this.IsHomozygous = NameRules.IsHomozygous(value);
          this.IsIndel = NameRules.IsIndel(value);
          this.IsHomozygousIndel = NameRules.IsDoubleInsertion(value) || NameRules.IsDoubleDeletion(value);
        }
        else
        {
          this.IsHomozygous = false;
          this.IsIndel = false;
          this.IsHomozygousIndel = false;
        }
        // GenotypeCode rules: null or whitespace gives int.MinValue. Two equal characters give their sum,
        // for example "AA" gives 65 + 65 = 130. One character gives its own code, and longer text
        // sums the first two. Two different characters leave GenotypeCode unchanged.
        if (string.IsNullOrWhiteSpace(value))
        {
          this.GenotypeCode = int.MinValue;
          return;
        }
        if (value.Length == 2 && value[0] == value[1])
        {
          this.GenotypeCode = value[0] + value[1];
        }
        else
        {
          if (value.Length == 1)
          {
            this.GenotypeCode = value[0];
            return;
          }
          if (value.Length <= 2)
            return;
          this.GenotypeCode = value[0] + value[1];
        }
      }
    }

    public int PositionNumber => this.PositionNumberValue;

    public double Centimorgans { get => this._centimorgans; set => this._centimorgans = value; }

    public override string ToString() => string.Format(StringTable.GetRecordFormat(), this.Chromosome, this.Position, this.Rsid, this.Genotype);
  }

  /// <summary>
  /// Records are equal when their rsids match under invariant, case-insensitive comparison, and
  /// two null rsids also count as equal. The hash uses the same rule, so hash sets and Distinct
  /// deduplicate by Rsid.
  /// </summary>
  internal class RsidComparer : IEqualityComparer<Record>
  {
    public bool Equals(Record first, Record second)
    {
      if (first == second)
        return true;
      return first != null && second != null && string.Equals(first.Rsid, second.Rsid, StringComparison.InvariantCultureIgnoreCase);
    }

    public int GetHashCode(Record record) => record == null ? 0 : (record.Rsid == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(record.Rsid));
  }
}
