/*
 * Helpers that join arrays with the same element type into one new array. One joins
 * one-dimensional arrays end to end. The other joins arrays of any rank along a chosen dimension,
 * with all other dimensions matching.
 */
using System;

namespace Tools
{
    class ArrayManip
    {
    	// ConcatenateArray only for one dimentional array
        public static Array ConcatenateArrays(params Array[] arrays)
        {
            // The element type of the first array sets the result type. A later array with a
            // different element type is rejected before anything is allocated.
            if (arrays == null)
			{
				throw new ArgumentNullException("arrays");
			}
            if (arrays.Length == 0)
			{
				throw new ArgumentException("No arrays specified");
			}

            Type type = arrays[0].GetType().GetElementType();
            int totalSize = arrays[0].Length;
            for (int i=1; i < arrays.Length; i++)
            {
                if (arrays[i].GetType().GetElementType() != type)
				{
					throw new ArgumentException("Arrays must all be of the same type");
				}
                totalSize += arrays[i].Length;
            }

            Array consolide = Array.CreateInstance(type, totalSize);
            int index=0;
            foreach (Array array in arrays)
            {
                // Each array is copied directly after the previous one. For example, lengths 2 and
                // 3 land at offsets 0 and 2 of a 5-element result.
                Array.Copy(array, 0, consolide, index, array.Length);
                index += array.Length;
            }

			return consolide;
        }
        
        public static Array ConcatenateArraysMultipleDim(int dim, params Array[] arrays)
        {
            if (arrays == null)
                throw new ArgumentNullException("arrays");
            if (arrays.Length == 0)
                throw new ArgumentException("No arrays specified");
            // The first array's rank and lengths are the reference that every other array is
            // checked against.
            int rank = arrays[0].Rank;
            if (dim >= rank)
                throw new ArgumentException("Dimension is too big");

            int[] totalSize = new int[rank];
            // n is the product of the lengths before dim, and skip is the product after dim. Seen
            // in row-major order, each array is n blocks of GetLength(dim)×skip contiguous
            // elements.
            int n = 1;
            int skip = 1;
            for (int i=0; i < rank; i++)
            {
                totalSize[i] = arrays[0].GetLength(i);
                if (i < dim)
                    n *= totalSize[i];
                else if (i > dim)
                    skip *= totalSize[i];
            }

            Type type = arrays[0].GetType().GetElementType();
            for (int i=1; i < arrays.Length; i++)
            {
                if (arrays[i].GetType().GetElementType() != type || arrays[i].Rank != rank)
                    throw new ArgumentException("Arrays must all be of the same type and rank");
                for (int j=0; j < rank; j++)
                {
                    if (arrays[i].GetLength(j) != totalSize[j] && j != dim)
                        throw new ArgumentException("Arrays must all have of the same element number for each dimension except Dim");
                }
                // Only the length along dim grows. Every other dimension keeps the first array's
                // length.
                totalSize[dim] += arrays[i].GetLength(dim);
            }

            Array consolide = Array.CreateInstance(type, totalSize);
            int index=0;
            int l;
            foreach (Array array in arrays)
            {
                l = array.GetLength(dim)*skip;
                for (int i=0; i < n; i++)
                    Array.Copy(array, i*l, consolide, i*totalSize[dim]*skip + index, array.GetLength(dim)*skip);
                // index advances by one source block width, so the next array starts right after
                // this one inside every block.
                index += l;
            }

            return consolide;
        }
    }
}
