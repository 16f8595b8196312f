/*
 * Contract for a Delaunay triangulation over a class vertex type: callers run Generate on an input
 * list, then read Dimension, Vertices, Cells and Centroid, and call Clear to reset it.
 */
namespace HullDelaunayVoronoi.Delaunay
{
#region Using Directives

using System.Collections.Generic;
using Primitives;

#endregion

public interface IDelaunayTriangulation<VERTEX> where VERTEX : class, IVertex, new()
{
#region Public Members

int Dimension { get; }

IList<VERTEX> Vertices { get; }

IList<DelaunayCell<VERTEX>> Cells { get; }

VERTEX Centroid { get; }

void Clear();

void Generate(IList<VERTEX> input, bool assignIds = true, bool checkInput = false);

#endregion
}
}
