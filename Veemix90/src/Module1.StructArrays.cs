using System;

// Native arrays from the .NET values of an extension object's output terminal (VdcDataFromDotNet).
partial class Module1
{
	/// <summary>
	/// Copies a scalar or an array (any rank) of a plain element type into a new native array in row-major
	/// order; rank is 0 and dimSize null for a scalar.
	/// </summary>
	internal unsafe static void StructArrayFromArrayList<T>(object data, T** array, int* rank, int** dimSize, int* numOfElements) where T : unmanaged
	{
		Array values = ArrayShape(data, rank, dimSize, numOfElements);
		int idx = 0;

		*array = (T*)malloc((uint)(values.Length * sizeof(T)));
		// foreach visits a multi-dimensional array with the last index varying fastest, so a 2x3
		// array fills slots 0..5 as [0,0],[0,1],[0,2],[1,0],[1,1],[1,2].
		foreach (T value in values)
			(*array)[idx++] = value;
	}

	internal unsafe static void StructArrayFromArrayList(object data, sbyte*** array, int* rank, int** dimSize, int* numOfElements)
	{
		Array values = ArrayShape(data, rank, dimSize, numOfElements);
		int idx = 0;

		*array = (sbyte**)malloc((uint)(values.Length * sizeof(sbyte*)));
		foreach (string value in values)
			(*array)[idx++] = MarshalAndCopyStringToAnsi(value);
	}

	internal unsafe static void StructArrayFromBoolArrayList(object data, int** array, int* rank, int** dimSize, int* numOfElements)
	{
		Array values = ArrayShape(data, rank, dimSize, numOfElements);
		int idx = 0;

		*array = (int*)malloc((uint)(values.Length * sizeof(int)));
		foreach (bool value in values)
			(*array)[idx++] = value ? 1 : 0;
	}

	unsafe static Array ArrayShape(object data, int* rank, int** dimSize, int* numOfElements)
	{
		Array values = data as Array;

		*dimSize = null;
		if (values == null)
		{
			// A scalar becomes a one-element array of its own type, so the copy loops run once
			// while rank stays 0 and dimSize null.
			values = Array.CreateInstance(data.GetType(), 1);
			values.SetValue(data, 0);
			*rank = 0;
		}
		else
		{
			*rank = values.Rank;
			*dimSize = (int*)malloc((uint)(values.Rank * sizeof(int)));
			for (int dim = 0; dim < values.Rank; dim++)
				(*dimSize)[dim] = values.GetLength(dim);
		}
		*numOfElements = values.Length;
		return values;
	}
}
