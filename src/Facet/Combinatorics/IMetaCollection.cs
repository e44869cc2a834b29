/*
 * Defines a repetition option and an enumerable of item lists that reports its count, its option
 * and two index bounds.
 */
using System;
using System.Collections.Generic;

namespace Facet.Combinatorics
{
  public enum GenerateOption
  {
    WithoutRepetition = 0,
    WithRepetition = 1
  }

    interface IMetaCollection<T> : IEnumerable<IList<T>>
    {
        long Count { get; }
        GenerateOption Type { get; }
        int UpperIndex { get; }
        int LowerIndex { get; }
    }
}
