/*
 * A vertex in three dimensions: its coordinates sit in a three-element Position array, read
 * through X, Y and Z, and the parameterless constructor leaves all three at zero.
 */
namespace HullDelaunayVoronoi.Primitives
{
    //----------------------
    public class Vertex3 : Vertex
    {
        public float X { get { return Position[0]; } }
        public float Y { get { return Position[1]; } }
        public float Z { get { return Position[2]; } }
        //----------------------
        public Vertex3()
        {
            Position = new float[3];
        }
        //----------------------
        public Vertex3(float x, float y, float z)
        {
            Position = new float[] { x, y, z };
        }
        //----------------------
    }
    //----------------------
}
