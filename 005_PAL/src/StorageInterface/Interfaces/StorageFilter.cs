using System.Collections.Generic;
using System;
using UTIL.Logging;
using PAL.StorageInterface.SQLite;

namespace PAL.StorageInterface.Interfaces
{
  /// <summary>
  /// Filter Interface for Filtering Storage-Objects 
  /// </summary>
  public abstract class StorageFilter
  {
    /// <summary>
    /// Executes the check whether the <paramref name="record"/> fulfills this <see cref="StorageFilter`1"/>.
    /// </summary>
    /// <returns><c>true</c>, if execute was successful, <c>false</c> otherwise.</returns>
    /// <param name="record">Record.</param>
    public abstract bool Execute(StorageRecord record);
  }

  /// <summary>
	/// Common Storage Filter.
	/// <example>
	/// Common Example:
  /// <code>
  ///   StorageFilter&lt;int&gt; filter = new StorageFilter&lt;int&gt;();
  ///   filter.Key = "id";
  ///   filter.Compare = Comparison.EQUAL;
  ///   filter.Value = 1234;
	///		
  ///   StorageFilter&lt;int&gt; filterAnd = new StorageFilter&lt;int&gt;();
  ///   filterAnd.Key = "id";
  ///   filterAnd.Compare = Comparison.EQUAL;
  ///   filterAnd.Value = 12345;
	///
  ///   StorageFilter&lt;int&gt; filterOr = new StorageFilter&lt;int&gt;();
  ///   filterOr.Key = "id";
  ///   filterOr.Compare = Comparison.EQUAL;
  ///   filterOr.Value = 123456;
  ///
  ///   //If the Record id is equal to (1234 and 12345) or 123456 
  ///   filter.And(filterAnd).Or(filterOr);
	/// 
  ///   StorageRecord[] recordArray = storage.GetRecord("static_storage", filter);
  /// </code>
  /// </example>
	/// </summary>
  public class StorageFilter<ValueType> : StorageFilter where ValueType : IComparable
  {
    /// <summary>
    /// Key for Field
    /// </summary>
    public string Key;

    /// <summary>
    /// Represent how  to validate
    /// </summary>
    public Comparison Compare;

    /// <summary>
    /// Value with which to compare
    /// </summary>
    public ValueType Value;
    /// <summary>
    /// Filters added here combine with this filter's own comparison through Execute.
    /// </summary>
    protected IList<StorageFilter> AndFilter;
    protected IList<StorageFilter> OrFilter;

    /// <summary>
    /// Initializes a new instance of the <see cref="StorageFilter{ValueType}"/> class.
    /// </summary>
    public StorageFilter()
    {
      AndFilter = new List<StorageFilter>();
      OrFilter = new List<StorageFilter>();
    }

    /// <summary>
    /// And this filter to the supplied <paramref name="filter"/>.
    /// </summary>
    /// <returns>this</returns>
    /// <param name="filter">The filter to be 'AND'ed</param>
    public StorageFilter<ValueType> And(StorageFilter filter)
    {
      AndFilter.Add(filter);
      return this;
    }

    /// <summary>
    /// Or the this filter with the supplied filter.
    /// </summary>
    /// <returns>this</returns>
    /// <param name="filter">The filter to be 'OR'ed</param>
    public StorageFilter<ValueType> Or(StorageFilter filter)
    {
      OrFilter.Add(filter);
      return this;
    }

    /// <summary>
    /// Executes the check whether the <paramref name="record"/> fulfills this <see cref="StorageFilter`1"/>.
    /// </summary>
    /// <returns><c>true</c>, if execute was successfuly, <c>false</c> otherwise.</returns>
    /// <param name="record">Record.</param>
    public override bool Execute(StorageRecord record)
    {
      // A missing key gives default(ValueType). For a reference type that is null, and
      // ValidateThis then throws.
      ValueType value = record.Get<ValueType>(Key);

      //Or Filter should be check first because "or"? the next filter list should be execute.
      bool isOrTrue = false;
      // Every OR filter runs, even after one has matched.
      foreach (var item in OrFilter)
      {
        if (item.Execute(record))
        {
          isOrTrue = true;
        }
      }

      // Any matching OR filter accepts the record without checking this filter's own condition.
      if (isOrTrue)
      {
        return true;
      }
      else //Or filter failed
      {
        // When this filter's own comparison fails, the AND filters are skipped and the method
        // returns false.
        if(ValidateThis(value))
        {
          foreach(var item in AndFilter)
          {
            if(item.Execute(record) == false)
            {
              //Exact one AndFilter get denied
              return false;
            }
          }
        }
        else
        {
          return false;
        }
      }

      // Returns true when this filter's own comparison matched and no AND filter rejected the record.
      return true; //You are an storage filter item approved! Or not.. in this case you are all approved
    }

    /// <summary>
    /// Validates the value with the set <see cref="Compare"/>.
    /// </summary>
    /// <returns><c>true</c>, if this is compared successfully <paramref name="value"/>, <c>false</c> otherwise.</returns>
    /// <param name="value">Value that is to be compared</param>
    protected bool ValidateThis(ValueType value)
    {
      // Compares the record's value against the filter's Value: a negative result means the record
      // value is smaller, so LESS matches values below Value.
      int comparingResult = value.CompareTo(Value); //Value = Filterwert who must be result.
      switch (Compare)
      {
        case Comparison.EQUAL:
          return comparingResult == 0;
        case Comparison.UNEQUAL:
          return comparingResult != 0;
        case Comparison.LESS:
          return comparingResult < 0;
        case Comparison.GREATER:
          return comparingResult > 0;
        case Comparison.LESS_EQUAL:
          return comparingResult <= 0;
        case Comparison.GREATER_EQUAL:
          return comparingResult >= 0;
        default:
          // An unknown Comparison is logged and never matches.
          Log.WTF("Trying To compare with an unknown Comparison '" + Compare.ToString("G") + "'");
          return false;
      }
    }
  }
}
