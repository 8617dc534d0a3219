using System;
using System.Collections.Generic;
using App.Strings;

namespace Analysis
{
  public class Record
  {
    private string _input;
    private int _ordinal;
    private string _value;
    private string _symbol;
    private string _name;
    private int _code;
    private bool _isSpecial;
    private bool _isCombined;
    private bool? _isPrintable;
    private bool _isShifted;
    private bool _isControl;
    private double _delay;

    private string RawInput { get => this._input; set => this._input = value; }

    private int OrdinalValue { get => this._ordinal; set => this._ordinal = value; }

    public string Value { get => this._value; set => this._value = value; }

    public string Symbol { get => this._symbol; set => this._symbol = value; }

    public string Name { get => this._name; set => this._name = value; }

    public int Code { get => this._code; set => this._code = value; }

    public bool IsSpecial { get => this._isSpecial; set => this._isSpecial = value; }

    public bool IsCombined { get => this._isCombined; set => this._isCombined = value; }

    public bool IsSimple => !this.IsCombined;

    /// <summary>
    /// Computed from Text on the first read and then cached. Setting Text afterwards does not reset
    /// the cached value.
    /// </summary>
    public bool IsPrintable
    {
      get
      {
        if (!this._isPrintable.HasValue)
          this._isPrintable = new bool?(!NameRules.IsSpecialText(this.Text));
        return this._isPrintable.Value;
      }
    }

    public bool IsShifted { get => this._isShifted; set => this._isShifted = value; }

    public bool IsControl { get => this._isControl; set => this._isControl = value; }

    public string FirstChar => this.Text.Length < 1 ? string.Empty : this.Text[0].ToString();

    public string SecondChar => this.Text.Length < 2 ? string.Empty : this.Text[1].ToString();

    public Column Key => NameRules.ToKey(this.Name);

    /// <summary>
    /// int.TryParse sets the result to 0 on failure, so null or non-numeric Input gives Ordinal 0,
    /// not -1.
    /// </summary>
    public string Input
    {
      get => this.RawInput;
      set
      {
        this.RawInput = value;
        int result = -1;
        int.TryParse(this.Input, out result);
        this.OrdinalValue = result;
      }
    }

    public string Text
    {
      get => this.Value;
      set
      {
        // Special text clears the combined, shifted and control flags. Otherwise each flag is
        // recomputed from the new value.
        this.Value = value;
        this.IsSpecial = NameRules.IsSpecialText(value);
        if (!this.IsSpecial)
        {
          this.IsCombined = NameRules.IsCombinedText(value);
          this.IsShifted = NameRules.IsShiftedText(value);
          this.IsControl = NameRules.IsControlText(value) || NameRules.IsAltControlText(value);
        }
        else
        {
          this.IsCombined = false;
          this.IsShifted = false;
          this.IsControl = false;
        }
        // Code rules: null or whitespace gives int.MinValue. Two equal characters give their sum,
        // for example "AA" gives 65 + 65 = 130. One character gives its own code, and longer text
        // sums the first two. Two different characters leave Code unchanged.
        if (string.IsNullOrWhiteSpace(value))
        {
          this.Code = int.MinValue;
          return;
        }
        if (value.Length == 2 && value[0] == value[1])
        {
          this.Code = value[0] + value[1];
        }
        else
        {
          if (value.Length == 1)
          {
            this.Code = value[0];
            return;
          }
          if (value.Length <= 2)
            return;
          this.Code = value[0] + value[1];
        }
      }
    }

    public int Ordinal => this.OrdinalValue;

    public double Delay { get => this._delay; set => this._delay = value; }

    public override string ToString() => string.Format(StringTable.GetRecordFormat(), this.Name, this.Input, this.Symbol, this.Text);
  }

  /// <summary>
  /// Records are equal when their Symbols match under invariant, case-insensitive comparison, and
  /// two null Symbols also count as equal. The hash uses the same rule, so hash sets and Distinct
  /// deduplicate by Symbol.
  /// </summary>
  internal class KeyTokenComparer : IEqualityComparer<Record>
  {
    public bool Equals(Record first, Record second)
    {
      if (first == second)
        return true;
      return first != null && second != null && string.Equals(first.Symbol, second.Symbol, StringComparison.InvariantCultureIgnoreCase);
    }

    public int GetHashCode(Record record) => record == null ? 0 : (record.Symbol == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(record.Symbol));
  }
}
