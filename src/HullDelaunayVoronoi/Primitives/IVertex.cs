/*
 * Contract for a point of any dimension: its coordinates in Position, integer Id and Tag, plus
 * length and distance queries.
 */
namespace HullDelaunayVoronoi.Primitives
{

#region Using Directives

using System;

#endregion

public interface IVertex
{
#region Public Members

int Dimension { get; }

int Id { get; set; }

int Tag { get; set; }

float[] Position { get; set; }

Single Magnitude { get; }

Single SqrMagnitude { get; }

Single Distance(IVertex v);

Single SqrDistance(IVertex v);

#endregion
}
}
