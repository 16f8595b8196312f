/*
 * Contract for a Voronoi mesh: Generate takes an input vertex list, and the result is read as
 * Delaunay cells and Voronoi regions of a given Dimension.
 */
namespace HullDelaunayVoronoi.Voronoi
{
#region Using Directives

using System.Collections.Generic;
using Delaunay;
using Primitives;

#endregion

public interface IVoronoiMesh<VERTEX> where VERTEX : class, IVertex, new()
{
#region Public Members

int Dimension { get; }

IList<DelaunayCell<VERTEX>> Cells { get; }

IList<VoronoiRegion<VERTEX>> Regions { get; }

void Clear();

void Generate(IList<VERTEX> input, bool assignIds = true, bool checkInput = false);

#endregion
}
}
