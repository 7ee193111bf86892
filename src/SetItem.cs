/*
 * Holds one set item: an index and name, eight property slots, then two groups of four, each slot
 * with a string pair and two integers.
 */
namespace MedianRSU
{
	class SetItem
	{
		public string index;
		public string name;

		public string[] fprop = new string[8];
		public string[] fpar = new string[8];
		public int[,] farg = new int[8, 2];

		public string[] ppropa = new string[4];
		public string[] ppara = new string[4];
		public int[,] parga = new int[4, 2];

		public string[] ppropb = new string[4];
		public string[] pparb = new string[4];
		public int[,] pargb = new int[4, 2];
	}
}
