// Stand-in for Facet.Combinatorics' Combinations<T>: the k-combinations (without repetition) of a list, in lexicographic order of positions.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Facet.Combinatorics
{
	public class Combinations<T> : IMetaCollection<T>
	{
		readonly List<T> values;

		public Combinations(IList<T> values, int lowerIndex)
		{
			this.values = new List<T>(values);
			LowerIndex = lowerIndex;
		}

		public int LowerIndex { get; private set; }
		public int UpperIndex { get { return values.Count; } }
		/// <summary>
		/// Fixed at WithoutRepetition here because no constructor takes a GenerateOption, while the
		/// library also offers combinations with repetition.
		/// </summary>
		public GenerateOption Type { get { return GenerateOption.WithoutRepetition; } }

		public long Count
		{
			get
			{
				if (LowerIndex > UpperIndex) return 0;
				long count = 1;
				for (int i = 1; i <= LowerIndex; i++) count = count * (UpperIndex - LowerIndex + i) / i;
				return count;
			}
		}

		public IEnumerator<IList<T>> GetEnumerator()
		{
			int n = values.Count, k = LowerIndex;
			if (k > n) yield break;
			int[] index = Enumerable.Range(0, k).ToArray();
			while (true)
			{
				yield return index.Select(i => values[i]).ToList();
				int p = k - 1;
				while (p >= 0 && index[p] == n - k + p) p--;
				if (p < 0) yield break;
				index[p]++;
				for (int q = p + 1; q < k; q++) index[q] = index[q - 1] + 1;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
