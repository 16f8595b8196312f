/*
 * Contract for a convex hull over a vertex type: Generate takes an input list, and the result is
 * read through Vertices, Simplexs and a float-array Centroid. Contains tests a vertex against the
 * hull.
 */
namespace HullDelaunayVoronoi.Hull
{
#region Using Directives

using System.Collections.Generic;
using Primitives;

#endregion

public interface IConvexHull<VERTEX> where VERTEX : IVertex, new()
{
#region Public Members

int Dimension { get; }

IList<VERTEX> Vertices { get; }

IList<Simplex<VERTEX>> Simplexs { get; }

float[] Centroid { get; }

void Clear();

bool Contains(VERTEX vertex);

void Generate(IList<VERTEX> input, bool assignIds = true, bool checkInput = false);

#endregion
}
}
